using System.Collections;
using System.Text;
using UnityEngine;
using BradaNo.Tools;
using SGF;

public abstract class GameMode : PlaythroughInitializeBase {

	protected const float DelayBeforePostMissionBlur = 1.0f;
	protected const float DefaultPostMissionDelay = 1.0f;
	
	public int DEBUGBikeIndex = 0;
	public int DEBUGRiderIndex = 0;
	
	public bool ForceReturnToMainMenu = false;
	
	bool hasEndingEventBeenRaised = false;
	bool hasFailedEventBeenRaised = false;
	bool hasWonEventBeenRaised = false;

	AnimatedFloat timeScaleAnimatedFloat;

	public static event System.Action GameModeBeginningAction;
	public static event System.Action GameModeWonAction;
	public static event System.Action GameModeFailedAction;
	public static event System.Action GameModeEndingAction;
	
	public enum Type : int {
		QuickRace = 0,
		Debug,
		Campaign_Normal,
		Campaign_Plus,
		Campaign_Halloween,
		PerformanceTesting
	}

	public enum Status : int {
		None = 0,
		InProgress,
		Failed,
		Completed,
		FailedDied
	}
	public static GameMode Current { get; protected set; }
	public static bool IsCurrentPlaythroughInitialized {
		get { return Current != null ? Current.IsGameModeInitializedForPlaythrough : false; }
	}

	public virtual int CurrentLevelIndex { get; protected set; }
	public virtual Mission CurrentMission { get; protected set; }
	public virtual bool IsRestartedMission { get; protected set; }
	public RRCamera SceneCamera { get; protected set; }
	public bool IsPlayingFromRandomScene { get; protected set; }

	public abstract RRScene TargetScene { get; }

	public abstract bool IsNextLevelPreloaded { get; }
	public abstract bool IsFirstMissionOfPlaythrough { get; }

	public virtual bool UseSkillTree { get { return GameData.UseSkillTree; } }
	public virtual bool StartWithRandomWeapons { get { return GameData.StartWithRandomWeapons; } }


	public abstract Status PlaythroughStatus { get; }

	public abstract RRPlayer Player { get; }

	public abstract Type GameType { get; }
	public abstract GameModeDataContainer.GameModeData GameData { get; }
	public abstract int NumberOfLevels { get; }

	public abstract void RestartMission();
	public abstract void AddPlayer(RRPlayer player);
	public abstract void RemovePlayer(RRPlayer player);
	public abstract void PlayerQuit();
	public abstract void AppendLevelInfo(StringBuilder stringBuilder);

	public virtual string ToBeContinuedtext {
		get { return GameData.ToBeContinuedText; }
	}
	public virtual System.Collections.ObjectModel.ReadOnlyCollection<GameModeDataContainer.PlaythroughResultType> PlaythroughResultEntry {
		get { return GameData.PlaythroughResultsEntries; }
	}
	
	protected override bool AttemptToInitializeForPlaythrough_GameMode() {
		if(!base.AttemptToInitializeForPlaythrough_GameMode()) {
			return false;
		}

		if (this != Current) {
			return false;
		}

		if (Manager<SceneManager>.Instance == null && !SceneExtensions.IsMenu (SceneExtensions.GetCurrent ())) {
			throw new ActivationException("RRGameMode relies on RRSceneManager to choose a mission.");
		}
		
		Mission.MissionEndingAction += MissionEnding;

		Manager<Overseer>.Instance.GarageData.ReconcileBikeList();

		if (GameModeBeginningAction != null) {
			GameModeBeginningAction();
		}

		ForceReturnToMainMenu = false;
		return true;
	}
	
	protected override bool AttemptToTeardownForPlaythrough_GameMode() {
		if(!base.AttemptToTeardownForPlaythrough_GameMode()) {
			return false;
		}

		Mission.MissionEndingAction -= MissionEnding;

		if (Current == this) {
			Current = null;
		}

		return true;
	}

