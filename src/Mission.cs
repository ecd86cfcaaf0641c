using System;
using System.Collections.Generic;
using UnityEngine;
using SGF;

/// <summary>
/// A playable mission in a level scene. The game mode picks one from the SceneManager's mission
/// groups and takes it through the staged Initialize/Actuate/Deactuate/Teardown calls; its
/// summoners, traffic settings and end zone come up with it. Reaching the end zone as the player
/// wins this plain kind of mission; RaceMission, KillEnemiesBeforeTheyEscapeMission and
/// EndlessMission change the rules.
/// </summary>
public class Mission : MonoBehaviour
{
	public enum MissionDifficulty
	{
		Easy,
		Normal,
		Hard
	}

	public enum AIDrivingDifficulty
	{
		VeryEasy,
		Easy,
		LessEasy,
		Normal,
		SuperNormal,
		Hard,
		VeryHard,
		RooftopsEasy,
		RooftopsNormal,
		RooftopsHard
	}

	public enum TypeOfMission
	{
		Race,
		Takedown,
		Endless
	}

	/// <summary>
	/// The mission groups of a scene (SceneManager.MissionGroups); NULL is no group.
	/// </summary>
	public enum Group
	{
		A,
		B,
		C,
		D,
		E,
		F,
		QuickRace,
		NULL
	}

	/// <summary>
	/// Raised when a mission is actuated.
	/// </summary>
	public static event Action MissionStartingAction;
	/// <summary>
	/// Raised once when a mission is won (true) or failed (false).
	/// </summary>
	public static event Action<bool> MissionEndingAction;

	/// <summary>
	/// True while a mission is actuated, in any scene.
	/// </summary>
	public static bool IsMissionActuated { get; private set; }

	[Header("Identity")]
	[Tooltip("The mission's number. Quick race missions are numbered from 1 in the order of the quick race list.")]
	[SerializeField] private int id;
	[Tooltip("The name shown for this mission.")]
	[SerializeField] private string missionName;
	[Tooltip("One line about the mission, shown in mission lists.")]
	[SerializeField] private string descriptionShort;
	[Tooltip("Scales enemy health and the rewards. Quick race sets it from the player's progress on this mission.")]
	public MissionDifficulty missionDifficulty = MissionDifficulty.Easy;
	[Tooltip("How hard the mission's own participants (racers, takedown targets) drive.")]
	[SerializeField] private AIDrivingDifficulty aiMissionParticipantsDrivingDifficulty = AIDrivingDifficulty.Normal;

	[Header("Road")]
	[Tooltip("The road this mission is played on: its map type, light and sequence (or only the name of a sequence from the road sequences data).")]
	public RoadSequence roadSequenceReference = new RoadSequence();
	[Tooltip("OPTIONAL: lanes that replace the main road's for objects placed in this mission.")]
	public MainRoadReplacement mainRoadReplacement;
	[Tooltip("Drive the road from its end to its start.")]
	[SerializeField] private bool isMissionReversed;
	[Tooltip("OPTIONAL: finish line placed near the end of the road, whose end zone ends this mission.")]
	[SerializeField] private MissionFinishLine finishLinePrefab;
	[Tooltip("How many nodes before the last node of the road the finish line is placed.")]
	[SerializeField] private int finishLineNodesFromEnd = 10;

	[Header("Participants")]
	[Tooltip("The riders and cars that take part in this mission (racers, takedown targets). The player always does.")]
	[SerializeField] private List<Participant> missionParticipants = new List<Participant>();
	[Tooltip("Fail the mission when the player attacks a rider of the player's own team.")]
	[SerializeField] private bool failWhenPlayerAttacksAlly;

	[Header("Traffic")]
	[Tooltip("Seconds of mission time before traffic starts spawning.")]
	[SerializeField] private float delayBeforeStartingTraffic = 3f;
	[Tooltip("How much traffic the traffic manager spawns during this mission.")]
	[SerializeField] private RRTrafficManager.TrafficDensity trafficDensity = RRTrafficManager.TrafficDensity.Medium;
	[Tooltip("Which way the traffic in the right lanes drives.")]
	[SerializeField] private RRTrafficManager.TrafficDirection rightLanesTrafficDirection = RRTrafficManager.TrafficDirection.Forward;
	[Tooltip("Which way the traffic in the left lanes drives.")]
	[SerializeField] private RRTrafficManager.TrafficDirection leftLanesTrafficDirection = RRTrafficManager.TrafficDirection.Reverse;
	[Tooltip("Top speed of oncoming traffic.")]
	[SerializeField] private float reverseTrafficMaxSpeed = 20f;
	[Tooltip("Top speed of traffic driving the player's way.")]
	[SerializeField] private float forwardTrafficMaxSpeed = 20f;
	[Tooltip("Crazy traffic: spawned cars keep the motion they have instead of starting calmly at half speed.")]
	[SerializeField] private bool isTrafficCrazy;
	[Tooltip("Send a wave of cars down the road when the mission starts.")]
	[SerializeField] private bool enableCarRain;

