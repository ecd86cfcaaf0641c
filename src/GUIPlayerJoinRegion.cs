/*
 * Runs one player's garage tab as a small state machine over None, bike, rider and weapon
 * selection, and Ready. RRActuatePlayerJoin runs every exit handler on its first call, subscribes
 * to money changes and enters bike selection; after that the tab buttons, slider callbacks and
 * UpdateState move between states through GoToState, which exits the old state before entering the
 * new one. Each selection state fills an icon panel and the slider from the selection wheel, and
 * its refresh routine redraws the info panel and wires the buy button to spend saved money on the
 * shown item. SharedState carries the widgets and runtime values every handler uses, and
 * RRDeactuatePlayerJoin returns to None and unsubscribes.
 */
using QuavaVan;
using UnityEngine;
using SGF;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using System.Diagnostics;

public class GUIPlayerJoinRegion : MonoBehaviour
{
    // UI button was giving false-positives for some reason, so we use a global variable.
    static bool negativePressConsumed = false;

    /// <summary>
    /// One instance per region is handed to every static handler, so the slider, buy button, unlock
    /// hint and labels are reused across bike, rider and weapon selection; the exit handlers hide
    /// them unless the next state keeps them.
    /// </summary>
    [System.Serializable]
    public class SharedState
    {
        /// <summary>
        /// Region whose GoToState the tab buttons and the Ready handler call; the static handlers
        /// reach their owner only through this reference.
        /// </summary>
        public GUIPlayerJoinRegion region;
        public RRBikeSelectionWheel selectionWheel;
        public GUIPagination guiPagination;
        public GUIAnimator unlockHintAnimator;
        public UILabel unlockHintLabel;
        public UILabel instructionLabel;
        public GUISlider slider;
        /// <summary>
        /// Runtime-only values filled by RRActuatePlayerJoin; playerIndex is passed to the slider's
        /// InitializeGarage on each selection state entry.
        /// </summary>
        [NonSerialized] public int playerIndex;
        /// <summary>
        /// Set by BackClicked and cleared at the end of every UpdateState, so a back request is
        /// seen by at most one Ready update.
        /// </summary>
        [NonSerialized] public bool backNavButtonClicked = false;
		/// <summary>
		/// Region passed to RRActuatePlayerJoin; BackClicked raises the back flag on its shared
		/// state, and the Ready handler waits until it is Ready too, or is this same region, before
		/// starting the game.
		/// </summary>
		[NonSerialized] public GUIPlayerJoinRegion allRegions;
		public UIDragScrollView scrollCollider;
        public GUIPurchaseObject buyButton;
    }

    /// <summary>
    /// Base for the three selection states: holds the tab sprites and the camera target that
    /// GoToHightlight and GoToNormal switch between.
    /// </summary>
    public class SelectState
    {
        public UISprite tab_Background;
        public UISprite tab_RightArrow;

        public SpriteReference highlightBackground;
        public SpriteReference normalBackground;

        public Transform cameraMovementTarget;

        public TransitionIntoView transitionScript;

        /// <summary>
        /// Called at the end of each selection enter handler. Swaps the tab to the highlight sprite
        /// and resizes it to that sprite, mirrors the arrow with a half-second scale tween, and
        /// points the transition at this state's camera target before starting its half-second
        /// move.
        /// </summary>
        public void GoToHightlight()
        {
            tab_Background.atlas = highlightBackground.atlas;
            tab_Background.spriteName = highlightBackground.name;
            tab_Background.MakePixelPerfect();

            tab_RightArrow.transform.DOScaleX(-1, .5f);

            transitionScript.cameraMove_TargetTransform = cameraMovementTarget;
            transitionScript.Transition(.5f);
        }

        /// <summary>
        /// Undoes GoToHightlight from the exit handlers; the arrow scale is reset at once rather
        /// than tweened, and the transition script is not touched, so the camera stays where the
        /// last highlight sent it.
        /// </summary>
        public void GoToNormal()
        {
            tab_Background.atlas = normalBackground.atlas;
            tab_Background.spriteName = normalBackground.name;
            tab_Background.MakePixelPerfect();

            tab_RightArrow.transform.localScale = Vector3.one;
        }
    }

    [System.Serializable]
    public class BikeSelectState : SelectState
    {
        public GUIBikeInfoPanel bikeInfoPanel;
        public GUISelectionPanel bikeIconPanel;

        public string bikeSelectBackText;
        public string bikeSelectContinueText;

        public string instructionText;
    }

    [System.Serializable]
    public class RiderSelectState : SelectState
    {
        public GUIRiderInfoPanel riderInfoPanel;
        public GUISelectionPanel riderIconPanel;

