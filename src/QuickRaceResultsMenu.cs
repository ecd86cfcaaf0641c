/*
 * Runs the end-of-race results screen for quick races, with one panel for endless runs and one for
 * normal missions. Show picks the panel. The normal path logs win or loss analytics, raises saved
 * progress, fills the easy, normal and hard rows, arranges the bottom buttons and plays an opening
 * scale animation. A callback on that animation may open the rate menu, a tutorial pointer or a
 * full-screen view. The endless path shows distance, kills and reward, and credits the reward at
 * once.
 */
using UnityEngine;
using SGF;
using BradaNo.Tools;
using QuavaVan;
using DG.Tweening;
using System.Collections.Generic;

public class QuickRaceResultsMenu : GUIMenu
{
	
	#region Instance Methods

	/// <summary>
	/// Handler for the saved money change event; it is subscribed only from show completion until
	/// hide completion.
	/// </summary>
	public void MoneyChange(int money)
	{
		playerMoney.text = money.ToString();
	}

	protected override void AttemptInitializeGUIPopup()
	{
		// Lowers the result grid by half a cell, so a cellHeight of 80 moves it down 40 units.
		grid.transform.localPosition += new Vector3(0f, -0.5f * grid.cellHeight);

		// Pool of 20 result entries built from the template; GUIPopupHideCompleted recycles all of
		// them.
		entryPool = new GameObjectPool<GUIQuickRaceResultsEntry>(resultEntryTemplate, 20);

		// Next resets the player's weapons and stats before hiding, so the player leaves this
		// screen with the initial weapon and rebuilt stats.
		nextButton.onClick = delegate {
			ResetPlayer();
			DoneClicked();
		};
		retryButton.onClick = RetryClicked;
		// Map logs a give-up event and marks the quick race playthrough Completed before hiding.
		mapButton.onClick = delegate {
			MSingleton<FlurryAnalysis>.Instance.LevelGiveUpEvent(GameMode.Current.CurrentMission.ID + "_" + GameMode.Current.CurrentMission.missionDifficulty.ToString());
			(GameMode.Current as RRGameMode_QuickRace).playthroughStatus = GameMode.Status.Completed;
			DoneClicked();
		};
		menuButtton_Normal.onClick = MianMenuButtonClick;
		iapStoreButton.onClick = IAPStoreButtonClick;
		menuButton_Endless.onClick = MianMenuButtonClick;
		retryButton_EndLess.onClick = RetryClicked;
		base.AttemptInitializeGUIPopup();
	}

	/// <summary>
	/// The onHide action runs when the popup hides, unless Retry or the main menu button clears
	/// onHideCallback first.
	/// </summary>
	public void Show(System.Action onHide)
	{
		ShowInternal(onHide, SystemInputOnly, false);

		if (GameMode.Current.CurrentMission is EndlessMission)
		{
			endlessMode.SetActive(true);
			normalMode.SetActive(false);
			RefreshMissionResult_Endless(GameMode.Current.CurrentMission);
		}
		else
		{
			endlessMode.SetActive(false);
			normalMode.SetActive(true);
			currentMissionDifficulty = GameMode.Current.CurrentMission.missionDifficulty;
			RefreshMissionResult_NormalMode(GameMode.Current.CurrentMission);
		}

		playerMoney.text = SavedDataManager.playerSave.MoneyAcquired.ToString();
		// The platform feature view is shown only after the store tutorial has been viewed;
		// HideGUIPopup hides it again.
		if (SavedDataManager.playerSave.tutorialStoreViewed)
		{
			Platform.ShowFeatureView ();
		}

	}

	public override void HideGUIPopup(bool fast = false)
	{
		base.HideGUIPopup(fast);
		Platform.HideFeatureView();
	}

	#endregion

	#region Instance Callbacks

	protected override void GUIPopupHideCompleted()
	{
		base.GUIPopupHideCompleted();

		// Returns every pooled entry and removes the MoneyChange handler, undoing the subscription
		// made in GUIPopupShowCompleted.
		entryPool.RecycleAll();
		SavedDataManager.playerSave.moneyChangeEvent -= MoneyChange;
	}

	protected override void GUIPopupShowCompleted()
	{
		base.GUIPopupShowCompleted();
		SavedDataManager.playerSave.moneyChangeEvent += MoneyChange;
	}

	#endregion

	#region Instance Callbacks - Non-GUI

