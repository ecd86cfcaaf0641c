using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The title menu: the garage, a quick race or an endless run with the bike, rider and weapon in
/// use, the options, the coin store and, while one runs, the limited-time offer with its countdown.
/// Back asks to quit.
/// </summary>
public class MainMenu : GUIMenu
{
	[SerializeField]
	[Tooltip("Opens the garage to choose and buy bikes, riders and weapons")]
	private GUIInteractable garageButton;

	[SerializeField]
	[Tooltip("Goes to the quick race level map with the bike, rider and weapon in use")]
	private GUIInteractable quickRaceButton;

	[SerializeField]
	[Tooltip("Starts an endless run with the bike, rider and weapon in use")]
	private GUIInteractable endlessButton;

	[SerializeField]
	[Tooltip("Opens the options popup")]
	private GUIInteractable optionButton;

	[SerializeField]
	[Tooltip("Opens the coin store")]
	private GUIInteractable iapStoreButton;

	[SerializeField]
	[Tooltip("Opens the limited-time offer; shown only while the offer runs")]
	private GUIInteractable onSaleButton;

	[SerializeField]
	[Tooltip("Time left on the limited-time offer")]
	private UILabel onSaleCountDownLabel;

	[SerializeField]
	private UILabel playerMoney;

	[SerializeField]
	[Header("Animation")]
	private List<Transform> animationList;

	private Coroutine onSaleCountdown;

	protected override void AttemptInitializeGUIPopup()
	{
		base.AttemptInitializeGUIPopup();

		garageButton.onClick = GarageButtonClick;
		quickRaceButton.onClick = QuickRaceButtonClick;
		endlessButton.onClick = EndlessButtonClick;
		optionButton.onClick = () => GUIManager.OptionMenu.Show();
		iapStoreButton.onClick = () => GUIManager.IAPMenu.Show();
		onSaleButton.onClick = () => GUIManager.OnSaleMenu.Show(onSaleCountDownLabel.text);
	}

	public void Show(bool fast = false)
	{
		bool wasShowing = IsShowing;
		ShowInternal(null, SystemInputOnly, fast);

		playerMoney.text = SavedDataManager.playerSave.MoneyAcquired.ToString();
		UpdateOnSale();
		if (!wasShowing)
		{
			animationList.DOScaleOpen(0.5f, 0.04f, Ease.OutBack);
		}
	}

	public void MoneyChange(int money)
	{
		playerMoney.text = money.ToString();
	}

	/// <summary>
	/// Shows the offer button while the offer in the save (currentOnSaleItemIndex, started at
	/// onSaleItemStartTime, lasting its Duration in hours) still runs, and counts it down.
	/// </summary>
	public void UpdateOnSale()
	{
		GUIManager guiManager = Manager<GUIManager>.Instance;
		if (onSaleCountdown != null)
		{
			guiManager.StopCoroutine(onSaleCountdown);
			onSaleCountdown = null;
		}
		guiManager.OnSaleCountDownEvent -= UpdateOnSaleCountDown;

		bool isOnSale = IsOfferRunning();
		onSaleButton.gameObject.SetActive(isOnSale);
		if (!isOnSale)
		{
			return;
		}
		guiManager.OnSaleCountDownEvent += UpdateOnSaleCountDown;
		onSaleCountdown = guiManager.StartCoroutine(guiManager.OnSaleCountdown(OnSaleEnded));
	}

	/// <summary>
	/// Back on the main menu asks whether to quit the game.
	/// </summary>
	protected override void BackClicked()
	{
		GUIManager.ExitDialog.Show();
	}

	public override void SetGUIMode(GUIManager.GUIMode guiMode)
	{
		base.SetGUIMode(guiMode);
		// The main menu belongs to the main menu mode only.
		if (guiMode != GUIManager.GUIMode.MainMenu && IsShowing)
		{
			HideGUIPopup(true);
		}
	}

	protected override void GUIPopupShowCompleted()
	{
		base.GUIPopupShowCompleted();
		SavedDataManager.playerSave.moneyChangeEvent += MoneyChange;
	}

	protected override void GUIPopupHideCompleted()
	{
		base.GUIPopupHideCompleted();
		SavedDataManager.playerSave.moneyChangeEvent -= MoneyChange;
	}

	/// <summary>
	/// As in the pause menu, escape acts only once the menu is fully shown, so the press that brought
	/// the menu back cannot also leave it.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (IsInteractive && panelAlpha.Value >= 1f && Input.GetKeyDown(KeyCode.Escape))
		{
			BackClicked();
		}
	}

	private void GarageButtonClick()
	{
		HideGUIPopup();
		GUIManager.BikeSelectionMenu.Show();
	}

	private void QuickRaceButtonClick()
	{
		HideGUIPopup();
		GUIManager.BikeSelectionMenu.StartGame();
	}

	private void EndlessButtonClick()
	{
		HideGUIPopup();
		GUIManager.BikeSelectionMenu.StartGame(Manager<Overseer>.Instance.GeneralData.EndlessMission);
	}

	private void UpdateOnSaleCountDown(int hour, int minute, int second)
	{
		onSaleCountDownLabel.text = string.Format("Time Left: {0}:{1}:{2}", hour, minute, second);
	}

	private void OnSaleEnded()
	{
		onSaleCountdown = null;
		Manager<GUIManager>.Instance.OnSaleCountDownEvent -= UpdateOnSaleCountDown;
		onSaleButton.gameObject.SetActive(false);
	}

	private static bool IsOfferRunning()
	{
		IList<OnSaleData> offers = Platform.Instance.onSaleDatas;
		int index = SavedDataManager.playerSave.currentOnSaleItemIndex;
		if (offers == null || index < 0 || index >= offers.Count)
		{
			return false;
		}
		long endTicks = SavedDataManager.playerSave.onSaleItemStartTime + offers[index].Duration * TimeSpan.TicksPerHour;
		return DateTime.Now.Ticks < endTicks;
	}
}