        public string riderSelectBackText;
        public string riderSelectContinueText;

        public string instructionText;
    }

    [System.Serializable]
    public class WeaponSelectState : SelectState
    {
        public GUIWeaponInfoPanel weaponInfoPanel;
        public GUISelectionPanel weaponIconPanel;

        public string weaponSelectBackText;
        public string weaponSelectContinueText;

        public string instructionText;
    }

    [System.Serializable]
    public class ReadyState
    {
        public GUIAnimator readyAnimator;
    }

    [System.Serializable]
    public class TabButton
    {
        public UISprite background;
        public UISprite decorationArrow;
    }

    /// <summary>
    /// None means the region is inactive; actuation starts at BikeSelect and deactivation returns
    /// to None. Every value has a case in ExitState, which the first actuation relies on.
    /// </summary>
    public enum State
    {
        None,
        BikeSelect,
        RiderSelect,
        WeaponSelect,
        Ready
    }

    [SerializeField]
    private BikeSelectState bikeSelectState = new BikeSelectState();
    [SerializeField]
    private RiderSelectState riderSelectState = new RiderSelectState();
    [SerializeField]
    public WeaponSelectState weaponSelectState = new WeaponSelectState();
    [SerializeField]
    private ReadyState readyState = new ReadyState();
    [SerializeField]
    public SharedState sharedState = new SharedState();

    [SerializeField]
    private GUIInteractable bikeSelectButton;
    [SerializeField]
    private GUIInteractable riderSelectButton;
    [SerializeField]
    public GUIInteractable weaponSelectButton;

    [SerializeField]
    private BoxCollider scrollPanelCollider;
    /// <summary>
    /// Guards the one-time pass in RRActuatePlayerJoin that runs every exit handler; nothing here
    /// clears it, so later actuations skip that pass.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// Written by GoToState only after both handlers have run, so during EnterState it still holds
    /// the state being left.
    /// </summary>
    private State state = State.None;

    public UILabel playerMoney;

    // Update data shown on tab
    public void MoneyChange(int money){
        // RRActuatePlayerJoin writes the starting amount and subscribes this method to the save's
        // money event; RRDeactuatePlayerJoin unsubscribes it.
        playerMoney.text = money.ToString();
    }

    /// <summary>
    /// A request for the current state returns without effect, so re-clicking the active tab
    /// replays nothing. Otherwise the exit handler gets the target and the enter handler gets the
    /// source, letting them pair up: RiderSelect to Ready keeps the rider panels shown because
    /// OnExitRiderSelect sees Ready.
    /// </summary>
    private void GoToState(State newState)
	{
		if (newState == state)
		{
			return;
		}
		else
		{
			ExitState(state, newState);
			EnterState(newState, state);
        	state = newState;
		}
    }

    /// <summary>
    /// Dispatches to the exit handler for oldState; None has nothing to undo.
    /// </summary>
    private void ExitState(State oldState, State newState)
    {
        switch(oldState)
        {
            case State.None:
                break;
            case State.BikeSelect:
                OnExitBikeSelect(bikeSelectState, sharedState, newState);
                break;
            case State.RiderSelect:
                OnExitRiderSelect(riderSelectState, sharedState, newState);
                break;
            case State.WeaponSelect:
                OnExitWeaponSelect(weaponSelectState, sharedState, newState);
                break;
            case State.Ready:
                OnExitReady(readyState, sharedState, newState);
                break;
            default:
                SGF.Debuger.LogError(string.Format("Unimplemented {0}: {1}", oldState.GetType(), oldState));
                break;
        }
    }

    /// <summary>
    /// Dispatches to the enter handler, passing oldState so handlers can decide how to show panels
    /// that may already be visible.
    /// </summary>
    private void EnterState(State newState, State oldState)
    {
        switch(newState)
        {
            case State.None:
                break;
            case State.BikeSelect:
                OnEnterBikeSelect(bikeSelectState, sharedState, oldState);
                break;
            case State.RiderSelect:
                OnEnterRiderSelect(riderSelectState, sharedState, oldState);
                break;
            case State.WeaponSelect:
                OnEnterWeaponSelect(weaponSelectState, sharedState, oldState);
                break;
            case State.Ready:
                OnEnterReady(readyState, sharedState, oldState);
                break;
            default:
                SGF.Debuger.LogError(string.Format("Unimplemented {0}: {1}", state.GetType(), state));
                break;
        }
    }