	protected override void DoneClicked()
	{
		HideGUIPopup();
	}

	protected override void RetryClicked()
	{
		// Outside quick race this only logs a warning; the retry still goes ahead.
		if (GameMode.Current.GameType != GameMode.Type.QuickRace)
		{
			Debuger.LogWarning("Retry button on Quick Race Results menu clicked without it being in Quick Race. What did you do?");
		}

		if (!(GameMode.Current.CurrentMission is EndlessMission))
		{
			MSingleton<FlurryAnalysis>.Instance.LevelReplayEvent(GameMode.Current.CurrentMission.ID + "_" + GameMode.Current.CurrentMission.missionDifficulty.ToString());
		}
		// Clearing the callback keeps the onHide action passed to Show from running, because the
		// mission restarts instead of leaving this screen.
		onHideCallback = null;
		HideGUIPopup();
		RRGameMode_QuickRace qrMode = GameMode.Current as RRGameMode_QuickRace;
		qrMode.RestartMission();
	}

	protected void RefreshMissionResult_NormalMode(Mission mission)
	{
		// The HUD tutorial flag is set in memory here and is written out by the next save, such as
		// one made in UpdateMissionProgress.
		if (!SavedDataManager.playerSave.tutorialHUDViewed)
		{
			SavedDataManager.playerSave.tutorialHUDViewed = true;
		}
		if (mission.IsMissionWin)
		{
			MSingleton<FlurryAnalysis>.Instance.LevelWinEvent(mission.ID + "_" + mission.missionDifficulty.ToString());
		}
		else
		{
			MSingleton<FlurryAnalysis>.Instance.LevelLoseEvent(mission.ID + "_" + mission.missionDifficulty.ToString());
		}

		// Progress is updated before it is read back below, so the rows and buttons already
		// include this result.
		UpdateMissionProgress(mission);

		if (mission.IsMissionWin)
		{
			// Before the store tutorial is done, a win disables Next so that only the menu path
			// remains.
			if (!SavedDataManager.playerSave.tutorialStoreViewed)
			{
				nextButton.IsInteractive = false;
			}
			winTexture.gameObject.SetActive(true);
			failTexture.gameObject.SetActive(false);
		}
		else
		{
			// Losses build up in failCount; the animation callback resets it and opens the
			// full-screen view once it reaches 3.
			Manager<Overseer>.Instance.failCount++;
			winTexture.gameObject.SetActive(false);
			failTexture.gameObject.SetActive(true);
		}

		// Reward amounts come from the mission data looked up for ID - 1; only the reward for the
		// current difficulty is used.
		MissionData data = DataManager.GetMissionDataByMissionID(mission.ID - 1);

		int missionProcess = SavedDataManager.playerSave.GetMissionProgressByID(mission.ID);
		RRGameMode_QuickRace qrMode = GameMode.Current as RRGameMode_QuickRace;
		easyResult.button.onClick = RetryClicked;
		normalResult.button.onClick = RetryClicked;
		hardResult.button.onClick = RetryClicked;
		// Progress maps onto the rows: 0 or more unlocks easy, 1 or more crosses easy and unlocks
		// normal, 2 or more crosses normal and unlocks hard, and 3 crosses hard. For example, an
		// Easy result with progress 2 shows easy as the current row, normal crossed with a Play
		// button, and hard unlocked but not crossed with no button. Rows below the current
		// difficulty are always drawn crossed.
		switch (mission.missionDifficulty)
		{
			case Mission.MissionDifficulty.Easy:
				easyResult.SetDisplay(missionProcess >= 0, true, missionProcess >= 1, false, data.easyReward, mission.IsMissionWin);
				normalResult.SetDisplay(missionProcess >= 1, false, missionProcess >= 2, true);
				hardResult.SetDisplay(missionProcess >= 2, false, missionProcess == 3);
				break;
			case Mission.MissionDifficulty.Normal:
				easyResult.SetDisplay(missionProcess >= 0, false, true);
				normalResult.SetDisplay(missionProcess >= 1, true, missionProcess >= 2, false, data.normalReward, mission.IsMissionWin);
				hardResult.SetDisplay(missionProcess >= 2, false, missionProcess == 3, true);
				break;
			case Mission.MissionDifficulty.Hard:
				easyResult.SetDisplay(missionProcess >= 0, false, true);
				normalResult.SetDisplay(missionProcess >= 1, false, true);
				hardResult.SetDisplay(missionProcess >= 2, true, missionProcess == 3, false, data.hardReward, mission.IsMissionWin);
				break;
			default:
				break;

		}

		// Retry appears only after a win with progress above 2. Next needs a further mission to
		// exist and at least the easy result to be crossed.
		retryButton.gameObject.SetActive(mission.IsMissionWin && missionProcess > 2);
		nextButton.gameObject.SetActive(mission.ID < Manager<Overseer>.Instance.GeneralData.QuickRaceMissions.Count && missionProcess >= 1);

		// tempButtonTransform tracks whichever of Map or the menu button is visible, so the layout
		// below positions that button.
		Transform tempButtonTransform = mapButton.transform;
		tutorialIcon.gameObject.SetActive(false);

		if (mission.IsMissionWin && !SavedDataManager.playerSave.tutorialStoreViewed)
		{
			MSingleton<FlurryAnalysis>.Instance.TutorialShowEvent((int)TutorialShowType.TutorialStore);

			mapButton.gameObject.SetActive(false);
			menuButtton_Normal.gameObject.SetActive(true);
			tempButtonTransform = menuButtton_Normal.transform;
			nextButton.IsInteractive = false;
			iapStoreButton.IsInteractive = false;
		}
		else
		{
			nextButton.IsInteractive = nextButton.gameObject.activeInHierarchy;
			iapStoreButton.IsInteractive = true;
			mapButton.gameObject.SetActive(true);
			menuButtton_Normal.gameObject.SetActive(false);
			tempButtonTransform = mapButton.transform;
		}

		// The usable width is the background width minus 40. With three buttons it is split in
		// thirds, so a width of 640 places them at -200, 0 and 200. With two buttons it is split
		// in quarters, giving -150 and 150. A lone button is centred.
		if (nextButton.gameObject.activeInHierarchy && retryButton.gameObject.activeInHierarchy)
		{
			float shiftEdge = (background.width - 40) / 3f;
			tempButtonTransform.localPosition = new Vector3(-shiftEdge, 0, 0);
			retryButton.transform.localPosition = Vector3.zero;
			nextButton.transform.localPosition = new Vector3(shiftEdge, 0, 0); ;

		}
		else if (nextButton.gameObject.activeInHierarchy)
		{
			float shiftEdge = (background.width - 40) / 4f;
			tempButtonTransform.localPosition = new Vector3(-shiftEdge, 0, 0);
			nextButton.transform.localPosition = new Vector3(shiftEdge, 0, 0);
		}
		else if (retryButton.gameObject.activeInHierarchy)
		{
			float shiftEdge = (background.width - 40) / 4f;
			tempButtonTransform.localPosition = new Vector3(-shiftEdge, 0, 0);
			retryButton.transform.localPosition = new Vector3(shiftEdge, 0, 0);
		}
		else
		{
			tempButtonTransform.localPosition = Vector3.zero;
		}

		// The returned list is indexed at Count - 2 below, so it must hold at least two entries.
		var tempSequence = animationList_NormalMode.DOScaleOpen(0.5f, 0.07f, Ease.OutBack, 0.3f);

		// SetDisplay wrote "+reward" only into the current row. The number after the plus sign is
		// parsed back and counted up to, with a delay of 0.37, 0.44 or 0.51 seconds depending on
		// the row.
		if (easyResult.missionReward.activeInHierarchy)
		{
			int finalNum = int.Parse(easyResult.missionRewardLabel.text.Substring(1));
			easyResult.missionRewardLabel.DONumber(finalNum, 1f, "+", 0).SetDelay(0.4f - 0.03f);
		}
		else if (normalResult.missionReward.activeInHierarchy)
		{
			int finalNum = int.Parse(normalResult.missionRewardLabel.text.Substring(1));
			normalResult.missionRewardLabel.DONumber(finalNum, 1f, "+", 0).SetDelay(0.4f + 0.04f);
		}
		else if (hardResult.missionReward.activeInHierarchy)
		{
			int finalNum = int.Parse(hardResult.missionRewardLabel.text.Substring(1));
			hardResult.missionRewardLabel.DONumber(finalNum, 1f, "+", 0).SetDelay(0.4f + 0.11f);
		}
		// A first win offers rating, and the store tutorial pointer is placed under the menu
		// button. The full-screen view follows a win once the tutorial is done, or follows the
		// third counted loss, which also resets failCount.
		tempSequence[tempSequence.Count - 2].OnComplete(delegate
		 {
			 if (GameMode.Current.CurrentMission.IsMissionWin && !SavedDataManager.playerSave.isRateViewed)
			{
				GUIManager.RateMenu.Show();
			}

			 if (mission.IsMissionWin && !SavedDataManager.playerSave.tutorialStoreViewed)
			 {
				 tutorialIcon.gameObject.SetActive(true);
				 // The pointer sits a quarter of the tutorial sprite's height below the menu
				 // button, scaled by the GUI root's x scale.
				 tutorialIcon.transform.position = menuButtton_Normal.transform.position - Manager<GUIManager>.Instance.transform.localScale.x * Vector3.up * buttonSprite_ForTutorial.height / 4;
			 }

			 if (mission.IsMissionWin)
			 {
				 if (SavedDataManager.playerSave.tutorialStoreViewed)
				 {
					 Platform.ShowFullScreenSmall();
				 }
			 }
			 else
			 {
				 if (Manager<Overseer>.Instance.failCount >= 3)
				 {
					 Manager<Overseer>.Instance.failCount = 0;
					 Platform.ShowFullScreenSmall();
				 }
			 }
		 });
	}

