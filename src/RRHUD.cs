using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UI.Dialogue;
using DG.Tweening;
using BradaNo.Tools;
using SGF.MonoBehaviourExtensions;
using QuavaVan;
using UnityEngine.EventSystems;

public class RRHUD : MonoBehaviour {

	private const int MaxWeaponsPerInventorySlot = 5;	//per side for now.  Probably will have to be less if we want to go splitscreen?
	private const float FadeToBlackOnCrashDuration = 1.25f;
	private const int MaxCritTutorialDisplaysPerPlaythrough = 25;
	private const float CritMeterFullBlinkDuration = 0.33f;
	private const float EnemyHealthBarPersistDuration = 4.0f;
	private const float HealthBarCrossoutFillSpeed = 4.0f;
	private const float TimeBetweenOverflowWeaponBlinks = 0.45f;
	private const float BlinkingPopupBlinkTime = 0.35f;
	private const float PopupFadeInTime = 0.50f;
	private const float PopupFadeOutTime = 0.50f;
	private const float MissionProgressBarMovementLerp = 2.0f;
	private const float TimeBetweenUpdatingPlayerCoordinatesOnHUD = 1.0f;
	private const float TimeBetweenUpdatingPlayerSpeedOnHUD = 0.33f;

    public static readonly Vector2 StandardHUDReferenceResolution = new Vector2(1280, 720);
	
	private Vector3 weaponLevelImageOffset = new Vector3(29.1f, 11.812f, 0f);
	
	private float momentOfLastPlayerCoordinatesUpdate = float.MinValue;
	private float momentOfLastPlayerSpeedUpdate = float.MinValue;
	
    #region Player Vars

	public Button nitro_btn, rangedAttack_btn, meleeAttack_btn, switch_btn, pause_btn, reposition_btn;
	private RRPlayer player;

	#endregion

	#region General Hud Stuff

	[Tooltip("This will be used by our HUD camera so it only draws our UI elements and nothing else")]
	public LayerMask UI_Layers;
	#endregion

	#region Standard HUD Elements
	[Header("Standard HUD Elements")]
	
	public Canvas HudCanvas;
	[Tooltip("The canvas group of all of our HUD elements with the exception of the story dialogue popups.  This way we can make everything fade out except the popups, if we want.")]
	public CanvasGroup mainCanvasGroup;
	public CanvasScaler hudScaler;
	
	[Tooltip("The red color that fills up our health bar on the HUD.")]
	public Image UI_healthBarFill;
	public Text UI_currentHPText;
	
	[Tooltip("The blue color that fills up our nitro bar on the HUD.")]
	public Image UI_nitroBarFill;
	
	[Tooltip("The empty container for our critical attack points")]
	public Image UI_criticalAttackMeterEmpty;
	[Tooltip("The fillup of our critical attack points.")]
	public Image UI_criticalAttackMeterFill;
	[Tooltip("Our critical attack meter looks like this when our player is at 100% critical.")]
	public Image UI_criticalAttackMeterFull;
	[Tooltip("Our little tutorial image that pops up to let the player know how to use critical attacks.")]
	public Image UI_criticalAttackMeterTutorial;
	[Tooltip("Our nitro meter  attack meter looks like this when our player is at 100% critical.")]
	public Text UI_nitroMeterTutorial;
	
	public Image UI_ammo_Icon;
	public Text UI_ammo_Amount;
	
	[Tooltip("The empty jetpack fuel bar. The fuel meter will be superimposed on top.")]
	public Image UI_jumpJetFuelEmpty;
	[Tooltip("This represents how much jetpack fuel we have currently.")]
	public Image UI_jumpJetFuelFill;
	
	[Tooltip("The HUD element that represents our rearview mirror's mask transform.  We'll use this to shrink and raise our rearview mirror when in splitscreen mode.")]
	public RectTransform rearviewMirrorMaskTransform;
	[Tooltip("The HUD element that represents our rearview mirror's outline.  We'll use this to shrink and raise our rearview mirror when in splitscreen mode.")]
	public RectTransform rearviewMirrorOutlineTransform;
	[Tooltip("The HUD element that represents our rearview mirror that pops up automatically when we use weapons such as pipe bombs.")]
	public RawImage UI_rearviewMirror;
	
	public GameObject moneyBase;
	
	[Tooltip("Certain scenes will be set to fade the screen to black on a crash.  This is particularly useful on the rooftops where the bottoms of the buildings are visible when you fall off the track.")]
	public RawImage fadeToBlackOnCrash;
	public RawImage fadeToBlackOnLastMission;
	
	[Tooltip("Text for our speedrun timer that will display near the bottom of the screen.")]
	public Text speedRunTimer;
	#endregion
	
	#region Story Dialogue HUD Elements
	[Header("Story Dialogue HUD Elements")]
	
	[Tooltip("Character portait animation.")]
	public Animator UI_storyCharacterPortraitAnimator;
	[Tooltip("Character portait GUI element that will accompany our subtitles.")]
	public Image UI_storyCharacterPortraitImage;
	[Tooltip("This element will hold character name text for any story segment.")]
	public Text UI_storyCharacterName;
	[Tooltip("This element will hold any subtitle text we want to display on the screen, for any story segment.")]
	public Text UI_storySubtitle;
	#endregion
	
	#region Health and Shield Meters HUD Elements
	[Header("Health Meter HUD Elements")]
	[Tooltip("The HUD element that represents the background (empty container) of the health bar for the enemy that the player is fighting.")]
	public Image UI_bossHealthBarEmpty;
	public Image UI_bossHealthBarEmpty_01;
	[Tooltip("The HUD element that represents the amount of health of the enemy that the player is currently fighting.")]
	public Image UI_bossHealthBarFill;
	[Tooltip("The HUD element that represents the amount of shield power of the enemy that the player is currently fighting.")]
	public Image UI_shieldBarFill;
	[Tooltip("The HUD element that represents the name of the enemy that the player is currently fighting, to be displayed over the enemy's health bar.")]
	public Text UI_bossHealthBarName;
	[Tooltip("The HUD element that represents the icon of the non-gang leader actor that the player is currently fighting, to be displayed over the enemy's health bar.")]
	public Image UI_actorHealthBarIcon;
	
	
	[Tooltip("The HUD element that appears when we kill an enemy. The little crossout that appears above his name.")]
	public Image UI_healthBarCrossOut;

	[Tooltip("Health bar icon for members of the Reaper gang")]
	[SerializeField] private Sprite healthIconReaper;
	[Tooltip("Health bar icon for members of the SIGMA gang")]
	[SerializeField] private Sprite healthIconSigma;
	[Tooltip("Health bar icon for members of the Phantom gang")]
	[SerializeField] private Sprite healthIconPhantom;
	[Tooltip("Health bar icon for members of the Jackal gang")]
	[SerializeField] private Sprite healthIconJackal;
	[Tooltip("Health bar icon for all gang leaders and bosses")]
	[SerializeField] private Sprite healthIconLeader;
	[SerializeField] private Sprite healthIconEnemy;
	#endregion
	
	#region Weapon Inventory HUD Elements
	[Header("Weapon Selection HUD elements ")]	
	[Tooltip("Whenever a new weapon slot UI element is instantiated, we copy this one")]
	public Image UI_weaponSlotToCopy;
	
	private Image[] UI_weaponSlotZeroWeaponImages, UI_weaponSlotOneWeaponImages, UI_weaponSlotTwoWeaponImages, UI_weaponSlotThreeWeaponImages;
	private Vector3 initScaleOfWeaponSlotIconImages;
	private Transform transformWithHeirarchyPositionBelowWeaponsInventory; //the elements we reference with these transforms will be made as children of our weapons inventory, so that we can stack them in the heirarchy.
	
	[Tooltip("This weapon will appear above our inventory when our player acquires a new weapon, but his weapon inventory is currently full. It gives him the option to replace one of his current weapons.")]
	public Image UI_overflowWeapon;
	[Tooltip("The text that indicates to the player that he has an overflow weapon")]
	public Text UI_overflowWeapontext;
	#endregion
	
	#region Popup Messages Elements
	[Header("Popup Message Elements")]
	
	[Tooltip("The UI element that appears when our player gets a kill.")]
	public Text UI_gotAKillMessage;
	
	[Tooltip("The extra UI element that appears when our player gets a kill in a special fashion.")]
	public Text UI_gotAKillBonusMessage;
	
	[Tooltip("The word 'acquired' that appears when we acquire a new weapon.")]
	public Text UI_weaponAcquiredMessage;
	[Tooltip("The image weapon icon that appears next to the word 'acquired' when we acquire a new weapon.")]
	public Image UI_weaponAcquired;
	
	[Tooltip("The mission objective HUD element that appears after we start a mission.")]
	public Text UI_missionObjective;
	[Tooltip("The too far from track HUD element that appears when entering a too far from track zone.")]
	public Text UI_tooFarFromTrack;
	[Tooltip("The text displayed when a player gets too far from the track.")]
	[SerializeField] private string tooFarFromTrackText;//coroutine on the roadmanager object fires off this event and disables them after a time.
	[Tooltip("The text displayed when the player should click 'put me back on the track'.")]
	[SerializeField] private string putBackOnTrackText;
  	
	
	[Tooltip("The HUD element for displaying the random blinking HUD elements that we see during missions.")]
	public Text UI_generalMissionBlinkingLabel;
	[Tooltip("The HUD element for displaying our tutorial popups that are sprite-based (instead of text-based)")]
	public Image UI_tutorialBlinkingPopupImage;
	[Tooltip("The HUD element for displaying our tutorial popups that are text-based (instead of sprite-based)")]
	public Text UI_tutorialBlinkingPopupText;
	[Tooltip("The HUD element that pops up and blinks when an enemy reaches the escape zone in a takedown mission.")]
	public Text UI_takedown_escapezoneBlinkingPopupText;
	[Tooltip("The HUD element that pops up and blinks when a takedown target is killed.")]
	public Text UI_takedown_targetKilledBlinkingPopupText;
	#endregion
	
	#region Mission-Specific HUD Elements
	[Header("Mission-Specific HUD Elements")]
	
	public Image UI_racePlace_decoration;
	public Text UI_totalRacers;
	public Text UI_racePlace_suffix;
	public Text UI_racePlace_oneDigit;
	public Text UI_racePlace_twoDigits;
	
	public Image missionProgressBarStart;
	[Tooltip("The progress bar that gives the user an idea of how far along the current track he is.")]
	public Image UI_MissionProgressBar;
	
	public Image UI_MissionProgressBarFill;

	[Tooltip("The icon that represents this player on the progress bar.")]
	public Image UI_PlayerIconOnMissionProgressBar;
	[Tooltip("The prefab that represents boss enemies on our progress bar. When a new enemy is created, a copy of this will be made and stored a list.")]
	public Image UI_EnemyIconOnMissionProgressBarPrefab;
	private List<Image> UI_EnemyIconsForProgressBar = new List<Image>();
	
	[Tooltip("The timer used for missions that are timed.")]
	public Text UI_MissionTimer;
	[Tooltip("The timer used for missions that are timed once time is almost up.")]
	public Text UI_MissionTimer_AlmostOut;
	
	[Tooltip("The 'Kills To Win' word displayed for takedown missions.")]
	public Text UI_Takedown_KillsToWinText;
	[Tooltip("The 'Escaped XX__' text element for takedown missions.")]
	public Text UI_Takedown_EscapedText;
	
	[Tooltip("These sprites will be assigned to UI_RemainingNumber based on the number of enemies remaining in our takedown mission.")]
	public Sprite[] enemiesRemainingImages;
	
	public Image UI_policeStarsContainer;
	public Image UI_policeStarsEarned;
	public Sprite[] progressBarPlayerIcons;
	
	#endregion 
	
    #region Endless Mode Element

	#endregion

	#region Game Over HUD Elements
	[Header("Game Over HUD Elements")]
	[Tooltip("The main game over message that will popup when the game is over")]
	public Text UI_GameOverMainText;
	[Tooltip("The secondary game over message that will popup when the game is over.")]
	public Text UI_GameOverSecondaryText;
	[Tooltip("One of the strings in this array will be randomly chosen as the text of the UI_GameOverSecondaryText.")]
	public string[] gameOverSecondaryMessageVariants;
	
	public Text UI_EndlessKillNumber;
	#endregion

    #region fonts

	[Header("Fonts")]
    public FontGroup EnglishFonts, SpanishFonts, RussianFonts, ChineseFonts; 
    [System.Serializable]
    public class FontGroup
    {
        public Font Header, Paragraph, Title, Misc1,Subtitle;
    }

    private List<Text> textObjs;