	protected override bool AttemptToInitializeForScene_GameMode() {
		if (Manager<SceneManager>.Instance == null && !SceneExtensions.IsMenu (SceneExtensions.GetCurrent ())) {
			throw new ActivationException("RRGameMode relies on RRSceneManager to choose a mission.");
		}
		
		return true;
	}

	protected override bool AttemptToTeardownForScene_GameMode() {
		if(!base.AttemptToTeardownForScene_GameMode()) {
			return false;
		}

		SceneCamera = null;

		return true;
	}
	
	protected override bool AttemptToInitializeForGameplay_GameMode() {
		if(!base.AttemptToInitializeForGameplay_GameMode()) {
			return false;
		}


		if (!SceneExtensions.IsMenu (SceneExtensions.GetCurrent ())) {
			SceneCamera = GetCameraForMission ();
            Debuger.Log("todo night object");
		}

		return CurrentMission == null ? true : CurrentMission.InitializeMission();
	}
	
	protected override bool AttemptToTeardownForGameplay_GameMode() {
		if(!base.AttemptToTeardownForGameplay_GameMode()) {
			return false;
		}
		if(CurrentMission != null) {
			CurrentMission.TeardownMission();
		}
		CurrentMission = null;
		
		return true;
	}
	
	protected override bool AttemptToActuateForGameplay_GameMode() {
		return base.AttemptToActuateForGameplay_GameMode() && (CurrentMission == null || CurrentMission.ActuateMission());
	}

	protected override bool AttemptToDeactuateForGameplay_GameMode() {
		return base.AttemptToDeactuateForGameplay_GameMode() && (CurrentMission == null || CurrentMission.DeactuateMission());
	}


	#region Encapsulation
	public static bool SetCurrentGameMode(Type gameType) {
		if (Current != null && Current.IsGameModeInitializedForPlaythrough) {
			Debuger.LogError(string.Format("Unable to intialize new game type '{0}' because '{1}' is already active.", gameType, Current.GameType));
			return false;
		}

		if (Current != null) {
			Current.End();
		}
		
		GameMode playthroughType;

		switch (gameType) {
		case Type.Debug:
		case Type.Campaign_Normal:
			playthroughType = new GameMode_Debug();
			break;
		case Type.QuickRace:
			playthroughType = new RRGameMode_QuickRace();
			break;
		case Type.PerformanceTesting:
			playthroughType = new RRGameMode_PerformanceTesting();
			break;
		default:
			Debuger.LogError(string.Format("Unimplemented {0}: {1}", gameType.GetType(), gameType));
			return false;
		}
		
		Current = playthroughType;
		return true;
	}

	public virtual void PlayerDied(RRPlayer player)
	{
        Debuger.Log("GameMode - Player died");
	}

	#endregion
	
	
	void MissionEnding(bool didWin) {
		if(didWin) {
			MissionWon ();
		}
		else {
			MissionFailed ();
		}
	}

	protected virtual void MissionFailed() {
	}
	protected virtual void MissionWon() {
	}

	public virtual void End(bool? didWin = null, Type? newPlaythroughType = null) {
		EndInternal(didWin);

		if (newPlaythroughType.HasValue) {
			if (SetCurrentGameMode(newPlaythroughType.Value)) {
				Manager<Overseer>.Instance.InitializeForPlaythrough();
			}
			else {
				Manager<Overseer>.Instance.AbortPlaythrough();
			}
		}
		else {
			if (!SceneExtensions.IsCurrent(RRScene.MainMenu)) {
				Manager<Overseer>.Instance.GoToSceneSync (RRScene.MainMenu,LoadingScreen.HintType.Random,false,delegate {

					Manager<Overseer>.Instance.SetPauseState(false,null,0.25f);

				});
			}
		}
	}