	private RRSummonerMaster[] summonerMasters = new RRSummonerMaster[0];
	private RRSummonerBase[] summoners = new RRSummonerBase[0];
	private PickupSummoner[] pickupSummoners = new PickupSummoner[0];
	private MissionFinishLine finishLine;

	public int ID { get { return id; } }
	public string Name { get { return missionName; } }
	public string DescriptionShort { get { return descriptionShort; } }
	public AIDrivingDifficulty AIMissionParticipantsDrivingDifficulty { get { return aiMissionParticipantsDrivingDifficulty; } }
	public bool IsMissionReversed { get { return isMissionReversed; } }
	public float DelayBeforeStartingTraffic { get { return delayBeforeStartingTraffic; } }

	public virtual TypeOfMission MissionType { get { return TypeOfMission.Race; } }
	public virtual bool isThisABossMission { get { return false; } }

	/// <summary>
	/// Seconds of scaled time since the mission was actuated; it stops when the mission ends.
	/// </summary>
	public float MissionTime { get; private set; }
	/// <summary>
	/// True once the mission has been won; false while it runs and after a failure.
	/// </summary>
	public bool IsMissionWin { get; private set; }
	/// <summary>
	/// True once the mission has been won or failed.
	/// </summary>
	public bool HasMissionEnded { get; private set; }
	/// <summary>
	/// True once the player has hit this mission's boss while it was alive.
	/// </summary>
	public bool HasPlayerEngagedBoss { get; private set; }

	public bool HasParticipants { get { return missionParticipants.Count > 0; } }

	/// <summary>
	/// The mission's own participants, then the player's rider.
	/// </summary>
	public IEnumerable<Participant> AllParticipants
	{
		get
		{
			for (int i = 0; i < missionParticipants.Count; i++)
			{
				if (missionParticipants[i] != null)
				{
					yield return missionParticipants[i];
				}
			}
			Actor playerActor = PlayerActor;
			if (playerActor != null)
			{
				yield return playerActor;
			}
		}
	}

	protected static Actor PlayerActor
	{
		get
		{
			if (GameMode.Current == null || GameMode.Current.Player == null)
			{
				return null;
			}
			return GameMode.Current.Player.actor;
		}
	}

	public bool IsMissionParticipant(Participant participant)
	{
		if (participant == null)
		{
			return false;
		}
		return participant.IsPlayer || missionParticipants.Contains(participant);
	}

	/// <summary>
	/// The living, actuated mission participant (not the player) furthest along the road, or null.
	/// </summary>
	public Participant FindFurthestNonPlayerMissionParticipant()
	{
		Participant furthest = null;
		for (int i = 0; i < missionParticipants.Count; i++)
		{
			Participant participant = missionParticipants[i];
			if (participant == null || participant.IsPlayer || !participant.IsParticipantActuated || participant.RRRoadPosition == null)
			{
				continue;
			}
			if (participant.RRHealthTracker != null && !participant.RRHealthTracker.isAlive)
			{
				continue;
			}
			if (furthest == null || participant.RRRoadPosition > furthest.RRRoadPosition)
			{
				furthest = participant;
			}
		}
		return furthest;
	}

	#region Stages

	public bool IsMissionInitialized { get; private set; }

	public bool InitializeMission()
	{
		if (IsMissionInitialized)
		{
			return true;
		}

		Debuger.Log(string.Format("Initializing mission {0} '{1}'", id, missionName));
		IsMissionInitialized = AttemptToInitializeMission();
		return IsMissionInitialized;
	}