    public void ChangeTextObjectFonts()
    {
        if (textObjs == null)
        {
            textObjs = new List<Text>();
            GetComponentsInChildren(true, textObjs);
        }

        // Every language currently uses the English fonts. The other groups are assigned in the
        // inspector but never read.
        FontGroup fonts = EnglishFonts;

        SGF.Debuger.Log("todo localization");

        for (int i = 0; i < textObjs.Count; i++)
        {
            // Matching is on font-name substrings and the checks run in sequence. A font swapped
            // in by an earlier check is tested again by the later ones, so the order matters if
            // names overlap.
            if (textObjs[i].font.name.Contains("Header"))
            {
                textObjs[i].font = fonts.Header;
            }
            if (textObjs[i].font.name.Contains("Paragraph"))
            {
                textObjs[i].font = fonts.Paragraph;
            }
            if (textObjs[i].font.name.Contains("Title"))
            {
                textObjs[i].font = fonts.Title;
            }
            if (textObjs[i].font.name.Contains("DCCAsh"))
            {
                textObjs[i].font = fonts.Misc1;
            }
            if (textObjs[i].font.name.Contains("MyriadPro"))
            {
                textObjs[i].font = fonts.Subtitle;
            }
        }
    }
    #endregion  fonts
    #region Tutorial
    [Header("Tutorial")]
    public Image UI_TutorialAccelerateMeter;
    public Image UI_TutorialBoost,UI_TutorialAttack,UI_TutorialCrital,UI_TutorialRangedWeapon,UI_TutorialReset;
    #endregion
    [Header("Buffs")]
    [SerializeField]private GameObject ammonEnhancement;
    [SerializeField]private  GameObject nitroAndHealthEnhance;
    [SerializeField]private  GameObject attackDamangeEnhance;
    [SerializeField] private GameObject oneUpEnhancement;
	
	#region Mono Monthods
	/// <summary>
	/// Initializes HUD once at the game.
	/// </summary>
	private void Awake () {
		ActivateAndDisableAllPopupMessages();
		ActivateAllMissionSpecificHUDelements();
		DisableAllMissionSpecificHUDelements();
		RegisterEvents();
        if (RRDebug.DisableHUDElements)
        {
            HudCanvas.enabled = false;
        }
        DisableTutorialSpecificHUDElement();
	}
	
	/// <summary>
    /// Called once per frame.
    /// </summary>
    private void Update () {
        //This checks to see if we want to hide our enemy health bar with its fade out effect.  We want to leave it
        //on the screen for a certain amount of time before fading it out.  If more time passes than there is on the
        //clock, we shut off the GUI element.
        CheckForHideEnemyHealthMeter();
		UpdateBlinkingPopupMessages();
		UpdateFadeInOutPopupMessages();
    }
	
	/// <summary>
	/// This event is called when our HUD gameObject is disabled.
	/// </summary>
	private void OnDisable(){
		// The bars are snapped to their true values on disable because display coroutines stop
		// with the object and would leave a half-lerped value behind.
		UpdateNitroDisplay(true);
		UpdateHPDisplay(true);
        if (HudCanvas != null)
        {
            if (fadeToBlackOnCrash.canvasRenderer != null)
            {
                fadeToBlackOnCrash.CrossFadeAlpha(0.0f, 0.0f, true);
                fadeToBlackOnCrash.enabled = false;
            }
        }
	}
	
	private void OnDestroy(){
		UnregisterEvents();
	}
	
	#endregion
	
	#region Event Handling
	
	private void RegisterEvents(){
		GameMode.GameModeFailedAction += DisplayGameOverMessage;
	}
	
	private void UnregisterEvents(){
		GameMode.GameModeFailedAction -= DisplayGameOverMessage;
	}
	
	/// <summary>
	/// Displays our game over message after GameMode fires its game over event.
	/// </summary>
	private void DisplayGameOverMessage(){
		if(gameOverSecondaryMessageVariants != null){
			var randomGameOverMessage = gameOverSecondaryMessageVariants.Random();
			UI_GameOverSecondaryText.text = randomGameOverMessage;
		}
		UI_GameOverMainText.enabled = true;
		UI_GameOverSecondaryText.enabled = true;
		UI_GameOverMainText.CrossFadeAlpha(1.0f, 1.5f, true);
		UI_GameOverSecondaryText.CrossFadeAlpha(1.0f, 4.0f, true);
	}

    #endregion
	
    #region Represented HUD States
    /// <summary>
    /// Initializes the HUD once when the game starts, including the player-specific assignments.
    /// Right now, since we have singleplayer, this is done once, however in the future (when we
    /// have splitscreen co-op, for example), this needs to be turned into a list and assigned for each
    /// player.  When we move to the Managers, we need to make sure we include HUD management.
    /// </summary>
    public bool IsHUDRRInitialized { get; private set; }
    public bool RRInitializeHUD(RRPlayer player) {
        // This is idempotent, so the weapon slot images are instantiated only once for the HUD's
        // lifetime.
        if (IsHUDRRInitialized)
            return true;
        this.player = player;
        
        FadeInOrOutMainCanvasGroup(false, 0.0f);
        
        // The slot images must exist before their scale is read and they are positioned;
        // RefreshPositions iterates both arrays.
        InstantiateOurWeaponInventoryUIImages();
		// The scale is read from the template after instantiation, so PositionAndScale multiplies
		// from the template scale, not from a copy's.
		initScaleOfWeaponSlotIconImages = UI_weaponSlotToCopy.rectTransform.localScale;
        RefreshPositionsAndScaleOfOurWeaponInventoryUIImages();
        
        IsHUDRRInitialized = true;
        return true;
    }

    /// <summary>
    /// Teardowns the HUD.
    /// </summary>
    public bool RRTeardownHUD() {
        if (!IsHUDRRInitialized)
            return true;
        
		// hudAlpha is created lazily in FadeInOrOutMainCanvasGroup, so teardown before any fade
		// would dereference null here.
		hudAlpha.IsAnimating = false;	//we need to stop any alpha transitions so we don't have a NPE on our mainCanvasGroup.
        IsHUDRRInitialized = false;
        return true;
    }

    public int DebugNumAdvCarsAlive;
    public int DebugNumActorsAlive;
    private int DebugMaxActorsAliveAtOnceInScene;
    private int DebugMaxAdvanceCarsAliveAtOnceInScene;

    /// <summary>
    /// For each scene that's loaded, we need to initialize our HUD again, so all of its values are appropriate.
    /// </summary>
    public bool IsHUDRRInitializedForScene { get; private set; }
    public bool RRInitializeHUDForScene(RRPlayer player) {
        // Guarded per scene; RRTeardownHUDForScene clears the flag so the next scene runs this
        // again.
        if (IsHUDRRInitializedForScene)
            return true;
        
		DebugMaxActorsAliveAtOnceInScene = 0;
		DebugMaxAdvanceCarsAliveAtOnceInScene = 0;
		
    	// This reads the field this.player, not the parameter, so RRInitializeHUD must already
    	// have stored the player.
    	var playerCamera = this.player.rrCamera.Camera;
		
        //We'll do these regardless of the number of total players
        MakeSplitscreenHUDNonStoryAdjustments();
		fadeToBlackOnCrash.CrossFadeAlpha(0.0f, 0.0f, true);
		fadeToBlackOnCrash.enabled = false;
        
        IsHUDRRInitializedForScene = true;
		// RegisterBtnEvent reuses each button's EventTrigger and replaces its onClick listeners,
		// so running it once per scene initialisation does not stack handlers.
		RegisterBtnEvent(player.actor.GetComponent<MobileControls>());
        return true;
    }

	public void RegisterBtnEvent(MobileControls mobileCtrl)
	{
		EventTrigger.Entry downEntry = new EventTrigger.Entry();
		downEntry.eventID = EventTriggerType.PointerDown;
		UnityEngine.Events.UnityAction<BaseEventData> downAction = (bed) =>
		{
			// The attack and boost hints are shown at most once per HUD lifetime, and only before
			// the HUD tutorial has been saved as viewed. The first nitro or melee press can
			// trigger them before the timed tutorial sequence does.
			if (!isNitroAndAttackShowed&&!(SavedDataManager.playerSave.tutorialHUDViewed))
			{
				isNitroAndAttackShowed = true;
				StartCoroutine (ShowNormalTutorialElement (UI_TutorialAttack.transform,10f));
				StartCoroutine (ShowNormalTutorialElement (UI_TutorialBoost.transform,10f));
			}
			mobileCtrl.OnNitroBtnDown(bed);
		};
		downEntry.callback.AddListener(downAction);

		EventTrigger.Entry upEntry = new EventTrigger.Entry();
		upEntry.eventID = EventTriggerType.PointerUp;
		// The same delegate variable is reused for each handler. Each AddListener call captures
		// the value it has at that moment, so reassigning it later does not change earlier
		// listeners.
		downAction = mobileCtrl.OnNitroBtnUp;
		upEntry.callback.AddListener(downAction);
		
		EventTrigger trigger = nitro_btn.gameObject.GetComponent<EventTrigger>();
		if (trigger == null) trigger = nitro_btn.gameObject.AddComponent<EventTrigger>();
		// Assigning a new list replaces any entries on the new trigger, so each button holds
		// exactly one down and one up entry.
		trigger.delegates = new List<EventTrigger.Entry>();
		trigger.delegates.Add(downEntry);
		trigger.delegates.Add(upEntry);




		EventTrigger.Entry rangedDownEntry = new EventTrigger.Entry();
		rangedDownEntry.eventID = EventTriggerType.PointerDown;
		downAction = mobileCtrl.OnRangedAttackBtnDown;
		rangedDownEntry.callback.AddListener(downAction);
        
		EventTrigger.Entry rangedUpEntry = new EventTrigger.Entry();
		rangedUpEntry.eventID = EventTriggerType.PointerUp;
		downAction = mobileCtrl.OnRangedAttackBtnUp;
		rangedUpEntry.callback.AddListener(downAction);
		
		EventTrigger rangedTrigger = rangedAttack_btn.gameObject.GetComponent<EventTrigger>();
		if (rangedTrigger == null) rangedTrigger = rangedAttack_btn.gameObject.AddComponent<EventTrigger>();
		rangedTrigger.delegates = new List<EventTrigger.Entry>();
		rangedTrigger.delegates.Add(rangedDownEntry);
		rangedTrigger.delegates.Add(rangedUpEntry);




		EventTrigger.Entry meleeDownEntry = new EventTrigger.Entry();
		meleeDownEntry.eventID = EventTriggerType.PointerDown;
		downAction = (bed) =>
		{ 
			if (!isNitroAndAttackShowed&&!(SavedDataManager.playerSave.tutorialHUDViewed))
			{
				isNitroAndAttackShowed = true;
				StartCoroutine (ShowNormalTutorialElement (UI_TutorialAttack.transform,10f));
				StartCoroutine (ShowNormalTutorialElement (UI_TutorialBoost.transform,10f));
			}
			mobileCtrl.OnMeleeAttckBtnDown(bed);
		};
		meleeDownEntry.callback.AddListener(downAction);
		
		EventTrigger.Entry meleeUpEntry = new EventTrigger.Entry();
		meleeUpEntry.eventID = EventTriggerType.PointerUp;
		downAction = mobileCtrl.OnMeleeAttackBtnUp;
		meleeUpEntry.callback.AddListener(downAction);
		
		EventTrigger meleeTrigger = meleeAttack_btn.gameObject.GetComponent<EventTrigger>();
		if (meleeTrigger == null) meleeTrigger = meleeAttack_btn.gameObject.AddComponent<EventTrigger>();
		meleeTrigger.delegates = new List<EventTrigger.Entry>();
		meleeTrigger.delegates.Add(meleeDownEntry);
		meleeTrigger.delegates.Add(meleeUpEntry);
        

        
        switch_btn.onClick.RemoveAllListeners();
        switch_btn.onClick.AddListener(()=> {mobileCtrl.OnSwitchMeleeWpnBtnClick();});
        // Switch and pause stay hidden until the HUD tutorial has been viewed.
        switch_btn.gameObject.SetActive(SavedDataManager.playerSave.tutorialHUDViewed);
        
		pause_btn.onClick.RemoveAllListeners();
		pause_btn.onClick.AddListener(()=>{GUIManager.PlayGUISound(GUIManager.OnClickClip,1,1);OnPauseBtnClick();});
        pause_btn.gameObject.SetActive(SavedDataManager.playerSave.tutorialHUDViewed);
        
		reposition_btn.onClick.RemoveAllListeners();
		reposition_btn.onClick.AddListener(()=>{GUIManager.PlayGUISound(GUIManager.OnClickClip,1,1);OnRepositionBtnClick();});
	}
	void OnPauseBtnClick()
	{
        if (Mission.IsMissionActuated)
        {
            Manager<Overseer>.Instance.SetPauseState(true, player, 0.25f);
            GUIManager.PauseMenu.Show();
        }
	}

	public static bool PutMeBackOnTheTrackHasBeenClicked;

	void OnRepositionBtnClick()
	{
		// Repositioning is only allowed while riding and alive. The static flag is set only when a
		// reposition actually happens.
		if (!player.actor.RRBike.IsKnockedOffBike && player.actor.RRHealthTracker.isAlive)
		{
			// In endless missions, while the player is inside the too-far-from-track zone, the
			// bike is placed back at the zone's entry point. Otherwise it uses the default
			// placement.
			if (GameMode.Current.CurrentMission is EndlessMission&& Manager<SceneManager>.Instance.roadManager.tooFarFromTrackZone.trigged)
			{
				player.actor.RRBike.PutThisBikerBackOnTheTrack(false, Manager<SceneManager>.Instance.roadManager.tooFarFromTrackZone.entryLocation);
			}else
			{
				player.actor.RRBike.PutThisBikerBackOnTheTrack(false);
			}
			PutMeBackOnTheTrackHasBeenClicked = true;
		}
	}
	
    /// <summary>
    /// Teardowns the HUD for a scene, at the end of a Mission.
    /// </summary>
    public bool RRTeardownHUDForScene() {
        if (!IsHUDRRInitializedForScene)
            return true;
        
        IsHUDRRInitializedForScene = false;
        return true;
    }

