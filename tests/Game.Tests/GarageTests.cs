/*
 * Drives the garage and the options through the same button presses a player makes, then reloads
 * the saved data from storage to check that coins, owned bikes and rider ranks were really
 * written. The upgrade test then rides a race to check that the ranks reach the player's stats.
 * Each test starts from a reset world booted to the main menu and uses MenuTests' OpenGarage and
 * Press helpers, so each press must go to the popup on top of the selection layer.
 */
using Host;
using UnityEngine;
using Xunit;
using static Host.Loader;
using static MenuTests;

/// <summary>
/// The garage's purchases and rider upgrades with coins, and the music, as a player reaches them
/// from the main menu (MenuTests' presses; the host's garage prices and upgrade steps).
/// </summary>
public class GarageTests
{
	public GarageTests()
	{
		Engine.ResetWorld();
		Boot.Setup();
		Boot.Run(5f);
		// Each test's first Press asserts that the main menu is the top popup, so the boot must
		// already have reached it.
		Assert.True(GUIManager.MainMenu.IsShowing);
	}

	[Fact]
	public void BuyingALockedBikePaysItsPriceAndSavesItAsTheBikeInUse()
	{
		SavedDataManager.PlayerSave save = SavedDataManager.playerSave;
		save.MoneyAcquired = 1000;
		save.usedBike = "Death Moto";
		// Removing the entry leaves the bike unowned, which is why the buy button shows once the
		// slider moves onto it.
		save.bikeDictionary.Remove("Second Moto");
		OpenGarage();
		GUIPlayerJoinRegion.SharedState shared = GUIManager.BikeSelectionMenu.playerRegion.sharedState;
		GUIInputManager.SystemSelection.Press(shared.slider.RightButton, true, true);
		Assert.True(shared.buyButton.gameObject.activeSelf);

		GUIInputManager.SystemSelection.Press(shared.buyButton, true, true);
		Boot.Run(0.5f);
		// Reloading from storage shows the purchase was saved and not only changed in memory, and
		// the save is read again so the assertions check what came back.
		MonoBehaviourProxy.Execute(SavedDataManager.LoadPlayerData());
		Boot.Run(0.5f);

		save = SavedDataManager.playerSave;
		// 1000 coins less the bike's price of 500.
		Assert.Equal(500, save.MoneyAcquired);
		Assert.True(save.bikeDictionary.ContainsKey("Second Moto"));
		Assert.Equal("Second Moto", save.usedBike);
		Assert.False(shared.buyButton.gameObject.activeSelf);
		Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), effect => effect.name.StartsWith("Unlock Effect"));
	}

	[Fact]
	public void UpgradingTheRidersAttackAndHPPaysEachStepAndTheRaceGivesThemThePlayer()
	{
		SavedDataManager.PlayerSave save = SavedDataManager.playerSave;
		save.MoneyAcquired = 1000;
		save.usedRider = "Tom";
		save.riderDictionary["Tom"] = new SavedDataManager.RiderUpgrade(0, 0);
		OpenGarage();
		GUIPlayerJoinRegion region = GUIManager.BikeSelectionMenu.playerRegion;
		GUIInputManager.SystemSelection.Press(Get<GUIInteractable>(region, "riderSelectButton"), true, true);
		Boot.Run(1f);
		// The rider panel's rows: ATTACK, then HP (two steps each: 100 and 200 coins).
		GUIUpgradableAttribute[] rows = Get<GUIPlayerJoinRegion.RiderSelectState>(region, "riderSelectState").riderInfoPanel.GetComponentsInChildren<GUIUpgradableAttribute>(false);
		// One attack step (100) and two HP steps (100 + 200) leave 1000 - 400 = 600 coins.
		GUIInputManager.SystemSelection.Press(rows[0].upgradeButton, true, true);
		GUIInputManager.SystemSelection.Press(rows[1].upgradeButton, true, true);
		GUIInputManager.SystemSelection.Press(rows[1].upgradeButton, true, true);
		Boot.Run(0.5f);
		MonoBehaviourProxy.Execute(SavedDataManager.LoadPlayerData());
		Boot.Run(0.5f);

		save = SavedDataManager.playerSave;
		Assert.Equal(600, save.MoneyAcquired);
		Assert.Equal(1, save.riderDictionary["Tom"].damageRank);
		Assert.Equal(2, save.riderDictionary["Tom"].healthRank);
		// After its second step the HP row has no further upgrade, so its button hides.
		Assert.False(rows[1].upgradeButton.gameObject.activeSelf);

		Press(GUIManager.BikeSelectionMenu, "backButton");
		Assert.True(RaceDriver.ToRace(1, 20f));
		PlayerStats stats = GameMode.Current.Player.stats;
		// Two HP ranks add 50 each to 150, giving 250, and one attack rank takes 1.4 to 2.1, a
		// multiplier of 1.5.
		Assert.Equal(150f + 50f + 50f, stats.currentMaxHealth);
		Assert.Equal((1.4f + 0.7f) / 1.4f, stats.currentAttackDamageMultiplier, 3);

		// The other tests' races ride Tom without upgrades.
		SavedDataManager.playerSave.riderDictionary["Tom"] = new SavedDataManager.RiderUpgrade(0, 0);
		// Saved as well as set, so the reset outlives this test's world.
		SavedDataManager.SavePlayerDataAsync();
		Boot.Run(0.5f);
	}

	[Fact]
	public void TheMenusClipFadesIntoTheRoadsClipInARaceAndTheMusicSwitchSilencesIt()
	{
		AudioSource music = Get<AudioSource>(Manager<AudioManager>.Instance, "musicPlayerAudioSource");
		Press(GUIManager.MainMenu, "optionButton");
		Boot.Run(1f);
		if (!SavedDataManager.Settings.musicON)
		{
			// An earlier test's run saved the music switched off.
			Press(GUIManager.OptionMenu, "musicButton");
		}
		Assert.Equal("mainMenuMusicClip", music.clip.name);
		Assert.True(music.isPlaying);
		Press(GUIManager.OptionMenu, "musicButton");
		Assert.False(music.isPlaying);
		Press(GUIManager.OptionMenu, "backButton");
		Boot.Run(1f);

		// Mission 1's road is the desert by day; the menu's clip fades out (about 3 s) before it.
		SavedDataManager.playerSave.tutorialHUDViewed = true;
		Assert.True(RaceDriver.ToRace(1, 20f));
		Assert.Equal("mainMenuMusicClip", music.clip.name);
		Boot.Run(3.5f);
		Assert.Equal("desertDaySceneMusicClip", music.clip.name);
		// The race's clip is loaded but stays silent, because the options switch turned the music
		// off.
		Assert.False(music.isPlaying);

		GameMode.Current.Player.rrHUD.pause_btn.onClick.Invoke();
		Boot.Run(1f);
		// While paused, the pause menu takes player 0's input, so the press goes through that
		// player's state.
		GUIInputManager.CurrentSelectionLayer.playerStates[0].Press(Get<GUIInteractable>(GUIManager.PauseMenu, "musicButton"), true, true);
		Assert.True(music.isPlaying);
		Assert.Equal(0.5f, music.volume);
	}
}
