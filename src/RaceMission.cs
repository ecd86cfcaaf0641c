using System.Collections.Generic;
using UnityEngine;
using SGF;

/// <summary>
/// A race to the end zone against the mission's participants. Each finisher gets a result in
/// finishing order; the mission ends when the player finishes, won if the player placed well
/// enough.
/// </summary>
public class RaceMission : Mission
{
	[Tooltip("The player wins by finishing at this place or better (1 = first).")]
	[SerializeField] private int finishPlaceToWin = 1;

	/// <summary>
	/// The results by finishing order, 0 being first. When the race ends, the racers that had not
	/// finished follow in road order with a finish time of -1.
	/// </summary>
	public Dictionary<int, RaceResult> Results { get; private set; } = new Dictionary<int, RaceResult>();

	public override TypeOfMission MissionType { get { return TypeOfMission.Race; } }

	protected override bool AttemptToActuateMission()
	{
		Results = new Dictionary<int, RaceResult>();
		return base.AttemptToActuateMission();
	}

	public override void EndZoneReached(Actor actor)
	{
		RecordFinish(actor);
	}

	public override void EndZoneReached(RRAdvancedCar advancedCar)
	{
		RecordFinish(advancedCar);
	}

	private void RecordFinish(Participant participant)
	{
		if (participant == null || !IsActuated || HasMissionEnded || !IsMissionParticipant(participant) || HasResult(participant))
		{
			return;
		}

		int finishPosition = Results.Count;
		Results[finishPosition] = new RaceResult(participant, finishPosition, MissionTime);
		Debuger.Log(string.Format("{0} finished in place {1} after {2:0.00} s", participant.name, finishPosition + 1, MissionTime));

		if (participant.IsPlayer)
		{
			KeepBestQuickRaceResult(Results[finishPosition]);
			EndMission(finishPosition < finishPlaceToWin);
		}
	}

	/// <summary>
	/// Racers that had not finished, the player among them if the race ended another way, are
	/// placed after the finishers, the furthest along the road first.
	/// </summary>
	protected override void OnMissionEnding(bool didWin)
	{
		List<Participant> unfinished = new List<Participant>();
		foreach (Participant participant in AllParticipants)
		{
			if (!HasResult(participant))
			{
				unfinished.Add(participant);
			}
		}
		unfinished.Sort(delegate(Participant a, Participant b)
		{
			if (a.RRRoadPosition == null || b.RRRoadPosition == null)
			{
				return (a.RRRoadPosition == null ? 1 : 0) - (b.RRRoadPosition == null ? 1 : 0);
			}
			return a.RRRoadPosition.CompareTo(b.RRRoadPosition);
		});

		for (int i = 0; i < unfinished.Count; i++)
		{
			int finishPosition = Results.Count;
			Results[finishPosition] = new RaceResult(unfinished[i], finishPosition, -1f);
		}
	}

	private bool HasResult(Participant participant)
	{
		foreach (RaceResult result in Results.Values)
		{
			if (result.participant == participant)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The saved quick race result of this mission keeps the player's fastest finish.
	/// </summary>
	private void KeepBestQuickRaceResult(RaceResult playerResult)
	{
		if (GameMode.Current == null || GameMode.Current.GameType != GameMode.Type.QuickRace || SavedDataManager.playerSave == null)
		{
			return;
		}

		Dictionary<int, RaceResult> savedResults = SavedDataManager.playerSave.quickRaceResults;
		RaceResult best;
		if (savedResults != null && (!savedResults.TryGetValue(ID, out best) || best.finishTime < 0f || playerResult.finishTime < best.finishTime))
		{
			savedResults[ID] = playerResult;
		}
	}
}
