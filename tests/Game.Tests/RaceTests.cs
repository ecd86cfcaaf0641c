using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;
using static Host.Loader;

/// <summary>
/// The race as the host runs it: from the main menu through the garage, the level map and the
/// pre-race store into the Game scene the host builds; its road, a mission's stages and events,
/// and the quick race's mission sequence.
/// </summary>
public class RaceTests : IDisposable
{
	private readonly List<bool> missionEndings = new List<bool>();
	private int missionStarts;

	public RaceTests()
	{
		Engine.ResetWorld();
		Mission.MissionStartingAction += OnMissionStarting;
		Mission.MissionEndingAction += OnMissionEnding;
		Boot.Setup();
		Boot.Run(5f);
	}

	public void Dispose()
	{
		Mission.MissionStartingAction -= OnMissionStarting;
		Mission.MissionEndingAction -= OnMissionEnding;
		Engine.ResetWorld();
	}

	private void OnMissionStarting() { missionStarts++; }
	private void OnMissionEnding(bool didWin) { missionEndings.Add(didWin); }

	/// <summary>The level map offers the mission (the save has reached it), and the player rides into it.</summary>
	private static Mission RaceOn(int missionId)
	{
		SavedDataManager.playerSave.missionProgress[missionId] = 0;
		Assert.True(RaceDriver.ToRace(missionId, 20f));
		Assert.Equal(missionId, GameMode.Current.CurrentMission.ID);
		return GameMode.Current.CurrentMission;
	}

	[Fact]
	public void TheRoadManagerJoinsTheSegmentsOfTheMissionsRoadIntoOneRoad()
	{
		RaceOn(1);

		SceneManager sceneManager = Manager<SceneManager>.Instance;
		List<RoadNode> nodes = sceneManager.roadManager.nodes;
		Assert.Equal(GameScene.RoadName, sceneManager.roadManager.currentSelectedRoadSequence.roadName);
		Assert.Equal(nodes.Count, sceneManager.mainRoad.nodes.Length);
		Assert.True(nodes[0].position.magnitude < 0.001f);
		for (int i = 1; i < nodes.Count; i++)
		{
			float step = (nodes[i].position - nodes[i - 1].position).magnitude;
			Assert.Equal(i, nodes[i].index);
			Assert.InRange(step, 0.5f, 6f);
			Assert.Equal(nodes[i - 1].distanceFromStart + step, nodes[i].distanceFromStart, 3);
		}
		// Ten 40-long straights up to (0, 0, 400), the right turn to (25, 0, 440) facing +x, and ten
		// more straights toward (425, 0, 440).
		RoadNode last = nodes[nodes.Count - 1];
		Assert.InRange(last.position.x, 415f, 425f);
		Assert.InRange(last.position.z, 439.5f, 440.5f);
		Assert.True(Vector3.Dot(last.direction, Vector3.right) > 0.99f);
	}

	[Fact]
	public void AMissionsStagesRaiseItsStartAndEndOnce()
	{
		Mission mission = RaceOn(1);
		Assert.True(mission.IsMissionInitialized);
		Assert.Same(mission, UnityEngine.Object.FindObjectOfType<MissionEndZone>().CorrespondingMission);
		Assert.Equal(1, missionStarts);
		Assert.True(Mission.IsMissionActuated);

		// Once the start's slow-down is over, its clock runs with the game's.
		Boot.Run(0.5f);
		float time = mission.MissionTime;
		Boot.Run(1f);
		Assert.Equal(time + 1f, mission.MissionTime, 2);

		mission.DEBUG_ForceMissionWin();
		mission.FailMission();
		Assert.Equal(new[] { true }, missionEndings);
		Assert.True(mission.IsMissionWin);
		time = mission.MissionTime;
		Boot.Run(0.5f);
		Assert.Equal(time, mission.MissionTime, 3);

		// Tearing down an actuated mission deactuates it first.
		Assert.True(mission.TeardownMission());
		Assert.False(mission.IsMissionInitialized);
		Assert.False(Mission.IsMissionActuated);
	}

	[Fact]
	public void AQuickRacePlaysItsMissionsInOrderAndWinningTheLastCompletesIt()
	{
		// Past the store tutorial, so the results screen offers the map.
		SavedDataManager.playerSave.tutorialStoreViewed = true;
		// Picked on the level map, mission 5 starts the sequence of 5 and 6.
		Mission firstRun = RaceOn(5);
		RRGameMode_QuickRace quickRace = Assert.IsType<RRGameMode_QuickRace>(GameMode.Current);
		Assert.Equal(RRScene.Game, quickRace.TargetScene);
		Assert.Equal(GameMode.Status.InProgress, quickRace.PlaythroughStatus);

		// A restart plays the same mission in a reloaded scene.
		quickRace.RestartMission();
		Assert.True(RaceDriver.StartFromStore(10f));
		Assert.True(quickRace.IsRestartedMission);
		Assert.NotSame(firstRun, quickRace.CurrentMission);
		Assert.Equal(5, quickRace.CurrentMission.ID);

		// A win shows the results; hiding them (as next does) loads the next mission.
		QuickRaceResultsMenu resultsMenu = GUIManager.QuickRaceResultsMenu;
		quickRace.CurrentMission.DEBUG_ForceMissionWin();
		Boot.Run(3f);
		Assert.Same(resultsMenu, GUIMenu.CurrentMenu);
		Assert.Equal(GameMode.Status.InProgress, quickRace.PlaythroughStatus);
		resultsMenu.HideGUIPopup();
		Assert.True(RaceDriver.StartFromStore(10f));
		Assert.Equal(1, quickRace.CurrentLevelIndex);
		Assert.Equal(6, quickRace.CurrentMission.ID);

		// Winning the last mission completes the playthrough; leaving the results ends it.
		quickRace.CurrentMission.DEBUG_ForceMissionWin();
		Boot.Run(3f);
		Assert.Equal(GameMode.Status.Completed, quickRace.PlaythroughStatus);
		Assert.Equal(new[] { true, true }, missionEndings);
		GUIInputManager.SystemSelection.Press(Get<GUIInteractable>(resultsMenu, "mapButton"), true, true);
		Boot.Run(5f);
		Assert.Null(GameMode.Current);
		Assert.True(RRScene.MainMenu.IsCurrent());
	}
}
