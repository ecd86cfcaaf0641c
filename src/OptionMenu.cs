/*
 * Settings popup with toggles for music, sound effects and notifications, plus a button that opens
 * the credits dialog. Music and sound flags live in SavedDataManager.Settings. Each toggle flips
 * its flag, refreshes its check mark and saves the settings asynchronously. Notification state is
 * read from and written to Platform rather than the saved settings. Show refreshes every check
 * mark before opening, so they match the stored state. The back button is locked until the open
 * animation completes.
 */
using UnityEngine;
using DG.Tweening;
using Helpshift;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using SGF;

public class OptionMenu : GUIPopup
{
    [SerializeField] GUIInteractable backButton;
    
    [SerializeField] GUIInteractable musicButton;
    [SerializeField] UISprite musicCheckMark;
    
    [SerializeField] GUIInteractable soundButton;
    [SerializeField] UISprite soundCheckMark;

    [SerializeField] GUIInteractable notifitionButton;
    [SerializeField] UISprite notificationCheckMark;

    [SerializeField] GUIInteractable creditButton;

    [SerializeField]
    [Header("Animation")]
    private List<Transform> animationList;

    protected override void AttemptInitializeGUIPopup()
    {
        base.AttemptInitializeGUIPopup();
        backButton.onClick = () => { HideGUIPopup(false); };
        musicButton.onClick = MusicButtonClick;
        soundButton.onClick = SoundButtonClick;
        notifitionButton.onClick = NotificationButtonClick;
        creditButton.onClick = () => GUIManager.CreditDialog.Show();
    }

    public void Show()
    {
        UpdateSoundButton();
        // Refreshing music also starts or stops the current song, so opening the menu applies the
        // saved music setting.
        UpdateMusicButton();
        UpdateNotificationButton();
        ShowInternal(null, SystemInputOnly, false);
        animationList.DOScaleOpen(0.5f, 0.04f, Ease.OutBack);

        backButton.IsInteractive = false;
    }

    protected override void GUIPopupShowCompleted()
    {
        base.GUIPopupShowCompleted();
        backButton.IsInteractive = true;
    }

    #region Music Button

    void MusicButtonClick()
    {
        SavedDataManager.Settings.musicON = !SavedDataManager.Settings.musicON;
        // The check mark is refreshed before the save, so the audio changes at once whether or not
        // the save has finished.
        UpdateMusicButton();
        SavedDataManager.SaveSettingsAsync();
    }

    void UpdateMusicButton()
    {
        musicCheckMark.gameObject.SetActive(SavedDataManager.Settings.musicON);
        // Besides showing the check mark, this plays or stops the current song to match the flag.
        if (SavedDataManager.Settings.musicON)
        {
            Manager<AudioManager>.Instance.PlayCurrntSong();
        }
        else
        {
            Manager<AudioManager>.Instance.StopCurrentSong();
        }
    }

    #endregion

    #region Sound Button

    void SoundButtonClick()
    {
        SavedDataManager.Settings.sfxON = !SavedDataManager.Settings.sfxON;
        UpdateSoundButton();
        SavedDataManager.SaveSettingsAsync();
    }

    void UpdateSoundButton()
    {
        // Only the check mark is updated here; the sfx flag is applied wherever sounds are played.
        soundCheckMark.gameObject.SetActive(SavedDataManager.Settings.sfxON);
    }
    #endregion

    #region Notification Button

    void NotificationButtonClick()
    {
        // The new value is taken from the platform's current status and not from a stored flag,
        // and nothing is saved here.
        Platform.SetNotificationStatus(!Platform.IsNotificationOn());
        UpdateNotificationButton();
    }

    void UpdateNotificationButton()
    {
        notificationCheckMark.gameObject.SetActive(Platform.IsNotificationOn());
    }
    #endregion
}
