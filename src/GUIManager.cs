using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using SGF;

public class GUIManager : SessionManagerBase<GUIManager>
{
    public enum GUIMode
    {
        None,
        MainMenu,
        Gameplay,
        Disabled
    }

    /// <summary>
    /// Written only during application setup and by UpdateGUIMode. ApplyGUIMode pushes each new
    /// value to every popup.
    /// </summary>
    public static GUIManager.GUIMode CurrentGUIMode
    {
        get;
        private set;
    }

    /// <summary>
    /// Set for as long as ShowMainMenuWithDelay is waiting, so other code can tell that the main
    /// menu is about to appear.
    /// </summary>
    public static bool IsMainMenuTransitionPending
    {
        get;
        private set;
    }

    [HeaderAttribute("References")]
    [SerializeField]
    private GUICamera guiCamera;

    public AudioListener guiAudioListener;

    [SerializeField]
    private AudioSource guiAudioSource;

    [SerializeField]
    private UIPanel obfuscator;

    [SerializeField]
    private UILabel subtitleLabel;

    [HeaderAttribute("Menus")]
    [SerializeField]
    private MainMenu mainMenu;

    [SerializeField]
    private OptionMenu optionMenu;

    [SerializeField]
    private DailyBonusMenu dailyBonusMenu;

    [SerializeField]
    private IAPMenu iapMenu;

    [SerializeField]
    private OnSaleMenu onSaleMenu;

    [SerializeField]
    private BikeSelectionMenu bikeSelectionMenu;

    [SerializeField]
    private QuickRaceLevelSelectMenu quickRaceLevelSelectMenu;

    [SerializeField]
    private StoreMenu storeMenu;

    [SerializeField]
    private PauseMenu pauseMenu;

    [SerializeField]
    private QuickRaceResultsMenu quickRaceResultsMenu;

    [SerializeField]
    private LoadingScreen loadingScreen;

    [SerializeField]
    private RateMenu rateMenu;

    [SerializeField]
    private CreditDialog creditDialog;

    [SerializeField]
    private ExitDialog exitDialog;

    [SerializeField]
    private PopupTips popupTips;

    [SerializeField]
    private GUIPopup[] allPopups;

    [SerializeField]
    private GUIOverlay[] allOverlays;

    [HeaderAttribute("Assets")]
    [SerializeField]
    private AudioClip onSelectClip;

    [SerializeField]
    private AudioClip onClickClip;

    [SerializeField]
    private AudioClip onCloseClip;

    [SerializeField]
    private AudioClip purchaseSuccessfulClip;

    [SerializeField]
    private AudioClip upgradeClip;

    [SerializeField]
    private SplashScreenControl splashScreenControl;

    private Vector3 mainMenuInitialCameraPosition;

    private Quaternion mainMenuInitialCameraRotation;

    /// <summary>
    /// Reset on each application setup. The first main-menu load with the splash control active
    /// sets it to true, so later main-menu loads skip the splash.
    /// </summary>
    private bool splashScreensSeen;

    private AnimatedFloat obfuscatorAlpha;

    /// <summary>
    /// These static accessors all read through Instance, so they can be used anywhere once the
    /// manager exists.
    /// </summary>
    public static GUICamera GUICamera
    {
        get
        {
            return GUIManager.Instance.guiCamera;
        }
    }

    public static UIPanel Obfuscator
    {
        get
        {
            return GUIManager.Instance.obfuscator;
        }
    }

    public static UILabel SubtitleLabel
    {
        get
        {
            return GUIManager.Instance.subtitleLabel;
        }
    }

    public static MainMenu MainMenu
    {
        get
        {
            return GUIManager.Instance.mainMenu;
        }
    }

    public static OptionMenu OptionMenu
    {
        get
        {
            return GUIManager.Instance.optionMenu;
        }
    }

    public static DailyBonusMenu DailyBonusMenu
    {
        get
        {
            return GUIManager.Instance.dailyBonusMenu;
        }
    }

    public static IAPMenu IAPMenu
    {
        get
        {
            return GUIManager.Instance.iapMenu;
        }
    }

    public static OnSaleMenu OnSaleMenu
    {
        get
        {
            return GUIManager.Instance.onSaleMenu;
        }
    }

    public static BikeSelectionMenu BikeSelectionMenu
    {
        get
        {
            return GUIManager.Instance.bikeSelectionMenu;
        }
    }

    public static QuickRaceLevelSelectMenu QuickRaceLevelSelectMenu
    {
        get
        {
            return GUIManager.Instance.quickRaceLevelSelectMenu;
        }
    }