    /// <summary>
    /// Public per-frame hook rather than Unity's Update, so it runs only when a caller invokes it,
    /// whether or not the component is enabled; only the Ready handler does work. The back flag is
    /// cleared after the handler so one click is consumed by one call.
    /// </summary>
    public void UpdateState()
    {
        switch(state)
        {
            case State.None:
                break;
            case State.BikeSelect:
                OnUpdateBikeSelect(bikeSelectState, sharedState);
                break;
            case State.RiderSelect:
                OnUpdateRiderSelect(riderSelectState, sharedState);
                break;
            case State.WeaponSelect:
                OnUpdateWeaponSelect(weaponSelectState, sharedState);
                break;
            case State.Ready:
                OnUpdateReady(readyState, sharedState);
                break;
            default:
                SGF.Debuger.LogError(string.Format("Unimplemented {0}: {1}", state.GetType(), state));
                break;
        }

        sharedState.backNavButtonClicked = false;
    }

    private void LateUpdate()
    {
        // Cleared after every frame in which this component is enabled; because the field is
        // static, any enabled region clears it for all of them.
        negativePressConsumed = false;
    }

    /// <summary>
    /// Guards actuation and deactivation so each runs once per cycle, which keeps the money handler
    /// subscribed at most once.
    /// </summary>
    public bool IsPlayerJoinRRActuated
    {
        get;
        private set;
    }

    /// <summary>
    /// Entry point for a joining player: stores the index and the given region, activates that
    /// region's selection wheel, enters BikeSelect and enables this component and the slider, then
    /// hooks the tab buttons and applies the tutorial locks.
    /// </summary>
    public void RRActuatePlayerJoin(int playerIndex, GUIPlayerJoinRegion playerRegion)
    {
        if (IsPlayerJoinRRActuated)
        {
            return;
        }

        // The first actuation runs every exit handler with None as the target so panels, slider
        // and unlock hint start hidden; with None, OnExitRiderSelect and OnExitReady take their
        // full hide branches.
        if (!isInitialized)
        {
            isInitialized = true;
            State[] _states = (State[])System.Enum.GetValues(typeof(State));
            for (int i = 0; i < _states.Length; i++)
            {
                ExitState(_states[i], State.None);
            }
        }

        sharedState.playerIndex = playerIndex;
        sharedState.allRegions = playerRegion;
        // The wheel of the passed region is activated, which need not be this region's own.
        playerRegion.sharedState.selectionWheel.RRActuate();

        // state is None here, so only OnEnterBikeSelect runs.
        GoToState(State.BikeSelect);

        SetInteractive(true);

        IsPlayerJoinRRActuated = true;

        // Assigned rather than added, so repeated actuation replaces the handlers instead of
        // stacking them.
        bikeSelectButton.onClick = OnBikeSelectButtonClick;
        riderSelectButton.onClick = OnRiderSelectButtonClick;
        weaponSelectButton.onClick = OnWeaponSelectButtonClick;

        playerMoney.text = SavedDataManager.playerSave.MoneyAcquired.ToString();
        SavedDataManager.playerSave.moneyChangeEvent += MoneyChange;

        // Until the tutorial flag is set, only the weapon tab accepts input and the icon scroll
        // area, slider and buy button are locked; this runs after SetInteractive(true), so it
        // overrides the slider setting made there. Buying a weapon sets the flag.
        if (!SavedDataManager.playerSave.tutorialStoreViewed)
        {
            bikeSelectButton.IsInteractive = false;
            riderSelectButton.IsInteractive = false;
            weaponSelectButton.IsInteractive = true;

            scrollPanelCollider.enabled = false;
            sharedState.slider.SetInteractive(false);
            sharedState.buyButton.IsInteractive = false;
        }
        else
        {
            bikeSelectButton.IsInteractive = true;
            riderSelectButton.IsInteractive = true;
            weaponSelectButton.IsInteractive = true;

            scrollPanelCollider.enabled = true;
            sharedState.slider.SetInteractive(true);
            sharedState.buyButton.IsInteractive = true;
        }
    }

    public void OnBikeSelectButtonClick()
    {
        sharedState.region.GoToState(State.BikeSelect);
    }

    public void OnRiderSelectButtonClick()
    {
        sharedState.region.GoToState(State.RiderSelect);
    }

    /// <summary>
    /// Switches tabs first, so OnEnterWeaponSelect has run before the tutorial step locks the
    /// weapon tab and sends an analytics event.
    /// </summary>
    public void OnWeaponSelectButtonClick()
    {
        sharedState.region.GoToState(State.WeaponSelect);
        if (!SavedDataManager.playerSave.tutorialStoreViewed)
        {
            weaponSelectButton.IsInteractive = false;
            MSingleton<FlurryAnalysis>.Instance.TutorialShowEvent(7);

            // The tutorial pointer tweens over half a second to the second weapon icon's button,
            // offset downward by a quarter of the tutorial icon height times the GUI manager's x
            // scale; that button becomes clickable only when the tween completes.
            GUIManager.BikeSelectionMenu.tutorialIcon.DOMove(weaponSelectState.weaponIconPanel.items[1].statDisplay.itemButton.transform.position - Manager<GUIManager>.Instance.transform.localScale.x * Vector3.up * GUIManager.BikeSelectionMenu.weaponIcon_ForTutorial.height / 4f, 0.5f).OnComplete(()=>{
                weaponSelectState.weaponIconPanel.items[1].statDisplay.itemButton.IsInteractive = true;
            });
        }
    }