	protected virtual bool AttemptToInitializeMission()
	{
		MissionTime = 0f;
		IsMissionWin = false;
		HasMissionEnded = false;
		HasPlayerEngagedBoss = false;

		if (Manager<RRTrafficManager>.Instance != null)
		{
			Manager<RRTrafficManager>.Instance.ChangeTrafficSettings(trafficDensity, rightLanesTrafficDirection, leftLanesTrafficDirection, reverseTrafficMaxSpeed, forwardTrafficMaxSpeed, isTrafficCrazy, enableCarRain);
		}

		PlaceFinishLine();

		MissionEndZone[] endZones = GetComponentsInChildren<MissionEndZone>(true);
		for (int i = 0; i < endZones.Length; i++)
		{
			endZones[i].CorrespondingMission = this;
		}

		summonerMasters = GetComponentsInChildren<RRSummonerMaster>(true);
		for (int i = 0; i < summonerMasters.Length; i++)
		{
			summonerMasters[i].RRInitializeSummonMaster();
		}
		summoners = GetComponentsInChildren<RRSummonerBase>(true);
		for (int i = 0; i < summoners.Length; i++)
		{
			summoners[i].RRInitializeSummoner();
		}
		pickupSummoners = GetComponentsInChildren<PickupSummoner>(true);
		for (int i = 0; i < pickupSummoners.Length; i++)
		{
			pickupSummoners[i].InitializeForGameplay();
		}

		return true;
	}

	public bool TeardownMission()
	{
		if (!IsMissionInitialized)
		{
			return true;
		}

		if (IsActuated)
		{
			Debuger.LogWarning(string.Format("Attempting to teardown mission '{0}' but it is still actuated. Attempting to deactuate it", missionName));
			if (!DeactuateMission())
			{
				return false;
			}
		}

		IsMissionInitialized = !AttemptToTeardownMission();
		return !IsMissionInitialized;
	}

	protected virtual bool AttemptToTeardownMission()
	{
		for (int i = 0; i < pickupSummoners.Length; i++)
		{
			if (pickupSummoners[i] != null)
			{
				pickupSummoners[i].TeardownForGameplay();
			}
		}
		pickupSummoners = new PickupSummoner[0];
		for (int i = 0; i < summoners.Length; i++)
		{
			if (summoners[i] != null)
			{
				summoners[i].RRTeardownSummoner();
			}
		}
		for (int i = 0; i < summonerMasters.Length; i++)
		{
			if (summonerMasters[i] != null)
			{
				summonerMasters[i].RRTeardownSummonMaster();
			}
		}
		summoners = new RRSummonerBase[0];
		summonerMasters = new RRSummonerMaster[0];

		if (finishLine != null)
		{
			Destroy(finishLine.gameObject);
			finishLine = null;
		}
		return true;
	}

	/// <summary>
	/// True while this mission is actuated (Mission.IsMissionActuated is the same for any mission).
	/// </summary>
	public bool IsActuated { get; private set; }

	public bool ActuateMission()
	{
		if (IsActuated)
		{
			return true;
		}

		if (!IsMissionInitialized)
		{
			Debuger.LogWarning(string.Format("Attempting to actuate mission '{0}' but it isn't initialized. Attempting to initialize it", missionName));
			if (!InitializeMission())
			{
				return false;
			}
		}

		IsActuated = AttemptToActuateMission();
		if (IsActuated)
		{
			IsMissionActuated = true;
			if (MissionStartingAction != null)
			{
				MissionStartingAction();
			}
		}
		return IsActuated;
	}

	protected virtual bool AttemptToActuateMission()
	{
		MissionTime = 0f;
		IsMissionWin = false;
		HasMissionEnded = false;

		for (int i = 0; i < summonerMasters.Length; i++)
		{
			summonerMasters[i].RRActuateSummonMaster();
		}
		for (int i = 0; i < pickupSummoners.Length; i++)
		{
			pickupSummoners[i].ActuateForGameplay();
		}
		return true;
	}

	public bool DeactuateMission()
	{
		if (!IsActuated)
		{
			return true;
		}

		IsActuated = !AttemptToDeactuateMission();
		if (!IsActuated)
		{
			IsMissionActuated = false;
		}
		return !IsActuated;
	}