    public static StoreMenu StoreMenu
    {
        get
        {
            return GUIManager.Instance.storeMenu;
        }
    }

    public static PauseMenu PauseMenu
    {
        get
        {
            return GUIManager.Instance.pauseMenu;
        }
    }

    public static QuickRaceResultsMenu QuickRaceResultsMenu
    {
        get
        {
            return GUIManager.Instance.quickRaceResultsMenu;
        }
    }

    public static LoadingScreen LoadingScreen
    {
        get
        {
            return GUIManager.Instance.loadingScreen;
        }
    }

    public static RateMenu RateMenu
    {
        get
        {
            return GUIManager.Instance.rateMenu;
        }
    }

    public static CreditDialog CreditDialog
    {
        get
        {
            return GUIManager.Instance.creditDialog;
        }
    }

    public static ExitDialog ExitDialog
    {
        get
        {
            return GUIManager.Instance.exitDialog;
        }
    }

    public static PopupTips Poptips
    {
        get
        {
            return Instance.popupTips;
        }
    }

    public static AudioClip OnSelectClip
    {
        get
        {
            return GUIManager.Instance.onSelectClip;
        }
    }

    public static AudioClip OnClickClip
    {
        get
        {
            return GUIManager.Instance.onClickClip;
        }
    }

    public static AudioClip OnCloseClip
    {
        get
        {
            return GUIManager.Instance.onCloseClip;
        }
    }

    public static AudioClip PurchaseSuccessfulClip
    {
        get
        {
            return GUIManager.Instance.purchaseSuccessfulClip;
        }
    }

    public static AudioClip UpgradeClip
    {
        get
        {
            return GUIManager.Instance.upgradeClip;
        }
    }

    public static SplashScreenControl SplashScreenControl
    {
        get
        {
            return GUIManager.Instance.splashScreenControl;
        }
    }

    private void Start()
    {
        this.guiAudioListener.enabled = true;
        // The splash control is switched on here only in the opening-splash scene. The scene and
        // application setup methods later check whether it is active in the hierarchy to choose
        // their path.
        if (SceneExtensions.IsCurrent(RRScene.OpeningSplash))
        {
            this.splashScreenControl.gameObject.SetActive(true);
        }
    }

    private void LateUpdate()
    {
        // Disables this component after one error, so the log is not flooded every frame. The
        // Gameplay branch of ApplyGUIMode checks enabled before it moves the GUI camera.
        if (GUIManager.CurrentGUIMode == GUIManager.GUIMode.MainMenu && Manager<RRCameraManager>.Instance == null)
        {
            this.enabled = false;
            Debuger.LogError(string.Format("Cannot find {0}. Either this scene isn't setup properly, or something broke while entering the Garage.", typeof(RRCameraManager)));
        }
    }

    protected override bool AttemptToInitializeForApplication()
    {
        if (!base.AttemptToInitializeForApplication())
        {
            return false;
        }

        // Both the start and the end of a GUI mode call the same handler, because UpdateGUIMode
        // works out the mode from scratch each time.
        Overseer.GUIModeStartingAction += new Action(GUIManager.UpdateGUIMode);
        Overseer.GUIModeEndingAction += new Action(GUIManager.UpdateGUIMode);

        this.mainMenuInitialCameraPosition = GUICamera.transform.localPosition;
        this.mainMenuInitialCameraRotation = GUICamera.transform.localRotation;

        // CurrentGUIMode is assigned directly and then applied below. UpdateGUIMode applies only
        // on a change, so it would skip this first application.
        GUIManager.CurrentGUIMode = DetermineCurrentGUIMode();

        for (int i = 0; i < this.allPopups.Length; i++)
        {
            this.allPopups[i].InitializeGUIPopup();
        }

        this.splashScreenControl.Initialize();
        this.splashScreensSeen = false;

        this.obfuscatorAlpha = new AnimatedFloat(0f, delegate(float newAlpha)
            {
                this.obfuscator.alpha = newAlpha;
            }, new float?(0.5f));
        // Without an active splash there is nothing to fade in from, so the panel is cleared at
        // once instead of waiting for the animation.
        if (!this.splashScreenControl.gameObject.activeInHierarchy)
        {
            this.obfuscator.alpha = 0f;
        }

        GUICamera.RRInitialize();
        GUIManager.ApplyGUIMode(GUIManager.CurrentGUIMode);
        return true;
    }