    /// <summary>
    /// Going to None runs the current state's exit handler; then the component and slider are
    /// disabled and the money handler is unsubscribed. Tab button handlers and the selection wheel
    /// are left as they are.
    /// </summary>
    public void RRDeactuatePlayerJoin()
    {
        if (!IsPlayerJoinRRActuated)
        {
            return;
        }

        GoToState(State.None);

        SetInteractive(false);

        IsPlayerJoinRRActuated = false;

        SavedDataManager.playerSave.moneyChangeEvent -= MoneyChange;
    }

    /// <summary>
    /// Only sets a flag on the region passed at actuation; the move to RiderSelect happens on the
    /// next UpdateState of a Ready region whose shared state holds that flag.
    /// </summary>
    public void BackClicked()
    {
        GUIPlayerJoinRegion regionRoot = sharedState.allRegions;
        regionRoot.sharedState.backNavButtonClicked = true;
    }

    /// <summary>
    /// Toggling enabled stops LateUpdate for this component, and the slider follows the same flag.
    /// </summary>
    public void SetInteractive(bool isInteractive)
    {
        enabled = isInteractive;
        sharedState.slider.SetInteractive(isInteractive);
    }

    /// <summary>
    /// Builds a player from the wheel's selected bike and rider and registers it with the current
    /// game mode, disabling this component first; no starting weapons are set here, unlike
    /// CreatePlayer_ForTest.
    /// </summary>
    public void CreatePlayer()
    {
        if (!IsPlayerJoinRRActuated)
        {
            return;
        }
        enabled = false;

        UnityEngine.Debug.Log("todo create player for quick race mode");
        var player = new RRPlayer();

        var bikeSlider = sharedState.selectionWheel;
        player.bikePrefab = bikeSlider.AvailableBikes[bikeSlider.SelectedBikeIndex].BikePrefab;

        var riderInfo = bikeSlider.AvailableRiders[bikeSlider.SelectedRiderIndex];
        player.riderPrefab = riderInfo.RiderPrefab;
        player.helmetPrefab = riderInfo.HelmetPrefab;

        GameMode.Current.AddPlayer(player);
    }

    /// <summary>
    /// Skips the actuation check and adds two starting weapons in order: the rider's own weapon
    /// prefab cast to WeaponBase, then the weapon selected on the wheel.
    /// </summary>
    public void CreatePlayer_ForTest()
    {
        RRPlayer player = new RRPlayer();

        var bikeSlider = sharedState.selectionWheel;
        player.bikePrefab = bikeSlider.AvailableBikes[bikeSlider.SelectedBikeIndex].BikePrefab;

        var riderInfo = bikeSlider.AvailableRiders[bikeSlider.SelectedRiderIndex];
        player.riderPrefab = riderInfo.RiderPrefab;
        player.helmetPrefab = riderInfo.HelmetPrefab;

        player.startingWeaponList = new System.Collections.Generic.List<WeaponBase>();
        player.startingWeaponList.Add((WeaponBase)riderInfo.WeaponPrefab);
        player.startingWeaponList.Add(bikeSlider.AvailableWeapons[bikeSlider.SelectedWeaponIndex].WeaponPrefab);

        GameMode.Current.AddPlayer(player);
    }

