using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using BradaNo.Tools;
using SGF;

/// <summary>
/// Quick race: on the level map the player picks a mission, and that mission and the ones after it
/// in the quick race list are played in order. Each level's scene is loaded with gameplay init;
/// once it is up the pre-race store is shown, and closing it starts the race. When a mission ends
/// the results screen offers the next mission, a retry, the map (which ends the playthrough) or
/// the main menu (PlayerQuit). Winning the last mission of the sequence completes the playthrough.
/// </summary>
public class RRGameMode_QuickRace : GameMode
{
	private MissionReference[] missionSequence = new MissionReference[0];
	private RRPlayer player;
	private GameModeDataContainer.GameModeData gameData;
	private Coroutine missionStartCoroutine;

	/// <summary>
	/// Where the playthrough stands. The results screen sets Completed when the player leaves for
	/// the map.
	/// </summary>
	public Status playthroughStatus = Status.None;

	#region GameMode

	public override RRScene TargetScene
	{
		get
		{
			MissionReference missionReference = CurrentMissionReference;
			return missionReference != null ? missionReference.Scene : RRScene.Unknown;
		}
	}

	public override bool IsNextLevelPreloaded
	{
		get { return false; }
	}

	public override bool IsFirstMissionOfPlaythrough
	{
		get { return CurrentLevelIndex == 0; }
	}

	public override Status PlaythroughStatus
	{
		get { return playthroughStatus; }
	}

	public override RRPlayer Player
	{
		get { return player; }
	}

	public override Type GameType
	{
		get { return Type.QuickRace; }
	}

	public override GameModeDataContainer.GameModeData GameData
	{
		get { return gameData; }
	}

	public override int NumberOfLevels
	{
		get { return missionSequence.Length; }
	}

	#endregion

	/// <summary>
	/// The reference of the mission at CurrentLevelIndex, or null past the end of the sequence.
	/// </summary>
	public MissionReference CurrentMissionReference
	{
		get
		{
			if (CurrentLevelIndex < 0 || CurrentLevelIndex >= missionSequence.Length)
			{
				return null;
			}
			return missionSequence[CurrentLevelIndex];
		}
	}

	/// <summary>
	/// Sets the missions to play, in order, and goes back to the first of them. The caller loads
	/// the first level's scene (TargetScene) with gameplay init.
	/// </summary>
	public void SetMissionSequence(MissionReference[] missions)
	{
		missionSequence = missions != null ? (MissionReference[])missions.Clone() : new MissionReference[0];
		CurrentLevelIndex = 0;
		IsRestartedMission = false;
		playthroughStatus = Status.InProgress;

		Debuger.Log(string.Format("Quick race sequence of {0} missions, starting with '{1}'.", missionSequence.Length, missionSequence.Length > 0 ? missionSequence[0].Name : "none"));
	}

	#region Stages

	protected override bool AttemptToInitializeForPlaythrough_GameMode()
	{
		if (!base.AttemptToInitializeForPlaythrough_GameMode())
		{
			return false;
		}

		gameData = Manager<Overseer>.Instance.GameModeData.QuickRaceData;
		playthroughStatus = Status.InProgress;

		// A level scene opened directly (no level map) plays its own quick race missions with the
		// default bike and rider.
		if (missionSequence.Length == 0 && !SceneExtensions.IsMenu(SceneExtensions.GetCurrent()) && Manager<SceneManager>.Instance != null)
		{
			IsPlayingFromRandomScene = true;
			SceneManager sceneManager = Manager<SceneManager>.Instance;
			sceneManager.MissionGroups.RemoveNullEntries();
			List<MissionReference> sceneMissions = new List<MissionReference>();
			foreach (Mission mission in sceneManager.MissionGroups[Mission.Group.QuickRace].Missions)
			{
				sceneMissions.Add(sceneManager.MissionToReference(mission));
			}
			SetMissionSequence(sceneMissions.ToArray());

			if (player == null)
			{
				CreateDebugPlayer(Manager<Overseer>.Instance.GeneralData.PlayerActorPrefab, ref player);
			}
		}

		return true;
	}

	protected override bool AttemptToTeardownForPlaythrough_GameMode()
	{
		if (!base.AttemptToTeardownForPlaythrough_GameMode())
		{
			return false;
		}

		StopMissionStart();
		if (player != null)
		{
			player.TeardownPlayer();
			player = null;
		}
		return true;
	}

