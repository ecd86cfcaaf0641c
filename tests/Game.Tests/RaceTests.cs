using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using UnityEngine;
using Xunit;
using static Host.Loader;

/// <summary>
/// The race: roads built from segments, a mission's stages and events, and the quick race's
/// mission sequence.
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
	}

	public void Dispose()
	{
		Mission.MissionStartingAction -= OnMissionStarting;
		Mission.MissionEndingAction -= OnMissionEnding;
		Engine.ResetWorld();
	}

	private void OnMissionStarting() { missionStarts++; }
	private void OnMissionEnding(bool didWin) { missionEndings.Add(didWin); }

	private static Transform Point(GameObject parent, string name, Vector3 localPosition, float yaw = 0f)
	{
		Transform point = new GameObject(name).transform;
		point.SetParent(parent.transform, false);
		point.localPosition = localPosition;
		point.localRotation = Quaternion.Euler(0f, yaw, 0f);
		return point;
	}

	/// <summary>
	/// A road segment prefab whose road runs through the given marks and ends at the last one,
	/// facing endYaw.
	/// </summary>
	private static GameObject SegmentPrefab(string name, float endYaw, params Vector3[] marks)
	{
		GameObject prefab = new GameObject(name);
		Engine.MakePrefab(prefab);
		RoadSegement segment = prefab.AddComponent<RoadSegement>();
		segment.startLocation = Point(prefab, "Start", Vector3.zero);
		segment.markPoints = new List<Transform>();
		for (int i = 0; i < marks.Length; i++)
		{
			segment.markPoints.Add(Point(prefab, "Mark" + i, marks[i]));
		}
		segment.endLocation = Point(prefab, "End", marks[marks.Length - 1], endYaw);
		return prefab;
	}

	private static RoadManager NewRoadManager(GameObject owner, RoadSequence namedSequence)
	{
		RoadSegementDataContainer segments = ScriptableObject.CreateInstance<RoadSegementDataContainer>();
		segments.DesertSegement = new List<GameObject>
		{
			SegmentPrefab("Straight", 0f, new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, 40f)),
			SegmentPrefab("Right Turn", 90f, new Vector3(0f, 0f, 20f), new Vector3(10f, 0f, 35f), new Vector3(25f, 0f, 40f)),
		};
		RoadSequencesDataContainer sequences = ScriptableObject.CreateInstance<RoadSequencesDataContainer>();
		sequences.desertRoadSequenceList.Add(namedSequence);

		RoadManager roadManager = owner.AddComponent<RoadManager>();
		Set(roadManager, "roadSegementData", segments);
		Set(roadManager, "roadSequencesData", sequences);
		return roadManager;
	}

	[Fact]
	public void TheRoadManagerJoinsTheSegmentsOfTheMissionsRoadIntoOneRoad()
	{
		GameObject level = new GameObject("Scene Manager");
		SceneManager sceneManager = level.AddComponent<SceneManager>();
		sceneManager.mainRoad = new RoadData();
		RoadSequence straightTurnStraight = new RoadSequence { roadName = "Dunes", roadMapType = RoadMapType.Desert, lightType = RoadLightType.Day, roadSequence = new[] { 0, 1, 0 } };
		sceneManager.roadManager = NewRoadManager(level, straightTurnStraight);

		Mission mission = new GameObject("Mission").AddComponent<Mission>();
		// The mission names its road; the entries come from the sequences data.
		mission.roadSequenceReference = new RoadSequence { roadName = "Dunes", roadMapType = RoadMapType.Desert, lightType = RoadLightType.Day };

		Assert.True(sceneManager.GenerateAllRoadNodes(mission));

		List<RoadNode> nodes = sceneManager.roadManager.nodes;
		Assert.Same(straightTurnStraight, sceneManager.roadManager.currentSelectedRoadSequence);
		Assert.Equal(nodes.Count, sceneManager.mainRoad.nodes.Length);
		Assert.True(nodes.Count > 20);
		Assert.True(nodes[0].position.magnitude < 0.001f);
		for (int i = 1; i < nodes.Count; i++)
		{
			float step = (nodes[i].position - nodes[i - 1].position).magnitude;
			Assert.Equal(i, nodes[i].index);
			Assert.InRange(step, 0.5f, 6f);
			Assert.Equal(nodes[i - 1].distanceFromStart + step, nodes[i].distanceFromStart, 3);
		}
		// The turn starts where the first straight ends, at (0, 0, 40), and ends at (25, 0, 80)
		// facing +x; the last straight runs from there toward (65, 0, 80).
		RoadNode last = nodes[nodes.Count - 1];
		Assert.InRange(last.position.x, 55f, 65f);
		Assert.InRange(last.position.z, 79.5f, 80.5f);
		Assert.True(Vector3.Dot(last.direction, Vector3.right) > 0.99f);
	}

	[Fact]
	public void AMissionsStagesRaiseItsStartAndEndOnce()
	{
		GameObject missionObject = new GameObject("Mission");
		Mission mission = missionObject.AddComponent<Mission>();
		GameObject endZoneObject = new GameObject("End Zone");
		endZoneObject.transform.SetParent(missionObject.transform, false);
		MissionEndZone endZone = endZoneObject.AddComponent<MissionEndZone>();

		Assert.True(mission.InitializeMission());
		Assert.Same(mission, endZone.CorrespondingMission);
		Assert.Equal(0, missionStarts);

		Assert.True(mission.ActuateMission());
		Assert.Equal(1, missionStarts);
		Assert.True(Mission.IsMissionActuated);

		Engine.Frame(0.5f);
		Engine.Frame(0.5f);
		Assert.Equal(1f, mission.MissionTime, 3);

		mission.DEBUG_ForceMissionWin();
		mission.FailMission();
		Engine.Frame(0.5f);
		Assert.Equal(new[] { true }, missionEndings);
		Assert.True(mission.IsMissionWin);
		Assert.Equal(1f, mission.MissionTime, 3);

		// Tearing down an actuated mission deactuates it first.
		Assert.True(mission.TeardownMission());
		Assert.False(mission.IsMissionInitialized);
		Assert.False(Mission.IsMissionActuated);
	}

	[Fact]
	public void KillingEnoughTakedownTargetsWinsAKillMission()
	{
		KillEnemiesBeforeTheyEscapeMission mission = new GameObject("Kill Mission").AddComponent<KillEnemiesBeforeTheyEscapeMission>();
		Set(mission, "takedownsToWin", 2);
		mission.ActuateMission();

		mission.TakeDownTargetDiedEvent();
		Assert.Empty(missionEndings);

		mission.TakeDownTargetDiedEvent();
		Assert.Equal(new[] { true }, missionEndings);
		Assert.Equal(Mission.TypeOfMission.Takedown, mission.MissionType);

		mission.TeardownMission();
	}

	/// <summary>
	/// The Game scene of the quick race test: the scene manager with quick race missions 2 and 3
	/// (race missions on a one-segment desert road) and a camera rig.
	/// </summary>
	private static void BuildRaceScene()
	{
		GameObject level = new GameObject("Level");
		level.SetActive(false);
		SceneManager sceneManager = level.AddComponent<SceneManager>();
		sceneManager.mainRoad = new RoadData();
		RoadSequence road = new RoadSequence { roadName = "Dunes", roadMapType = RoadMapType.Desert, lightType = RoadLightType.Day, roadSequence = new[] { 0 } };
		sceneManager.roadManager = NewRoadManager(level, road);
		sceneManager.skyboxManager = level.AddComponent<SkyboxManager>();

		SceneManager.MissionGroupsContainer groups = new SceneManager.MissionGroupsContainer();
		foreach (string group in new[] { "groupA", "groupB", "groupC", "groupD", "groupE", "groupF", "groupQuickRace" })
		{
			Set(groups, group, new SceneManager.MissionGroupsContainer.MissionGroup());
		}
		List<Mission> quickRaceMissions = Get<List<Mission>>(groups[Mission.Group.QuickRace], "missions");
		foreach (int id in new[] { 2, 3 })
		{
			RaceMission mission = new GameObject("Mission " + id).AddComponent<RaceMission>();
			mission.transform.SetParent(level.transform, false);
			Set(mission, "id", id);
			mission.roadSequenceReference = road;
			quickRaceMissions.Add(mission);
		}
		Set(sceneManager, "missionGroups", groups);

		RRCameraManager cameraManager = level.AddComponent<RRCameraManager>();
		RRCamera raceCamera = new GameObject("Race Camera").AddComponent<RRCamera>();
		raceCamera.gameObject.AddComponent<Camera>();
		Set(cameraManager, "sceneCameraEntries", new List<RRCameraManager.SceneCameraEntry> { new RRCameraManager.SceneCameraEntry { camera = raceCamera } });
		level.SetActive(true);
		// The scene has no sky, and so no sky to set up.
		sceneManager.skyboxManager.IsInitializeForGameplay = true;
	}

	private static void PressStart()
	{
		Assert.Same(GUIManager.StoreMenu, GUIMenu.CurrentMenu);
		GUIInputManager.SystemSelection.Press(Get<GUIInteractable>(GUIManager.StoreMenu, "startButton"), true, true);
		Host.Boot.Run(1f);
		Assert.True(Mission.IsMissionActuated);
	}

	[Fact]
	public void AQuickRacePlaysItsMissionsInOrderAndWinningTheLastCompletesIt()
	{
		string dataFolder = Path.Combine(Path.GetTempPath(), "RaceTests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable(Host.Boot.DataPathVariable, dataFolder);
		Action<string> sceneLoader = Engine.SceneLoader;
		try
		{
			Host.Boot.Setup();
			Action<string> hostScenes = Engine.SceneLoader;
			Engine.SceneLoader = scene => { if (scene == RRScene.Game.GetName()) BuildRaceScene(); else hostScenes(scene); };
			Host.Boot.Run(5f);
			// What the host's data and menus leave out and a level needs: the popup number prefab,
			// and the results screen's rows.
			GameObject popupPrefab = new GameObject("Popup Number");
			Engine.MakePrefab(popupPrefab);
			PopupNumberCanvas popupNumber = popupPrefab.AddComponent<PopupNumberCanvas>();
			WireAll(popupNumber, popupNumber);
			Set(Manager<Overseer>.Instance.GeneralData, "popupNumberPrefab", popupNumber);
			QuickRaceResultsMenu resultsMenu = GUIManager.QuickRaceResultsMenu;
			WireAll(resultsMenu, resultsMenu);
			Wire(resultsMenu, "animationList_NormalMode[3]");
			// Past the store tutorial, so the results screen offers the map.
			SavedDataManager.playerSave.tutorialStoreViewed = true;

			// As the garage's ready does, then the level map with mission 2 picked and its scene loaded.
			GameMode.SetCurrentGameMode(GameMode.Type.QuickRace);
			Manager<Overseer>.Instance.InitializeForPlaythrough();
			RRGameMode_QuickRace quickRace = (RRGameMode_QuickRace)GameMode.Current;
			ReadOnlyCollection<MissionReference> quickRaceMissions = Manager<Overseer>.Instance.GeneralData.QuickRaceMissions;
			quickRace.SetMissionSequence(new[] { quickRaceMissions[1], quickRaceMissions[2] });
			Assert.Equal(RRScene.Game, quickRace.TargetScene);
			Assert.Equal(GameMode.Status.InProgress, quickRace.PlaythroughStatus);
			Manager<Overseer>.Instance.GoToSceneSync(quickRace.TargetScene, LoadingScreen.HintType.Random, true);
			Host.Boot.Run(3f);

			Mission firstRun = quickRace.CurrentMission;
			Assert.Equal(2, firstRun.ID);
			PressStart();

			// A restart plays the same mission in a reloaded scene.
			quickRace.RestartMission();
			Host.Boot.Run(3f);
			Assert.True(quickRace.IsRestartedMission);
			Assert.NotSame(firstRun, quickRace.CurrentMission);
			Assert.Equal(2, quickRace.CurrentMission.ID);
			PressStart();

			// A win shows the results; hiding them (as next does) loads the next mission.
			quickRace.CurrentMission.DEBUG_ForceMissionWin();
			Host.Boot.Run(3f);
			Assert.Same(resultsMenu, GUIMenu.CurrentMenu);
			Assert.Equal(GameMode.Status.InProgress, quickRace.PlaythroughStatus);
			resultsMenu.HideGUIPopup();
			Host.Boot.Run(3f);
			Assert.Equal(1, quickRace.CurrentLevelIndex);
			Assert.Equal(3, quickRace.CurrentMission.ID);
			PressStart();

			// Winning the last mission completes the playthrough; leaving the results ends it.
			quickRace.CurrentMission.DEBUG_ForceMissionWin();
			Host.Boot.Run(3f);
			Assert.Equal(GameMode.Status.Completed, quickRace.PlaythroughStatus);
			Assert.Equal(new[] { true, true }, missionEndings);
			GUIInputManager.SystemSelection.Press(Get<GUIInteractable>(resultsMenu, "mapButton"), true, true);
			Host.Boot.Run(5f);
			Assert.Null(GameMode.Current);
			Assert.True(RRScene.MainMenu.IsCurrent());
		}
		finally
		{
			Engine.ResetWorld();
			Engine.SceneLoader = sceneLoader;
			if (Directory.Exists(dataFolder))
			{
				Directory.Delete(dataFolder, true);
			}
		}
	}
}