	/// <summary>
	/// Stores progress as the won difficulty's enum value plus one. It also unlocks the next
	/// mission at progress 0 if that mission exists and has no entry yet. A loss leaves
	/// currentProcess at 0, and the final check only ever raises the stored value, so replaying an
	/// easier difficulty never lowers progress.
	/// </summary>
	void UpdateMissionProgress(Mission mission)
	{
		int currentProcess = 0;
		if (mission.IsMissionWin)
		{
			switch (mission.missionDifficulty)
			{
				case Mission.MissionDifficulty.Easy:
					currentProcess = (int)Mission.MissionDifficulty.Easy + 1;
					break;
				case Mission.MissionDifficulty.Normal:
					currentProcess = (int)Mission.MissionDifficulty.Normal + 1;
					break;
				case Mission.MissionDifficulty.Hard:
					currentProcess = (int)Mission.MissionDifficulty.Hard + 1;
					break;
				default:
					break;
			}
			int numberOfMission = Manager<Overseer>.Instance.GeneralData.QuickRaceMissions.Count;
			int nextMissionId = mission.ID + 1;
			// A next ID above the mission count means there is no further mission to unlock.
			if (nextMissionId <= numberOfMission && !SavedDataManager.playerSave.missionProgress.ContainsKey(nextMissionId))
			{
				SavedDataManager.playerSave.missionProgress.Add(mission.ID + 1, 0);
				SavedDataManager.SavePlayerDataAsync();
			}
		}
		if (currentProcess > SavedDataManager.playerSave.GetMissionProgressByID(mission.ID))
		{
			SavedDataManager.playerSave.missionProgress[mission.ID] = currentProcess;
			SavedDataManager.SavePlayerDataAsync();
		}
	}

