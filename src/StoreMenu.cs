/*
 * Runs the pre-mission store screen. Initialisation collects every GUIStoreItem under the items
 * parent, including inactive ones. Show pairs each one with the serialized store item at the same
 * index, refreshes their appearance, shows the saved money and a mission description, and starts
 * the open animation. Start stays disabled until the show completes, and the money label follows
 * saved money only between show completion and hide completion.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Galmenia;
using UnityEngine;

public class StoreMenu : GUIMenu
{
    #region Instance Methods

    protected override void AttemptInitializeGUIPopup()
    {
        base.AttemptInitializeGUIPopup();

        guiStoreItems = storeItemsParent.GetComponentsInChildren<GUIStoreItem>(true);

        startButton.onClick = delegate
        {
            HideGUIPopup();
        };

        iapStoreButton.onClick = IAPStoreButtonClick;
    }

    public void Show(Action onHide)
    {
        ShowInternal(onHide, SystemInputOnly, true);

        int startItemStore = guiStoreItems.Length;

        activeStoreItems.Clear();

        for (int i = 0; i < startItemStore; i++)
        {
            activeStoreItems.Add(guiStoreItems[i]);
        }

        // Items are paired by index, so storeItems needs at least as many entries as there are GUI
        // store items; each item receives RefreshPlayerRegions as its callback.
        for (int i = 0; i < activeStoreItems.Count; i++)
        {
            GUIStoreItem guiStoreItem = activeStoreItems[i];
            StoreItemBase data = storeItems[i];
            guiStoreItem.Initialize(data, RefreshPlayerRegions);
        }

        playerMoney.text = SavedDataManager.playerSave.MoneyAcquired.ToString();

        RefreshPlayerRegions();
        isShowing = true;

        if (GameMode.Current.CurrentMission is EndlessMission)
        {
            // Endless runs hide the whole description container, not just the label.
            missionDescribe.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            missionDescribe.transform.parent.gameObject.SetActive(true);
            // The type defaults to Race, and kill missions read Kill or Boss. For example, a boss
            // kill mission with ID 4 on Hard reads "LEVEL 4 Boss [ Hard ]".
            string missionType = "Race";
            if (GameMode.Current.CurrentMission is KillEnemiesBeforeTheyEscapeMission)
            {
                if (GameMode.Current.CurrentMission.isThisABossMission)
                {
                    missionType = "Boss";
                }
                else
                {
                    missionType = "Kill";
                }
            }

            missionDescribe.text = string.Format("LEVEL {0} {1} [ {2} ]", GameMode.Current.CurrentMission.ID, missionType, GameMode.Current.CurrentMission.missionDifficulty.ToString());
        }

        animationList.DOScaleOpen(0.5f, 0.04f);

        // Start stays disabled until GUIPopupShowCompleted enables it, so it cannot hide the menu
        // before the show completes.
        startButton.IsInteractive = false;
    }

    #endregion

    #region Instance Callbacks

    protected override void GUIPopupHideCompleted()
    {
        base.GUIPopupHideCompleted();
        SavedDataManager.playerSave.moneyChangeEvent -= MoneyChange;
        // isShowing is true from Show until the hide completes here.
        isShowing = false;
    }

    protected override void GUIPopupShowCompleted()
    {
        base.GUIPopupShowCompleted();
        SavedDataManager.playerSave.moneyChangeEvent += MoneyChange;

        startButton.IsInteractive = true;
    }

    /// <summary>
    /// Refreshes the selection appearance of every active item; store items call this back through
    /// the callback given in Initialize.
    /// </summary>
    void RefreshPlayerRegions()
    {
        // Use the root items to refresh the children selection appearance
        for (int r = 0; r < activeStoreItems.Count; r++)
        {
            for (int c = 0; c <= 3; c++)
            {
                activeStoreItems[r].RefreshSelectionAppearance();
            }
        }
    }

    #endregion

    #region Instance Callbacks - Non-GUI

    private void IAPStoreButtonClick()
    {
        GUIManager.IAPMenu.Show();
    }

    public void MoneyChange(int money)
    {
        playerMoney.text = money.ToString();
    }

    /// <summary>
    /// Left empty, so the back action does nothing on this menu.
    /// </summary>
    protected override void BackClicked()
    {

    }

    #endregion

    #region Instance Fields

    [SerializeField]
    private Transform storeItemsParent;
    [SerializeField]
    private StoreMenu.PlayerRegion playerRegion;
    [SerializeField]
    private AudioClip doneSelectionSound;
    [SerializeField]
    private StoreItemBase[] storeItems;
    [SerializeField]
    private GUIInteractable startButton;
    [HideInInspector]
    public GUIStoreItem[] guiStoreItems;

    private List<GUIStoreItem> activeStoreItems = new List<GUIStoreItem>(12);
    [SerializeField]
    private GUIInteractable iapStoreButton;
    [SerializeField]
    private UILabel playerMoney;

    [SerializeField]
    private UILabel missionDescribe;

    public bool isShowing;

    [SerializeField]
    [Header("Animation")]
    private List<Transform> animationList;

    #endregion

    #region Type Definitions
    /// <summary>
    /// Region data for one player. tooltip and isDone are NonSerialized, so Unity neither stores
    /// nor shows them, while the private moneyLabel is serialized and exposed read-only.
    /// </summary>
    [Serializable]
    public struct PlayerRegion
    {
        public Transform purchasedItemsParent;
        public GUINavButton doneNavButton;
        public GUIAnimator doneIndicator;
        [System.NonSerialized]
        public GUITooltip tooltip;
        [System.NonSerialized]
        public bool isDone;
        [SerializeField]
        private UILabel moneyLabel;

        public UILabel MoneyLabel
        {
            get { return moneyLabel; }
        }
    }
    #endregion

    /// <summary>
    /// Returns a copy of the struct, so changes made to its fields do not reach the stored
    /// playerRegion.
    /// </summary>
    public StoreMenu.PlayerRegion PlayerRegions
    {
        get { return playerRegion; }
    }
}