    /// <summary>
    /// Activate gameplay HUD.
    /// </summary>
    public bool IsHUDRRActuated { get; private set; }
    public void RRActuateHUD(){
        if (IsHUDRRActuated)
            return;
        
        UpdateNitroDisplay(true);
        UpdateHPDisplay(true);
        
        IsHUDRRActuated = true;
        FadeInOrOutMainCanvasGroup(true, 0.2f);
        // The first-run tutorial sequence starts only on the first actuation, because
        // IsHUDRRActuated guards repeat calls.
        if (!(SavedDataManager.playerSave.tutorialHUDViewed))
        {
            StartCoroutine(ShowAccelerateMeterTutorial());
		MSingleton<FlurryAnalysis>.Instance.TutorialShowEvent((int)TutorialStep.STEER);
        }
        // All buff icons are hidden first, then re-enabled for each purchased store item, so a
        // buff no longer owned does not stay lit from a previous actuation.
        ammonEnhancement.SetActive(false);
        nitroAndHealthEnhance.SetActive(false);
        attackDamangeEnhance.SetActive(false);
        oneUpEnhancement.SetActive(false);
        for (int i = 0; i < GUIManager.StoreMenu.guiStoreItems.Length; i++)
        {
            if (GUIManager.StoreMenu.guiStoreItems[i].purchasedByPlayer)
            {
                if (GUIManager.StoreMenu.guiStoreItems[i].DisplayedItem is AmmoUpEnhancement)
                {
                    ammonEnhancement.SetActive(true);
                }else if (GUIManager.StoreMenu.guiStoreItems[i].DisplayedItem is MaxNitroAndHealthUpEnhancement)
                {
                    nitroAndHealthEnhance.SetActive(true);
                }else if (GUIManager.StoreMenu.guiStoreItems[i].DisplayedItem is AttackDamageUpEnhancement)
                {
                    attackDamangeEnhance.SetActive(true);
                }else if (GUIManager.StoreMenu.guiStoreItems[i].DisplayedItem is OneUpEnhancement)
                {
                    oneUpEnhancement.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Deactivates the gameplay hUD.
    /// </summary>
    public void RRDeactuateHUD(){
        if (!IsHUDRRActuated)
            return;
        
        IsHUDRRActuated = false;
        FadeInOrOutMainCanvasGroup(false, 0.2f);
        
        if (currentDisplayOverflowWeaponCoroutine != null)
        {
            MonoBehaviourProxy.HaltCoroutine(currentDisplayOverflowWeaponCoroutine);
            // The handle is cleared so StopDisplayingOverflowWeapon and the next display call do
            // not halt a coroutine that has already stopped.
            currentDisplayOverflowWeaponCoroutine = null;   //if we don't do this, we'll get an annoying memory space issue.
        }
        
        StopAllFadeInOutPopupMessages();
        StopAllBlinkingPopupMessages();
		DisableEnemyHealthBar();
    }

    private bool splitScrnrWideAspectRatioAdjustmentsMade;

    /// <summary>
    /// If our user is running a high horizontal resolution (so there's an overlap on the top part of the screeen
    /// when we calc screen size) we need to adjust these images accordingly. Right now, we have the issue on iPad-Air screens.
    /// </summary>
    private void MakeSplitscreenHUDNonStoryAdjustments(){
        // This runs once per HUD lifetime. Later scenes would otherwise shift the same elements
        // again by another 33 and -30 units.
        if (splitScrnrWideAspectRatioAdjustmentsMade)   //we don't want to adjust the same HUD element twice.
            return;
            
        var playerCamera = player.rrCamera.Camera;
        float widthToHeightRatio = (float)playerCamera.pixelWidth/(float)playerCamera.pixelHeight;
        
        // The adjustment applies only when the camera is wider than 2.5:1, for example 2400x900
        // (about 2.67). At 16:9 (about 1.78) nothing moves.
        if(widthToHeightRatio > 2.5f){
            splitScrnrWideAspectRatioAdjustmentsMade = true;
            rearviewMirrorMaskTransform.localScale = new Vector3(rearviewMirrorMaskTransform.localScale.x, rearviewMirrorMaskTransform.localScale.y * 0.77f, rearviewMirrorMaskTransform.localScale.z);
            rearviewMirrorOutlineTransform.localScale = new Vector3(rearviewMirrorOutlineTransform.localScale.x, rearviewMirrorOutlineTransform.localScale.y * 0.77f, rearviewMirrorOutlineTransform.localScale.z);
            rearviewMirrorMaskTransform.localPosition = new Vector3(rearviewMirrorMaskTransform.localPosition.x, rearviewMirrorMaskTransform.localPosition.y + 33.0f, rearviewMirrorMaskTransform.localPosition.z);
            rearviewMirrorOutlineTransform.localPosition = new Vector3(rearviewMirrorOutlineTransform.localPosition.x, rearviewMirrorOutlineTransform.localPosition.y + 33.0f, rearviewMirrorOutlineTransform.localPosition.z);
            
            
            var emptyHealthBarRectTransform = UI_bossHealthBarEmpty.rectTransform;
            emptyHealthBarRectTransform.localPosition = new Vector3(emptyHealthBarRectTransform.localPosition.x, emptyHealthBarRectTransform.localPosition.y - 30.0f, emptyHealthBarRectTransform.localPosition.z);
            var fillHealthBarRectTransform = UI_bossHealthBarFill.rectTransform;
            fillHealthBarRectTransform.localPosition = new Vector3(fillHealthBarRectTransform.localPosition.x, fillHealthBarRectTransform.localPosition.y - 30.0f, fillHealthBarRectTransform.localPosition.z);
            var fillShieldBarRectTransform = UI_shieldBarFill.rectTransform;
            fillShieldBarRectTransform.localPosition = new Vector3(fillShieldBarRectTransform.localPosition.x, fillShieldBarRectTransform.localPosition.y - 30.0f, fillShieldBarRectTransform.localPosition.z);
            var barNameRectTransform = UI_bossHealthBarName.rectTransform;
            barNameRectTransform.localPosition = new Vector3(barNameRectTransform.localPosition.x, barNameRectTransform.localPosition.y - 30.0f, barNameRectTransform.localPosition.z);
            var actorIconRectTransform = UI_actorHealthBarIcon.rectTransform;
            actorIconRectTransform.localPosition = new Vector3(actorIconRectTransform.localPosition.x, actorIconRectTransform.localPosition.y - 30.0f, actorIconRectTransform.localPosition.z);
            var healthCrossOutRectTransform = UI_healthBarCrossOut.rectTransform;
            healthCrossOutRectTransform.localPosition = new Vector3(healthCrossOutRectTransform.localPosition.x, healthCrossOutRectTransform.localPosition.y - 30.0f, healthCrossOutRectTransform.localPosition.z);
        }
    }
    
    /// <summary>
    /// If our user is running a high horizontal resolution (so there's an overlap on the top part of the screeen
    /// when we calc screen size) we need to adjust the location of these story-related images accordingly.
    /// Right now, we have the issue on iPad-Air screens.
    /// </summary>
    private void MoveSplitscreenHUDStoryDownOrUpTheScreen(bool moveStoryElementsDownTheScreen){
        // The current shift direction is tracked, so calls in the same direction do nothing and
        // the offset is never applied twice.
        if(moveStoryElementsDownTheScreen == storyHudElementsShiftedDownTheScreen)
            return;
        
        storyHudElementsShiftedDownTheScreen = moveStoryElementsDownTheScreen;
        
        var playerCamera = player.rrCamera.Camera;
        float widthToHeightRatio = (float)playerCamera.pixelWidth/(float)playerCamera.pixelHeight;
        
        if(widthToHeightRatio > 2.5f){
            float combatDialogueScalar;
            if(moveStoryElementsDownTheScreen){
                // The shift is applied relative to the current position, so repeated down/up
                // toggles cancel out. It assumes the elements start in the "up" layout.
                combatDialogueScalar = -StoryHudElementVerticalShift;
            }else{
                combatDialogueScalar = StoryHudElementVerticalShift;
            }
            var dialogueSubtitleRectTransform = UI_storySubtitle.rectTransform;
            dialogueSubtitleRectTransform.localPosition = new Vector3(dialogueSubtitleRectTransform.localPosition.x, dialogueSubtitleRectTransform.localPosition.y + combatDialogueScalar, dialogueSubtitleRectTransform.localPosition.z);
            
            var portraitImageRectTransform = UI_storyCharacterPortraitImage.rectTransform;
            portraitImageRectTransform.localPosition = new Vector3(portraitImageRectTransform.localPosition.x, portraitImageRectTransform.localPosition.y + combatDialogueScalar, portraitImageRectTransform.localPosition.z);
            
            var characterNameRectTransform = UI_storyCharacterName.rectTransform;
            characterNameRectTransform.localPosition = new Vector3(characterNameRectTransform.localPosition.x, characterNameRectTransform.localPosition.y + combatDialogueScalar, characterNameRectTransform.localPosition.z);
        }
    }
    
    private bool storyHudElementsShiftedDownTheScreen;
    private float StoryHudElementVerticalShift = 78;//Really sorry for this arbitrary number but it's the best that I could do to adjust to various aspect ratios (that we're gonna probably never change, by the way.)
	
    
    public void FadeInOrOutMainCanvasGroup(bool visible, float duration = 0)
    {
        // The HUD can only become visible while actuated; a request to show it before RRActuateHUD
        // sets the target alpha to 0.
        visible &= IsHUDRRActuated;
        // The GameObject is activated so the fade and any display coroutines can run;
        // StartCoroutine needs an active object.
        gameObject.SetActive(true);
        // The animator is built once from the current canvas alpha so the first fade starts from
        // whatever the scene set. The null check inside the lambda covers the canvas group being
        // destroyed while a transition is still running.
        if (hudAlpha == null && mainCanvasGroup != null) {
            hudAlpha = new AnimatedFloat(mainCanvasGroup.alpha, (a) => {
                if (mainCanvasGroup != null)
                    mainCanvasGroup.alpha = a;
            });
        }
        hudAlpha.Duration = duration;
        hudAlpha.Target = visible ? 1 : 0;
        // Raycasts follow visibility so the touch buttons stop taking input while the HUD is
        // hidden or fading out.
        mainCanvasGroup.blocksRaycasts = visible;
    }
		
    private AnimatedFloat hudAlpha;
	
    #endregion
	
	
	#region Player HUD Display Variables & Setup
	
	/// <summary>
	/// We want to make our crit attack meter visible.  We'll change the values after this.
	/// </summary>
	private void SetupCritAttackMeterDisplay(){
		UI_criticalAttackMeterEmpty.gameObject.SetActive(true);
		UI_criticalAttackMeterFill.gameObject.SetActive(true);
		UI_criticalAttackMeterFull.gameObject.SetActive(true);
		UI_criticalAttackMeterTutorial.gameObject.SetActive(true);
		
		UI_criticalAttackMeterEmpty.enabled = true;
		UI_criticalAttackMeterFill.enabled = false;
		UI_criticalAttackMeterFull.enabled = false;
		UI_criticalAttackMeterTutorial.enabled = false;
	}
	
	/// <summary>
	/// We'll need to update the fill on this as our player character uses his jetpack. Right now, this isn't
	/// tuned so there's no indication that it actively works, which is bad.
	/// </summary>
	private void ActivateAndDisableJetpackFuelDisplay(){
		UI_jumpJetFuelEmpty.gameObject.SetActive(true);
		UI_jumpJetFuelFill.gameObject.SetActive(true);
		
		UI_jumpJetFuelEmpty.enabled = false;
		UI_jumpJetFuelFill.enabled = false;
	}

	float hpDisplayValue = 0;
	Coroutine updateHPDisplayCoroutine;

	public void UpdateHPDisplay(bool immediate = false) {
        // If the HUD object is inactive, coroutines cannot start, so the value is written
        // directly.
        immediate = immediate || !gameObject.activeInHierarchy;
		if (immediate) {
			hpDisplayValue = player.health.CurrentHealth;
			UI_healthBarFill.fillAmount = hpDisplayValue / player.stats.currentMaxHealth;
			UI_currentHPText.text = ((int) Mathf.Ceil(hpDisplayValue)).ToString();
		}
		else if (updateHPDisplayCoroutine == null) {
			updateHPDisplayCoroutine = StartCoroutine(UpdateHPDisplayCoroutine());
		}
	}
	IEnumerator UpdateHPDisplayCoroutine() {
		float startValue = hpDisplayValue;
		float lerpValue = 0f;
		do {
			yield return null;
			// Dividing deltaTime by 0.25 finishes the lerp in about 0.25 s. Once lerpValue is at
			// least 1, Lerp returns CurrentHealth exactly and the loop ends. The HP text is only
			// updated on the immediate path.
			lerpValue += Time.deltaTime/ 0.25f;
			hpDisplayValue = Mathf.Lerp(startValue, player.health.CurrentHealth, lerpValue);
			UI_healthBarFill.fillAmount = hpDisplayValue / player.stats.currentMaxHealth;
		} while (hpDisplayValue != player.health.CurrentHealth);

		updateHPDisplayCoroutine = null;
	}

	float nitroDisplayValue = 0;
	Coroutine updateNitroDisplayCoroutine;

	public void UpdateNitroDisplay(bool immediate = false) {
        immediate = immediate || !gameObject.activeInHierarchy;
		if (immediate) {
			if (updateNitroDisplayCoroutine != null) {
				StopCoroutine(updateNitroDisplayCoroutine);
				updateNitroDisplayCoroutine = null;
			}
			nitroDisplayValue = player.stats.CurrentNitro;
			UI_nitroBarFill.fillAmount = nitroDisplayValue/ player.stats.actualMaxNitro;
		} 
		else if (updateNitroDisplayCoroutine == null) {
			updateNitroDisplayCoroutine = StartCoroutine(UpdateNitroDisplayCoroutine());
		}
	}
	IEnumerator UpdateNitroDisplayCoroutine() {
		float startValue = nitroDisplayValue;
		float lerpFactor = 0f;
		while(true){
			yield return null;
			lerpFactor += Time.deltaTime/ 1f;
			// When nitro drops below the displayed value, the bar snaps down at once instead of
			// animating. Only increases are animated, over about 1 s.
			if (player.stats.CurrentNitro < nitroDisplayValue) {
                // The immediate update stops this coroutine and clears its handle, so yield break
                // has to follow directly after.
                UpdateNitroDisplay(true);
				yield break;
			}
			nitroDisplayValue = Mathf.Lerp(startValue, player.stats.CurrentNitro, lerpFactor);
			UI_nitroBarFill.fillAmount = nitroDisplayValue / player.stats.actualMaxNitro;
			if (nitroDisplayValue == player.stats.CurrentNitro) {
				break;
			}
		}
		if (UI_nitroBarFill.fillAmount >= 1f) {
			SGF.Debuger.Log("todo nitro over flow");
		}
		updateNitroDisplayCoroutine = null;
	}

	public void ToggleFadeToBlackOnCrash(bool toggle){
		if(toggle){
            fadeToBlackOnCrash.enabled = true;
			fadeToBlackOnCrash.CrossFadeAlpha(1.0f, FadeToBlackOnCrashDuration, false);
		}else{
			fadeToBlackOnCrash.CrossFadeAlpha(0.0f, FadeToBlackOnCrashDuration, false);
		}
	}

	public void ToggleFadeToBlackOnLastMission(bool toggle)
	{
		if (toggle)
		{
			fadeToBlackOnLastMission.enabled = true;
			fadeToBlackOnLastMission.CrossFadeAlpha (1.0f, 0.5f, false);
		}else{
			fadeToBlackOnLastMission.CrossFadeAlpha(0.0f, 0.5f, false);
		}
	}
	
    /// <summary>
    /// The onLastMission fade-to-black image will be set to 0 (meaning invisible).
    /// </summary>
	public void SetFadeToBlackOnLastMission(){
		fadeToBlackOnLastMission.enabled = false;
		fadeToBlackOnLastMission.CrossFadeAlpha (0.0f, 0.0f, false);
	}
	
	/// <summary>
	/// This is public because we can have money changes during the story.
	/// </summary>
	int cashDisplayValue = 0;
	Coroutine updateCashDisplayCoroutine;
	public void UpdateCashDisplay(bool immediate = false) {
        immediate = immediate || !gameObject.activeInHierarchy;
		// The cash value is only tracked in cashDisplayValue; no UI element is written here.
		if (immediate) {
			if (updateCashDisplayCoroutine != null) {
				StopCoroutine(updateCashDisplayCoroutine);
				updateCashDisplayCoroutine = null;
			}
            if (HudCanvas != null)
            {
                cashDisplayValue = player.stats.currentMoney;
            }
		}
		else if (updateCashDisplayCoroutine == null) {
			updateCashDisplayCoroutine = StartCoroutine(UpdateCashDisplayCoroutine());
		}
	}
	const float CashDisplayLerpDuration = 1.5f;
	IEnumerator UpdateCashDisplayCoroutine() {
		int startValue = cashDisplayValue;
		float lerpFactor = 0f;
		do {
			yield return null;
			lerpFactor += Time.deltaTime / CashDisplayLerpDuration;
            if(HudCanvas != null)
            {
                // The lerp runs over 1.5 s and is rounded. For example, going from 100 to 400, at
                // half way it shows 250. It reads currentMoney every frame, so the loop ends once
                // the value is caught up.
                cashDisplayValue = Mathf.RoundToInt(Mathf.Lerp(startValue, player.stats.currentMoney, lerpFactor));
            }
		} while (cashDisplayValue != player.stats.currentMoney);
		updateCashDisplayCoroutine = null;
	}
	
	int critTutorialOccurencesInCurrentPlaythrough = 0;
	enum UIElementBlinkStates{
		NOT_BLINKING = 0,
		FADING_IN,
		FADING_OUT
	}
	
	UIElementBlinkStates critAttackMeterCurrentBlinkState = UIElementBlinkStates.NOT_BLINKING;
	float momentOfMostRecentCritAttackMeterBlinkChange = float.MinValue;
	public void UpdateCriticalAttackPercentDisplay(float criticalAttackPercent){
		// The meter has three bands: 0 or less hides the fill; between 0 and 1 shows a partial
		// fill; 1 or more shows the full overlay and puts the blink into FADING_IN.
		if(criticalAttackPercent <= 0.0f){
			UI_criticalAttackMeterFill.enabled = false;
			UI_criticalAttackMeterFull.enabled = false;
			UpdateCritTutorialDisplay();
			
			critAttackMeterCurrentBlinkState = UIElementBlinkStates.NOT_BLINKING;
		}else if(criticalAttackPercent < 1.0f){
			UI_criticalAttackMeterFill.enabled = true;
			UI_criticalAttackMeterFill.fillAmount = criticalAttackPercent;
			
			UI_criticalAttackMeterFull.enabled = false;
			UpdateCritTutorialDisplay();
			
			critAttackMeterCurrentBlinkState = UIElementBlinkStates.NOT_BLINKING;
		}else{
			UI_criticalAttackMeterFill.enabled = true;
			UI_criticalAttackMeterFull.enabled = true;
			UI_criticalAttackMeterFill.fillAmount = criticalAttackPercent;
			UpdateCritTutorialDisplay();
			
			critAttackMeterCurrentBlinkState = UIElementBlinkStates.FADING_IN;
		}
	}
	
	/// <summary>
	/// We test our conditions to see if the crit attack 'how to' tutorial graphic needs to be displayed.
	/// The graphic is shown a limited number of times per playthrough.
	/// </summary>
	private void UpdateCritTutorialDisplay(){
		//the tutorial only applies to full crit points while armed with a melee weapon that can swing.
		if(player.actor.UnchangingElements.myGeneralCombatScript.CurrentCriticalAttackPoints >= 100.0f && player.actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected is SwingableMeleeWeapon){
			// The count only goes up on the transition to visible, so a tutorial already showing
			// does not use up more of the 25 allowed displays.
			if(critTutorialOccurencesInCurrentPlaythrough < MaxCritTutorialDisplaysPerPlaythrough && !UI_criticalAttackMeterTutorial.enabled){	//only increment the number if we're newly beginning the critical attack tutorial.
				critTutorialOccurencesInCurrentPlaythrough++;
				UI_criticalAttackMeterTutorial.enabled = true;
			}
		}else{
			UI_criticalAttackMeterTutorial.enabled = false;
		}
	}
	
	/// <summary>
	/// The crit attack meter blinks faster or slower depending on the value of CritMeterFullBlinkDuration.
	/// </summary>
	private void UpdateFullCritAttackMeterBlink(){
		// The blink toggles every 0.33 s, and each cross-fade also lasts 0.33 s, so each
		// half-blink runs its full length.
		if(Time.time > momentOfMostRecentCritAttackMeterBlinkChange + CritMeterFullBlinkDuration){
			momentOfMostRecentCritAttackMeterBlinkChange = Time.time;
			if(critAttackMeterCurrentBlinkState == UIElementBlinkStates.FADING_IN){
				critAttackMeterCurrentBlinkState = UIElementBlinkStates.FADING_OUT;
				
				UI_criticalAttackMeterFull.CrossFadeAlpha(0.1f, CritMeterFullBlinkDuration, true);
				if(UI_criticalAttackMeterTutorial.enabled){
					UI_criticalAttackMeterTutorial.CrossFadeAlpha(0.3f, CritMeterFullBlinkDuration, true);
				}
			}else{	//fading out, so set it to fade in
				critAttackMeterCurrentBlinkState = UIElementBlinkStates.FADING_IN;
				
				UI_criticalAttackMeterFull.CrossFadeAlpha(1.0f, CritMeterFullBlinkDuration, true);
				if(UI_criticalAttackMeterTutorial.enabled){	//yeah we're making one of these things for each alpha display coordinated to the blinking rate of the CriticalAttackMeterFull var.
					UI_criticalAttackMeterTutorial.CrossFadeAlpha(1.0f, CritMeterFullBlinkDuration, true);
				}
			}	// end of else{} block representing that FADING_OUT is happening.
		}	//end of time test for crit blink
	}
	
	
	/// <summary>
	/// Toggles the the jumpjet.
	/// </summary>
	/// <param name="toggle">
	/// True to show the jumpjet display, false to hide it.
	/// </param>
	public void ToggleJumpJetDisplay(bool toggle){
		UI_jumpJetFuelEmpty.enabled = toggle;
		UI_jumpJetFuelFill.enabled = toggle;
		// Image clamps fillAmount to 0 to 1, so 100 results in a full bar.
		UI_jumpJetFuelFill.fillAmount = 100.0f;
	}
	
	/// <summary>
	/// As our player character uses his jumpJet, we'll update this value.  The value is a fill percentage
	/// of the jumpjet HUD element, so it should basically be 85%, 67%, 42% etc.
	/// </summary>
	public void UpdateJumpJetFuelDisplay(float fillPercentage){
		UI_jumpJetFuelFill.fillAmount = fillPercentage;
	}

	private float momentOfLastEnemyHealthBarModification;
	
	/// <summary>
	/// Sets up the health bar display of our currently attacked enemy.
	/// </summary>
	/// <param name="enemyName">
	/// The name of the enemy to display.
	/// </param>
	/// <param name="enemyCurrentHealthPercentage">
	/// Enemy current health as a percent.
	/// </param>
	public void ModifyEnemyHealthBar(string enemyName, RRGang enemyGang, float enemyCurrentHealthPercentage, float enemyCurrentShieldPercentage, bool isBoss){
		momentOfLastEnemyHealthBarModification = Time.time;
		
		UI_actorHealthBarIcon.enabled = true;
		if(isBoss){
			UI_actorHealthBarIcon.sprite = healthIconLeader;
		}else{
			UI_actorHealthBarIcon.sprite = healthIconEnemy;
		}
		
		// This is always true because the icon is enabled just above; SetNativeSize runs on every
		// call.
		if(UI_actorHealthBarIcon.enabled){
			UI_actorHealthBarIcon.SetNativeSize();
		}
		
		UI_bossHealthBarEmpty.enabled = true;
		UI_bossHealthBarEmpty_01.enabled = true;
		UI_bossHealthBarFill.enabled = true;
		UI_bossHealthBarName.enabled = true;
		
		UI_bossHealthBarFill.fillAmount = enemyCurrentHealthPercentage;
		UI_bossHealthBarName.text = enemyName;
		
		// CheckForHideEnemyHealthMeter may have faded these graphics to alpha 0 without disabling
		// them, so a new hit fades them back in.
		UI_bossHealthBarFill.CrossFadeAlpha(1.0f, 0.5f, false);	//in case we're currently invisible from disappearing
		if(enemyCurrentShieldPercentage > 0.0f){
			UI_shieldBarFill.enabled = true;
			UI_shieldBarFill.fillAmount = enemyCurrentShieldPercentage;
			UI_shieldBarFill.CrossFadeAlpha(0.8f, 0.5f, false);	//in case we're currently invisible from disappearing
		}else{
			UI_shieldBarFill.enabled = false;
		}
		
		// A positive health percentage means the enemy is still alive. Old blinking entries are
		// cleared and the bar fades back in. Zero or below makes the bar blink out with a
		// crossout.
		if(enemyCurrentHealthPercentage > 0.0f){
			//first remove them so we don't double add into the blinking popup list.
			RemoveBlinkingPopupFromList(UI_bossHealthBarEmpty);
			RemoveBlinkingPopupFromList(UI_bossHealthBarEmpty_01);
			RemoveBlinkingPopupFromList(UI_bossHealthBarName);
			RemoveBlinkingPopupFromList(UI_actorHealthBarIcon);
			
			UI_bossHealthBarEmpty.CrossFadeAlpha(1.0f, 0.5f, false);	//in case we're currently invisible from disappearing
			UI_bossHealthBarEmpty_01.CrossFadeAlpha(1.0f, 0.5f, false);	//in case we're currently invisible from disappearing
			UI_bossHealthBarName.CrossFadeAlpha(1.0f, 0.5f, false);	//in case we're currently invisible from disappearing
			UI_actorHealthBarIcon.CrossFadeAlpha(1.0f, 0.5f, false);	//in case we're currently invisible from disappearing
			UI_healthBarCrossOut.enabled = false;
		}else{
			// The extra 0.1 s keeps the popup alive a little longer than the health-bar persist
			// window, so CheckForHideEnemyHealthMeter starts the fade before the blinking popup
			// disables the element.
			NewBlinkingPopup(UI_bossHealthBarEmpty, EnemyHealthBarPersistDuration + 0.1f, true);
			NewBlinkingPopup(UI_bossHealthBarEmpty_01, EnemyHealthBarPersistDuration + 0.1f, true);
			NewBlinkingPopup(UI_bossHealthBarName, EnemyHealthBarPersistDuration + 0.1f, true);
			
			UI_healthBarCrossOut.CrossFadeAlpha(1.0f, 0.5f, false);//in case we're currently invisible from disappearing
			UI_healthBarCrossOut.enabled = true;
			UI_healthBarCrossOut.fillAmount = 0f;	//this is animated in a coroutine.
			StartCoroutine(FillInHealthBarCrossout());
			NewBlinkingPopup(UI_actorHealthBarIcon, EnemyHealthBarPersistDuration + 0.1f, true);
		}
	}
	
	private IEnumerator FillInHealthBarCrossout(){
		while(UI_healthBarCrossOut.fillAmount < 1.0f){
			// At 4 per second, filling from 0 to 1 takes about 0.25 s. The loop exits once
			// fillAmount reaches 1, since Image clamps fill to that value.
			UI_healthBarCrossOut.fillAmount += HealthBarCrossoutFillSpeed * Time.deltaTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// Makes the enemy's health bar fade away if we pass our current time threshold, and we have ceased fighting the enemy.
	/// </summary>
	private void CheckForHideEnemyHealthMeter(){
		if(UI_bossHealthBarEmpty.enabled == true){
			if(Time.time > momentOfLastEnemyHealthBarModification + EnemyHealthBarPersistDuration){
				
				// CrossFadeAlpha changes the CanvasRenderer alpha, not color.a. If color.a stays
				// above 0, this branch keeps restarting the 0.1 s fade each frame instead of
				// reaching the disable branch.
				if(UI_bossHealthBarEmpty.color.a > 0.0f){
					UI_bossHealthBarEmpty.CrossFadeAlpha(0.0f, 0.1f, false);
					UI_bossHealthBarEmpty_01.CrossFadeAlpha(0.0f, 0.1f, false);
					UI_bossHealthBarFill.CrossFadeAlpha(0.0f, 0.1f, false);
					UI_bossHealthBarName.CrossFadeAlpha(0.0f, 0.1f, false);
					UI_actorHealthBarIcon.CrossFadeAlpha(0.0f, 0.1f, false);
					UI_healthBarCrossOut.CrossFadeAlpha(0.0f, 0.1f, false);
					
					if(UI_shieldBarFill.enabled){
						UI_shieldBarFill.CrossFadeAlpha(0.0f, 0.1f, false);						
					}
				}else{
					UI_bossHealthBarEmpty.enabled = false;
					UI_bossHealthBarEmpty_01.enabled = false;
					UI_bossHealthBarFill.enabled = false;
					UI_bossHealthBarName.enabled = false;
					UI_shieldBarFill.enabled = false;
					UI_actorHealthBarIcon.enabled = false;
					UI_healthBarCrossOut.enabled = false;
				}
			}		
		}
	}
	
	private void DisableEnemyHealthBar(){
		// Zeroing the timestamp makes the next Update treat the persist window as expired, so a
		// visible bar begins its fade-out right away.
		momentOfLastEnemyHealthBarModification = 0.0f;
		UI_healthBarCrossOut.enabled = false;
	}
	
	#endregion
	
	#region Weapon Selection HUD Methods

	/// <summary>
	/// Creates the weapon slot images for slot 0 and slot 1.
	/// </summary>
	private void InstantiateOurWeaponInventoryUIImages(){
		UI_weaponSlotZeroWeaponImages = new Image[1];
        UI_weaponSlotOneWeaponImages = new Image[1];

        for(int i = 0; i < UI_weaponSlotZeroWeaponImages.Length; i++){
			UI_weaponSlotZeroWeaponImages[i] = InstantiateNewWeaponSlotImage(i);
        };
        for(int i = 0; i < UI_weaponSlotOneWeaponImages.Length; i++){
			UI_weaponSlotOneWeaponImages[i] = InstantiateNewWeaponSlotImage(i);
        };
	}
	
	/// <summary>
	/// Positions and scales the weapon slot images on their attack buttons.
	/// </summary>
	private void RefreshPositionsAndScaleOfOurWeaponInventoryUIImages(){
		for(int i = 0; i < UI_weaponSlotZeroWeaponImages.Length; i++){
			PositionAndScaleWeaponSlotImage(UI_weaponSlotZeroWeaponImages[i], meleeAttack_btn.transform, 1.0f);
        };
		for(int i = 0; i < UI_weaponSlotOneWeaponImages.Length; i++){
			PositionAndScaleWeaponSlotImage(UI_weaponSlotOneWeaponImages[i], rangedAttack_btn.transform, 1.0f);
        };
	}
	
	private void PositionWeaponLevelImage(Image weaponLevelImage, Vector3 weaponLevelAnchoredPosition){
        weaponLevelImage.rectTransform.anchoredPosition3D = weaponLevelAnchoredPosition;
	}
	
	/// <summary>
	/// Instantiates the new weapon slot image.
	/// </summary>
	/// <returns>
	/// The new weapon slot image.
	/// </returns>
	/// <param name='indexInWeaponList'>
	/// Index in weapon list.
	/// </param>
	private Image InstantiateNewWeaponSlotImage(int indexInWeaponList){
		Image newWeaponSlotImage = Instantiate(UI_weaponSlotToCopy);
		newWeaponSlotImage.gameObject.SetActive(true);
		newWeaponSlotImage.enabled = true;
		newWeaponSlotImage.rectTransform.SetParent(HudCanvas.transform);
        if (indexInWeaponList == 0)
        {
            // Index 0 goes just above the higher of the two attack buttons. Any later index would
            // be placed below them, offset by the per-slot maximum.
            newWeaponSlotImage.transform.SetSiblingIndex(Mathf.Max(meleeAttack_btn.transform.GetSiblingIndex(), rangedAttack_btn.transform.GetSiblingIndex()) + 1);
        }
        else {
            newWeaponSlotImage.transform.SetSiblingIndex(Mathf.Min(meleeAttack_btn.transform.GetSiblingIndex(), rangedAttack_btn.transform.GetSiblingIndex()) - (MaxWeaponsPerInventorySlot) - indexInWeaponList);
        }
		return newWeaponSlotImage;
	}
	
	/// <summary>
	/// Very simple method for positioning our weapon slot images correctly.  We need this because 2 (well, 4) steps need
	/// to be taken for proper positioning.  Otherwise the pivot point will not be in the exact bottom left corner of our
	/// lower left most icon, for example.
	/// </summary>
	private void PositionAndScaleWeaponSlotImage(Image imageToPosition, Transform parentTransform, float scaleMultiplier){
		// Reparenting first and then moving the image to the first sibling draws it behind the
		// button's own graphics. The local positions are then relative to the button.
		imageToPosition.transform.SetParent(parentTransform);
		imageToPosition.rectTransform.SetAsFirstSibling();
        if (parentTransform == meleeAttack_btn.transform)
        {
            imageToPosition.transform.localPosition = new Vector3(0, 15f, 0);
        }
        else {
            imageToPosition.transform.localPosition = new Vector3(-11f, 21, 0);
        }
		imageToPosition.rectTransform.localScale = initScaleOfWeaponSlotIconImages * scaleMultiplier;
		imageToPosition.SetNativeSize();
	}
	
	/// <summary>
	/// Activates and disables the rearview mirror. We'll have to make adjustments from screen size to screen size, particularly
	/// for scaling on tablets and iphones.
	/// </summary>
	private void ActivateAndDisableRearviewMirror(){
		UI_rearviewMirror.gameObject.SetActive(true);
		UI_rearviewMirror.enabled = false;
	}

	#endregion
    #region HUD State: Update Weapon Inventory
    private int currentWeaponListSelected = -1;

    /// <summary>
    /// Updates the weapon inventory shown on hud based on user's weapon inventory
    /// </summary>
    /// <param name="weaponListSelected">current weapon list selected</param>
    public void UpdateWeaponsInventoryDisplay(int weaponListSelected)
    {
        currentWeaponListSelected = weaponListSelected;
        WeaponSelector wpnSelector = player.actor.UnchangingElements.myWeaponSelectScript;
        
        UpdateSpritesForWeaponInventoryIcons(UI_weaponSlotZeroWeaponImages,
			wpnSelector.slotZeroWeaponsList, 0); 
        
        UpdateSpritesForWeaponInventoryIcons(UI_weaponSlotOneWeaponImages,
			wpnSelector.slotOneWeaponsList, 1); 
        
        //reposition each time the icons change
        RefreshPositionsAndScaleOfOurWeaponInventoryUIImages();
    }
    
    /// <summary>
    /// Called when a weapon count increases.
    /// </summary>
    /// <param name="weaponToMakeBlink">weapon that increase its count</param>
	public void MakeWeaponIconBlink(WeaponBase weaponToMakeBlink){
        int slotSelected = (int)weaponToMakeBlink.hudInventoryLocation;
        Image[] imageSelected = null;
        switch (slotSelected)
        {
            case 0:
                imageSelected = UI_weaponSlotZeroWeaponImages;
				break;
            case 1:
                imageSelected = UI_weaponSlotOneWeaponImages;
				break;
            case 2:
                imageSelected = UI_weaponSlotTwoWeaponImages;
				break;
            case 3:
                imageSelected = UI_weaponSlotThreeWeaponImages;
				break;
        }
    }
    
    /// <summary>
    /// Updates the sprites for weapon inventory hud elements
    /// </summary>
    /// <param name="iconImagesForOurWeaponList">weapon inventory UI elements</param>
    /// <param name="weaponsForThisList">inventory list to replace from</param>
    private void UpdateSpritesForWeaponInventoryIcons(Image[] iconImagesForOurWeaponList, List<WeaponBase> weaponsForThisList, int weaponListIndex){
        for(int i = 0; i < iconImagesForOurWeaponList.Length; i++){
            // Icons beyond the list's length are hidden, so an empty list hides every icon in the
            // slot.
            if(i > weaponsForThisList.Count - 1){
                iconImagesForOurWeaponList[i].enabled = false;
                continue;
            }else{
                iconImagesForOurWeaponList[i].enabled = true;
                
                //we only try to display if the weapon list is within our slot range.
				
                if(i == 0 && weaponListIndex == currentWeaponListSelected){
					iconImagesForOurWeaponList[0].sprite = weaponsForThisList[0].HUDIconSelected;
                }else{
					
					iconImagesForOurWeaponList[i].sprite = weaponsForThisList[i].HUDIconUnselected;
                }                    
            }
        }   //end of for loop; in C# we could technically keep adding icons but we have our max thanks to our 2 weapons ui arrays of that many elements.
    }
    #endregion HUD State: Update Weapon Inventory
    
    #region HUD State: New Overflowed Weapon
    /// <summary>
    /// Displays the new overflow wpn message.  This blinks once displayed.
    /// </summary>
    Coroutine currentDisplayOverflowWeaponCoroutine;
    public void DisplayNewOverflowWeaponMessage(WeaponBase replacementWeapon){
        if(currentDisplayOverflowWeaponCoroutine != null){
            // Halting the previous blink keeps only one coroutine driving the overflow icon's
            // alpha. The new one replaces the stored handle.
            MonoBehaviourProxy.HaltCoroutine(currentDisplayOverflowWeaponCoroutine);
        }
        currentDisplayOverflowWeaponCoroutine = MonoBehaviourProxy.Execute(DisplayNewOverflowWpnMessageCoroutine(replacementWeapon));
    }
    
    public IEnumerator DisplayNewOverflowWpnMessageCoroutine(WeaponBase replacementWeapon){
        UI_overflowWeapon.enabled = true;
        UI_overflowWeapontext.enabled = true;
		Debug.Log("todo display new overflow wpn message");
        if(player.inputSource == InputSource.MouseAndKeyboard){
            UI_overflowWeapontext.text= "Replace Weapon Prompt";
        }else{
            UI_overflowWeapontext.text= "Replace Weapon Prompt";
        }
        UI_overflowWeapon.sprite = replacementWeapon.HUDIconSelected;
        // This loops until halted through the stored handle. Fade-in takes 65% of the 0.45 s
        // interval; fade-out uses the whole interval.
        while(true){
            UI_overflowWeapon.CrossFadeAlpha(1.0f, TimeBetweenOverflowWeaponBlinks * 0.65f, true);
            UI_overflowWeapontext.CrossFadeAlpha(1.0f, TimeBetweenOverflowWeaponBlinks * 0.65f, true);
            yield return new WaitForSeconds(TimeBetweenOverflowWeaponBlinks);
            UI_overflowWeapon.CrossFadeAlpha(0.25f, TimeBetweenOverflowWeaponBlinks, true);
            UI_overflowWeapontext.CrossFadeAlpha(0.25f, TimeBetweenOverflowWeaponBlinks, true);
            yield return new WaitForSeconds(TimeBetweenOverflowWeaponBlinks);
        }
    }
    
    public void StopDisplayingOverflowWeapon(){
        UI_overflowWeapon.enabled = false;
        UI_overflowWeapontext.enabled = false;
        if(currentDisplayOverflowWeaponCoroutine != null){
            MonoBehaviourProxy.HaltCoroutine(currentDisplayOverflowWeaponCoroutine);
            currentDisplayOverflowWeaponCoroutine = null;
        }
    }
    #endregion HUD State: New Overflowed Weapon
    
    #region HUD State: Ammo Count (UI Elements on left)
    /// <summary>
    /// Hides the ammo display, such as for when the player is using the pipe bomb and pipe bomb sniper.
    /// </summary>
    public void HideAmmoDisplay(){
        UI_ammo_Icon.enabled = false;
        UI_ammo_Amount.enabled = false;
    }
    
    /// <summary>
    /// Changes the ammo icon; currently only used for the pipe bomb displays.
    /// </summary>
    /// <param name="ammoIconForCurrentWeapon">The ammo icon to be displayed.</param>
    public void ChangeAmmoIcon(Sprite ammoIconForCurrentWeapon){        
        UI_ammo_Icon.enabled = true;
        UI_ammo_Icon.sprite = ammoIconForCurrentWeapon;
    }
    
    /// <summary>
    /// Updates the ammount of text on the hud for the current weapon if that weapon has ammo.
    /// </summary>
    /// <param name="ammoAmount">amount of ammo the weapon has.</param>
    public void UpdateAmmoAmount(string ammoAmount){
        UI_ammo_Amount.enabled = true;
        UI_ammo_Amount.text = ammoAmount;
    }
    #endregion HUD State: Ammo Count (UI Elements on left)
	
    #region HUD State: Dialogue Animation, Subtitle and CharacterPortrait
	
	private void ActivateAndDisableDialogueSubtitleAndPortrait(){
		UI_storySubtitle.gameObject.SetActive(true);
		UI_storyCharacterPortraitAnimator.gameObject.SetActive(true);
		UI_storyCharacterName.gameObject.SetActive(true);
		UI_storyCharacterPortraitImage.gameObject.SetActive(true);
		
		//subtitles
		UI_storyCharacterPortraitImage.enabled = false;
		UI_storySubtitle.enabled = false;
		UI_storyCharacterPortraitAnimator.enabled = false;
		UI_storyCharacterName.enabled = false;
	}
	
	/// <summary>
	/// Shows the dialogue subtitle of the given subtitle text
	/// </summary>
	public void ShowDialogueSubtitle(string subtitleText, StorySegment.DialogueSetType dialogueType)
	{
		if(RRDebug.DisableHUDElements)
		{
		return;
		}
		UI_storySubtitle.enabled = true;
		UI_storySubtitle.text = subtitleText;
	}
	
	/// <summary>
	/// Shows the character portrait along with its name and play portrait animation
	/// </summary>
	/// <param name="hudPortraitAnimatorOverrideController">HUD portrait animator override controlle.</param>
	/// <param name="characterNameText">Character name text.</param>
	/// <param name="dialogueType">Dialogue type.</param>
	public void ShowCharacterPortrait(AnimatorOverrideController hudPortraitAnimatorOverrideController, string characterNameText, StorySegment.DialogueSetType dialogueType)
	{
		if(RRDebug.DisableHUDElements)
		{
		return;
		}
		
		//89 is the amount that the upper subtitles would go off the screen by our standards
		//78 is the amount that the character portrait would go off the screen by our standards
		if(dialogueType == StorySegment.DialogueSetType.MissionEndingFail || dialogueType == StorySegment.DialogueSetType.MissionEndingWin){
			//shift both vertical character name text and image text up a bit
			MoveSplitscreenHUDStoryDownOrUpTheScreen(false);
		}else{
			//shift both vertical character name text and image text down a bit
			MoveSplitscreenHUDStoryDownOrUpTheScreen(true);
		}

		// Both triggers are cleared before setting Glitch, so a pending ReverseGlitch from an
		// earlier hide cannot fire after the portrait is shown again.
		UI_storyCharacterPortraitAnimator.ResetTrigger("ReverseGlitch");
		UI_storyCharacterPortraitAnimator.ResetTrigger("Glitch");
		UI_storyCharacterPortraitAnimator.SetTrigger("Glitch");
		UI_storyCharacterPortraitAnimator.runtimeAnimatorController = hudPortraitAnimatorOverrideController;
		
		UI_storyCharacterPortraitImage.enabled = true;
		UI_storyCharacterPortraitAnimator.enabled = true;
		UI_storyCharacterName.enabled = true;
		UI_storyCharacterName.text = characterNameText;
	}
	
	/// <summary>
	/// Hides the dialogue subtitle and portrait only in the given subtitle
	/// </summary>
	/// <param name="instantHide">Whether to instantly hide or play to reverse glitch animation</param>
	public void HideDialogueSubtitleAndPortrait(bool instantHide = false){
		// Hiding is keyed on the subtitle being enabled, so a second call does nothing and does
		// not start another hide coroutine.
		if(UI_storySubtitle.enabled == true){
			UI_storySubtitle.enabled = false;

			UI_storyCharacterPortraitAnimator.ResetTrigger("Glitch");
			UI_storyCharacterPortraitAnimator.SetTrigger("ReverseGlitch");
			AnimatorStateInfo animStateInfo = UI_storyCharacterPortraitAnimator.GetCurrentAnimatorStateInfo(0);
			float playbackTime;
			
			if(instantHide){
				playbackTime = 0.0f;
			}else{
				// The wait is the fraction left of the current loop of the animation, not its
				// remaining time. With instantHide set it is 0, so the portrait is disabled on the
				// next frame.
				playbackTime = animStateInfo.normalizedTime % 1.0f;
			}
			StartCoroutine(HideDialogueSubtitleAndPortraitCoroutine(playbackTime));
		}	//end if subtitle was on, then...
	}
	
	public IEnumerator HideDialogueSubtitleAndPortraitCoroutine(float playbackTime){
		Debug.Log("Disabling subtitles and portrait!");
		// Real-time waiting lets the hide finish while the game is paused or time-scaled.
		yield return RRUtility.WaitForRealSeconds(playbackTime);
		UI_storyCharacterPortraitAnimator.enabled = false;
		UI_storyCharacterName.enabled = false;
		UI_storyCharacterPortraitImage.enabled = false;
		
		UI_storyCharacterPortraitAnimator.ResetTrigger("ReverseGlitch");
		UI_storyCharacterPortraitAnimator.ResetTrigger("Glitch");
	}	//end of Coroutine{}
    #endregion HUD State: Dialogue Animation, Subtitle and CharacterPortrait
	
    #region HUD State: Various Popup Messages, Animations, etc.
    private List<BlinkingPopup> currentBlinkingPopups;
    private List<FadeInOutPopup> currentFadeInOutPopups;
    
	private void ActivateAndDisableAllPopupMessages(){
        currentBlinkingPopups = new List<BlinkingPopup>();
        currentFadeInOutPopups = new List<FadeInOutPopup>();
		
		UI_gotAKillBonusMessage.gameObject.SetActive(true);
		UI_weaponAcquiredMessage.gameObject.SetActive(true);
		UI_weaponAcquired.gameObject.SetActive(true);
		UI_takedown_targetKilledBlinkingPopupText.gameObject.SetActive(true);
		UI_bossHealthBarEmpty.gameObject.SetActive(true);
		UI_bossHealthBarEmpty_01.gameObject.SetActive(true);
		UI_bossHealthBarFill.gameObject.SetActive(true);
		UI_bossHealthBarName.gameObject.SetActive(true);
		UI_actorHealthBarIcon.gameObject.SetActive(true);
		UI_shieldBarFill.gameObject.SetActive(true);
		
		UI_gotAKillBonusMessage.enabled = false;
		UI_weaponAcquiredMessage.enabled = false;
		UI_weaponAcquired.enabled = false;
		UI_takedown_targetKilledBlinkingPopupText.enabled = false;
		UI_bossHealthBarEmpty.enabled = false;
		UI_bossHealthBarEmpty_01.enabled = false;
		UI_bossHealthBarFill.enabled = false;
		UI_bossHealthBarName.enabled = false;
		UI_healthBarCrossOut.enabled = false;
		UI_actorHealthBarIcon.enabled = false;
		UI_shieldBarFill.enabled = false;
	}
	
	/// <summary>
	/// Creates and registers a new blinking popup with our blinking UI popup system. This is particularly useful
	/// for our little 'you killed x enemies' popups as well as our critical strike bonuses and so forth.  The UI
	/// elements will be displayed momentarily and then will blink (meaning they will turn invisible and visible,
	/// multiple times), briefly, and then the gameObject will be disabled by our system.
	/// </summary>
	public void NewBlinkingPopup(Graphic UIelement, float totalDuration, bool disablePopupAtEndOfDuration = true){
		// Removing any earlier entry first keeps one popup per element, so re-triggering restarts
		// the timer instead of leaving two entries toggling the same Graphic.
		RemoveBlinkingPopupFromList(UIelement);
		UIelement.enabled = true;
		// A zero-duration cross-fade snaps alpha to 1, so an element left mid-blink or faded out
		// by an earlier popup starts fully visible.
		UIelement.CrossFadeAlpha(1f, 0f, true);
        BlinkingPopup newPopup = new BlinkingPopup();
		newPopup.uiElement = UIelement;
		newPopup.popupDuration = totalDuration;
		newPopup.startMoment = Time.time;
		newPopup.blinkingPopupState = BlinkingPopupStates.BLINKED_ON;
        newPopup.disableAtEndOfDuration = disablePopupAtEndOfDuration;
        currentBlinkingPopups.Add(newPopup);
	}
	
	/// <summary>
	/// Scans our 'currentBlinkingPopups' list for instances of this particular UI element and if it finds it,
	/// removes the entry from the list.  This is called right before a blinking popup is reapplied, so that
	/// we don't store 2 or more popups for the same UI element in our memory space.  This is useful for our
	/// enemy health bar that resetups (and resets) itself every time we do any further damage to an enemy, for
	/// example.
	/// </summary>
	private void RemoveBlinkingPopupFromList(Graphic UIelement){
        for(int i = 0; i < currentBlinkingPopups.Count; i++){
			if(currentBlinkingPopups[i].uiElement == UIelement){
				currentBlinkingPopups.RemoveAt(i);
				break;
			}
		}
	}
	
	private void NewFadeInOutPopup(Graphic UIelement, float totalDuration){
        //first make sure there isn't another one in our list, in case we didn't call this from DisableElementPopupAndCleanupFromLists.
        for(int i = 0; i < currentFadeInOutPopups.Count; i++){
			if(currentFadeInOutPopups[i].uiElement == UIelement){
				currentFadeInOutPopups.RemoveAt(i);
				break;
			}
		}
        
		UIelement.enabled = true;
        // The alpha snaps to 0 before the 0.5 s fade-in so the popup always fades up from
        // invisible, whatever alpha an earlier popup left behind.
        UIelement.CrossFadeAlpha(0.0f, 0f, true);
		UIelement.CrossFadeAlpha(1.0f, PopupFadeInTime, true);
        
        FadeInOutPopup newPopup = new FadeInOutPopup();
        newPopup.uiElement = UIelement;
        newPopup.popupDuration = totalDuration;
        newPopup.startMoment = Time.time;
        newPopup.fadeInOutPopupState = FadeInOutPopupStates.FADING_IN;
        currentFadeInOutPopups.Add(newPopup);
    }

	
	/// <summary>
	/// For the tutorial popup (mostly for the lower score multiplier timer to reset) we need to display a tutorial image.
	/// </summary>
	public void DisplayNewTutorialBlinkingPopup(Sprite tutorialPopupImage){
		UI_tutorialBlinkingPopupImage.sprite = tutorialPopupImage;
		NewBlinkingPopup(UI_tutorialBlinkingPopupImage, 3.5f, true);
	}
	
	public void DisplayNewTutorialBlinkingPopup(string tutorialPopupText){
		UI_tutorialBlinkingPopupText.text = tutorialPopupText;
		NewBlinkingPopup(UI_tutorialBlinkingPopupText, 3.5f, true);
	}
	
	public void DisplayNewGeneralMissionBlinkingPopup(string missionPopupText){
		UI_generalMissionBlinkingLabel.text = missionPopupText;
		NewBlinkingPopup(UI_generalMissionBlinkingLabel, 3.5f, true);
	}
	
	public void DisplayNewTakedownEnemyEscapedPopup(){
		NewBlinkingPopup(UI_takedown_escapezoneBlinkingPopupText, 2.0f, true);
	}
	
	public void DisplayNewTakedownEnemyKilledPopup(){
		NewBlinkingPopup(UI_takedown_targetKilledBlinkingPopupText, 2.0f, true);
	}
	
	public void DisplayMissionObjective(string missionObjective){
		Debug.Log(missionObjective + "+++++++++++");
		UI_missionObjective.text = missionObjective;
		NewFadeInOutPopup(UI_missionObjective, 3.0f);
	}
	
	public void DisplayTooFarFromTrackMessage()
	{
		UI_tooFarFromTrack.text = tooFarFromTrackText;
		NewFadeInOutPopup(UI_tooFarFromTrack, 3.0f);
	}
        
    public void DisplayPressButtonToGetBackOnTrackMesssage()
    {
        UI_tooFarFromTrack.text = putBackOnTrackText;
        NewFadeInOutPopup(UI_tooFarFromTrack, 3.0f);
    }
    	/// <summary>
	/// When ugo gets a kill, this is called to display, for example, and x2 for double kills, etc.
	/// </summary>
	public void DisplayNewGotAKillBonusMessage(string message){
		UI_gotAKillBonusMessage.text = message;
		NewBlinkingPopup(UI_gotAKillBonusMessage, 2.25f, true);
	}
	
	public void DisplayNewGotWeaponAcquiredMessage(Sprite weaponIcon){
		UI_weaponAcquired.sprite = weaponIcon;
		UI_weaponAcquired.SetNativeSize();
		NewBlinkingPopup(UI_weaponAcquired, 3.0f, true);
		NewBlinkingPopup(UI_weaponAcquiredMessage, 3.0f, true);
	}
	
    private void UpdateBlinkingPopupMessages(){
        for(int i = 0; i < currentBlinkingPopups.Count; i++){
            float thisPopupElapsedTime = Time.time - currentBlinkingPopups[i].startMoment;
            
            switch(currentBlinkingPopups[i].blinkingPopupState){
                case BlinkingPopupStates.BLINKED_ON:
                    // Round(elapsed / 0.35) counts half-blink periods; an odd count flips the
                    // state. For example, at 0.40 s the count rounds to 1, so a BLINKED_ON entry
                    // changes state here.
                    if(Mathf.Round(thisPopupElapsedTime/BlinkingPopupBlinkTime) % 2 != 0){
                        currentBlinkingPopups[i].blinkingPopupState = BlinkingPopupStates.BLINKED_OFF;
                        // The state labels and the alpha they set are paired crosswise: entering
                        // BLINKED_OFF sets full alpha, and entering BLINKED_ON below sets 0.3.
                        // Keep that pairing together if either side changes.
                        currentBlinkingPopups[i].uiElement.CrossFadeAlpha(1.0f, 0.0f, true);
                    }
                    break;
                case BlinkingPopupStates.BLINKED_OFF:
                    if(Mathf.Round(thisPopupElapsedTime/BlinkingPopupBlinkTime) % 2 == 0){
                        currentBlinkingPopups[i].blinkingPopupState = BlinkingPopupStates.BLINKED_ON;
                        currentBlinkingPopups[i].uiElement.CrossFadeAlpha(0.3f, 0.0f, true);
                    }
                    break;
            }
            
            // The end-of-duration check runs after the blink switch on the same frame, so an
            // element can get one blink alpha and then be disabled or reset to full alpha
            // immediately.
            if(thisPopupElapsedTime >= currentBlinkingPopups[i].popupDuration){
                currentBlinkingPopups[i].blinkingPopupState = BlinkingPopupStates.DISABLED;
                if(currentBlinkingPopups[i].disableAtEndOfDuration){
                    currentBlinkingPopups[i].uiElement.enabled = false;
                }else{
                    currentBlinkingPopups[i].uiElement.CrossFadeAlpha(1.0f, 0.0f, true);
                }
                // After RemoveAt the next entry moves into slot i, so i is stepped back to avoid
                // skipping it.
                currentBlinkingPopups.RemoveAt(i);
                i--;
            }
        }
    }
	
	
    private void UpdateFadeInOutPopupMessages(){
        for(int i = 0; i < currentFadeInOutPopups.Count; i++){
			
            switch(currentFadeInOutPopups[i].fadeInOutPopupState){
                case FadeInOutPopupStates.FADING_IN:
                    if(Time.time > currentFadeInOutPopups[i].startMoment + PopupFadeInTime){
                        currentFadeInOutPopups[i].fadeInOutPopupState = FadeInOutPopupStates.DISPLAYING;
                    }
                    break;
                case FadeInOutPopupStates.DISPLAYING:
                        // Fade-out starts popupDuration - PopupFadeOutTime after start. With 3.0 s
                        // this is 2.5 s, so the 0.5 s fade ends right when the FADING_OUT case
                        // disables the element at 3.0 s.
                        if(Time.time > currentFadeInOutPopups[i].startMoment + (currentFadeInOutPopups[i].popupDuration - PopupFadeOutTime)){
                        currentFadeInOutPopups[i].fadeInOutPopupState = FadeInOutPopupStates.FADING_OUT;
                        currentFadeInOutPopups[i].uiElement.CrossFadeAlpha(0.0f, PopupFadeOutTime, true);
                    }
                    break;
				case FadeInOutPopupStates.FADING_OUT:
                    // Disabling waits for the full duration so the fade-out started in DISPLAYING
                    // can finish first.
                    if(Time.time > currentFadeInOutPopups[i].startMoment + currentFadeInOutPopups[i].popupDuration){
                        currentFadeInOutPopups[i].uiElement.enabled = false;
                        currentFadeInOutPopups[i].fadeInOutPopupState = FadeInOutPopupStates.DISABLED;
                        currentFadeInOutPopups.RemoveAt(i);
                        i--;
                    }
					break;
            }
        }
    }
	
	private void StopAllFadeInOutPopupMessages(){
		// The loop header steps i back and forward again, so i stays at 0 and each pass removes
		// the first entry until the list is empty; every fade popup is disabled, not faded.
		for (int i=0; i<currentFadeInOutPopups.Count; i--, i++){
			currentFadeInOutPopups[i].uiElement.enabled = false;
			currentFadeInOutPopups[i].fadeInOutPopupState = FadeInOutPopupStates.DISABLED;
			currentFadeInOutPopups.RemoveAt(i);
		}
	}
	
	private void StopAllBlinkingPopupMessages(){
	    // Same shape as the fade list: i never leaves 0, so each pass disables and removes the
	    // head entry until no blinking popup remains.
	    for(int i = 0; i < currentBlinkingPopups.Count; i--, i++){
		    currentBlinkingPopups[i].uiElement.enabled = false;
		    currentBlinkingPopups[i].blinkingPopupState = BlinkingPopupStates.DISABLED;
		    currentBlinkingPopups.RemoveAt(i);
	    }
	}

	public enum BlinkingPopupStates{
		BLINKED_ON, 
		BLINKED_OFF,
		
		DISABLED
	}
	
	public enum FadeInOutPopupStates{
		FADING_IN,
		DISPLAYING,
		FADING_OUT,
		
		DISABLED
	}
	
	private class FadeInOutPopup{
		public Graphic uiElement;
		public FadeInOutPopupStates fadeInOutPopupState;
		public float startMoment;
		public float popupDuration;		//used to calculate fade in/out times
	}
	
	private class BlinkingPopup{
		public Graphic uiElement;
		public BlinkingPopupStates blinkingPopupState;
		public float startMoment;
		public float popupDuration;	
		public bool disableAtEndOfDuration;	//most of the time, when we're done blinking the timer we have the element disabled.  For some of our elements (such as ones created with NewBlinkingPopup() in the beginning of the game, we have duplicates of the hud elements).  In these cases, we don't want to get rid of the element itself, so we set straight to displayed.
	}
	#endregion HUD State: Popup Messages (that do not blink)

	#region HUD State: Mission Specific
	/// <summary>
	/// Destroys All of our existing 'enemy icons' on the progress bar and clears the list entirely.
	/// </summary>
	public void DestroyExistingEnemyIconsOnProgressBarAndClearList(){
		for(int i = 0; i < UI_EnemyIconsForProgressBar.Count; i++){
			Destroy(UI_EnemyIconsForProgressBar[i].gameObject);
		}
		UI_EnemyIconsForProgressBar.Clear();
	}
	
	public void DisplayMissionProgressBar(){
		UI_MissionProgressBar.enabled = true;
	}
	
	public void DisplayPlayerMarkerOnProgressBar(){
		UI_PlayerIconOnMissionProgressBar.enabled = true;
	}
	
	/// <summary>
	/// A new enemy has been added via actorManager.AddToEnemyList(newEnem), and now we want to display that
	/// enemy as a 'head' on the progress bar. If this is the first lead, we'll create a list to track it, for
	/// future use.
	/// </summary>
	/// <param name="participantToAdd">
	/// The new participant reference.
	/// </param>
	public void CreateNewEnemyIconForProgressBar( Participant participantToAdd){
		Image newEnemyIconForProgressBar = Instantiate(UI_EnemyIconOnMissionProgressBarPrefab);
		newEnemyIconForProgressBar.gameObject.SetActive(true);
		newEnemyIconForProgressBar.enabled = true;
		Transform copyTransform = newEnemyIconForProgressBar.transform;
		copyTransform.SetParent(HudCanvas.transform);
		copyTransform.localScale = UI_EnemyIconOnMissionProgressBarPrefab.transform.localScale;
		copyTransform.localPosition = UI_EnemyIconOnMissionProgressBarPrefab.transform.localPosition;
		copyTransform.localRotation = Quaternion.identity;
		//reset anchoredPos to copy or anchoredPosition/X will be incorrect (at 0).
		newEnemyIconForProgressBar.rectTransform.anchoredPosition = UI_EnemyIconOnMissionProgressBarPrefab.rectTransform.anchoredPosition;
		newEnemyIconForProgressBar.sprite = participantToAdd.progressBarIconAlive;
		// The player's own participant still gets an icon so indices stay aligned with the enemy
		// list. Its colour is cleared so only the player marker shows.
		if (player.actor == participantToAdd as Actor)
		{
			newEnemyIconForProgressBar.color = Color.clear;
		}
		
		UI_EnemyIconsForProgressBar.Add(newEnemyIconForProgressBar);
		// New icons are added as the last children of the canvas. The player marker and the
		// last-mission fade's parent are then moved back to the top, in that order.
		MakePlayerProgressIconToppmostInHUDHeirarchy();
		
		fadeToBlackOnLastMission.transform.parent.transform.SetAsLastSibling();
		
		//also need to give a reference to the rrparticipant so that we can properly mark them as being dead
		newEnemyIconForProgressBar.GetComponent<DEBUGHudEnemyIconActorReference>().associatedRRParticipant = participantToAdd;
	}
	
	private void MakePlayerProgressIconToppmostInHUDHeirarchy(){
		UI_PlayerIconOnMissionProgressBar.transform.SetAsLastSibling();
	}
	
	
	/// <summary>
	/// Updates the enemy icon for our progress bar. Is called by the class 'MissionProgressBarZone'.
	/// </summary>
	/// <param name="enemyIndex">
	/// Enemy index in our enemy pool's list.
	/// </param>
	/// <param name="enemySprite">
	/// Enemy sprite.
	/// </param>
	/// <param name="newXAnchoredPosition">
	/// New x anchored position.
	/// </param>
	public void UpdateEnemyIconForProgressBar(int enemyIndex, Sprite enemySprite, float newXAnchoredPosition, Actor enemy){
		// The index must exist and the icon must not be destroyed; the implicit bool check on the
		// Image catches destroyed Unity objects.
		if(UI_EnemyIconsForProgressBar.Count > enemyIndex && UI_EnemyIconsForProgressBar[enemyIndex]){
			RectTransform enemyTransform = UI_EnemyIconsForProgressBar[enemyIndex].rectTransform;
			Vector2 previousAnchoredPosition = enemyTransform.anchoredPosition;
			// This is a framerate-dependent ease. At 60 fps, each frame moves about 2/60, roughly
			// 3.3%, of the remaining distance.
			float nextLerpedX = Mathf.Lerp(previousAnchoredPosition.x, newXAnchoredPosition, MissionProgressBarMovementLerp * Time.deltaTime);
			enemyTransform.anchoredPosition = new Vector2(nextLerpedX, previousAnchoredPosition.y);
			UI_EnemyIconsForProgressBar[enemyIndex].sprite = enemySprite;
		}else{
			SGF.Debuger.LogWarning("Attempting to update an enemy icon for our progress bar but there's no icon that corresponds with that enemy's index");
		}
	}
 	
	/// <summary>
	/// Updates the player marker on progress bar. Is called by the class 'MissionProgressBarZone'.
	/// </summary>
	/// <param name="newXAnchoredPosition">
	/// New x anchored position.
	/// </param>
	public void UpdatePlayerMarkerOnProgressBar(float newXAnchoredPosition, float progress){
		if(UI_PlayerIconOnMissionProgressBar == null) return;
		Vector2 previousAnchoredPosition = UI_PlayerIconOnMissionProgressBar.rectTransform.anchoredPosition;
		UI_PlayerIconOnMissionProgressBar.rectTransform.anchoredPosition = new Vector2(newXAnchoredPosition, previousAnchoredPosition.y);
		
		UI_MissionProgressBarFill.fillAmount = progress;
	}
    
    /// <summary>
    /// Sets the x position of  UI_PlayerIconOnMissionProgressBar immediately to the given position (no lerping).
    /// Used when animating ugo's nose after intro cutscene.
    /// </summary>
    /// <param name="newXAnchoredPosition">New x position</param>
    public void ForceSetPlayerMarkerOnProgressBar(float newXAnchoredPosition){
        if(UI_PlayerIconOnMissionProgressBar == null) return;
        Vector2 previousAnchoredPosition = UI_PlayerIconOnMissionProgressBar.rectTransform.anchoredPosition;
        UI_PlayerIconOnMissionProgressBar.rectTransform.anchoredPosition = new Vector2(newXAnchoredPosition, previousAnchoredPosition.y);
    }
	
	/// <summary>
	/// Removes the race participant from our 'RaceParticipants' if he is corresponding to the supplied participant id.
	/// </summary>
	/// <param name="indexOfDroppedClient">
	/// Index of the participant to remove.
	/// </param>
	public void RemoveRaceParticipantFromProgressBarOnClientDisconnect(int indexOfDroppedClient){
		if(UI_EnemyIconsForProgressBar.Count > indexOfDroppedClient && UI_EnemyIconsForProgressBar[indexOfDroppedClient] != null){
			Destroy(UI_EnemyIconsForProgressBar[indexOfDroppedClient].gameObject);
			// Removing an entry shifts every later icon down one index, so callers have to reindex
			// to match.
			UI_EnemyIconsForProgressBar.RemoveAt(indexOfDroppedClient);
		}
	}
	
	private void ActivateAllMissionSpecificHUDelements(){	
		UI_racePlace_suffix.gameObject.SetActive(true);
		UI_racePlace_oneDigit.gameObject.SetActive(true);
		UI_racePlace_twoDigits.gameObject.SetActive(true);
		UI_missionObjective.gameObject.SetActive(true);
		UI_tooFarFromTrack.gameObject.SetActive(true);
		UI_generalMissionBlinkingLabel.gameObject.SetActive(true);
	}
	
	public void DisableAllMissionSpecificHUDelements(){
        UI_totalRacers.gameObject.SetActive(true);
		UI_racePlace_suffix.gameObject.SetActive(true);
		UI_racePlace_oneDigit.enabled = false;
		UI_racePlace_twoDigits.enabled = false;
		UI_missionObjective.enabled = false;
		UI_tooFarFromTrack.enabled = false;
		UI_generalMissionBlinkingLabel.enabled = false;
	}
	
	
	public void UpdateTotalRacersCountDisplay(int count){
		UI_totalRacers.gameObject.SetActive(true);
		UI_totalRacers.text = count.ToString();
	}
	
	/// <summary>
	/// Updates the race position's text on the HUD.  Our multiplayer strings will be clipped into numeral clips, like 1ST
	/// </summary>
	public void UpdateRacePositionDisplay(int racePosition){
		UI_racePlace_suffix.enabled = true;
		// Position is zero-based: 0 is displayed as 1ST, and everything from 3 (4TH) onward uses
		// TH. For 10 and above the two-digit text is used.
		if(racePosition == 0){
			UI_racePlace_suffix.text = "ST";
		}else if(racePosition == 1){
			UI_racePlace_suffix.text = "ND";
		}else if(racePosition == 2){
			UI_racePlace_suffix.text = "RD";
		}else{
			UI_racePlace_suffix.text = "TH";
		}
		
		if(racePosition+1 < 10){
			UI_racePlace_oneDigit.enabled = true;
			UI_racePlace_twoDigits.enabled = false;
			UI_racePlace_oneDigit.text = (racePosition + 1).ToString();
		}else{
			UI_racePlace_oneDigit.enabled = false;
			UI_racePlace_twoDigits.enabled = true;
			UI_racePlace_twoDigits.text = (racePosition + 1).ToString();
		}
	}
	
	
	/// <summary>
	/// Updates the take down# kills to win = display. Is called from the missionProgressBarZone class.
	/// </summary>
	/// <param name="kills">
	/// Kills.
	/// </param>
	public void UpdateTakeDownKillsToWinDisplay(int kills){
				
		UI_racePlace_suffix.text = "KILLS";
		
		// The width test uses kills+1 but displays kills, so a value of 9 already switches to the
		// two-digit text.
		if(kills+1 < 10){
			UI_racePlace_oneDigit.enabled = true;
			UI_racePlace_twoDigits.enabled = false;
			UI_racePlace_oneDigit.text = kills.ToString();
		}else{
			UI_racePlace_oneDigit.enabled = false;
			UI_racePlace_twoDigits.enabled = true;
			UI_racePlace_twoDigits.text = kills.ToString();
		}
	}
    
    /// <summary>
	/// Updates the take down kills text in endless mode.
	/// </summary>
	/// <param name="kills">
	/// Kills.
	/// </param>
	public void UpdateTakeDownKills_EndlessMode(int kills){
      UI_EndlessKillNumber.text = kills.ToString();
    }
    
    
    
	
	/// <summary>
	/// Updates the take down enemies escaped display. Has to be called from the missionProgressBarZone class.
	/// </summary>
	/// <param name="enemiesEscapedSoFar">
	/// Enemies escaped so far.
	/// </param>
	/// <param name="escapesToFail">
	/// Escapes to fail.
	/// </param>
	public void UpdateTakeDownEnemiesEscapedDisplay(int enemiesEscapedSoFar, int escapesToFail){
		
		UI_Takedown_EscapedText.enabled = true;
		string escapedText_X = string.Empty;
		string escapedText_l = string.Empty;
        
		for(int i = 0; i < enemiesEscapedSoFar; i++){
			escapedText_X += "X ";
		}
		
		// If escapes exceed the limit the count is negative and no underscores are added. For
		// example, 2 of 4 gives "EscapedX X _ _ ".
		for(int j = 0; j < escapesToFail- enemiesEscapedSoFar; j++){
			escapedText_l += "_ ";
		}
		
		UI_Takedown_EscapedText.text = "Escaped" + escapedText_X + escapedText_l;
	}
	
	public void UpdateMissionTimerDisplay(string timeToDisplay, bool almostOutOfTime){
		if(almostOutOfTime){
			UI_MissionTimer.enabled = false;
			if(!UI_MissionTimer_AlmostOut.enabled){
				UI_MissionTimer_AlmostOut.enabled = true;
			}
			UI_MissionTimer_AlmostOut.text = timeToDisplay;
		}else{
			if(!UI_MissionTimer.enabled){
				UI_MissionTimer.enabled = true;
			}
			UI_MissionTimer.text = timeToDisplay;
		}
	}
	
	public void DisplayPoliceMissionStarsContainer(float imagePercentage){
		UI_policeStarsContainer.enabled = true; 
		UI_policeStarsContainer.fillAmount = imagePercentage;
	}
	
	public void DisplayPoliceMissionEarnedStars(float imagePercentage){
		UI_policeStarsEarned.enabled = true;
		UI_policeStarsEarned.fillAmount = imagePercentage;
	}

    #endregion HUD State: Mission Specific
	
	#region HUD State: Game Over
	/// <summary>
	/// Display this when the player fails a mission.
	/// </summary>
	private void ActivateAndDisableGameOverMessages(){
		UI_GameOverMainText.gameObject.SetActive(true);
		UI_GameOverSecondaryText.gameObject.SetActive(true);
		
		UI_GameOverMainText.CrossFadeAlpha(0, 0, true);
		UI_GameOverSecondaryText.CrossFadeAlpha(0, 0, true);
		
		UI_GameOverMainText.enabled = false;
		UI_GameOverSecondaryText.enabled = false;
	}
	#endregion
	
  	#region HUD State: SpeedRun Timer
  	const float speedrunTimerUpdateFrequency = 0.13f;
  	
	public static bool speedrunTimerUpdating = false;
	/// <summary>
	/// Only set active and display the text if we physically have the timer.  Disable for debug
	/// purposes and during playthroughs. Modifies the overall active status of the GUIText_SpeedRunTimer.
	/// </summary>
  	public void ToggleSpeedRunTimerDisplayActivation(bool toggle){
		if(speedRunTimer != null){
			speedRunTimer.gameObject.SetActive(toggle);
		}
  	}
  	
	float timeOnClockForCurrentSpeedrun = 0;	//time since game was booted
	float timeOnClockWhenLastUpdatedDisplay = 0;
	/// <summary>
	/// Formats and grabs the timer that counts the time it takes to complete the game in a speedrun.
	/// </summary>
	private void UpdateSpeedRunTimer(){
		// The timer adds up scaled deltaTime and redraws the text about every 0.13 s.
		timeOnClockForCurrentSpeedrun = timeOnClockForCurrentSpeedrun + Time.deltaTime;
		if(timeOnClockForCurrentSpeedrun > timeOnClockWhenLastUpdatedDisplay + speedrunTimerUpdateFrequency){
			timeOnClockWhenLastUpdatedDisplay = timeOnClockForCurrentSpeedrun;
			System.TimeSpan ts = System.TimeSpan.FromSeconds(timeOnClockForCurrentSpeedrun);
			string timeString;
            // Past one hour the format adds hours. Milliseconds print with D2, so they can take
            // three digits. The shorter format leaves out hours.
            if (timeOnClockForCurrentSpeedrun > 3600)
            {
                timeString = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
            }
            else
            {
                timeString = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Minutes, ts.Seconds, ts.Milliseconds);
            }
			speedRunTimer.text = "SpeedRun Timer: " + timeString;
		}
	}
  	#endregion  //end SpeedRun Timer State
	
    public void UpdateEndlessHUD(){
        UI_racePlace_decoration.gameObject.SetActive(false);
        UI_racePlace_oneDigit.gameObject.SetActive(false);
        UI_racePlace_suffix.gameObject.SetActive(false);
        UI_racePlace_twoDigits.gameObject.SetActive(false);
        UI_totalRacers.gameObject.SetActive(false);
        UI_EndlessKillNumber.gameObject.SetActive(true);
    }
    public void UpdateNormalHUD(){
        UI_racePlace_decoration.gameObject.SetActive(true);
        UI_racePlace_oneDigit.gameObject.SetActive(true);
        UI_racePlace_suffix.gameObject.SetActive(true);
        UI_racePlace_twoDigits.gameObject.SetActive(true);
        UI_totalRacers.gameObject.SetActive(true);
        UI_EndlessKillNumber.gameObject.SetActive(false);
    }

    #region Tutorial Buffs
    private void DisableTutorialSpecificHUDElement()
    {
        UI_TutorialAccelerateMeter.gameObject.SetActive(false);
        UI_TutorialBoost.gameObject.SetActive(false);
        UI_TutorialAttack.gameObject.SetActive(false);
        UI_TutorialCrital.gameObject.SetActive(false);
        UI_TutorialRangedWeapon.gameObject.SetActive(false);
        UI_TutorialReset.gameObject.SetActive(false);
    }

    IEnumerator ShowAccelerateMeterTutorial()
    {
        UI_TutorialAccelerateMeter.gameObject.SetActive(true);
        UI_TutorialAccelerateMeter.transform.localEulerAngles = new Vector3(0, 0, 10);
        // The meter rocks between 10 and -10 degrees in yoyo loops for 5 s before it is killed and
        // scaled away.
        Tweener t1 = UI_TutorialAccelerateMeter.transform.DOLocalRotate(new Vector3(0, 0, -10), 0.5f).SetLoops(-1,LoopType.Yoyo).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(5f);
        t1.Kill();
        UI_TutorialAccelerateMeter.transform.DOScale(0, 0.5f).OnComplete(() => {UI_TutorialAccelerateMeter.gameObject.SetActive(false);});
        yield return new WaitForSeconds(5f);
        // This checks the same once-only flag as the button handlers, so an earlier press keeps
        // the hints from showing twice.
        if (!isNitroAndAttackShowed)
        {
            isNitroAndAttackShowed = true;
            StartCoroutine(ShowNormalTutorialElement(UI_TutorialAttack.transform,10f));
            StartCoroutine(ShowNormalTutorialElement(UI_TutorialBoost.transform,10f));
        }
        yield return new WaitForSeconds(15f);
        StartCoroutine(ShowNormalTutorialElement(UI_TutorialCrital.transform,5f));
        yield return new WaitForSeconds(10f);
        StartCoroutine(ShowNormalTutorialElement(UI_TutorialReset.transform));
    }
    private bool isNitroAndAttackShowed = false;//ugly but now no parameter
    IEnumerator ShowNormalTutorialElement(Transform element,float duration = 5,System.Action onComplete = null,float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        element.gameObject.SetActive(true);
        // Each tutorial element needs at least one child; that child pulses 10% larger in yoyo
        // loops while the element is shown.
        Outline outline = element.GetChild(0).GetComponent<Outline>();
        Transform child = element.GetChild(0);
        // The element's authored scale is kept as the grow target. Scaling down to 0 at the end
        // changes it, so a second showing of the same element grows only to 0.
        var targetScale = element.localScale;
        element.localScale = Vector3.zero;
        element.DOScale(targetScale, 0.5f);
        var scaleT = child.localScale;
        Tweener t1 = child.DOScale(scaleT * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(duration);
        t1.Kill(false);
        element.DOScale(0, 0.5f).OnComplete((() =>
        {
            element.gameObject.SetActive(false);
            if (onComplete != null) onComplete();
        }));
    }
    #endregion
    
    
    void OnApplicationFocus(bool focus){
        // Regaining focus opens the pause menu, but only while the pause button is shown, the game
        // runs at normal time scale and the HUD is fully visible.
        if(pause_btn.gameObject.activeInHierarchy && Time.timeScale == 1.0f && focus && mainCanvasGroup.alpha == 1){
            OnPauseBtnClick();
        }
    }

	public void ShowRangedAttackBtn()
	{
		rangedAttack_btn.gameObject.SetActive(true);
		if (!(SavedDataManager.playerSave.tutorialHUDViewed))
		{
			MSingleton<FlurryAnalysis>.Instance.TutorialShowEvent((int)TutorialStep.ATTACK);
			StartCoroutine(ShowNormalTutorialElement(UI_TutorialRangedWeapon.transform));
		}
	}
	
	public void HideRangedAttackBtn()
	{
		rangedAttack_btn.gameObject.SetActive(false);
		// The attack input is cleared so a held ranged-attack press does not stay latched after
		// its button disappears.
		player.actor.RRActorController.inputAction.Attack = false;
	}

	public void ShowSwitchMeleeWeaponBtn()
	{
		if(SavedDataManager.playerSave.tutorialHUDViewed)
		{
			switch_btn.gameObject.SetActive(true);
		}
		((meleeAttack_btn.GetComponent<Image>()).color)  = Color.white;
		((rangedAttack_btn.GetComponent<Image>()).color)   = Color.gray;
	}
    
	public void HideSwitchMeleeWeaponBtn()
	{
		switch_btn.gameObject.SetActive(false);
		((meleeAttack_btn.GetComponent<Image>()).color)  = Color.gray;
         ((rangedAttack_btn.GetComponent<Image>()).color)   = Color.white;
	}
}