	/// <summary>
	/// In a level scene the mission of the current level is looked up by its ID and played at the
	/// difficulty the player's progress on it has reached.
	/// </summary>
	protected override bool AttemptToInitializeForScene_GameMode()
	{
		if (!base.AttemptToInitializeForScene_GameMode())
		{
			return false;
		}

		if (SceneExtensions.IsMenu(SceneExtensions.GetCurrent()))
		{
			CurrentMission = null;
			return true;
		}

		MissionReference missionReference = CurrentMissionReference;
		if (missionReference == null)
		{
			Debuger.LogError("Quick race has no mission to play in this scene. Was a mission sequence set?");
			return false;
		}

		SceneManager sceneManager = Manager<SceneManager>.Instance;
		// The scene's own init drops missing missions later; the lookup reads every mission's ID.
		sceneManager.MissionGroups.RemoveNullEntries();
		Mission mission = sceneManager.ReferenceToMission(missionReference);
		if (mission == null)
		{
			Debuger.LogError(string.Format("Unable to find mission {0} '{1}' in scene '{2}'.", missionReference.MissionID, missionReference.Name, SceneExtensions.GetCurrentName()));
			return false;
		}

		if (!(mission is EndlessMission) && SavedDataManager.playerSave != null)
		{
			mission.missionDifficulty = SavedDataManager.playerSave.GetMissionDifficultyByMissionName(mission.ID);
		}
		CurrentMission = mission;
		return true;
	}

	/// <summary>
	/// Once the level is built, the race waits for the loading screen to go, then for the pre-race
	/// store.
	/// </summary>
	protected override bool AttemptToInitializeForGameplay_GameMode()
	{
		if (!base.AttemptToInitializeForGameplay_GameMode())
		{
			return false;
		}

		if (CurrentMission != null)
		{
			StopMissionStart();
			missionStartCoroutine = MonoBehaviourProxy.Execute(StartMissionWhenLoaded(CurrentMission));
		}
		return true;
	}

	protected override bool AttemptToTeardownForGameplay_GameMode()
	{
		StopMissionStart();
		return base.AttemptToTeardownForGameplay_GameMode();
	}

	#endregion

	#region Mission Start

	private IEnumerator StartMissionWhenLoaded(Mission mission)
	{
		yield return null;
		while (Manager<GUIManager>.Instance != null && GUIMenu.CurrentMenu == GUIManager.LoadingScreen)
		{
			yield return null;
		}
		missionStartCoroutine = null;

		// The level may have been left while the loading screen was up.
		if (CurrentMission != mission || !IsGameModeInitializedForGameplay || IsGameModeActuatedForGameplay)
		{
			yield break;
		}
		EnterPreRaceStore();
	}

	private void EnterPreRaceStore()
	{
		if (Manager<GUIManager>.Instance == null)
		{
			StartRace();
			return;
		}

		Manager<Overseer>.Instance.SwitchFromGameplayModeToGuiMode();
		Manager<Overseer>.Instance.SetPauseState(true);
		GUIManager.StoreMenu.Show(StartRace);
	}

	private void StartRace()
	{
		if (Manager<GUIManager>.Instance != null)
		{
			GUIManager.GUICamera.StopBlurringGameView();
		}
		Manager<Overseer>.Instance.SetPauseState(false);
		Manager<Overseer>.Instance.SwitchFromGUIModeToGameplayMode();
		Manager<Overseer>.Instance.ActuateForGameplay();
	}

	private void StopMissionStart()
	{
		if (missionStartCoroutine != null)
		{
			MonoBehaviourProxy.HaltCoroutine(missionStartCoroutine);
			missionStartCoroutine = null;
		}
	}

	/// <summary>
	/// Loads the current level's scene with gameplay init; the mission then starts as above.
	/// </summary>
	private void LoadCurrentLevel()
	{
		MissionReference missionReference = CurrentMissionReference;
		if (missionReference == null)
		{
			Debuger.LogError("Quick race has no mission at level " + CurrentLevelIndex);
			return;
		}
		Manager<Overseer>.Instance.GoToSceneSync(missionReference.Scene, LoadingScreen.HintType.Random, true);
	}

	#endregion

	#region Mission End

	public override void RestartMission()
	{
		IsRestartedMission = true;
		playthroughStatus = Status.InProgress;
		LoadCurrentLevel();
	}

	/// <summary>
	/// Moves on to the next mission of the sequence; past the last one the playthrough is over.
	/// </summary>
	public void ContinueMissionSequence()
	{
		if (playthroughStatus == Status.Completed || CurrentLevelIndex >= missionSequence.Length - 1)
		{
			playthroughStatus = Status.Completed;
			End(CurrentMission != null ? CurrentMission.IsMissionWin : (bool?)null);
			return;
		}

		CurrentLevelIndex++;
		IsRestartedMission = false;
		playthroughStatus = Status.InProgress;
		LoadCurrentLevel();
	}