    protected override bool AttemptToTeardownForApplication()
    {
        GUIManager.GUICamera.RRTeardown();
        // A new delegate for the same static method compares equal to the one added in setup, so
        // this removal detaches the earlier subscription.
        Overseer.GUIModeStartingAction -= new Action(GUIManager.UpdateGUIMode);
        Overseer.GUIModeEndingAction -= new Action(GUIManager.UpdateGUIMode);
        return true;
    }

    protected override bool AttemptToInitializeForPlaythrough()
    {
        if (!base.AttemptToInitializeForPlaythrough())
        {
            return false;
        }
        GUIManager.UpdateGUIMode();
        return true;
    }

    protected override bool AttemptToInitializeForScene()
    {
        if (!base.AttemptToInitializeForScene())
        {
            return false;
        }

        if (SceneExtensions.IsCurrent(RRScene.MainMenu))
        {
            // Stops every coroutine on this instance, including pending fades and an earlier
            // ShowMainMenuWithDelay, so two main-menu transitions never overlap.
            base.StopAllCoroutines();

            // Skips the splash when it has already played or its control is inactive. Otherwise
            // the splash is marked as seen and starts after a half-second fade-out.
            if (this.splashScreensSeen || !GUIManager.SplashScreenControl.gameObject.activeInHierarchy)
            {
                this.splashScreenControl.gameObject.SetActive(false);
                base.StartCoroutine(this.ShowMainMenuWithDelay());
            }
            else
            {
                this.splashScreensSeen = true;
                GUIManager.FadeOut(0.5f, delegate
                {
                    GUIManager.SplashScreenControl.BeginSplashDisplayMainMenu();
                });
            }
        }
        // Runs for every scene, so the GUI mode follows scene changes such as entering or leaving
        // the main menu.
        GUIManager.UpdateGUIMode();
        return true;
    }

    protected override bool AttemptToTeardownForScene()
    {
        return true;
    }

    public static void PlayGUISound(AudioClip clip, float volume = 1f, float pitch = 1f)
    {
        Instance.guiAudioSource.pitch = pitch;
        // Muting multiplies the volume by zero instead of skipping the call. For example, volume
        // 0.8 with SFX on and master volume 0.5 plays at 0.4. The pitch is set on the shared
        // source and stays set for later sounds.
        Instance.guiAudioSource.PlayOneShot(clip, volume * (!SavedDataManager.Settings.sfxON ? 0 : 1) * SavedDataManager.Settings.masterVolume);
    }

    public static void FadeOut(float fadeDuration = 0.5f, Action onFadeOutComplete = null)
    {
        GUIManager.Instance.StartCoroutine(GUIManager.Instance.FadeCoroutine(false, fadeDuration, onFadeOutComplete));
    }

    public static void FadeIn(float fadeDuration = 0.5f, Action onFadeInComplete = null)
    {
        GUIManager.Instance.StartCoroutine(GUIManager.Instance.FadeCoroutine(true, fadeDuration, onFadeInComplete));
    }

    /// <summary>
    /// Only sets the target and duration on the animated alpha. It then waits at least fadeDuration
    /// of accumulated RealTime.deltaTime before it runs the callback. With a duration of 0 the loop
    /// still waits one frame, because 0 &lt;= 0.
    /// </summary>
    private IEnumerator FadeCoroutine(bool fadeIn, float fadeDuration = 0.5f, Action onFadeComplete = null)
    {
        if (fadeIn)
        {
            this.obfuscatorAlpha.@Target = 0f;
        }
        else
        {
            this.obfuscatorAlpha.@Target = 1f;
        }
        obfuscatorAlpha.Duration = fadeDuration;

        float timer = 0f;
        while (timer <= fadeDuration)
        {
            timer += RealTime.deltaTime;
            yield return null;
        }
        if (onFadeComplete != null)
        {
            onFadeComplete();
        }
        yield break;
    }

    /// <summary>
    /// The order of checks matters. The main-menu scene always wins. An active gameplay mode gives
    /// Disabled even when a GUI mode is also active. A GUI mode alone gives Gameplay, and anything
    /// else gives Disabled.
    /// </summary>
    private static GUIManager.GUIMode DetermineCurrentGUIMode()
    {
        if (SceneExtensions.IsCurrent(RRScene.MainMenu))
        {
            return GUIManager.GUIMode.MainMenu;
        }
        if (Overseer.IsGameplayModeActive)
        {
            return GUIManager.GUIMode.Disabled;
        }
        if (Overseer.IsGUIModeActive)
        {
            return GUIManager.GUIMode.Gameplay;
        }
        return GUIManager.GUIMode.Disabled;
    }