    /// <summary>
    /// Rebuilds bike selection on every entry: switches the wheel, points the shared scroll
    /// collider at the bike icon scroll view, fills the icon panel and slider, then refreshes and
    /// highlights the tab. The icon click and the slider's select, previous and next callbacks all
    /// move the wheel first and then call RefreshBikeDisplay, so the wheel's selected index is what
    /// the display reads.
    /// </summary>
    static void OnEnterBikeSelect(BikeSelectState s, SharedState shared, State oldState)
    {
        shared.instructionLabel.text = s.instructionText;
        shared.selectionWheel.SwitchToBikeSelection();
        shared.scrollCollider.scrollView = s.bikeIconPanel.scrollView;

        // True only when arriving from RiderSelect, in which case both bike panels are shown with
        // false as the second argument.
        bool shouldNotBlink = oldState == State.RiderSelect;

        s.bikeInfoPanel.GUIAnimator.GoToState(GUIAnimator.State.Show, !shouldNotBlink);
        int selectedBikeIndex = shared.selectionWheel.SelectedBikeIndex;
        var allBikes = shared.selectionWheel.AvailableBikes;

        // init bike icon panel data:
        List<IUnlockableNew> iconData = new List<IUnlockableNew>();
        // Icon i matches wheel index i, which lets the click callback pass panel indices straight
        // to the wheel.
        for (int i = 0; i < allBikes.Count; i++)
        {
            iconData.Add(allBikes[i]);
        }
        s.bikeIconPanel.GUIAnimator.GoToState(GUIAnimator.State.Show, !shouldNotBlink);
        s.bikeIconPanel.Initialize(iconData, (index) =>
        {
            shared.selectionWheel.SelectBikeOrRiderOrWeapon(index);
            RefreshBikeDisplay(s, shared);
        });

        shared.slider.gameObject.SetActive(true);
        shared.slider.InitializeGarage(allBikes.Count, selectedBikeIndex, shared.playerIndex, true,
            (index) =>
            {
                shared.selectionWheel.SelectBikeOrRiderOrWeapon(index);
                RefreshBikeDisplay(s, shared);
            },
            () =>
            {
                shared.selectionWheel.SelectPreviousBikeOrRiderOrWeapon();
                RefreshBikeDisplay(s, shared);
            },
            () =>
            {
                shared.selectionWheel.SelectNextBikeOrRiderOrWeapon();
                RefreshBikeDisplay(s, shared);
            });

        // Initial draw, since no callback has fired yet; it also sets the unlock hint and buy
        // button for the starting bike.
        RefreshBikeDisplay(s, shared);

        s.GoToHightlight();
    }

    static void OnUpdateBikeSelect(BikeSelectState s, SharedState shared)
    {
    }

    /// <summary>
    /// Tears down whatever the next state is: hides both panels and the unlock hint, deactivates
    /// the slider and restores the tab sprite.
    /// </summary>
    static void OnExitBikeSelect(BikeSelectState s, SharedState shared, State newState)
    {
        s.bikeInfoPanel.GUIAnimator.GoToState(GUIAnimator.State.Hide, true, true);
        s.bikeIconPanel.GUIAnimator.GoToState(GUIAnimator.State.Hide, true, true);

        shared.slider.gameObject.SetActive(false);
        shared.unlockHintAnimator.GoToState(GUIAnimator.State.Hide, true, true);
        s.GoToNormal();
    }

    /// <summary>
    /// Syncs the info panel, icon highlight and slider to the wheel's selected bike. A locked bike
    /// shows the unlock hint and arms the buy button with its unlock price; an unlocked one hides
    /// the hint and resets the button without a price.
    /// </summary>
    static void RefreshBikeDisplay(BikeSelectState s, SharedState shared)
    {
        var selectedIndex = shared.selectionWheel.SelectedBikeIndex;
        GarageBike bike = shared.selectionWheel.AvailableBikes[selectedIndex];

        s.bikeInfoPanel.SetDisplayedBike(bike.BikePrefab);
        s.bikeIconPanel.SetDisplayed(selectedIndex);

        shared.slider.Value = selectedIndex;

        if (bike.IsLocked)
        {
            shared.unlockHintAnimator.GoToState(GUIAnimator.State.Show, true, false);
            int price = bike.BikePrefab.bikeAdditionalInfo.moneyCostToUnlock;
            // The price is captured at refresh time and needs money at least equal to it: with 500
            // and a price of 300, 300 is taken and 200 remains; with 299 only the message shows.
            // On success the bike is stored with zero upgrades, made the used bike, saved and
            // redrawn so its lock state is read again, then the effect plays half a unit below it.
            shared.buyButton.RefreshDisplay(price, () =>
            {
                if (SavedDataManager.playerSave.MoneyAcquired >= price)
                {
                    GUIManager.Poptips.ShowTips("-" + price, shared.buyButton.transform.position);
                    SavedDataManager.playerSave.MoneyAcquired -= price;
                    SavedDataManager.playerSave.bikeDictionary.Add(bike.BikePrefab.Name, new SavedDataManager.BikeUpgrade(0, 0, 0));
                    SavedDataManager.playerSave.usedBike = bike.BikePrefab.Name;
                    SavedDataManager.SavePlayerDataAsync();
                    RefreshBikeDisplay(s, shared);

                    Manager<ImpactEffectsManager>.Instance.CreateUnlockEffect(shared.selectionWheel.SelectedBikeInstance.transform.position - Vector3.up * 0.5f, Quaternion.Euler(-90, 0, 0));
                    GUIManager.PlayGUISound(GUIManager.PurchaseSuccessfulClip, 1, 1);

                    MSingleton<FlurryAnalysis>.Instance.PurchaseBikeEvent(bike.BikePrefab.Name);
                }
                else
                {
                    GUIManager.Poptips.ShowTips("Not enough money!", shared.buyButton.transform.position);
                }
            }, true);
        }
        else
        {
            shared.unlockHintAnimator.GoToState(GUIAnimator.State.Hide, true, false);
            shared.buyButton.RefreshDisplay();
        }
    }