	private void IAPStoreButtonClick()
	{
		GUIManager.IAPMenu.Show();
	}

	/// <summary>
	/// Clears the hide callback and hides, then leaves play. With no game mode it loads the main
	/// menu scene directly; otherwise it asks the current mode to quit and logs an error if that
	/// mode is not quick race. The main menu is shown only if the GUI is in main menu mode
	/// afterwards.
	/// </summary>
	void MianMenuButtonClick()
	{
		if (!SavedDataManager.playerSave.tutorialStoreViewed)
		{
			MSingleton<FlurryAnalysis>.Instance.TutorialShowEvent((int)TutorialShowType.TutorialEndMenu);
		}
		onHideCallback = null;
		HideGUIPopup();
		if (GameMode.Current == null)
		{
			Manager<Overseer>.Instance.GoToSceneSync(RRScene.MainMenu, LoadingScreen.HintType.Random);
		}
		else if (GameMode.Current.GameType == GameMode.Type.QuickRace)
		{
			GameMode.Current.PlayerQuit();
		}
		else
		{
			Debuger.LogError("The Quick Race Menu is attempting to quit, but the current game mode is not QuickRace. Something bad happened.");
			GameMode.Current.PlayerQuit();
		}
		if (GUIManager.CurrentGUIMode == GUIManager.GUIMode.MainMenu)
		{
			GUIManager.MainMenu.Show(false);
		}
	}

