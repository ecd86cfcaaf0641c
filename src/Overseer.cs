/*
 * Runs the game's session lifecycle from one persistent object. It registers itself as the sole
 * instance, loads saved data and settings, and then brings a fixed set of managers and the current
 * game mode up and down through application, playthrough, scene, gameplay and actuation stages,
 * raising static events as stages start or end. Teardown visits the managers largely in the
 * reverse of the initialization order. An ActivationException in any stage but the application
 * stage aborts the playthrough and returns to the main menu. Scene changes go through a static
 * queue of TransitionInfo requests, handled one at a time by sync or async coroutines. A pause
 * coroutine ramps Time.timeScale between 1 and 0 while switching between gameplay and GUI modes,
 * whose flags and events are shared statics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using BradaNo.Mission;
using BradaNo.Tools.NGUI;
using SGF;
using UnityEngine;

public class Overseer : SessionManagerBase<Overseer>
{
	/// <summary>
	/// Read only in Awake, and only outside the editor: when true, it turns on the RRDebug switches
	/// for hidden HUD elements, ignored starting weapons, infinite crit and ammo, and no death.
	/// </summary>
	[Tooltip("Set this to true if we're making a build for the purpose of shooting a trailer.  Stuff like the HUD will be disabled")]
	[Header("Trailer Setting")]
	public bool isTrailerBuild;

	[Header("Audio")]
	public AudioSource missionWinSound;

	public AudioSource missionWinSound2;

	public AudioSource missionFailSound1;

	public AudioSource healthPickupAudio;

	public AudioSource nitroPickupAudio;

	public AudioSource moneyPickupAudio;

	/// <summary>
	/// InitializeGUIRoot may swap this for a GUI-tagged object in the main menu scene, and it must
	/// be non-null by then or application initialization fails.
	/// </summary>
	[Header("References")]
	[SerializeField]
	private GameObject guiRoot;

	[SerializeField]
	private RiderNames riderNames;

	[SerializeField]
	private AssetGPULoader assetGpuLoader;

	[Header("Game Data")]
	[SerializeField]
	private StoryDataContainer storyData;

	[SerializeField]
	private TextStylesContainer textStyleData;

	[SerializeField]
	private GeneralDataContainer generalData;

	[SerializeField]
	private GameModeDataContainer gameModeData;

	[SerializeField]
	private AIDataContainer aiData;

	[SerializeField]
	private WeaponDropDataContainer weaponDropData;

	[SerializeField]
	private GarageDataContainer garageData;

	/// <summary>
	/// The pause ramp now running. A new ramp stops it before changing the pause state, and a
	/// finished ramp clears it.
	/// </summary>
	private Coroutine currentPauseCoroutine;

	/// <summary>
	/// True only around the synchronous Application.LoadLevel call in the sync transition. It is
	/// static so IsSceneEnding can report it without an instance.
	/// </summary>
	private static bool isLoadingScene;

	/// <summary>
	/// These three are reset to 0, false and 0 each time application initialization runs; nothing
	/// in this class changes them otherwise.
	/// </summary>
	public int failCount;

	public bool isDailyBonusViewed;

	public int mainMenuViewedCount;

	/// <summary>
	/// Counts transition coroutines that have started their loading work but not reached
	/// EndTransition. A transition hides the loading screen only when it is the only one counted.
	/// </summary>
	private int numSceneLoadCoroutines;

	/// <summary>
	/// Pending scene transitions, head first. The head stays queued while its coroutine runs, so a
	/// Count of 1 right after Enqueue means nothing was running and the caller must start it.
	/// EndTransition starts later requests.
	/// </summary>
	private static Queue<TransitionInfo> loadingQueue = new Queue<TransitionInfo>();

	/// <summary>
	/// Last result of StartAsyncLoadOperation: null when that call failed, and null again after a
	/// completed async transition.
	/// </summary>
	private static AsyncOperation currentAsyncOp;

	public UIPanel startMenu;

	private bool DEBUG_IsBulletTimeOn;

	private bool DEBUG_IsCurrentlyRagdolling;

	/// <summary>
	/// These are checked for null before raising, because invoking an event that has no subscribers
	/// throws NullReferenceException.
	/// </summary>
	public static event Action InitializingScene;

	public static event Action TearingDownScene;

	public static event Action InitializingGameplayAction;

	public static event Action TearingDownGameplayAction;

	public static event Action RRActuatingGameplayAction;

	public static event Action RRDeactuatingGameplayAction;

	public static event Action GUIModeStartingAction;

	public static event Action GUIModeEndingAction;

	public static event Action GameplayModeStartingAction;

	public static event Action GameplayModeEndingAction;

	public StoryDataContainer StoryData
	{
		get
		{
			return storyData;
		}
	}

	public TextStylesContainer TextStyleData
	{
		get
		{
			return textStyleData;
		}
	}

	public GeneralDataContainer GeneralData
	{
		get
		{
			return generalData;
		}
	}

	public GarageDataContainer GarageData
	{
		get
		{
			return garageData;
		}
	}

	public GameModeDataContainer GameModeData
	{
		get
		{
			return gameModeData;
		}
	}

	public AIDataContainer AIData
	{
		get
		{
			return aiData;
		}
	}

	public RiderNames RiderNames
	{
		get
		{
			return riderNames;
		}
	}

	public WeaponDropDataContainer WeaponDropData
	{
		get
		{
			return weaponDropData;
		}
	}

	public static bool IsApplicationQuitting { get; private set; }

	/// <summary>
	/// True while quitting, during the synchronous level load, and from the start of an async load
	/// until it reports done. Because activation is held back, that includes the whole
	/// loading-screen phase before teardown. For mission stats the operation starts only after the
	/// stats screen, so this stays false until then.
	/// </summary>
	public static bool IsSceneEnding
	{
		get
		{
			return IsApplicationQuitting || isLoadingScene || (currentAsyncOp != null && !currentAsyncOp.isDone);
		}
	}

	/// <summary>
	/// Set only by the private mode methods below; every switch in this class ends one mode and
	/// then starts the other.
	/// </summary>
	public static bool IsGameplayModeActive { get; private set; }

	public static bool IsGUIModeActive { get; private set; }

	/// <summary>
	/// Set at the start of a pause ramp, before Time.timeScale reaches its target.
	/// </summary>
	public static bool IsGamePaused { get; private set; }

	public bool HasAMissionBeenLoadedInThisScene { get; private set; }

	/// <summary>
	/// Keeps one Overseer registered. When an instance already exists, a GUI-tagged scene object is
	/// destroyed first. A different object then hands its local position and rotation to the
	/// registered one and destroys itself, returning false. Otherwise this object registers and
	/// initializes DeviceInfo with automatic performance detection.
	/// </summary>
	protected override bool Awake()
	{
		if (Manager<Overseer>.Instance != null)
		{
			Debuger.Log("FINDING REDUNDANT GUI OBJECT IN SCENE WITH SLOW ASS FUNCTION.");
			// When InitializeGUIRoot ran in the main menu it untagged the persistent guiRoot, so
			// in that case this search finds only a GUI object in the newly loaded scene.
			GameObject existingGuiObject = GameObject.FindGameObjectWithTag("GUI");
			if (existingGuiObject != null)
			{
				UnityEngine.Object.DestroyImmediate(existingGuiObject);
			}
			if (Manager<Overseer>.Instance != this)
			{
				Manager<Overseer>.Instance.transform.localPosition = base.transform.localPosition;
				Manager<Overseer>.Instance.transform.localRotation = base.transform.localRotation;
				UnityEngine.Object.DestroyImmediate(base.gameObject);
				return false;
			}
		}
		// Trailer flags apply only in player builds; in the editor isTrailerBuild has no effect.
		if (!Application.isEditor && isTrailerBuild)
		{
			RRDebug.DisableHUDElements = true;
			RRDebug.IgnoreGameModeStartingWeapons = true;
			RRDebug.InfiniteCrit = true;
			RRDebug.InfiniteAmmo = true;
			RRDebug.NeverDie = true;
		}
		Manager<Overseer>.Instance = this;
		DeviceInfo.Initialize(DeviceInfo.Performance.Auto);
		return true;
	}

	/// <summary>
	/// Turns off Debuger logging and timing, then runs startup as a coroutine so it can wait for
	/// saved data to load.
	/// </summary>
	private void Start()
	{
		Debuger.EnableLog = false;
		Debuger.EnableTime = false;
		StartCoroutine(OverseerStartupSequence());
	}

	private IEnumerator OverseerStartupSequence()
	{
		// Waits one frame, then loads the player save and the settings only if each is still null.
		yield return null;
		if (SavedDataManager.playerSave == null)
		{
			yield return StartCoroutine(SavedDataManager.LoadPlayerData());
		}
		if (SavedDataManager.Settings == null)
		{
			yield return StartCoroutine(SavedDataManager.LoadSettings());
		}

		// On low-grade devices, music and sound effects are switched off and saved, overriding the
		// stored settings.
		if (DeviceInfo.PerformanceGrade == DeviceInfo.Performance.Low)
		{
			SavedDataManager.Settings.musicON = false;
			SavedDataManager.Settings.sfxON = false;
			SavedDataManager.SaveSettingsAsync();
		}
		// Scene initialization is skipped on the opening splash, where
		// AttemptToInitializeForApplication shows the splash instead.
		if (InitializeForApplication())
		{
			if (!RRScene.OpeningSplash.IsCurrent())
			{
				InitializeForScene();
			}
		}
		else
		{
			Debuger.LogError("crashed");
		}

		// Runs whether or not initialization succeeded: tutorialLevelViewed is set to
		// tutorialStoreViewed and saved, so both flags end up equal.
		SavedDataManager.playerSave.tutorialLevelViewed = SavedDataManager.playerSave.tutorialStoreViewed;
		SavedDataManager.SavePlayerDataAsync();
		yield break;
	}

	/// <summary>
	/// Only the registered instance tears down, and only when the application is not quitting.
	/// Stages are undone innermost first, from actuation to application. A duplicate destroyed in
	/// Awake is not the instance and skips this.
	/// </summary>
	protected override void OnDestroy()
	{
		if (Manager<Overseer>.Instance == this && !IsApplicationQuitting)
		{
			DeactuateForGameplay();
			TeardownForGameplay();
			TeardownForScene();
			TeardownForPlaythrough();
			TeardownForApplication();
		}
		base.OnDestroy();
	}

	private void Update()
	{
		DEBUG_CheckForInputs();
	}

	/// <summary>
	/// Flagging the quit makes IsSceneEnding true and makes OnDestroy skip its teardown chain.
	/// </summary>
	private void OnApplicationQuit()
	{         
			Platform.SetNotificationAlarm();

        IsApplicationQuitting = true;
	}

	private void EditorUpdate()
	{
		IsApplicationQuitting = false;
	}

	/// <summary>
	/// Runs only if the base initialization succeeds. Data is loaded and references are checked
	/// before the GUI root is prepared, and the root must exist before its text styles are applied.
	/// Managers start before GUI mode does. An ActivationException, such as a missing data
	/// container or GUI object, is logged and gives false without aborting a playthrough.
	/// </summary>
	protected override bool AttemptToInitializeForApplication()
	{
		if (!base.AttemptToInitializeForApplication())
		{
			return false;
		}
		try
		{
			failCount = 0;
			isDailyBonusViewed = false;
			mainMenuViewedCount = 0;
			DataManager.LoadData();
			ValidateObjectReferences();
			InitializeGUIRoot();
			UnityEngine.Object.DontDestroyOnLoad(this);
			// Passing true includes inactive children, so every GUITextState under the root gets
			// its normal style, even in panels not yet shown.
			GUITextState[] componentsInChildren = guiRoot.GetComponentsInChildren<GUITextState>(true);
			foreach (GUITextState gUITextState in componentsInChildren)
			{
				gUITextState.ApplyStyle(gUITextState.normalStyle.value);
			}
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.InitializeForApplication();
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.InitializeForApplication();
			}
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.InitializeForApplication();
			}
			// The session starts in GUI mode; the gameplay-ending half does nothing unless
			// gameplay mode was already active.
			SwitchFromGameplayModeToGuiMode();
			if (RRScene.OpeningSplash.IsCurrent())
			{
				GUIManager.SplashScreenControl.DisplayOpeningSplash();
			}
		}
		catch (ActivationException exception)
		{
			Debug.LogException(exception, this);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Undoes the three application-level managers in exact reverse order, skipping any with no
	/// instance; an ActivationException is logged and gives false.
	/// </summary>
	protected override bool AttemptToTeardownForApplication()
	{
		try
		{
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.TeardownForApplication();
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.TeardownForApplication();
			}
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.TeardownForApplication();
			}
		}
		catch (ActivationException exception)
		{
			Debug.LogException(exception, this);
			return false;
		}
		return true;
	}

	/// <summary>
	/// The throw is caught by AttemptToInitializeForApplication, which then returns false.
	/// </summary>
	private void ValidateObjectReferences()
	{
		if (generalData == null)
		{
			throw new ActivationException("RROverseer - The General Data ScriptableObject reference is missing");
		}
		if (gameModeData == null)
		{
			throw new ActivationException("RROverseer - The GameMode Data ScriptableObject reference is missing");
		}
		if (garageData == null)
		{
			throw new ActivationException("RROverseer - The Garage Data ScriptableObject reference is missing");
		}
	}

	/// <summary>
	/// In the main menu, a GUI-tagged scene object replaces the prefabbed guiRoot. It is moved
	/// under guiRoot's parent, the prefabbed root is destroyed, and the kept root is untagged so
	/// later tag searches skip it. In other scenes guiRoot stays as is. A null root throws, failing
	/// application initialization.
	/// </summary>
	private void InitializeGUIRoot()
	{
		if (RRScene.MainMenu.IsCurrent())
		{
			if (guiRoot != null)
			{
				// Untagging first keeps FindGameObjectWithTag from returning the prefabbed root
				// itself.
				guiRoot.tag = "Untagged";
			}
			Debug.Log("FINDING REDUNDANT GUI OBJECT IN SCENE WITH SLOW ASS FUNCTION.");
			GameObject existingGuiObject = GameObject.FindGameObjectWithTag("GUI");
			if (existingGuiObject != null)
			{
				Debug.Log("Found an existing GUI object. This will be used instead of the one prefabbed under the RROverseer", existingGuiObject);
				existingGuiObject.transform.parent = guiRoot.transform.parent;
				UnityEngine.Object.Destroy(guiRoot);
				guiRoot = existingGuiObject;
				guiRoot.tag = "Untagged";
			}
		}
		if (guiRoot == null)
		{
			throw new ActivationException("Setup-Overseer failed to find a valid GUI object.");
		}
		guiRoot.SetActive(true);
	}

	/// <summary>
	/// Starts audio, GUI input, GUI, the spawn pool and then the game mode, each only if present;
	/// teardown runs in exactly the reverse order. An ActivationException aborts the playthrough.
	/// </summary>
	protected override bool AttemptToInitializeForPlaythrough()
	{
		if (!base.AttemptToInitializeForPlaythrough())
		{
			return false;
		}
		try
		{
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.InitializeForPlaythrough();
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.InitializeForPlaythrough();
			}
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.InitializeForPlaythrough();
			}
			if (Manager<RRSpawnPool>.Instance != null)
			{
				Manager<RRSpawnPool>.Instance.InitializeForPlaythrough();
			}
			if (GameMode.Current != null)
			{
				GameMode.Current.InitializeForPlaythrough_GameMode();
			}
		}
		catch (ActivationException exception)
		{
			Debug.LogException(exception, this);
			AbortPlaythrough();
			return false;
		}
		// Holding keypad 7, 9 and 5 together while a playthrough initializes turns on
		// RRDebug.NeverDie.
		if (Input.GetKey(KeyCode.Keypad7) && Input.GetKey(KeyCode.Keypad9) && Input.GetKey(KeyCode.Keypad5))
		{
			RRDebug.NeverDie = true;
			Debug.LogWarning("SECRET NEVER DIE MODE ENABLED!!!");
		}
		return true;
	}

	/// <summary>
	/// Besides undoing the playthrough managers, a successful teardown leaves the session in GUI
	/// mode, doing the same two steps as SwitchFromGameplayModeToGuiMode. It then has
	/// ImpactEffectsManager make impact sounds 3D.
	/// </summary>
	protected override bool AttemptToTeardownForPlaythrough()
	{
		try
		{
			if (GameMode.Current != null)
			{
				GameMode.Current.TeardownForPlaythrough_GameMode();
			}
			if (Manager<RRSpawnPool>.Instance != null)
			{
				Manager<RRSpawnPool>.Instance.TeardownForPlaythrough();
			}
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.TeardownForPlaythrough();
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.TeardownForPlaythrough();
			}
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.TeardownForPlaythrough();
			}
			Debuger.Log("Switching from Gameplay mode to GUI Mode");
			GameplayModeEnding();
			GUIModeStarting();
			Manager<ImpactEffectsManager>.Instance.EnsureImpaceSoundsAre3dAtPlaythoughEnd();
		}
		catch (ActivationException exception)
		{
			Debug.LogException(exception, this);
			AbortPlaythrough();
			return false;
		}
		return true;
	}

	/// <summary>
	/// ValidateCurrentGameMode runs first because, outside the main menu, it may create a game mode
	/// and initialize the playthrough before any scene manager starts. Audio comes last, after
	/// traffic. InitializingScene fires only after every manager succeeded.
	/// </summary>
	protected override bool AttemptToInitializeForScene()
	{
		if (!base.AttemptToInitializeForScene())
		{
			return false;
		}
		try
		{
			if (!ValidateCurrentGameMode())
			{
				return false;
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.InitializeForScene();
			}
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.InitializeForScene();
			}
			if (Manager<RRSpawnPool>.Instance != null)
			{
				Manager<RRSpawnPool>.Instance.InitializeForScene();
			}
			if (GameMode.Current != null)
			{
				GameMode.Current.InitializeForScene_GameMode();
			}
			if (Manager<SceneManager>.Instance != null)
			{
				Manager<SceneManager>.Instance.InitializeForScene();
			}
			if (Manager<RRTrafficManager>.Instance != null)
			{
				Manager<RRTrafficManager>.Instance.InitializeForScene();
			}
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.InitializeForScene();
			}
			if (Overseer.InitializingScene != null)
			{
				Overseer.InitializingScene();
			}
		}
		catch (ActivationException exception)
		{
			Debug.LogException(exception, this);
			AbortPlaythrough();
			return false;
		}
		return true;
	}

	/// <summary>
	/// TearingDownScene fires before any manager is torn down, so listeners still see a live scene;
	/// audio is again handled last.
	/// </summary>
	protected override bool AttemptToTeardownForScene()
	{
		try
		{
			if (Overseer.TearingDownScene != null)
			{
				Overseer.TearingDownScene();
			}
			if (Manager<RRTrafficManager>.Instance != null)
			{
				Manager<RRTrafficManager>.Instance.TeardownForScene();
			}
			if (GameMode.Current != null)
			{
				GameMode.Current.TeardownForScene_GameMode();
			}
			if (Manager<SceneManager>.Instance != null)
			{
				Manager<SceneManager>.Instance.TeardownForScene();
			}
			if (Manager<RRSpawnPool>.Instance != null)
			{
				Manager<RRSpawnPool>.Instance.TeardownForScene();
			}
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.TeardownForScene();
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.TeardownForScene();
			}
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.TeardownForScene();
			}
		}
		catch (ActivationException exception)
		{
			Debug.LogException(exception, this);
			AbortPlaythrough();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true at once in the main menu or when a game mode exists. Otherwise it installs
	/// RRDebug.DefaultGameType and brings up the playthrough and scene stages, plus gameplay when
	/// the mode plays from a random scene; any failed step gives false. A failure to create the
	/// mode throws, and the caller's catch turns that into an abort.
	/// </summary>
	private bool ValidateCurrentGameMode()
	{
		if (RRScene.MainMenu.IsCurrent())
		{
			return true;
		}
		if (GameMode.Current == null)
		{
			Debuger.Log("RROverseer is initializing the playthrough with default game mode for debug purposes.");
			if (GameMode.SetCurrentGameMode(RRDebug.DefaultGameType))
			{
				if (InitializeForPlaythrough())
				{
					// Read before scene initialization; its value decides whether gameplay is also
					// initialized here.
					bool isPlayingFromRandomScene = GameMode.Current.IsPlayingFromRandomScene;
					if (InitializeForScene())
					{
						if (isPlayingFromRandomScene)
						{
							return InitializeForGameplay();
						}
						return true;
					}
				}
				return false;
			}
			throw new ActivationException("RROverseer.ValidateCurrentGameMode - Unable to create a game mode.");
		}
		return true;
	}

	/// <summary>
	/// Same managers as the scene stage, but audio first and the scene manager before the game
	/// mode. InitializingGameplayAction fires only after every manager succeeded.
	/// </summary>
	protected override bool AttemptToInitializeForGameplay()
	{
		try
		{
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.InitializeForGameplay();
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.InitializeForGameplay();
			}
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.InitializeForGameplay();
			}
			if (Manager<RRSpawnPool>.Instance != null)
			{
				Manager<RRSpawnPool>.Instance.InitializeForGameplay();
			}
			if (Manager<SceneManager>.Instance != null)
			{
				Manager<SceneManager>.Instance.InitializeForGameplay();
			}
			if (GameMode.Current != null)
			{
				GameMode.Current.InitializeForGameplay_GameMode();
			}
			if (Manager<RRTrafficManager>.Instance != null)
			{
				Manager<RRTrafficManager>.Instance.InitializeForGameplay();
			}
			if (Overseer.InitializingGameplayAction != null)
			{
				Overseer.InitializingGameplayAction();
			}
		}
		catch (ActivationException exception)
		{
			Debug.LogException(exception, this);
			AbortPlaythrough();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Raises TearingDownGameplayAction first, then goes from traffic back to audio. Here the abort
	/// runs before the exception is logged.
	/// </summary>
	protected override bool AttemptToTeardownForGameplay()
	{
		try
		{
			if (Overseer.TearingDownGameplayAction != null)
			{
				Overseer.TearingDownGameplayAction();
			}
			if (Manager<RRTrafficManager>.Instance != null)
			{
				Manager<RRTrafficManager>.Instance.TeardownForGameplay();
			}
			if (GameMode.Current != null)
			{
				GameMode.Current.TeardownForGameplay_GameMode();
			}
			if (Manager<SceneManager>.Instance != null)
			{
				Manager<SceneManager>.Instance.TeardownForGameplay();
			}
			if (Manager<RRSpawnPool>.Instance != null)
			{
				Manager<RRSpawnPool>.Instance.TeardownForGameplay();
			}
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.TeardownForGameplay();
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.TeardownForGameplay();
			}
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.TeardownForGameplay();
			}
		}
		catch (ActivationException exception)
		{
			AbortPlaythrough();
			Debug.LogException(exception, this);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same order as gameplay initialization. HasAMissionBeenLoadedInThisScene is set only when
	/// every step succeeds, and the transitions clear it when tearing a scene down.
	/// </summary>
	protected override bool AttemptToActuateForGameplay()
	{
		try
		{
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.ActuateForGameplay();
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.ActuateForGameplay();
			}
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.ActuateForGameplay();
			}
			if (Manager<RRSpawnPool>.Instance != null)
			{
				Manager<RRSpawnPool>.Instance.ActuateForGameplay();
			}
			if (Manager<SceneManager>.Instance != null)
			{
				Manager<SceneManager>.Instance.ActuateForGameplay();
			}
			if (GameMode.Current != null)
			{
				GameMode.Current.ActuateForGameplay_GameMode();
			}
			if (Manager<RRTrafficManager>.Instance != null)
			{
				Manager<RRTrafficManager>.Instance.ActuateForGameplay();
			}
			if (Overseer.RRActuatingGameplayAction != null)
			{
				Overseer.RRActuatingGameplayAction();
			}
			HasAMissionBeenLoadedInThisScene = true;
		}
		catch (ActivationException exception)
		{
			Debug.LogException(exception, this);
			Debuger.LogWarning("Failed to actuate overseer for gameplay");
			AbortPlaythrough();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Uses the same order as gameplay teardown, with the event raised before any manager stops.
	/// </summary>
	protected override bool AttemptToDeactuateForGameplay()
	{
		try
		{
			if (Overseer.RRDeactuatingGameplayAction != null)
			{
				Overseer.RRDeactuatingGameplayAction();
			}
			if (Manager<RRTrafficManager>.Instance != null)
			{
				Manager<RRTrafficManager>.Instance.DeactuateForGameplay();
			}
			if (GameMode.Current != null)
			{
				GameMode.Current.DeactuateForGameplay_GameMode();
			}
			if (Manager<SceneManager>.Instance != null)
			{
				Manager<SceneManager>.Instance.DeactuateForGameplay();
			}
			if (Manager<RRSpawnPool>.Instance != null)
			{
				Manager<RRSpawnPool>.Instance.DeactuateForGameplay();
			}
			if (Manager<GUIManager>.Instance != null)
			{
				Manager<GUIManager>.Instance.DeactuateForGameplay();
			}
			if (Manager<GUIInputManager>.Instance != null)
			{
				Manager<GUIInputManager>.Instance.DeactuateForGameplay();
			}
			if (Manager<AudioManager>.Instance != null)
			{
				Manager<AudioManager>.Instance.DeactuateForGameplay();
			}
		}
		catch (ActivationException exception)
		{
			Debug.LogException(exception, this);
			Debuger.LogWarning("Failed to deactuate overseer.");
			AbortPlaythrough();
			return false;
		}
		return true;
	}

	public void AbortPlaythrough()
	{
		Debug.LogWarning("ABORTING PLAYTHROUGH!");
		// Stops every coroutine on this object, including a running transition or pause ramp,
		// before the stages are undone.
		StopAllCoroutines();
		DeactuateForGameplay();
		TeardownForGameplay();
		TeardownForScene();
		TeardownForPlaythrough();
		SwitchFromGameplayModeToGuiMode();
		// Entries of the stopped coroutines are dropped, so this request starts at once.
		loadingQueue.Clear();
		// Stopped transition coroutines never reach EndTransition, so their counts are dropped
		// here.
		numSceneLoadCoroutines = 0;
		GoToSceneSync(RRScene.MainMenu);
	}

	/// <summary>
	/// Each half acts and raises its event only on a real change, so a repeated call raises no
	/// events.
	/// </summary>
	public void SwitchFromGameplayModeToGuiMode()
	{
		Debuger.Log("Switching from Gameplay mode to GUI Mode");
		GameplayModeEnding();
		GUIModeStarting();
	}

	public void SwitchFromGUIModeToGameplayMode()
	{
		Debuger.Log("Switching from GUI Mode to gameplay mode");
		GUIModeEnding();
		GameplayModeStarting();
	}

	private static void GameplayModeStarting()
	{
		if (!IsGameplayModeActive)
		{
			IsGameplayModeActive = true;
			if (Overseer.GameplayModeStartingAction != null)
			{
				Overseer.GameplayModeStartingAction();
			}
		}
	}

	private static void GameplayModeEnding()
	{
		if (IsGameplayModeActive)
		{
			IsGameplayModeActive = false;
			if (Overseer.GameplayModeEndingAction != null)
			{
				Overseer.GameplayModeEndingAction();
			}
		}
	}

	/// <summary>
	/// Outside the main menu, entering GUI mode blurs the game view over 1 second unless it is
	/// already blurred; in the main menu the view is left alone.
	/// </summary>
	private static void GUIModeStarting()
	{
		if (!IsGUIModeActive)
		{
			IsGUIModeActive = true;
			if (!RRScene.MainMenu.IsCurrent() && GUIManager.GUICamera.CurrentState != GUICamera.State.Blurred)
			{
				GUIManager.GUICamera.StartBlurringGameView(1f, 1f, false);
			}
			if (Overseer.GUIModeStartingAction != null)
			{
				Overseer.GUIModeStartingAction();
			}
		}
	}

	private static void GUIModeEnding()
	{
		if (IsGUIModeActive)
		{
			IsGUIModeActive = false;
			if (GUIManager.GUICamera.CurrentState != GUICamera.State.Unblurred)
			{
				GUIManager.GUICamera.StopBlurringGameView(1f);
			}
			if (Overseer.GUIModeEndingAction != null)
			{
				Overseer.GUIModeEndingAction();
			}
		}
	}

	public RRPlayer PlayerWhoPaused { get; private set; }

	/// <summary>
	/// Unity runs a coroutine up to its first yield inside StartCoroutine. So the new ramp stops
	/// the previous one before currentPauseCoroutine is set to the new handle here.
	/// </summary>
	public void SetPauseState(bool isPaused, RRPlayer playerWhoPaused = null, float pauseTransitionTime = 0.25f)
	{
		Coroutine coroutine = StartCoroutine(ChangePauseStateCoroutine(isPaused, playerWhoPaused, pauseTransitionTime));
		if (coroutine != null)
		{
			currentPauseCoroutine = coroutine;
		}
	}

	private IEnumerator ChangePauseStateCoroutine(bool isPaused, RRPlayer playerWhoPaused, float pauseTransitionTime = 0.25f)
	{
		// A request for the state already in effect does nothing. IsGamePaused flips at once, so
		// an opposite request during a ramp stops that ramp and starts from the current time
		// scale.
		if (isPaused != IsGamePaused)
		{
			Debuger.Log("Changing paused state to: " + isPaused);
			if (currentPauseCoroutine != null)
			{
				StopCoroutine(currentPauseCoroutine);
			}
			IsGamePaused = isPaused;
			if (IsGamePaused)
			{
				PlayerWhoPaused = playerWhoPaused;
				if (GUIManager.GUICamera.CurrentState != GUICamera.State.Blurred)
				{
					GUIManager.GUICamera.StartBlurringGameView(pauseTransitionTime, 1f, false);
				}
				Debuger.Log("Switching from Gameplay mode to GUI Mode");
				GameplayModeEnding();
				GUIModeStarting();
				// Each frame removes unscaledDeltaTime / pauseTransitionTime, at least 0.008 and
				// at most the remaining scale, so the scale lands exactly on 0. For example, at 60
				// frames per second with 0.25 s, each step is about 0.067 and the pause takes
				// about 15 frames. The 0.008 floor caps it at 125 frames.
				while (Time.timeScale != 0f)
				{
					yield return null;
					float rawDelta = Time.unscaledDeltaTime / pauseTransitionTime;
					float delta = Mathf.Clamp(rawDelta, 0.008f, Time.timeScale);
					float newTimeScale = Time.timeScale - delta;
					if (newTimeScale < 0f)
					{
						newTimeScale = 0f;
					}
					Time.timeScale = newTimeScale;
				}
			}
			else
			{
				if (GUIManager.GUICamera.CurrentState != GUICamera.State.Unblurred)
				{
					GUIManager.GUICamera.StopBlurringGameView(pauseTransitionTime);
				}
				// Mirrors the pause ramp, capped by 1 - timeScale so it ends on 1. Gameplay mode
				// restarts and PlayerWhoPaused is cleared only once the scale is back to 1.
				while (Time.timeScale != 1f)
				{
					yield return null;
					float rawDelta2 = Time.unscaledDeltaTime / pauseTransitionTime;
					float delta2 = Mathf.Clamp(rawDelta2, 0.008f, 1f - Time.timeScale);
					Time.timeScale += delta2;
					if (Time.timeScale > 1f)
					{
						Time.timeScale = 1f;
					}
				}
				Debuger.Log("Switching from GUI Mode to gameplay mode");
				GUIModeEnding();
				GameplayModeStarting();
				PlayerWhoPaused = null;
			}
			currentPauseCoroutine = null;
		}
	}

	/// <summary>
	/// Starts the coroutine for the queue head without removing it; that coroutine removes it when
	/// done. On an empty queue Peek throws InvalidOperationException, which the catch turns into a
	/// log line.
	/// </summary>
	public void LoadNextTransition()
	{
		try
		{
			TransitionInfo transitionInfo = loadingQueue.Peek();
			if (!transitionInfo.isSync)
			{
				StartCoroutine(TransitionToSceneAsyncCoroutine(transitionInfo.sceneName, transitionInfo.hintType, transitionInfo.doGameplayInit, transitionInfo.onSceneLoaded));
			}
			else
			{
				StartCoroutine(TransitionToSceneSyncCoroutine(transitionInfo.sceneName, transitionInfo.hintType, transitionInfo.doGameplayInit, transitionInfo.onSceneLoaded));
			}
		}
		catch
		{
			Debuger.Log("Loading Queue is empty, but LoadNextTransition was called!");
		}
	}

	public void GoToSceneSync(RRScene scene, LoadingScreen.HintType hintType = LoadingScreen.HintType.Random, bool doGameplayInit = false, Action onSceneLoaded = null)
	{
		GoToSceneSync(scene.GetName(), hintType, doGameplayInit, onSceneLoaded);
	}

	/// <summary>
	/// The isSync flag makes LoadNextTransition pick the sync coroutine; the transition starts now
	/// only if the queue was empty.
	/// </summary>
	public void GoToSceneSync(string sceneName, LoadingScreen.HintType hintType = LoadingScreen.HintType.Random, bool doGameplayInit = false, Action onSceneLoaded = null)
	{
		TransitionInfo item = new TransitionInfo(sceneName, hintType, doGameplayInit, onSceneLoaded);
		item.isSync = true;
		loadingQueue.Enqueue(item);
		if (loadingQueue.Count == 1)
		{
			LoadNextTransition();
		}
	}

	public void GoToSceneAsync(RRScene scene, LoadingScreen.HintType hintType = LoadingScreen.HintType.Random, bool doGameplayInit = false, Action onSceneLoaded = null)
	{
		GoToSceneAsync(scene.GetName(), hintType, doGameplayInit, onSceneLoaded);
	}

	/// <summary>
	/// In the editor async requests become sync ones, so the async coroutine runs only in player
	/// builds.
	/// </summary>
	public void GoToSceneAsync(string sceneName, LoadingScreen.HintType hintType = LoadingScreen.HintType.Random, bool doGameplayInit = false, Action onSceneLoaded = null)
	{
		if (Application.isEditor)
		{
			GoToSceneSync(sceneName, hintType, doGameplayInit, onSceneLoaded);
		}
		else
		{
			Debuger.Log("Attempting to start async load of scene " + sceneName);
			loadingQueue.Enqueue(new TransitionInfo(sceneName, hintType, doGameplayInit, onSceneLoaded));
			if (loadingQueue.Count == 1)
			{
				LoadNextTransition();
			}
		}
	}

	/// <summary>
	/// Shows the loading screen and waits out its 0.3 s fade. For mission stats it waits up to 6
	/// more seconds while the screen reports loading. It then tears down the old scene, loads the
	/// new one, initializes the scene and optionally gameplay, and runs the callback last.
	/// </summary>
	private IEnumerator TransitionToSceneSyncCoroutine(string sceneName, LoadingScreen.HintType hintType, bool doGameplayInit, Action onSceneLoaded = null)
	{
		Debuger.Log("Preparing sync load for scene: " + sceneName);
		// Captured so EndFailedTransition can later tell, by reference, whether this transition
		// still owns the queue head.
		TransitionInfo transition = loadingQueue.Peek();
		numSceneLoadCoroutines++;
		float fadeTime = 0.3f;
		if (hintType != LoadingScreen.HintType.NoLoadingScreen)
		{
			GUIManager.LoadingScreen.Show(hintType, fadeTime);
		}
		float timer = fadeTime;
		while (timer > 0f)
		{
			yield return null;
			timer -= RealTime.deltaTime;
		}
		if (hintType == LoadingScreen.HintType.MissionStats)
		{
			float failsafeTimerInCaseLoadingTakesForever = 6f;
			while (GUIManager.LoadingScreen.isLoading && failsafeTimerInCaseLoadingTakesForever > 0f)
			{
				yield return null;
				failsafeTimerInCaseLoadingTakesForever -= RealTime.deltaTime;
			}
		}
		// Old-scene stages are undone after the image is frozen and before the level load, so the
		// new scene starts from a torn-down session.
		GUIManager.GUICamera.FreezeBlurredImage();
		DeactuateForGameplay();
		TeardownForGameplay();
		TeardownForScene();
		HasAMissionBeenLoadedInThisScene = false;
		Debuger.Log("Starting sync load for scene: " + sceneName);
		isLoadingScene = true;
		Application.LoadLevel(sceneName);
		isLoadingScene = false;
		// One frame passes between the load call and scene initialization.
		yield return null;
		if (!InitializeForScene())
		{
			EndFailedTransition(transition);
			yield break;
		}
		Debuger.Log("todo story mission dialogue");

		if (doGameplayInit && !InitializeForGameplay())
		{
			EndFailedTransition(transition);
			yield break;
		}
		Debuger.Log("todo DestroyedMeshCreator");
		// WaitForSeconds counts scaled time, so at time scale 0 it would never end. The scale is
		// forced to 1 for the 0.2 s wait and then restored.
		float timeScale = Time.timeScale;
		Time.timeScale = 1f;
		yield return new WaitForSeconds(0.2f);
		Time.timeScale = timeScale;
		for (int i = 0; i < 2; i++)
		{
			yield return null;
		}
		// Hiding is left to another counted transition if one exists. With NoLoadingScreen nothing
		// was shown, so nothing is hidden.
		if (numSceneLoadCoroutines == 1 && hintType != LoadingScreen.HintType.NoLoadingScreen)
		{
			GUIManager.LoadingScreen.Hide(fadeTime);
		}
		// Unfreezing and the callback wait until the loading screen stops waiting for user input.
		while (GUIManager.LoadingScreen.IsWaitingForUserInput)
		{
			yield return null;
		}
		// After FadeToBlack the image stays frozen. The main menu also stops the blur, over 0.55 s
		// here and 1 s in the async path.
		if (hintType != LoadingScreen.HintType.FadeToBlack)
		{
			GUIManager.GUICamera.UnfreezeBlurredImage(0.7f);
		}
		if (RRScene.MainMenu.IsCurrent())
		{
			GUIManager.GUICamera.StopBlurringGameView(0.55f);
		}
		if (onSceneLoaded != null)
		{
			onSceneLoaded();
		}
		// Dequeue only after the whole transition, callback included, has finished, so requests
		// queued meanwhile wait their turn. The early yield breaks above after a failed
		// InitializeForScene or InitializeForGameplay remove this entry through
		// EndFailedTransition, unless an abort already cleared the queue.
		EndTransition();
	}

	/// <summary>
	/// Starts the load early with activation held back, except for mission stats, where it starts
	/// only after the stats screen ends or 4 s pass. The old scene is torn down only once the
	/// loading screen is up; then activation is allowed. A scene that cannot load drops its queue
	/// entry and moves on.
	/// </summary>
	private IEnumerator TransitionToSceneAsyncCoroutine(string sceneName, LoadingScreen.HintType hintType, bool doGameplayInit, Action onSceneLoaded = null)
	{
		AsyncOperation asyncOp = null;
		TransitionInfo transition = loadingQueue.Peek();
		if (hintType != LoadingScreen.HintType.MissionStats)
		{
			// Started before the counter is incremented, so this failure exit leaves
			// numSceneLoadCoroutines unchanged.
			asyncOp = StartAsyncLoadOperation(sceneName);
			if (asyncOp == null)
			{
				loadingQueue.Dequeue();
				if (loadingQueue.Count >= 1)
				{
					LoadNextTransition();
				}
				yield break;
			}
		}
		numSceneLoadCoroutines++;
		Debuger.Log("Opening Loading Screen");
		float fadeTime = 1f;
		GUIManager.LoadingScreen.Show(hintType, fadeTime);
		if (hintType == LoadingScreen.HintType.MissionStats)
		{
			Debuger.Log("Mission stats displaying");
			float failSafeTimerInCaseLoadingTakesForever = 4f;
			while (GUIManager.LoadingScreen.isLoading && failSafeTimerInCaseLoadingTakesForever > 0f)
			{
				failSafeTimerInCaseLoadingTakesForever -= RealTime.deltaTime;
				yield return null;
			}
			Debuger.Log("Mission stats complete displaying or timer ran down");
			asyncOp = StartAsyncLoadOperation(sceneName);
			if (asyncOp == null)
			{
				loadingQueue.Dequeue();
				if (loadingQueue.Count >= 1)
				{
					LoadNextTransition();
				}
				// The screen shown for the stats is hidden at once, since no load follows.
				GUIManager.LoadingScreen.Hide(0f);
				yield break;
			}
		}
		GUIManager.GUICamera.FreezeBlurredImage();
		DeactuateForGameplay();
		TeardownForGameplay();
		TeardownForScene();
		HasAMissionBeenLoadedInThisScene = false;
		// Allowing activation only now keeps the new scene from replacing the old one before its
		// stages are torn down.
		asyncOp.allowSceneActivation = true;
		yield return asyncOp;
		// Cleared after completion so IsSceneEnding stops reporting a scene change.
		currentAsyncOp = null;
		Debuger.Log("Async load operation complete");
		yield return null;
		if (!InitializeForScene())
		{
			EndFailedTransition(transition);
			yield break;
		}
		Debug.Log("todo story mission dialogue");
		if (doGameplayInit && !InitializeForGameplay())
		{
			EndFailedTransition(transition);
			yield break;
		}
		float timeScale = Time.timeScale;
		Time.timeScale = 1f;
		yield return new WaitForSeconds(0.2f);
		Time.timeScale = timeScale;
		for (int i = 0; i < 2; i++)
		{
			yield return null;
		}
		Debug.Log("todo DestroyedMeshCreator");
		// This path always shows the screen, so only the counter decides whether to hide it.
		if (numSceneLoadCoroutines == 1)
		{
			GUIManager.LoadingScreen.Hide(fadeTime);
		}
		while (GUIManager.LoadingScreen.IsWaitingForUserInput)
		{
			yield return null;
		}
		if (hintType != LoadingScreen.HintType.FadeToBlack)
		{
			GUIManager.GUICamera.UnfreezeBlurredImage(0.7f);
		}
		if (RRScene.MainMenu.IsCurrent())
		{
			GUIManager.GUICamera.StopBlurringGameView(1f);
		}
		if (onSceneLoaded != null)
		{
			onSceneLoaded();
		}
		// Same ordering as the sync path: the head entry is removed only once the transition is
		// complete. The early exits after failed initialization remove it through EndFailedTransition.
		EndTransition();
	}

	/// <summary>Ends the transition at the queue's head and starts the next queued one.</summary>
	private void EndTransition()
	{
		// The decrement pairs with the increment at the start of each transition coroutine.
		numSceneLoadCoroutines--;
		loadingQueue.Dequeue();
		if (loadingQueue.Count >= 1)
		{
			LoadNextTransition();
		}
	}

	/// <summary>
	/// Compares against the entry the coroutine captured at its start, by reference.
	/// </summary>
	private void EndFailedTransition(TransitionInfo transition)
	{
		// After an abort the queue was already cleared and another transition may be running.
		if (loadingQueue.Count > 0 && loadingQueue.Peek() == transition)
		{
			EndTransition();
		}
	}

	public AsyncOperation StartAsyncLoadOperation(RRScene scene)
	{
		return StartAsyncLoadOperation(scene.GetName());
	}

	/// <summary>
	/// Holds activation back so the load can finish while the old scene stays live; Unity keeps
	/// such an operation's isDone false until activation is allowed. The result, null included,
	/// becomes currentAsyncOp.
	/// </summary>
	public AsyncOperation StartAsyncLoadOperation(string sceneName)
	{
		Debuger.Log("Initiating new loading op for scene: " + sceneName);
		AsyncOperation asyncOperation = Application.LoadLevelAsync(sceneName);
		if (asyncOperation != null)
		{
			asyncOperation.allowSceneActivation = false;
		}
		else
		{
			Debuger.LogWarning("Setup-Unable to load scene '" + sceneName + "' because it is not present in the build settings.");
		}
		currentAsyncOp = asyncOperation;
		return asyncOperation;
	}

	/// <summary>
	/// Returns the registered Overseer. If none is registered, it returns the OverseerPlaceholder
	/// manager's OverseerPrefab, or null when neither exists.
	/// </summary>
	public static Overseer GetInstance()
	{
		Overseer overseer = Manager<Overseer>.Instance;
		if (overseer == null && Manager<OverseerPlaceholder>.Instance != null)
		{
			overseer = Manager<OverseerPlaceholder>.Instance.OverseerPrefab;
		}
		return overseer;
	}

	private void DEBUG_CheckForInputs()
	{
		Debuger.Log("todo debug input");
	}

	/// <summary>
	/// Fades startMenu's alpha from its current value to 0 over 0.8 s with a DOTween tween, then
	/// deactivates its GameObject when the tween completes.
	/// </summary>
	public void HideMask()
	{
		DOTween.To(() => this.startMenu.alpha, delegate (float x)
		{
			this.startMenu.alpha = x;
		}, 0f, 0.8f).OnComplete(delegate
		{
			this.startMenu.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// One queued scene change, identified by reference. Only GoToSceneSync sets isSync, so async
	/// requests keep false.
	/// </summary>
	public class TransitionInfo
	{
		public string sceneName = string.Empty;
		public LoadingScreen.HintType hintType = LoadingScreen.HintType.Random;
		public bool doGameplayInit;
		public Action onSceneLoaded;

		public bool isSync;

		public TransitionInfo(string _sceneName, LoadingScreen.HintType _hintType, bool _doGameplayInit, Action _onSceneLoaded)
		{
			sceneName = _sceneName;
			hintType = _hintType;
			doGameplayInit = _doGameplayInit;
			onSceneLoaded = _onSceneLoaded;
		}
	}
}
