/*
 * Runs a takedown mission from events it is handed: summoners report each target death to
 * TakeDownTargetDiedEvent, which counts toward TakedownsNeeded, and end zones report arrivals,
 * which fail the run. Boss missions also listen to the static death events between actuation and
 * deactuation. The counting and end-zone paths act only while the mission is actuated and not yet
 * ended.
 */
using UnityEngine;
using SGF;

/// <summary>
/// A takedown mission: the targets flee toward the end zone and must be killed first. Killing
/// enough of them wins; one of them reaching the end zone, or the player reaching it with targets
/// left, fails. A boss mission is won by killing its boss instead.
/// </summary>
public class KillEnemiesBeforeTheyEscapeMission : Mission
{
	[Tooltip("A boss mission is won by killing its boss; its summoned riders don't count as takedowns.")]
	public bool isBossMission;
	[Tooltip("Takedowns needed to win. When 0, every mission participant must be taken down.")]
	[SerializeField] private int takedownsToWin;

	public int NumberOfTakedowns { get; private set; }

	public override TypeOfMission MissionType { get { return TypeOfMission.Takedown; } }
	public override bool isThisABossMission { get { return isBossMission; } }

	public int TakedownsNeeded
	{
		get
		{
			if (takedownsToWin > 0)
			{
				return takedownsToWin;
			}
			// Without a set count, each non-player participant is one target; three riders give 3,
			// and none still gives 1, never 0.
			int targets = 0;
			foreach (Participant participant in AllParticipants)
			{
				if (!participant.IsPlayer)
				{
					targets++;
				}
			}
			return Mathf.Max(1, targets);
		}
	}

	/// <summary>
	/// Hooked by the summoners to the death of every takedown target.
	/// </summary>
	public void TakeDownTargetDiedEvent()
	{
		if (!IsActuated || HasMissionEnded)
		{
			return;
		}

		NumberOfTakedowns++;
		Debuger.Log(string.Format("Takedown {0} of {1}", NumberOfTakedowns, TakedownsNeeded));
		if (NumberOfTakedowns >= TakedownsNeeded)
		{
			EndMission(true);
		}
	}

	protected override bool AttemptToActuateMission()
	{
		NumberOfTakedowns = 0;
		// Only boss missions hear the static death events, where a boss or participant death wins
		// at once.
		if (isBossMission)
		{
			ActorHealthTracker.ActorDied_Event += OnActorDied;
			AdvancedCarHealthTracker.AdvancedCarDied_Event += OnAdvancedCarDied;
		}
		return base.AttemptToActuateMission();
	}

	protected override bool AttemptToDeactuateMission()
	{
		// Removing a handler that was never added does nothing, so this runs for every mission
		// type.
		ActorHealthTracker.ActorDied_Event -= OnActorDied;
		AdvancedCarHealthTracker.AdvancedCarDied_Event -= OnAdvancedCarDied;
		return base.AttemptToDeactuateMission();
	}

	public override void EndZoneReached(Actor actor)
	{
		if (actor == null || !IsActuated || HasMissionEnded)
		{
			return;
		}
		// The player's arrival fails; any other rider fails the mission only when it is a
		// participant or an enemy of the player.
		if (actor.IsPlayer)
		{
			Debuger.Log("The player reached the end with targets left; the mission fails.");
			EndMission(false);
		}
		else if (IsMissionParticipant(actor) || actor.IsEnemyOfPlayer)
		{
			Debuger.Log(string.Format("{0} escaped; the mission fails.", actor.name));
			EndMission(false);
		}
	}

	public override void EndZoneReached(RRAdvancedCar advancedCar)
	{
		if (advancedCar == null || !IsActuated || HasMissionEnded)
		{
			return;
		}
		if (IsMissionParticipant(advancedCar) || advancedCar.IsEnemyOfPlayer)
		{
			Debuger.Log(string.Format("{0} escaped; the mission fails.", advancedCar.name));
			EndMission(false);
		}
	}

	private void OnActorDied(Actor actorWhoDied, Actor actorWhoKilledThem)
	{
		if (actorWhoDied == null || actorWhoDied.IsPlayer)
		{
			return;
		}
		bool isBoss = actorWhoDied.actorAISettings != null && actorWhoDied.actorAISettings.isBoss;
		if (isBoss || IsMissionParticipant(actorWhoDied))
		{
			EndMission(true);
		}
	}

	private void OnAdvancedCarDied(RRAdvancedCar car, Actor actorWhoKilledThem)
	{
		if (IsMissionParticipant(car))
		{
			EndMission(true);
		}
	}

	protected override void OnDestroy()
	{
		// The events are static, so a destroyed mission left subscribed would still be called;
		// this covers destruction without deactuation.
		ActorHealthTracker.ActorDied_Event -= OnActorDied;
		AdvancedCarHealthTracker.AdvancedCarDied_Event -= OnAdvancedCarDied;
		base.OnDestroy();
	}
}
