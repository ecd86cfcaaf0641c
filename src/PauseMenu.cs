/*
 * Pause-screen popup that wires its buttons once in AttemptInitializeGUIPopup; Show then opens it,
 * syncs the music and sound toggles with saved settings, shows the platform feature view and
 * scales in the animated transforms. Escape, resume and close all go through BackClicked, which
 * clears GameIsInPauseMenu, hides fast and asks the Overseer to unpause. Retry and quit send an
 * analytics event for any mission that is not an EndlessMission before acting on the current
 * GameMode. Each audio toggle flips its saved setting, refreshes its check mark and saves
 * asynchronously.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using QuavaVan;
using SGF;

public class PauseMenu : GUIMenu {

    public bool GameIsInPauseMenu { get; set; }

    [SerializeField]
    private GUIInteractable retryButton;
    [SerializeField]
    private GUIInteractable resumeButton;
    [SerializeField]
    private GUIInteractable mapButton;
    [SerializeField]
    private GUIInteractable closeButton;

    [SerializeField]
    private GUIInteractable musicButton;
    [SerializeField]
    private UISprite musicCheckMark;
    [SerializeField]
    private GUIInteractable soundButton;
    [SerializeField]
    private UISprite soundCheckMark;

    [SerializeField, Header("Animation")]
    private List<Transform> animationList;

    private int playerWhoPausedIndex;

    protected override void Update() {
        base.Update();
        // Escape is ignored while the panel alpha is below 1, so it only acts once the popup is
        // fully faded in.
        if (!enabled || panelAlpha.Value < 1.0f) {
            return;
        }
        if (Input.GetKeyDown(KeyCode.Escape)) {
            BackClicked();
        }
    }

    protected override void AttemptInitializeGUIPopup() {
        base.AttemptInitializeGUIPopup();

        retryButton.onClick = RetryButtonClicked;
        resumeButton.onClick = BackClicked;
        closeButton.onClick = BackClicked;

        musicButton.onClick = MusicButtonClick;
        soundButton.onClick = SoundButtonClick;
        mapButton.onClick = QuitButtonClicked;
    }

    public void Show() {
        GameIsInPauseMenu = true;
        RRPlayer playerWhoPaused = Manager<Overseer>.Instance.PlayerWhoPaused;

        playerWhoPausedIndex = 0;
        
        ShowInternal(null, new bool[] {
            true,
            false,
            false,
            false,
            false,
        }, true);

        // UpdateMusicButton does more than set the check mark: it also starts or stops the current
        // song to match the saved setting.
        UpdateMusicButton();
        UpdateSoundButton();

        Platform.ShowFeatureView();

        animationList.DOScaleOpen(0.5f, 0.04f, Ease.OutBack);
    }

    public override void HideGUIPopup(bool fast = false) {
        base.HideGUIPopup(fast);
        // BackClicked and QuitButtonClicked both hide through this override, so the feature view
        // is hidden on either path.
        Platform.HideFeatureView();
    }

    protected override void BackClicked() {
        GameIsInPauseMenu = false;
        // The flag is cleared first, then the popup hides, and only after that is the game
        // unpaused.
        HideGUIPopup(true);
        Manager<Overseer>.Instance.SetPauseState(false);
    }

    void RetryButtonClicked() {
        if (!(GameMode.Current.CurrentMission is EndlessMission)) {
            // The event key joins mission ID and difficulty with an underscore; for example, ID 3
            // gives "3_" followed by the difficulty.
            MSingleton<FlurryAnalysis>.Instance.LevelRetryEvent(
                GameMode.Current.CurrentMission.ID + "_" + GameMode.Current.CurrentMission.missionDifficulty);
        }
        // BackClicked runs first so the menu is hidden and the game unpaused before the mission
        // restarts.
        BackClicked();
        GameMode.Current.RestartMission();
    }

    void QuitButtonClicked() {
        if (!(GameMode.Current.CurrentMission is EndlessMission)) {
            MSingleton<FlurryAnalysis>.Instance.LevelGiveUpEvent(
                GameMode.Current.CurrentMission.ID + "_" + GameMode.Current.CurrentMission.missionDifficulty);
        }
        // For a quick race the popup hides with its normal animation, then the mode is quit, and
        // the pause flag is cleared last.
        if (GameMode.Current.GameType == GameMode.Type.QuickRace) {
            HideGUIPopup();
            GameMode.Current.PlayerQuit();
            GameIsInPauseMenu = false;
        }
        else {
            UnityEngine.Debug.Log("todo quit button not quick race");
        }
    }

    void MusicButtonClick() {
        // The UI is refreshed before the save is started, so the check mark updates without
        // waiting on the asynchronous save.
        SavedDataManager.Settings.musicON = !SavedDataManager.Settings.musicON;
        UpdateMusicButton();
        SavedDataManager.SaveSettingsAsync();
    }

    void UpdateMusicButton() {
        musicCheckMark.gameObject.SetActive(SavedDataManager.Settings.musicON);

        if (SavedDataManager.Settings.musicON) {
            Manager<AudioManager>.Instance.PlayCurrntSong();
        } else {
            Manager<AudioManager>.Instance.StopCurrentSong();
        }
    }

    void SoundButtonClick() {
        SavedDataManager.Settings.sfxON = !SavedDataManager.Settings.sfxON;
        UpdateSoundButton();
        SavedDataManager.SaveSettingsAsync();
    }

    void UpdateSoundButton() {
        soundCheckMark.gameObject.SetActive(SavedDataManager.Settings.sfxON);
    }
}