    /// <summary>
    /// Same layout as bike selection, with extra handling for returning from Ready, where
    /// OnExitRiderSelect left the rider panels up.
    /// </summary>
    static void OnEnterRiderSelect(RiderSelectState s, SharedState shared, State oldState)
    {
        shared.instructionLabel.text = s.instructionText;
        shared.selectionWheel.SwitchToRiderSelection();
        shared.scrollCollider.scrollView = s.riderIconPanel.scrollView;

        // GoToState never enters a state from itself, so this is true on every entry and the icon
        // panel always gets false as its second argument.
        bool shouldNotBlink = oldState != State.RiderSelect;

        // Coming back from Ready the info panel is still shown, so it is not shown again.
        if (oldState != State.Ready)
        {
            s.riderInfoPanel.GUIAnimator.GoToState(GUIAnimator.State.Show, true);
        }
        int selectedRiderIndex = shared.selectionWheel.SelectedRiderIndex;
        var allRiders = shared.selectionWheel.AvailableRiders;

        // init rider icon panel data:
        List<IUnlockableNew> iconData = new List<IUnlockableNew>();
        for (int i = 0; i < allRiders.Count; i++)
        {
            iconData.Add(allRiders[i]);
        }
        s.riderIconPanel.GUIAnimator.GoToState(GUIAnimator.State.Show, !shouldNotBlink);
        s.riderIconPanel.Initialize(iconData, (index) =>
        {
            shared.selectionWheel.SelectBikeOrRiderOrWeapon(index);
            RefreshRiderDisplay(s, shared);
        });

        shared.slider.gameObject.SetActive(true);
        shared.slider.InitializeGarage(allRiders.Count, selectedRiderIndex, shared.playerIndex, true,
            (index) =>
            {
                shared.selectionWheel.SelectBikeOrRiderOrWeapon(index);
                RefreshRiderDisplay(s, shared);
            },
            () =>
            {
                shared.selectionWheel.SelectPreviousBikeOrRiderOrWeapon();
                RefreshRiderDisplay(s, shared);
            },
            () =>
            {
                shared.selectionWheel.SelectNextBikeOrRiderOrWeapon();
                RefreshRiderDisplay(s, shared);
            });

        RefreshRiderDisplay(s, shared);

        s.GoToHightlight();
    }

    static void OnUpdateRiderSelect(RiderSelectState s, SharedState shared)
    {
    }

    /// <summary>
    /// When moving to Ready nothing is hidden and the tab stays highlighted, so the rider panels
    /// and slider stay behind the Ready overlay; OnExitReady hides the info panel and slider itself
    /// when Ready is left for None.
    /// </summary>
    static void OnExitRiderSelect(RiderSelectState s, SharedState shared, State newState)
    {
        if (newState != State.Ready)
        {
            s.riderInfoPanel.GUIAnimator.GoToState(GUIAnimator.State.Hide, true, true);
            shared.slider.gameObject.SetActive(false);
            shared.unlockHintAnimator.GoToState(GUIAnimator.State.Hide, true, true);
            s.riderIconPanel.GUIAnimator.GoToState(GUIAnimator.State.Hide, true, true);
            s.GoToNormal();
        }
    }