	protected virtual void EndInternal(bool? didWin = null) {
        Debuger.Log("Game Mode ending");
        if(IsGameModeInitializedForPlaythrough) {
            if(didWin.HasValue) {
                if(didWin.Value) {
					GameModeWon();
				}
				else {
					GameModeFailed();
				}
			}
			
			GameModeEnding();

			SavedDataManager.SavePlayerDataAsync();
		}
		
		Manager<Overseer>.Instance.DeactuateForGameplay();
		Manager<Overseer>.Instance.TeardownForGameplay();
		Manager<Overseer>.Instance.TeardownForScene();
		Manager<Overseer>.Instance.TeardownForPlaythrough();
	}

	protected virtual RRCamera GetCameraForMission() {
		if (Manager<RRCameraManager>.Instance == null) {
			Debuger.LogError("Unable to find RRCameraManager.");
			return null;
		}

       return RRCameraManager.SceneCameraEntries.Random().camera;

	}



	protected void EndMissionWithDelay(System.Action onDelayComplete) {

        MonoBehaviourProxy.ExecuteAfterDelay(DelayBeforePostMissionBlur, delegate {

			SlowMoAndBlurGameplay();

            MonoBehaviourProxy.ExecuteAfterDelay(DelayBeforePostMissionBlur, delegate {

				Player.Resurrect();

				if(onDelayComplete != null) {
					onDelayComplete();
				}
			});
		});
	}
	

	IEnumerator DelayUntilDialgoueCompletes(System.Action dialogueCompleted) {

		if(dialogueCompleted != null) {
			dialogueCompleted();
		}

		yield break;
	}

	protected void GameModeEnding() {
		if(hasEndingEventBeenRaised) {
			return;
		}

		hasEndingEventBeenRaised = true;
		if(GameModeEndingAction != null) {
			GameModeEndingAction();
		}
	}

	protected void GameModeFailed() {
		if(hasFailedEventBeenRaised) {
			return;
		}

		hasFailedEventBeenRaised = true;
		if(GameModeFailedAction != null) {
			GameModeFailedAction();
		}
	}

	protected void GameModeWon() {
		if(hasWonEventBeenRaised) {
			return;
		}
		
		hasWonEventBeenRaised = true;
		if(GameModeWonAction != null) {
			GameModeWonAction();
		}
	}
	
	protected void SlowMoAndBlurGameplay() {
		Player.rrHUD.FadeInOrOutMainCanvasGroup(false, DelayBeforePostMissionBlur);
		#if !UNITY_EDITOR
		GUIManager.GUICamera.StartBlurringGameView(DelayBeforePostMissionBlur);
		#endif
		
		if(timeScaleAnimatedFloat == null) {

			timeScaleAnimatedFloat= new AnimatedFloat(Time.timeScale,delegate(float t){
				Time.timeScale = t;
			},1.5f);
		}
		timeScaleAnimatedFloat.Value = Time.timeScale;
		timeScaleAnimatedFloat.Target = 0.01f;
	}

	protected void FallbackToDebugGameMode() {
		Debuger.LogWarning("Falling back to debug game type.");
		EndInternal();
		Current = null;
		if (SetCurrentGameMode(GameMode.Type.Debug)) {
			Current.InitializeForPlaythrough_GameMode();
		}
	}

	protected void CreateDebugPlayer(Actor actorPrefab,ref RRPlayer player)
	{
		GarageDataContainer garageData = Manager<Overseer>.Instance.GarageData;
		player = new RRPlayer();
		player.bikePrefab = garageData.SelectableBikes [DEBUGBikeIndex].BikePrefab;
		GarageRider selectedRider = garageData.SelectableRiders [DEBUGRiderIndex];
		player.riderPrefab = selectedRider.RiderPrefab;
		player.helmetPrefab = selectedRider.HelmetPrefab;
		player.startingWeaponList = new System.Collections.Generic.List<WeaponBase> ();
		player.startingWeaponList.Add (selectedRider.WeaponPrefab);

		player.startingWeaponList.Add (garageData.SelectableWeapons [garageData.GetWeaponIndexByName (SavedDataManager.playerSave.usedWeapon)].WeaponPrefab);

		player.InitializePlayer(actorPrefab);
	}
}
