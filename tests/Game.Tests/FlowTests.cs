using System;
using System.Collections.Generic;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;
using static Host.Loader;

/// <summary>
/// The race's menus and world as a player reaches them from the main menu: pausing, the results
/// screen's buttons, the traffic, the pre-race store and the coin store.
/// </summary>
public class FlowTests : IDisposable
{
	public FlowTests()
	{
		Engine.ResetWorld();
		Boot.Setup();
		Boot.Run(5f);
	}

	public void Dispose()
	{
		Engine.ResetWorld();
	}

	private static void PressEscape()
	{
		Input.SetKey(KeyCode.Escape, true);
		Boot.Run(0.05f);
		Input.SetKey(KeyCode.Escape, false);
		Boot.Run(1f);
	}

	[Fact]
	public void EscapePausesTheRaceAndResumesItAndThePauseMenusRetryRestartsTheMission()
	{
		// Escape and the HUD's pause button pause only once the HUD tutorial is done.
		SavedDataManager.playerSave.tutorialHUDViewed = true;
		Assert.True(RaceDriver.ToRace(1, 20f));
		Mission mission = GameMode.Current.CurrentMission;

		PressEscape();
		Assert.True(Overseer.IsGamePaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.Same(GUIManager.PauseMenu, GUIInputManager.CurrentSelectionLayer.popup);
		float time = mission.MissionTime;
		Boot.Run(1f);
		Assert.Equal(time, mission.MissionTime);

		PressEscape();
		Assert.False(Overseer.IsGamePaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GUIManager.PauseMenu.IsShowing);

		GameMode.Current.Player.rrHUD.pause_btn.onClick.Invoke();
		Boot.Run(1f);
		// The pause menu takes the input of the player who paused (not the system's).
		GUIInputManager.CurrentSelectionLayer.playerStates[0].Press(Get<GUIInteractable>(GUIManager.PauseMenu, "retryButton"), true, true);
		Assert.True(RaceDriver.StartFromStore(10f));
		Boot.Run(1f);
		Assert.NotSame(mission, GameMode.Current.CurrentMission);
		Assert.Equal(1, GameMode.Current.CurrentMission.ID);
		Assert.Equal(1f, Time.timeScale);
		// The first run's riders were torn down, and their controllers no longer hear the Overseer.
		var starting = (Action)typeof(Overseer).GetField(nameof(Overseer.GameplayModeStartingAction), BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.All(starting.GetInvocationList(), handler => Assert.True(!(handler.Target is ActorController controller) || controller.IsControllerInitialized));
	}

	[Fact]
	public void TheResultsScreensNextPlaysTheNextMissionARowButtonRetriesItAndTheMapLeaves()
	{
		SavedDataManager.playerSave.tutorialStoreViewed = true;
		SavedDataManager.playerSave.isRateViewed = true;
		Assert.True(RaceDriver.ToRace(1, 20f));
		QuickRaceResultsMenu results = GUIManager.QuickRaceResultsMenu;
		GameMode.Current.CurrentMission.DEBUG_ForceMissionWin();
		Boot.Run(3f);

		GUIInputManager.SystemSelection.Press(Get<GUIInteractable>(results, "nextButton"), true, true);
		Assert.True(RaceDriver.StartFromStore(10f));
		Mission second = GameMode.Current.CurrentMission;
		Assert.Equal(2, second.ID);

		second.FailMission();
		Boot.Run(3f);
		Assert.False(Get<GUIInteractable>(results, "nextButton").gameObject.activeSelf);
		GUIInputManager.SystemSelection.Press(Get<GUIMissionResult>(results, "easyResult").button, true, true);
		Assert.True(RaceDriver.StartFromStore(10f));
		Assert.NotSame(second, GameMode.Current.CurrentMission);
		Assert.Equal(2, GameMode.Current.CurrentMission.ID);
		Assert.True(GameMode.Current.IsRestartedMission);

		// The map leaves for the main menu, which runs at full speed again after the race's slow-down.
		GameMode.Current.CurrentMission.FailMission();
		Boot.Run(3f);
		GUIInputManager.SystemSelection.Press(Get<GUIInteractable>(results, "mapButton"), true, true);
		Boot.Run(5f);
		Assert.True(RRScene.MainMenu.IsCurrent());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TrafficCarsComeOnTheRoadAroundThePlayerOnceTheRaceRuns()
	{
		Assert.True(RaceDriver.ToRace(1, 20f));
		RRTrafficManager traffic = Manager<RRTrafficManager>.Instance;
		Assert.NotEmpty(traffic.pooledCars);
		Assert.DoesNotContain(traffic.pooledCars, car => car.IsCarRRActuated);

		// The mission holds the traffic back for its first 3 s; then a car comes at most every 2 s.
		Boot.Run(4f);
		List<RRCar> onRoad = traffic.pooledCars.FindAll(car => car.IsCarRRActuated);
		Assert.Single(onRoad);
		// Within the window the manager keeps around the player: up to 105 road nodes ahead, and
		// behind it, spawned 60 nodes back and taken off 50 back at each pass (every 2 s).
		int playerNode = GameMode.Current.Player.actor.RRRoadPosition.NextNodeIndex;
		foreach (RRCar car in onRoad)
		{
			Assert.InRange(car.roadPosition.NextNodeIndex, playerNode - 100, playerNode + 105);
			Assert.True(car.Transform.position.y > -1f);
		}
	}

	[Fact]
	public void AnEnhancementBoughtInThePreRaceStoreIsPaidWithCoinsAndGoesToThePlayer()
	{
		Assert.True(RaceDriver.ToRace(1, 20f));
		// A restart brings the pre-race store up again, before Start.
		GameMode.Current.RestartMission();
		StoreMenu store = GUIManager.StoreMenu;
		Assert.True(Boot.Run(5f, () => store.IsInteractive, null));
		PlayerStats stats = GameMode.Current.Player.stats;
		GUIStoreItem damageUp = Array.Find(store.guiStoreItems, item => item.DisplayedItem is AttackDamageUpEnhancement);
		int coins = SavedDataManager.playerSave.MoneyAcquired;
		float damage = stats.currentAttackDamageMultiplier;

		GUIInputManager.SystemSelection.Press(damageUp, true, true);

		int price = damageUp.DisplayedItem.GetPriceForPlayer(GameMode.Current.Player);
		Assert.Equal(coins - price, SavedDataManager.playerSave.MoneyAcquired);
		Assert.Equal(damage + ((EnhancementBase)damageUp.DisplayedItem).AmountToAddToStat, stats.currentAttackDamageMultiplier);
		Assert.True(RaceDriver.StartFromStore(10f));
		Assert.Contains(GameMode.Current.Player.actor.currentPlayerEnhancementList, item => item is AttackDamageUpEnhancement);
	}

	[Fact]
	public void TheCoinStoreOpensFromTheMainMenuAndItsPurchaseIsNeverPaid()
	{
		List<string> purchased = new List<string>();
		Platform.Instance.RegisterOnPurchaseListener(purchased.Add);
		int coins = SavedDataManager.playerSave.MoneyAcquired;
		IAPMenu coinStore = GUIManager.IAPMenu;

		GUIInputManager.SystemSelection.Press(Get<GUIInteractable>(GUIManager.MainMenu, "iapStoreButton"), true, true);
		Boot.Run(1f);
		Assert.Same(coinStore, GUIInputManager.CurrentSelectionLayer.popup);
		GUIInputManager.SystemSelection.Press(Get<GUIInteractable>(coinStore.iapItems[0], "buyButton"), true, true);
		Boot.Run(1f);
		Assert.Empty(purchased);
		Assert.Equal(coins, SavedDataManager.playerSave.MoneyAcquired);

		GUIInputManager.SystemSelection.Press(coinStore.BackButton, true, true);
		Boot.Run(1f);
		Assert.False(coinStore.IsShowing);
		Assert.Same(GUIManager.MainMenu, GUIInputManager.CurrentSelectionLayer.popup);
		Platform.Instance.UnRegisterOnPurchaseListener(purchased.Add);
	}
}