    /// <summary>
    /// Like RefreshBikeDisplay, except that the slider is written only when its value differs, and
    /// trailer builds skip the lock check so every rider gets the hint hidden and a plain buy
    /// button. Here the display is redrawn before the save.
    /// </summary>
    static void RefreshRiderDisplay(RiderSelectState s, SharedState shared)
    {
        var selectedIndex = shared.selectionWheel.SelectedRiderIndex;
        GarageRider rider = shared.selectionWheel.AvailableRiders[selectedIndex];

        s.riderInfoPanel.SetDisplayedRider(rider.RiderPrefab);
        s.riderIconPanel.SetDisplayed(selectedIndex);
        if (shared.slider.Value != selectedIndex)
        {
            shared.slider.Value = selectedIndex;
        }

        if (!Manager<Overseer>.Instance.isTrailerBuild && rider.IsLocked)
        {
            shared.unlockHintAnimator.GoToState(GUIAnimator.State.Show, true, false);
            int price = rider.RiderPrefab.riderAdditionalInfo.moneyCostToUnlock;
            shared.buyButton.RefreshDisplay(price, () =>
            {
                if (SavedDataManager.playerSave.MoneyAcquired >= price)
                {
                    GUIManager.Poptips.ShowTips("-" + price, shared.buyButton.transform.position);
                    SavedDataManager.playerSave.MoneyAcquired -= price;
                    SavedDataManager.playerSave.riderDictionary.Add(rider.RiderPrefab.Name, new SavedDataManager.RiderUpgrade(0, 0));
                    SavedDataManager.playerSave.usedRider = rider.RiderPrefab.Name;
                    RefreshRiderDisplay(s, shared);
                    SavedDataManager.SavePlayerDataAsync();

                    // Placed half a unit below the selected rider instance, with the same rotation
                    // as the bike unlock effect.
                    Manager<ImpactEffectsManager>.Instance.CreateUnlockEffect(shared.selectionWheel.SelectedRiderInstance.transform.position - Vector3.up * 0.5f, Quaternion.Euler(-90, 0, 0));
                    GUIManager.PlayGUISound(GUIManager.PurchaseSuccessfulClip, 1, 1);

                    MSingleton<FlurryAnalysis>.Instance.PurchaseRiderEvent(rider.RiderPrefab.Name);
                }
                else
                {
                    GUIManager.Poptips.ShowTips("Not enough money!", shared.buyButton.transform.position);
                }
            }, true);
        }
        else
        {
            shared.unlockHintAnimator.GoToState(GUIAnimator.State.Hide, true, false);
            shared.buyButton.RefreshDisplay();
        }
    }

    /// <summary>
    /// Mirrors OnEnterBikeSelect for weapons; the second argument for both panels is again false
    /// only when arriving from RiderSelect.
    /// </summary>
    static void OnEnterWeaponSelect(WeaponSelectState s, SharedState shared, State oldState)
    {
        shared.instructionLabel.text = s.instructionText;
        shared.selectionWheel.SwitchToWeaponSelection();
        shared.scrollCollider.scrollView = s.weaponIconPanel.scrollView;

        bool shouldNotBlink = oldState == State.RiderSelect;

        s.weaponInfoPanel.GUIAnimator.GoToState(GUIAnimator.State.Show, !shouldNotBlink);
        int selectedWeaponIndex = shared.selectionWheel.SelectedWeaponIndex;
        var allWeapons = shared.selectionWheel.AvailableWeapons;

        // init weapon icon panel data:
        List<IUnlockableNew> iconData = new List<IUnlockableNew>();
        for (int i = 0; i < allWeapons.Count; i++)
        {
            iconData.Add(allWeapons[i]);
        }
        s.weaponIconPanel.GUIAnimator.GoToState(GUIAnimator.State.Show, !shouldNotBlink);
        s.weaponIconPanel.Initialize(iconData, (index) =>
        {
            shared.selectionWheel.SelectBikeOrRiderOrWeapon(index);
            RefreshWeaponDisplay(s, shared);
        });

        shared.slider.gameObject.SetActive(true);
        shared.slider.InitializeGarage(allWeapons.Count, selectedWeaponIndex, shared.playerIndex, true,
            (index) =>
            {
                shared.selectionWheel.SelectBikeOrRiderOrWeapon(index);
                RefreshWeaponDisplay(s, shared);
            },
            () =>
            {
                shared.selectionWheel.SelectPreviousBikeOrRiderOrWeapon();
                RefreshWeaponDisplay(s, shared);
            },
            () =>
            {
                shared.selectionWheel.SelectNextBikeOrRiderOrWeapon();
                RefreshWeaponDisplay(s, shared);
            });

        RefreshWeaponDisplay(s, shared);

        s.GoToHightlight();
    }

    static void OnUpdateWeaponSelect(WeaponSelectState s, SharedState shared)
    {
    }

    /// <summary>
    /// Unconditional teardown, matching OnExitBikeSelect.
    /// </summary>
    static void OnExitWeaponSelect(WeaponSelectState s, SharedState shared, State newState)
    {
        s.weaponInfoPanel.GUIAnimator.GoToState(GUIAnimator.State.Hide, true, true);
        s.weaponIconPanel.GUIAnimator.GoToState(GUIAnimator.State.Hide, true, true);

        shared.slider.gameObject.SetActive(false);
        shared.unlockHintAnimator.GoToState(GUIAnimator.State.Hide, true, true);
        s.GoToNormal();
    }

