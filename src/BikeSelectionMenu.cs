using UnityEngine;

/// <summary>
/// The garage: the player's join region chooses (and buys) bike, rider and weapon on the selection
/// wheel. Ready starts a quick race with that choice through the level map; back keeps the choice
/// and returns to the main menu.
/// </summary>
public class BikeSelectionMenu : GUIMenu
{
	[Tooltip("The player's region: tabs, info panels and the selection wheel")]
	public GUIPlayerJoinRegion playerRegion;

	[Tooltip("Pointer that leads the player through the store tutorial")]
	public Transform tutorialIcon;

	[Tooltip("Buy button sprite; the tutorial pointer sits a quarter of its height below it")]
	public UISprite button_ForToturial;

	[Tooltip("Weapon item sprite; the tutorial pointer sits a quarter of its height below it")]
	public UISprite weaponIcon_ForTutorial;

	[SerializeField]
	[Tooltip("Leaves the garage for the main menu")]
	private GUIInteractable backButton;

	[SerializeField]
	[Tooltip("Starts a quick race with the chosen bike, rider and weapon")]
	private GUIInteractable readyButton;

	protected override void AttemptInitializeGUIPopup()
	{
		base.AttemptInitializeGUIPopup();

		backButton.onClick = BackClicked;
		readyButton.onClick = ReadyClicked;
	}

	public void Show()
	{
		ShowInternal(null, SystemInputOnly, false);
		playerRegion.RRActuatePlayerJoin(0, playerRegion);
		ButtonLayoutChanged();

		// Until a weapon is bought the garage is the store tutorial: the pointer starts on the weapon tab.
		bool inTutorial = !SavedDataManager.playerSave.tutorialStoreViewed;
		tutorialIcon.gameObject.SetActive(inTutorial);
		if (inTutorial)
		{
			tutorialIcon.position = playerRegion.weaponSelectButton.transform.position - Manager<GUIManager>.Instance.transform.localScale.x * Vector3.up * button_ForToturial.height / 4f;
		}
	}

	/// <summary>
	/// Starts a quick race with the wheel's choice: the quick race mode begins if no playthrough
	/// runs, a locked pick falls back to the one in use, the player joins the mode and the level map
	/// opens; choosing a level loads its scene.
	/// </summary>
	public void StartGame()
	{
		StartGame(null);
	}

	/// <summary>
	/// As StartGame; given a mission, the quick race plays that mission alone and its level is
	/// loaded at once, without the level map.
	/// </summary>
	public void StartGame(MissionReference mission)
	{
		if (!GameMode.IsCurrentPlaythroughInitialized)
		{
			GameMode.SetCurrentGameMode(GameMode.Type.QuickRace);
			Manager<Overseer>.Instance.InitializeForPlaythrough();
		}

		playerRegion.RRActuatePlayerJoin(0, playerRegion);
		playerRegion.sharedState.selectionWheel.SetValidateSelection();
		playerRegion.CreatePlayer();
		playerRegion.RRDeactuatePlayerJoin();

		onHideCallback = null;
		HideGUIPopup();
		if (mission == null)
		{
			GUIManager.QuickRaceLevelSelectMenu.Show(EnterChosenLevel);
			return;
		}
		((RRGameMode_QuickRace)GameMode.Current).SetMissionSequence(new[] { mission });
		EnterChosenLevel();
	}

	protected override void BackClicked()
	{
		playerRegion.sharedState.selectionWheel.SetValidateSelection();
		playerRegion.RRDeactuatePlayerJoin();
		tutorialIcon.gameObject.SetActive(false);

		HideGUIPopup();
		GUIManager.MainMenu.Show();
	}

	public override void SetGUIMode(GUIManager.GUIMode guiMode)
	{
		base.SetGUIMode(guiMode);
		// The garage belongs to the main menu mode only.
		if (guiMode != GUIManager.GUIMode.MainMenu && IsShowing)
		{
			playerRegion.RRDeactuatePlayerJoin();
			onHideCallback = null;
			HideGUIPopup(true);
		}
	}

	protected override void Update()
	{
		base.Update();
		// Escape and the region's input wait for the garage to be fully shown, as in the pause menu.
		if (!IsInteractive || panelAlpha.Value < 1f)
		{
			return;
		}

		playerRegion.UpdateState();
		// The tabs build their item buttons when first opened.
		if (GetComponentsInChildren<GUIInteractable>(true).Length != Interactables.Length)
		{
			ButtonLayoutChanged();
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackClicked();
		}
	}

	private void ReadyClicked()
	{
		// As the region's own Ready: input stops, and the race starts half a second later.
		playerRegion.SetInteractive(false);
		SetInteractive(false);
		MonoBehaviourProxy.ExecuteAfterDelay(0.5f, StartGame);
	}

	private static void EnterChosenLevel()
	{
		Manager<Overseer>.Instance.GoToSceneSync(GameMode.Current.TargetScene, LoadingScreen.HintType.Random, true);
	}
}
