using UnityEngine;
using Xunit;
using static Host.Loader;

/// <summary>
/// The menus as the game joins them: the host boots the MainMenu scene (the Overseer with its GUI),
/// the title splash leads to the main menu, and buttons are pressed through the top selection layer
/// of GUIInputManager.
/// </summary>
public class MenuTests
{
	public MenuTests()
	{
		Engine.ResetWorld();
		Host.Boot.Setup();
		Host.Boot.Run(5f);
		Assert.True(GUIManager.MainMenu.IsShowing);
	}

	[Fact]
	public void BackingOutOfAPopupGivesTheMenuBeforeItsInputBack()
	{
		MainMenu mainMenu = GUIManager.MainMenu;
		Press(mainMenu, "optionButton");
		Host.Boot.Run(1f);
		Assert.Same(GUIManager.OptionMenu, GUIInputManager.CurrentSelectionLayer.popup);
		Assert.False(mainMenu.IsInteractive);

		Press(GUIManager.OptionMenu, "backButton");
		Host.Boot.Run(1f);

		Assert.False(GUIManager.OptionMenu.gameObject.activeSelf);
		Assert.Same(mainMenu, GUIInputManager.CurrentSelectionLayer.popup);
		Assert.True(mainMenu.IsInteractive);
	}

	[Fact]
	public void EscapeInTheGarageReturnsToTheMainMenu()
	{
		OpenGarage();
		Assert.Same(GUIManager.BikeSelectionMenu, GUIMenu.CurrentMenu);
		Assert.False(GUIManager.MainMenu.IsShowing);

		Input.SetKey(KeyCode.Escape, true);
		Host.Boot.Run(0.05f);
		Input.SetKey(KeyCode.Escape, false);
		Host.Boot.Run(1f);

		Assert.False(GUIManager.BikeSelectionMenu.IsShowing);
		Assert.Same(GUIManager.MainMenu, GUIMenu.CurrentMenu);
		Assert.Same(GUIManager.MainMenu, GUIInputManager.CurrentSelectionLayer.popup);
	}

	[Fact]
	public void TheOptionsMusicSwitchChangesTheSavedSettings()
	{
		bool musicWasOn = SavedDataManager.Settings.musicON;
		Press(GUIManager.MainMenu, "optionButton");
		Host.Boot.Run(1f);

		Press(GUIManager.OptionMenu, "musicButton");
		Host.Boot.Run(0.5f);
		MonoBehaviourProxy.Execute(SavedDataManager.LoadSettings());
		Host.Boot.Run(0.5f);

		Assert.Equal(!musicWasOn, SavedDataManager.Settings.musicON);
	}

	[Fact]
	public void TheWheelMovesToTheNextBikeAndTheRaceGetsIt()
	{
		SavedDataManager.PlayerSave save = SavedDataManager.playerSave;
		save.usedBike = "Death Moto";
		save.bikeDictionary["Second Moto"] = new SavedDataManager.BikeUpgrade(0, 0, 0);
		GarageDataContainer garage = OpenGarage();
		BikeSelectionMenu garageMenu = GUIManager.BikeSelectionMenu;
		GUIPlayerJoinRegion.SharedState shared = garageMenu.playerRegion.sharedState;
		Assert.Equal(garage.GetBikeIndexByName("Death Moto"), shared.selectionWheel.SelectedBikeIndex);

		GUIInputManager.SystemSelection.Press(shared.slider.RightButton, true, true);
		Assert.Equal(garage.GetBikeIndexByName("Second Moto"), shared.selectionWheel.SelectedBikeIndex);

		Press(garageMenu, "readyButton");
		Host.Boot.Run(1.5f);

		Assert.Same(garage.SelectableBikes[garage.GetBikeIndexByName("Second Moto")].BikePrefab, GameMode.Current.Player.bikePrefab);
		Assert.Equal("Second Moto", save.usedBike);
		Assert.Same(GUIManager.QuickRaceLevelSelectMenu, GUIMenu.CurrentMenu);
	}

	[Fact]
	public void AClickOnTheGarageButtonOpensTheGarageAndAPressThatMovesOffItClicksNothing()
	{
		SavedDataManager.playerSave.tutorialStoreViewed = true;
		Vector3 garageButton = ScreenPoint(Get<GUIInteractable>(GUIManager.MainMenu, "garageButton").transform.position);
		Click(garageButton, garageButton + new Vector3(0f, 100f, 0f));
		Host.Boot.Run(1f);
		Assert.False(GUIManager.BikeSelectionMenu.IsShowing);

		Click(garageButton);
		Host.Boot.Run(1f);

		Assert.True(GUIManager.BikeSelectionMenu.IsShowing);
	}

	[Fact]
	public void APressOnTheRightEndOfTheGaragesSliderSelectsTheLastBike()
	{
		SavedDataManager.playerSave.usedBike = "Death Moto";
		GarageDataContainer garage = OpenGarage();
		GUIPlayerJoinRegion.SharedState shared = GUIManager.BikeSelectionMenu.playerRegion.sharedState;
		Bounds track = shared.slider.selectionCollider.bounds;

		Click(ScreenPoint(track.center + new Vector3(track.extents.x - 5f, 0f, 0f)));

		Assert.Equal(garage.SelectableBikes.Count - 1, shared.selectionWheel.SelectedBikeIndex);
	}

	/// <summary>Where the GUI camera shows the world point on the screen, in pixels.</summary>
	private static Vector3 ScreenPoint(Vector3 world)
	{
		Camera camera = GUIManager.GUICamera.Camera;
		Vector3 viewport = camera.WorldToViewportPoint(world);
		return new Vector3(viewport.x * camera.pixelWidth, viewport.y * camera.pixelHeight, 0f);
	}

	/// <summary>The mouse moved to the screen point and its button pressed there, then moved to the release point (the same one when not given) and released, a frame each.</summary>
	private static void Click(Vector3 screenPoint, Vector3? releasePoint = null)
	{
		Input.SetMousePosition(screenPoint);
		Host.Boot.Run(0.05f);
		Input.SetMouseButton(0, true);
		Host.Boot.Run(0.05f);
		Input.SetMousePosition(releasePoint ?? screenPoint);
		Host.Boot.Run(0.05f);
		Input.SetMouseButton(0, false);
		Host.Boot.Run(0.05f);
	}

	internal static void Press(GUIPopup popup, string buttonField)
	{
		Assert.Same(popup, GUIInputManager.CurrentSelectionLayer.popup);
		GUIInputManager.SystemSelection.Press(Get<GUIInteractable>(popup, buttonField), true, true);
	}

	/// <summary>The store tutorial done (it holds the garage to the weapon tab), then the main menu's garage button.</summary>
	internal static GarageDataContainer OpenGarage()
	{
		SavedDataManager.playerSave.tutorialStoreViewed = true;
		Press(GUIManager.MainMenu, "garageButton");
		Host.Boot.Run(1f);
		return Manager<Overseer>.Instance.GarageData;
	}
}