	private void RefreshMissionResult_Endless(Mission mission)
	{
		tutorialIcon.gameObject.SetActive(false);

		EndlessMission endlessMission = mission as EndlessMission;

		// For a non-endless mission this method only hides the tutorial pointer.
		if (endlessMission == null)
		{
			return;
		}

		MSingleton<FlurryAnalysis>.Instance.EndlessModeDistanceEvent((int)endlessMission.distance);
		MSingleton<FlurryAnalysis>.Instance.EndlessModeKillsEvent(endlessMission.NumKilled);

		// Distance is cut to whole metres, so 152.8 becomes "152m".
		distanceLabel.text = (int)endlessMission.distance + "m";
		killNumbersLabel.text = endlessMission.NumKilled.ToString();
		int reward = (int)endlessMission.GetReward();
		rewardLabel.text = "+" + reward;


		// The reward is credited and saved as soon as the panel is filled, before any animation
		// plays.
		SavedDataManager.playerSave.MoneyAcquired = SavedDataManager.playerSave.MoneyAcquired + reward;
		SavedDataManager.SavePlayerDataAsync();
		rewardLabel.DONumber(reward, 1.5f, "+", 0)
					  .SetDelay(0.3f);
		var tempSequence = animationList_EndlessMode.DOScaleOpen(0.5f, 0.07f, Ease.OutBack, 0.3f);

		tempSequence[tempSequence.Count - 2].OnComplete(delegate
		{
			Platform.ShowFullScreenSmall();
		});

	}

	void ResetPlayer()
	{
		// The ranged weapon and its button are removed before the initial weapon is selected, and
		// stats are torn down before being rebuilt for the same player.
		GameMode.Current.Player.actor.UnchangingElements.myWeaponSelectScript.DropRangedWeapon();
        GameMode.Current.Player.rrHUD.HideRangedAttackBtn();
		GameMode.Current.Player.actor.UnchangingElements.myWeaponSelectScript.SelectInitialWeapon();
		GameMode.Current.Player.stats.RRTeardown();
		GameMode.Current.Player.stats.RRInitialize(GameMode.Current.Player);
		// These are set after RRInitialize, so these values are the ones left in effect.
		GameMode.Current.Player.stats.hasExtraLifeAbility = false;
		GameMode.Current.Player.stats.AmmoMultiplier = 1f;
	}



	#endregion

	#region Instance Fields

	[SerializeField]
	private GUIQuickRaceResultsEntry resultEntryTemplate;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	[Range(3f, 12f)]
	private int numPositionsToDisplay = 5;
	private BradaNo.Tools.GameObjectPool<GUIQuickRaceResultsEntry> entryPool;

	[SerializeField]
	private UITexture winTexture;
	[SerializeField]
	private UITexture failTexture;

	[SerializeField]
	private GUIInteractable nextButton;
	[SerializeField]
	private GUIInteractable retryButton;
	[SerializeField]
	private GUIInteractable mapButton;
	[SerializeField]
	private GUIInteractable menuButtton_Normal;

	[SerializeField]
	private GUIMissionResult easyResult = new GUIMissionResult();
	[SerializeField]
	private GUIMissionResult normalResult = new GUIMissionResult();
	[SerializeField]
	private GUIMissionResult hardResult = new GUIMissionResult();

	[SerializeField]
	private Mission.MissionDifficulty currentMissionDifficulty;

	[SerializeField]
	private GUIInteractable iapStoreButton;
	[SerializeField]
	private UILabel playerMoney;

	[SerializeField]
	private GameObject normalMode;

	[SerializeField]
	[Header("Endless Mode")]
	private GameObject endlessMode;
	[SerializeField]
	private UILabel distanceLabel;
	[SerializeField]
	private UILabel killNumbersLabel;
	[SerializeField]
	private UILabel rewardLabel;
	[SerializeField]
	private GUIInteractable menuButton_Endless;
	[SerializeField]
	private GUIInteractable retryButton_EndLess;

	[SerializeField]
	[Header("MISC")]
	private UISprite background;

	[SerializeField]
	private Transform tutorialIcon;
	[SerializeField]
	private UISprite buttonSprite_ForTutorial;

	[SerializeField]
	[Header("Animation")]
	private List<Transform> animationList_NormalMode;
	[SerializeField]
	private List<Transform> animationList_EndlessMode;

	#endregion
}