    /// <summary>
    /// The prefab reaches the info panel through an as-cast, so a weapon that is not a
    /// SwingableMeleeWeapon is passed as null; the price comes straight from the weapon prefab.
    /// </summary>
    static void RefreshWeaponDisplay(WeaponSelectState s, SharedState shared)
    {
        var selectedIndex = shared.selectionWheel.SelectedWeaponIndex;
        GarageWeapon weapon = shared.selectionWheel.AvailableWeapons[selectedIndex];

        s.weaponInfoPanel.SetDisplayedWeapon(weapon.WeaponPrefab as SwingableMeleeWeapon);
        s.weaponIconPanel.SetDisplayed(selectedIndex);

        shared.slider.Value = selectedIndex;

        if (weapon.IsLocked)
        {
            shared.unlockHintAnimator.GoToState(GUIAnimator.State.Show, true, false);
            int price = weapon.WeaponPrefab.moneyCostToUnlock;
            shared.buyButton.RefreshDisplay(price, () =>
            {
                // Weapons are recorded by name in a list, and a successful purchase saves a second
                // time so the cleared tutorial flag is stored as well.
                if (SavedDataManager.playerSave.MoneyAcquired >= price)
                {
                    GUIManager.Poptips.ShowTips("-" + price, shared.buyButton.transform.position);
                    SavedDataManager.playerSave.MoneyAcquired -= price;
                    SavedDataManager.playerSave.weaponList.Add(weapon.WeaponPrefab.WeaponName);
                    SavedDataManager.playerSave.usedWeapon = weapon.WeaponPrefab.WeaponName;
                    RefreshWeaponDisplay(s, shared);
                    SavedDataManager.SavePlayerDataAsync();

                    GUIManager.PlayGUISound(GUIManager.PurchaseSuccessfulClip, 1, 1);

                    // This means the player has bought a weapon! Turn off tutorial.
                    SavedDataManager.playerSave.tutorialStoreViewed = true;
                    SavedDataManager.SavePlayerDataAsync();

                    MSingleton<FlurryAnalysis>.Instance.PurchaseWeaponEvent(weapon.WeaponPrefab.WeaponName);
                }
                else
                {
                    GUIManager.Poptips.ShowTips("Not enough money!", shared.buyButton.transform.position);
                }
            }, true);
        }
        else
        {
            shared.unlockHintAnimator.GoToState(GUIAnimator.State.Hide, true, true);
            shared.buyButton.RefreshDisplay();
        }
    }

    /// <summary>
    /// Shows the Ready overlay, freezes the slider and dims the instruction label to 0.2 alpha;
    /// OnExitReady restores both on every exit.
    /// </summary>
    static void OnEnterReady(ReadyState s, SharedState shared, State oldState)
    {
        s.readyAnimator.GoToState(GUIAnimator.State.Show, true);
        shared.slider.SetInteractive(false);
        shared.instructionLabel.alpha = 0.2f;
    }

    /// <summary>
    /// Escape or a pending back click returns to RiderSelect and skips the start check for that
    /// call. Otherwise, once the actuation region is Ready or is this region, that region and the
    /// bike selection menu stop taking input and StartGame is scheduled half a second later.
    /// </summary>
    static void OnUpdateReady(ReadyState s, SharedState shared)
    {
        if (Input.GetKeyDown(KeyCode.Escape) || shared.backNavButtonClicked)
        {
            shared.region.GoToState(State.RiderSelect);
            return;
        }

        bool shouldSwitchToMaps = true;

		GUIPlayerJoinRegion allRegions = shared.allRegions;
        shouldSwitchToMaps &= (allRegions.state == State.Ready || allRegions == shared.region);

		if(shouldSwitchToMaps)
		{
            shared.allRegions.SetInteractive(false);
            GUIManager.BikeSelectionMenu.SetInteractive(false);
			MonoBehaviourProxy.ExecuteAfterDelay(0.5f, GUIManager.BikeSelectionMenu.StartGame);
		}
    }

    /// <summary>
    /// Leaving for None also hides the rider info panel and slider that OnExitRiderSelect left up;
    /// leaving for any other state hides only the overlay, with false instead of true as the third
    /// argument.
    /// </summary>
    static void OnExitReady(ReadyState s, SharedState shared, State newState)
    {
        if (newState == State.None)
        {
            s.readyAnimator.GoToState(GUIAnimator.State.Hide, true, true);
            shared.region.riderSelectState.riderInfoPanel.GUIAnimator.GoToState(GUIAnimator.State.Hide, true, true);
            shared.slider.gameObject.SetActive(false);
        }
        else
        {
            s.readyAnimator.GoToState(GUIAnimator.State.Hide, true, false);
        }

        shared.instructionLabel.alpha = 1;
        shared.slider.SetInteractive(true);
    }
}
