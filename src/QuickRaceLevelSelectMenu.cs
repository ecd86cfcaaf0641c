/*
 * Quick-race map menu that builds one pooled list item per quick-race mission at init, placing
 * each on its node point and linking it to the next node. Show refreshes each item's current or
 * completed state from the highest unlocked mission ID, restores selection to the last clicked
 * mission and shows money. Money changes are followed only between show completion and hide
 * completion. Selecting an item updates the preview and lock hint. Clicking hands the quick-race
 * mode the sequence from that mission on and hides the menu.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BradaNo.Tools;

public class QuickRaceLevelSelectMenu : GUIMenu {
    #region Serialized fields

    [SerializeField]
    private GUIQuickRaceListItem listItemTemplate;
    [SerializeField]
    private UITexture scenePreviewTexture;
    [SerializeField]
    private UISprite lockSprite;
    [SerializeField]
    private Color lockedSceneTint = Color.white;
    [SerializeField]
    private UILabel missionDescriptionLabel;
    [SerializeField]
    private Transform[] levelNodePoints;

    [SerializeField]
    private GUIInteractable BackButton;

    [SerializeField]
    private UIScrollView scrollView;

    public UILabel playerMoney;

    [SerializeField]
    private GUIInteractable iapStoreButton;

    #endregion

    #region Private fields

    private GameObjectPool<GUIQuickRaceListItem> listItemPool;
    private List<GUIQuickRaceListItem> activeListItems = new List<GUIQuickRaceListItem>();

    private int lastPlayedMissionIndex;

    public bool isShowing;

    #endregion

    public void MoneyChange(int money) {
        playerMoney.text = money.ToString();
    }

    protected override void AttemptInitializeGUIPopup() {
        base.AttemptInitializeGUIPopup();

        var missionSequence = Manager<Overseer>.Instance.GeneralData.QuickRaceMissions;
        int missionCount = missionSequence.Count;

        // The mission count is passed as both size arguments, giving one item per mission.
        listItemPool = new GameObjectPool<GUIQuickRaceListItem>(listItemTemplate, missionCount, missionCount);

        int currentLevel = SavedDataManager.playerSave.GetMaxUnlockedMissionID();

        for (int i = 0; i < missionCount; ++i) {
            var pooledItem = listItemPool.GetFree();
            // Item names are zero-padded indices; i = 7 gives "07 - " followed by the mission
            // name.
            pooledItem.name = string.Format("{0:D2} - {1}", i, missionSequence[i].Name);

            Transform nextLevelTransform = null;
            // The last mission has no next node, so it gets null. levelNodePoints needs at least
            // missionCount entries.
            if (i < missionCount - 1) {
                nextLevelTransform = levelNodePoints[i + 1];
            }

            pooledItem.transform.position = levelNodePoints[i].position;
            MissionReference missionReference = missionSequence[i];
            
            // An item is current when its ID equals the max unlocked ID and completed when its ID
            // is lower. With max 4, mission 4 is current, 1–3 completed, and 5 onward neither.
            pooledItem.Initialize(missionReference, missionReference.MissionID == currentLevel
                , QuickRaceListItemSelected, QuickRaceListItemClicked, nextLevelTransform, missionReference.MissionID < currentLevel);
            activeListItems.Add(pooledItem);
        }

        ButtonLayoutChanged();

        BackButton.onClick = BackClicked;

        iapStoreButton.onClick = IAPStoreButtonClick;
    }
    
    /// <summary>
    /// Show this menu.
    /// </summary>
    /// <param name="onHide">An action to be called when this menu is hidden</param>
    public void Show(Action onHide) {
        ShowInternal(onHide, SystemInputOnly, fast: false);

        int currentLevel = SavedDataManager.playerSave.GetMaxUnlockedMissionID();

        for (int i = 0; i < activeListItems.Count; i ++) {
            // The same current/completed rule as at init is reapplied on every Show, because
            // progress can change between shows.
            activeListItems[i].RefreshState(currentLevel == activeListItems[i].missionReference.MissionID, currentLevel > activeListItems[i].missionReference.MissionID);
        }

        // Index 0 also means "nothing remembered", so after playing the first mission no selection
        // is restored.
        if (lastPlayedMissionIndex != 0) {
            GUIInteractable quickraceSelectMissionButton = activeListItems[lastPlayedMissionIndex].MissionButton;

            GUIInputManager.SystemSelection.SetSelection(quickraceSelectMissionButton);
        }

        isShowing = true;

        playerMoney.text = SavedDataManager.playerSave.MoneyAcquired.ToString();

        // Resets the scroll view to drag amount 0 horizontally and 1 vertically.
        scrollView.SetDragAmount(0,1,false);
        // Back stays disabled until GUIPopupShowCompleted turns it on again.
        BackButton.IsInteractive = false;
    }

    protected override void GUIPopupHideCompleted() {
        base.GUIPopupHideCompleted();
        isShowing = false;
        // This unsubscribe pairs with the subscribe in GUIPopupShowCompleted, so each show adds
        // the handler only once.
        SavedDataManager.playerSave.moneyChangeEvent -= MoneyChange;
    }

    protected override void GUIPopupShowCompleted() {
        base.GUIPopupShowCompleted();
        SavedDataManager.playerSave.moneyChangeEvent += MoneyChange;
        BackButton.IsInteractive = true;
    }

    private void QuickRaceListItemSelected(MissionReference missionReference)
    {
        // A mission with no LockCondition counts as unlocked.
        bool isLocked = missionReference.LockCondition != null && missionReference.LockCondition.IsLocked;

        if (isLocked) {
            lockSprite.enabled = true;
            scenePreviewTexture.mainTexture = missionReference.LevelPreviewScreen;
            missionDescriptionLabel.text = missionReference.LockCondition.UnlockHint;
            scenePreviewTexture.color = lockedSceneTint;

        } else {
            lockSprite.enabled = false;
            // The same preview widget is reused, so the locked tint must be reset to white here.
            scenePreviewTexture.color = Color.white;
            scenePreviewTexture.mainTexture = missionReference.LevelPreviewScreen;
            missionDescriptionLabel.text = string.Empty;
        }
    }

    private void QuickRaceListItemClicked(MissionReference missionReference)
    {
        ReadOnlyCollection<MissionReference> activeMissionSequence = Manager<Overseer>.Instance.GeneralData.QuickRaceMissions;
        // The search compares by reference; if no match is found, lastPlayedMissionIndex keeps its
        // old value.
        for (int i = 0 ; i < activeMissionSequence.Count; i ++) {
            if (activeMissionSequence[i] == missionReference) {
                lastPlayedMissionIndex = i;
                break;
            }
        }

        RRGameMode_QuickRace quickRaceMode = GameMode.Current as RRGameMode_QuickRace;

        List<MissionReference> activeMissions = new List<MissionReference>();
        // MissionID is treated as a one-based position. ID 3 among 10 missions copies elements 2
        // to 9, eight missions in all.
        for (int i = missionReference.MissionID - 1; i < Manager<Overseer>.Instance.GeneralData.QuickRaceMissions.Count; i ++) {
            activeMissions.Add(Manager<Overseer>.Instance.GeneralData.QuickRaceMissions[i]);
        }

        quickRaceMode.SetMissionSequence(activeMissions.ToArray());
        HideGUIPopup();
    }

    protected override void BackClicked()
    {
        // onHideCallback is cleared before HideGUIPopup, so backing out hides with no callback
        // set.
        onHideCallback = null;
        HideGUIPopup();
        // Backing out forgets the remembered mission, so the next Show restores no selection.
        lastPlayedMissionIndex = 0;

        // With no game mode running, the main menu scene is loaded; otherwise the current mode is
        // quit.
        if (GameMode.Current == null) {
            Manager<Overseer>.Instance.GoToSceneSync(RRScene.MainMenu);
        }
        else if (GameMode.Current.GameType == GameMode.Type.QuickRace) {
            GameMode.Current.PlayerQuit();
        } 
        else {
            SGF.Debuger.LogError("The Quick Race Menu is attempting to quit, but the current game mode is not QuickRace. Something bad happened.");
            GameMode.Current.PlayerQuit();
        }

        // Once the GUI is in main-menu mode, the main menu popup is shown again.
        if (GUIManager.CurrentGUIMode == GUIManager.GUIMode.MainMenu) {
            GUIManager.MainMenu.Show();
        }
    }

    private void IAPStoreButtonClick()
    {
        GUIManager.IAPMenu.Show();
    }

}