	protected override void MissionWon()
	{
		base.MissionWon();

		// Winning the last mission of the sequence completes the playthrough.
		if (CurrentLevelIndex >= missionSequence.Length - 1)
		{
			playthroughStatus = Status.Completed;
		}
		PlayMissionEndSound(Manager<Overseer>.Instance != null ? Manager<Overseer>.Instance.missionWinSound : null);
		ShowResultsAfterDelay();
	}

	protected override void MissionFailed()
	{
		base.MissionFailed();

		PlayMissionEndSound(Manager<Overseer>.Instance != null ? Manager<Overseer>.Instance.missionFailSound1 : null);
		ShowResultsAfterDelay();
	}

	/// <summary>
	/// A player who has died fails the mission.
	/// </summary>
	public override void PlayerDied(RRPlayer player)
	{
		base.PlayerDied(player);

		if (player != null && player.health != null && !player.health.isAlive && CurrentMission != null)
		{
			playthroughStatus = Status.FailedDied;
			CurrentMission.FailMission();
		}
	}

	/// <summary>
	/// Leaves the quick race for the main menu.
	/// </summary>
	public override void PlayerQuit()
	{
		End(null);
	}

	private void ShowResultsAfterDelay()
	{
		if (player != null)
		{
			EndMissionWithDelay(ShowResults);
		}
		else
		{
			ShowResults();
		}
	}

	/// <summary>
	/// The results screen's next and map buttons hide it and land in ContinueMissionSequence; retry
	/// and menu hide it without that.
	/// </summary>
	private void ShowResults()
	{
		if (Manager<GUIManager>.Instance == null)
		{
			ContinueMissionSequence();
			return;
		}
		Manager<Overseer>.Instance.SwitchFromGameplayModeToGuiMode();
		// Paused behind the results, as behind the pre-race store: the race's start or leaving (End) unpauses.
		Manager<Overseer>.Instance.SetPauseState(true);
		GUIManager.QuickRaceResultsMenu.Show(ContinueMissionSequence);
	}

	private static void PlayMissionEndSound(AudioSource sound)
	{
		if (sound != null && SavedDataManager.Settings != null && SavedDataManager.Settings.sfxON)
		{
			sound.Play();
		}
	}

	#endregion

	#region Players

	/// <summary>
	/// The player chosen in the garage joins the playthrough. Without starting weapons it gets its
	/// rider's weapon and the weapon in use, as saved.
	/// </summary>
	public override void AddPlayer(RRPlayer player)
	{
		if (player == null)
		{
			return;
		}
		if (this.player != null && this.player != player)
		{
			RemovePlayer(this.player);
		}

		if (player.startingWeaponList == null)
		{
			player.startingWeaponList = StartingWeaponsFor(player);
		}
		player.InitializePlayer(Manager<Overseer>.Instance.GeneralData.PlayerActorPrefab);
		this.player = player;
	}

	public override void RemovePlayer(RRPlayer player)
	{
		if (player == null || player != this.player)
		{
			return;
		}
		player.TeardownPlayer();
		this.player = null;
	}

	private static List<WeaponBase> StartingWeaponsFor(RRPlayer player)
	{
		List<WeaponBase> weapons = new List<WeaponBase>();
		GarageDataContainer garageData = Manager<Overseer>.Instance.GarageData;
		for (int i = 0; i < garageData.SelectableRiders.Count; i++)
		{
			if (garageData.SelectableRiders[i].RiderPrefab == player.riderPrefab && garageData.SelectableRiders[i].WeaponPrefab != null)
			{
				weapons.Add(garageData.SelectableRiders[i].WeaponPrefab);
				break;
			}
		}
		if (SavedDataManager.playerSave != null)
		{
			int weaponIndex = garageData.GetWeaponIndexByName(SavedDataManager.playerSave.usedWeapon);
			if (weaponIndex >= 0)
			{
				weapons.Add(garageData.SelectableWeapons[weaponIndex].WeaponPrefab);
			}
		}
		return weapons;
	}

	#endregion

	public override void AppendLevelInfo(StringBuilder stringBuilder)
	{
		stringBuilder.AppendLine("Game Mode: Quick Race");
		stringBuilder.AppendLine(string.Format("Level: {0} of {1}", CurrentLevelIndex + 1, missionSequence.Length));
		stringBuilder.AppendLine("Scene: " + TargetScene.GetName());
		stringBuilder.AppendLine("Mission: " + (CurrentMission != null ? CurrentMission.Name : "none"));
	}
}