    /// <summary>
    /// Every popup receives the mode and every overlay is disabled on each application, so no
    /// overlay survives a mode change.
    /// </summary>
    private static void ApplyGUIMode(GUIManager.GUIMode guiMode)
    {
        for (int i = 0; i < GUIManager.Instance.allPopups.Length; i++)
        {
            GUIManager.Instance.allPopups[i].SetGUIMode(guiMode);
        }
        for (int j = 0; j < GUIManager.Instance.allOverlays.Length; j++)
        {
            GUIManager.Instance.allOverlays[j].Disable();
        }
        switch (guiMode)
        {
            case GUIManager.GUIMode.None:
                break;

            case GUIManager.GUIMode.MainMenu:
                GUIManager.Instance.guiAudioListener.enabled = true;
                GUIManager.BikeSelectionMenu.playerRegion.sharedState.selectionWheel.gameObject.SetActive(true);
                break;

            case GUIManager.GUIMode.Gameplay:
                GUIManager.Instance.guiAudioListener.enabled = true;
                // The camera is reset only while this component is enabled, so the GUI camera is
                // not moved after LateUpdate has switched the manager off.
                if (GUIManager.Instance.enabled)
                {
                    GUIManager.GUICamera.transform.localPosition = Vector3.zero;
                    GUIManager.GUICamera.transform.localRotation = Quaternion.identity;
                }
                GUIManager.BikeSelectionMenu.playerRegion.sharedState.selectionWheel.gameObject.SetActive(false);
                break;

            case GUIManager.GUIMode.Disabled:
                GUIManager.Instance.guiAudioListener.enabled = false;
                break;

            default:
                Debuger.LogError(string.Format("Unimplemented {0}: {1}", guiMode.GetType(), guiMode));
                break;
        }
    }

    /// <summary>
    /// Compares with the stored mode so that repeated Overseer events cause no repeated work.
    /// </summary>
    private static void UpdateGUIMode()
    {
        GUIManager.GUIMode guiMode = DetermineCurrentGUIMode();
        if (guiMode != GUIManager.CurrentGUIMode)
        {
            GUIManager.CurrentGUIMode = guiMode;
            ApplyGUIMode(GUIManager.CurrentGUIMode);
        }
    }

    private IEnumerator ShowMainMenuWithDelay()
    {
        GUIManager.IsMainMenuTransitionPending = true;
        yield return new WaitForEndOfFrame();
        // After the end of the current frame, waits three more frames and then waits for as long
        // as the loading screen is the current menu, before showing the main menu.
        for (int delayFrameCount = 0; delayFrameCount < 3; delayFrameCount++)
        {
            yield return null;
        }
        while (GUIMenu.CurrentMenu == GUIManager.LoadingScreen)
        {
            yield return null;
        }
        GUIManager.MainMenu.Show(false);
        GUIManager.IsMainMenuTransitionPending = false;
        yield break;
    }

    /// <summary>
    /// Receives the hours, minutes and seconds left on each tick of OnSaleCountdown.
    /// </summary>
    public System.Action<int, int, int> OnSaleCountDownEvent;
    /// <summary>
    /// Works in DateTime ticks, with 10,000,000 ticks per second. The sale ends at startTime plus
    /// Duration hours. If that moment has already passed, the completion callback runs at once and
    /// no tick is raised.
    /// </summary>
    public IEnumerator OnSaleCountdown(System.Action onComcpleteEvent)
    {
        int duration = Platform.Instance.onSaleDatas[SavedDataManager.playerSave.currentOnSaleItemIndex].Duration;
        long startTime = SavedDataManager.playerSave.onSaleItemStartTime;
        long HOUR = 3600 * 10000000L;
        long timeLeft = (duration * HOUR + startTime - DateTime.Now.Ticks) / 10000000L;
        while (timeLeft > 0)
        {
            // Integer division truncates. For example, a 2-hour sale that started 30 minutes ago
            // leaves 5400 seconds, giving hour 1, minute 30 and second 0.
            timeLeft = (duration * HOUR + startTime - DateTime.Now.Ticks) / 10000000L;
            int hour    = (int)(timeLeft / 3600);
            int minute  = (int)((timeLeft - hour * 3600) / 60);
            int second  = (int)(timeLeft - hour * 3600 - minute * 60);

            if (OnSaleCountDownEvent != null)
                OnSaleCountDownEvent(hour, minute, second);

            yield return new WaitForSeconds(1.0f);
        }

        if (onComcpleteEvent != null)
            onComcpleteEvent();
    }
}