	protected virtual bool AttemptToDeactuateMission()
	{
		for (int i = 0; i < pickupSummoners.Length; i++)
		{
			if (pickupSummoners[i] != null)
			{
				pickupSummoners[i].DeactuateForGameplay();
			}
		}
		for (int i = 0; i < summoners.Length; i++)
		{
			if (summoners[i] != null)
			{
				summoners[i].RRDeactuateSummoner();
			}
		}
		for (int i = 0; i < summonerMasters.Length; i++)
		{
			if (summonerMasters[i] != null)
			{
				summonerMasters[i].RRDeactuateSummonMaster();
			}
		}
		return true;
	}

	#endregion

	#region Ending

	/// <summary>
	/// Ends the actuated mission once: stops its clock, records the outcome and raises
	/// MissionEndingAction. Returns false if it was not running.
	/// </summary>
	protected bool EndMission(bool didWin)
	{
		if (!IsActuated || HasMissionEnded)
		{
			return false;
		}

		if (!didWin && RRDebug.AlwaysWinMissions)
		{
			Debuger.LogWarning("Always-win debug switch turned a failed mission into a win.");
			didWin = true;
		}

		HasMissionEnded = true;
		IsMissionWin = didWin;
		OnMissionEnding(didWin);
		Debuger.Log(string.Format("Mission {0} '{1}' {2} after {3:0.00} s", id, missionName, didWin ? "won" : "failed", MissionTime));

		if (MissionEndingAction != null)
		{
			MissionEndingAction(didWin);
		}
		return true;
	}

	/// <summary>
	/// Lets a kind of mission settle its results before MissionEndingAction is raised.
	/// </summary>
	protected virtual void OnMissionEnding(bool didWin)
	{
	}

	/// <summary>
	/// Fails the running mission, e.g. when the player has died.
	/// </summary>
	public void FailMission()
	{
		EndMission(false);
	}

	public void DEBUG_ForceMissionWin()
	{
		EndMission(true);
	}

	/// <summary>
	/// A rider reached this mission's end zone.
	/// </summary>
	public virtual void EndZoneReached(Actor actor)
	{
		if (actor != null && actor.IsPlayer)
		{
			EndMission(true);
		}
	}

	/// <summary>
	/// A car reached this mission's end zone.
	/// </summary>
	public virtual void EndZoneReached(RRAdvancedCar advancedCar)
	{
	}

	public void PlayerAttackingAlly()
	{
		if (failWhenPlayerAttacksAlly)
		{
			Debuger.Log("The player attacked an ally; the mission fails.");
			EndMission(false);
		}
	}

	public void PlayerAttackingBoss()
	{
		if (!HasPlayerEngagedBoss)
		{
			HasPlayerEngagedBoss = true;
			Debuger.Log(string.Format("The player engaged the boss of mission '{0}'.", missionName));
		}
	}

	#endregion

	protected virtual void OnDestroy()
	{
		// A mission unloaded with its scene while running leaves no mission actuated.
		if (IsActuated)
		{
			IsMissionActuated = false;
		}
	}

	protected virtual void Update()
	{
		if (IsActuated && !HasMissionEnded)
		{
			MissionTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Puts the finish line prefab across the road, finishLineNodesFromEnd nodes before the end
	/// (before the start when the mission is reversed), sized to the road.
	/// </summary>
	private void PlaceFinishLine()
	{
		if (finishLinePrefab == null || Manager<SceneManager>.Instance == null)
		{
			return;
		}
		RoadData mainRoad = Manager<SceneManager>.Instance.mainRoad;
		if (mainRoad == null || mainRoad.nodes == null || mainRoad.nodes.Length == 0)
		{
			Debuger.LogWarning(string.Format("Mission '{0}' has a finish line but the road has no nodes.", missionName));
			return;
		}

		int fromEnd = Mathf.Clamp(finishLineNodesFromEnd, 0, mainRoad.nodes.Length - 1);
		int nodeIndex = isMissionReversed ? fromEnd : mainRoad.nodes.Length - 1 - fromEnd;
		RoadNode node = mainRoad.nodes[nodeIndex];
		Vector3 forward = isMissionReversed ? -node.direction : node.direction;
		Quaternion rotation = forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward, node.normal) : Quaternion.identity;

		GameObject finishLineObject = (GameObject)Instantiate(finishLinePrefab.gameObject, node.position, rotation);
		finishLine = finishLineObject.GetComponent<MissionFinishLine>();
		finishLine.ScaleToRoad(mainRoad);
		if (finishLine.endZone != null)
		{
			finishLine.endZone.CorrespondingMission = this;
		}
	}
}
