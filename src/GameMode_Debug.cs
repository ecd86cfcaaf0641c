/*
 * Plays a single mission, the forced one or a random pick, in the current scene, and loops back to
 * the same setup after every death, failure or win. Playthrough setup creates a debug player and a
 * one-level record for the scene that is current at that moment. Each scene initialization chooses
 * the mission and, three frames later, enters mission selection. That step first gets into a
 * playable scene, loading a random gameplay scene from Garage or Empty or reloading one that
 * already hosted a mission, and calls itself back after each load. Once in a playable scene it
 * starts gameplay. RestartMission ends the mission with EnterMissionSelection as the callback, so
 * the cycle starts again.
 */
using DG.Tweening;
using BradaNo.Tools;
using SGF;
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class GameMode_Debug : GameMode
{
	private const string unavailableTextString = "This is a DEBUG game mode.";
	/// <summary>
	/// Built once per playthrough from the scene that is current during initialization; TargetScene
	/// reports its scene, or Unknown before then.
	/// </summary>
	private Level currentLevel;
	protected RRPlayer player;

	public override RRScene TargetScene
	{
		get
		{
			if (currentLevel != null)
				return currentLevel.Scene;
			else return RRScene.Unknown;
		}
	}

	public override bool IsNextLevelPreloaded
	{
		get
		{
			return false;
		}
	}

	public override bool IsFirstMissionOfPlaythrough
	{
		get
		{
			return true;
		}
	}

	public override Status PlaythroughStatus
	{
		get
		{
			return Status.InProgress;
		}
	}

	public override RRPlayer Player
	{
		get
		{
			return player;
		}
	}

	private GameModeDataContainer.GameModeData gameData;

	public override Type GameType
	{
		get
		{
			return Type.Debug;
		}
	}

	public override GameModeDataContainer.GameModeData GameData
	{
		get
		{
			return gameData;
		}
	}

	public override int NumberOfLevels
	{
		get
		{
			return 1;
		}
	}

	private void EnterMissionSelection()
	{
        Manager<Overseer>.Instance.SwitchFromGameplayModeToGuiMode();
		Manager<Overseer>.Instance.SetPauseState(true);

		// Missions are not started in Garage or Empty; a random gameplay scene is loaded and this
		// method runs again once it has loaded.
		if (SceneExtensions.IsCurrent(RRScene.Garage) || SceneExtensions.IsCurrent(RRScene.Empty))
		{
			Debuger.LogWarning("Debug game mode is picking a random scene because you're in the Garage or Empty scene.");
			var desiredScene = SceneExtensions.GameplayScenes.Random();
			Manager<Overseer>.Instance.GoToSceneSync(desiredScene, LoadingScreen.HintType.Random, false, EnterMissionSelection);
		}
		else
		{
			bool previousMissionInThisScene = Manager<Overseer>.Instance.HasAMissionBeenLoadedInThisScene;

			// A scene that has already had a mission loaded is reloaded first, and this method
			// re-checks after the load before gameplay starts.
			if (previousMissionInThisScene)
			{
				string currentScene = SceneExtensions.GetCurrentName();
				Manager<Overseer>.Instance.GoToSceneSync(currentScene, onSceneLoaded: EnterMissionSelection);
			}
			else EnterGameplayFromMissionSelect();
		}
	}

	/// <summary>
	/// Undoes the entry steps of EnterMissionSelection: pause off, GUI mode to gameplay mode, then
	/// gameplay is actuated.
	/// </summary>
	private void EnterGameplayFromMissionSelect()
	{
		GUIManager.GUICamera.StopBlurringGameView();
		Manager<Overseer>.Instance.SetPauseState(false);
		Manager<Overseer>.Instance.SwitchFromGUIModeToGameplayMode();
		Manager<Overseer>.Instance.ActuateForGameplay();
	}

	protected override bool AttemptToInitializeForPlaythrough_GameMode()
	{
		if (base.AttemptToInitializeForPlaythrough_GameMode() == false)
			return false;

		gameData = Manager<Overseer>.Instance.GameModeData.DebugData;

		var playerActorPrefab = Manager<Overseer>.Instance.GeneralData.PlayerActorPrefab;

		// The player field is filled through the ref argument.
		CreateDebugPlayer(playerActorPrefab, ref player);
		currentLevel = new Level(SceneExtensions.GetCurrent(), Mission.Group.NULL);
		CurrentLevelIndex = 0;

		return true;
	}

	protected override bool AttemptToTeardownForPlaythrough_GameMode()
	{
		if (base.AttemptToTeardownForPlaythrough_GameMode() == false)
			return false;

		player.TeardownPlayer();
		player = null;

		return true;
	}

	protected override bool AttemptToInitializeForScene_GameMode()
	{
		// The base result is not checked here; only a missing mission makes this method return
		// false.
		base.AttemptToInitializeForScene_GameMode();

		// A forced mission on the scene manager takes priority over a random pick from all of its
		// mission groups.
		if (Manager<SceneManager>.Instance.DEBUG_forcedMission)
			CurrentMission = Manager<SceneManager>.Instance.DEBUG_forcedMission;
		else
		{
			var possibleMissions = Manager<SceneManager>.Instance.MissionGroups.AllMissions;
			CurrentMission = possibleMissions.ToList().Random();
		}

		if (CurrentMission == null)
		{
			Debuger.LogError("Unable to find a mission to play in this scene.");
			return false;
		}

		// Gameplay entry is deferred by three frames instead of running inside scene
		// initialization. A restart's reload enters it through its own callback instead.
		if (!IsRestartedMission)
			MonoBehaviourProxy.ExecuteActionAfterFrames(3, EnterMissionSelection);

		return true;
	}

	#region Debug Finishing Controls

	public override void RestartMission()
	{
		// Set before the mission ends so the next scene initialization skips its deferred entry.
		IsRestartedMission = true;
		EndMissionWithDelay(EnterMissionSelection);
	}

	public override void PlayerDied(RRPlayer player)
	{
		base.PlayerDied(player);

		// The parameter shadows the field, so this.player is the mode's own player; it is only
		// resurrected and restarted once it is actually dead.
		if (this.player.health.isAlive == false)
		{
			this.player.Resurrect();
			RestartMission();
		}
	}

	protected override void MissionFailed()
	{
		base.MissionFailed();

		RestartMission();
	}

	/// <summary>
	/// Wins and failures are handled the same way, by replaying through RestartMission.
	/// </summary>
	protected override void MissionWon()
	{
		base.MissionWon();

		RestartMission();
	}

	#endregion

	public override void PlayerQuit()
	{
	}

	public override void AddPlayer(RRPlayer player)
	{
		throw new NotImplementedException();
	}

	public override void RemovePlayer(RRPlayer player)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Writes three lines: the mode name, the target scene and the current mission's name.
	/// </summary>
	public override void AppendLevelInfo(StringBuilder stringBuilder)
	{
		stringBuilder.AppendLine("Game Mode: Debug");
		stringBuilder.AppendLine("Scene: " + TargetScene.GetName());
		stringBuilder.AppendLine("Mission: " + CurrentMission.Name);
	}
}
