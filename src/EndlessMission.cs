using System.Collections.Generic;
using UnityEngine;
using BradaNo.Tools;
using SGF;

/// <summary>
/// The endless run: a random road that never ends (the RoadManager keeps it going and recentres
/// the world), played until the player dies. It counts the distance ridden and the kills, which
/// the results screen pays out through GetReward.
/// </summary>
public class EndlessMission : Mission
{
	/// <summary>
	/// A single frame moving the player further than this is a respawn or teleport, not riding.
	/// </summary>
	private const float MaximumDistancePerFrame = 50f;

	[Tooltip("The roads an endless run picks from at random.")]
	[SerializeField] private List<RoadSequence> possibleRoads = new List<RoadSequence>();
	[Tooltip("Coins paid per metre ridden.")]
	[SerializeField] private float rewardPerMetre = 0.1f;
	[Tooltip("Coins paid per kill.")]
	[SerializeField] private float rewardPerKill = 5f;

	/// <summary>
	/// Metres ridden since the run was actuated.
	/// </summary>
	public float distance { get; private set; }
	public int NumKilled { get; private set; }

	public override TypeOfMission MissionType { get { return TypeOfMission.Endless; } }

	private Vector3 lastPlayerPosition;
	private bool hasLastPlayerPosition;
	private RoadManager subscribedRoadManager;

	/// <summary>
	/// Picks this run's road from the possible roads.
	/// </summary>
	public void RandomRoad()
	{
		if (possibleRoads.Count == 0)
		{
			Debuger.LogWarning(string.Format("Endless mission '{0}' has no roads to pick from; keeping its own.", Name));
			return;
		}
		roadSequenceReference = possibleRoads.Random();
	}

	public float GetReward()
	{
		return distance * rewardPerMetre + NumKilled * rewardPerKill;
	}

	/// <summary>
	/// Hooked by the summoners to the death of every summoned rider.
	/// </summary>
	public void TakeDownTargetDiedEvent()
	{
		if (IsActuated && !HasMissionEnded)
		{
			NumKilled++;
			GameMode.Current.Player.rrHUD.UpdateTakeDownKills_EndlessMode(NumKilled);
		}
	}

	protected override bool AttemptToActuateMission()
	{
		distance = 0f;
		NumKilled = 0;
		hasLastPlayerPosition = false;
		// The HUD shows the kill count in place of the race place.
		RRHUD hud = GameMode.Current.Player.rrHUD;
		hud.UpdateEndlessHUD();
		hud.UpdateTakeDownKills_EndlessMode(0);

		SceneManager sceneManager = Manager<SceneManager>.Instance;
		if (sceneManager != null && sceneManager.roadManager != null)
		{
			subscribedRoadManager = sceneManager.roadManager;
			subscribedRoadManager.onRecenterEvent += OnRecenter;
		}
		return base.AttemptToActuateMission();
	}

	protected override bool AttemptToDeactuateMission()
	{
		if (subscribedRoadManager != null)
		{
			subscribedRoadManager.onRecenterEvent -= OnRecenter;
			subscribedRoadManager = null;
		}
		return base.AttemptToDeactuateMission();
	}

	/// <summary>
	/// An endless road has no end to reach.
	/// </summary>
	public override void EndZoneReached(Actor actor)
	{
	}

	protected override void Update()
	{
		base.Update();

		Actor playerActor = PlayerActor;
		if (!IsActuated || HasMissionEnded || playerActor == null || playerActor.VehicleTransform == null)
		{
			return;
		}

		Vector3 position = playerActor.VehicleTransform.position;
		if (hasLastPlayerPosition)
		{
			Vector3 moved = position - lastPlayerPosition;
			moved.y = 0f;
			if (moved.magnitude <= MaximumDistancePerFrame)
			{
				distance += moved.magnitude;
			}
		}
		lastPlayerPosition = position;
		hasLastPlayerPosition = true;
	}

	private void OnRecenter(Vector3 offset)
	{
		lastPlayerPosition -= offset;
	}
}
