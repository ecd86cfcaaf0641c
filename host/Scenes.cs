// The scenes and assets the game starts with, built in code (no scene files): the Overseer prefab with its managers, data and GUI, the OpeningSplash and MainMenu scenes, and the Game scene (GameScene).
using System;
using System.Collections.Generic;
using UnityEngine;
using static Host.Loader;

namespace Host
{
	public static class Scenes
	{
		/// <summary>Seconds a menu animation state (show or hide) lasts.</summary>
		private const float MenuAnimationLength = 0.25f;

		private static Overseer overseerPrefab;
		private static RuntimeAnimatorController menuAnimations;

		/// <summary>Builds the Overseer prefab and its assets and registers the scene hook (again after Engine.ResetWorld).</summary>
		public static void Register()
		{
			DescribeParts();
			// The project's named layer: the road's colliders, which the road's nodes and the summoners look down onto.
			LayerMask.SetLayerName(GameScene.RoadLayer, "Collider_Road");
			// The menus' layer (MenuLayout).
			LayerMask.SetLayerName(MenuLayout.GUILayer, "UI");
			menuAnimations = new RuntimeAnimatorController { name = "Menu Animations" };
			menuAnimations.AddState("None", null, 0f);
			menuAnimations.AddState("Show", "Show", MenuAnimationLength);
			menuAnimations.AddState("ShowReverse", "Show", MenuAnimationLength);
			menuAnimations.AddState("Idle", null, 0f);
			menuAnimations.AddState("Hide", "Hide", MenuAnimationLength);
			menuAnimations.AddState("HideReverse", "Hide", MenuAnimationLength);
			overseerPrefab = BuildOverseerPrefab();
			Engine.SceneLoader = Build;
		}

		/// <summary>The scene hook: the named scene's objects.</summary>
		public static void Build(string scene)
		{
			if (scene == RRScene.MainMenu.GetName())
			{
				BuildMainMenu();
			}
			else if (scene == RRScene.Game.GetName())
			{
				GameScene.Build();
			}
			else if (scene == RRScene.OpeningSplash.GetName())
			{
				// The splashes are the GUI's (SplashScreenControl); the scene holds only the placeholder.
				Placeholder().SetActive(true);
			}
			else
			{
				Debug.LogWarning("The host has no objects for the scene '" + scene + "'.");
			}
		}

		/// <summary>MainMenu: the placeholder that brings the Overseer in, and the garage camera.</summary>
		private static void BuildMainMenu()
		{
			GameObject cameras = new GameObject("Cameras");
			cameras.SetActive(false);
			RRCameraManager cameraManager = cameras.AddComponent<RRCameraManager>();
			RRCamera garageCamera = Make<RRCamera>(cameras.transform, "Garage Camera");
			garageCamera.gameObject.AddComponent<Camera>();
			Set(cameraManager, "sceneCameraEntries", new List<RRCameraManager.SceneCameraEntry> { new RRCameraManager.SceneCameraEntry { camera = garageCamera } });
			Loaded(cameras);

			GameObject placeholder = Placeholder();

			cameras.SetActive(true);
			placeholder.SetActive(true);
		}

		/// <summary>The scene's OverseerPlaceholder (inactive): once woken it brings the Overseer in, unless one is already there.</summary>
		public static GameObject Placeholder()
		{
			GameObject placeholder = new GameObject("OverseerPlaceholder");
			placeholder.SetActive(false);
			Set(placeholder.AddComponent<OverseerPlaceholder>(), "overseerPrefab", overseerPrefab);
			return placeholder;
		}

		private static Overseer BuildOverseerPrefab()
		{
			GameObject root = new GameObject("Overseer");
			Engine.MakePrefab(root);
			Overseer overseer = root.AddComponent<Overseer>();
			Wire(overseer, "assetGpuLoader", "missionWinSound", "missionWinSound2", "missionFailSound1", "healthPickupAudio", "nitroPickupAudio", "moneyPickupAudio");
			Make<AudioManager>(root.transform, "AudioManager");
			Make<GUIInputManager>(root.transform, "GUIInputManager");
			Make<RRSpawnPool>(root.transform, "RRSpawnPool");
			Make<RRStats>(root.transform, "RRStats");
			ImpactEffectsManager impactEffects = Make<ImpactEffectsManager>(root.transform, "ImpactEffectsManager");
			// The garage's purchase and upgrade effects.
			impactEffects.unlockBikeAndRider = Prefab<ParticleSystem>("Unlock Effect").gameObject;
			impactEffects.upgradeBikeAndRider = Prefab<ParticleSystem>("Upgrade Effect").gameObject;
			Make<PerformanceTracker>(root.transform, "PerformanceTracker");

			// The GUI stays off until the Overseer's application stage turns it on.
			GameObject gui = new GameObject("GUI");
			gui.transform.SetParent(root.transform, false);
			gui.tag = "GUI";
			gui.SetActive(false);
			GUIManager guiManager = gui.AddComponent<GUIManager>();
			Wire(guiManager, "guiCamera", "guiAudioListener", "guiAudioSource", "obfuscator", "subtitleLabel", "splashScreenControl", "popupTips",
				"loadingScreen", "mainMenu", "optionMenu", "dailyBonusMenu", "iapMenu", "onSaleMenu", "bikeSelectionMenu", "quickRaceLevelSelectMenu",
				"storeMenu", "pauseMenu", "quickRaceResultsMenu", "rateMenu", "creditDialog", "exitDialog");
			Set(guiManager, "allPopups", gui.GetComponentsInChildren<GUIPopup>(true));
			foreach (string clip in new[] { "onSelectClip", "onClickClip", "onCloseClip", "purchaseSuccessfulClip", "upgradeClip" })
			{
				Set(guiManager, clip, new AudioClip(clip, 0.5f));
			}
			Set(overseer, "guiRoot", gui);
			FillStore(gui.GetComponentInChildren<StoreMenu>(true));
			MenuLayout.LayOut(gui, Get<GUICamera>(guiManager, "guiCamera").Camera);

			AudioManager audio = root.GetComponentInChildren<AudioManager>(true);
			foreach (string clip in new[] { "mainMenuMusicClip", "desertDaySceneMusicClip", "urbanDaySceneMusicClip", "urbanNightSceneMusicClip" })
			{
				Set(audio, clip, new AudioClip(clip, 120f));
			}
			// The music source loops its scene's clip: AudioManager starts no next song when one ends.
			Get<AudioSource>(audio, "musicPlayerAudioSource").loop = true;

			Set(overseer, "generalData", Asset<GeneralDataContainer>("General Data", FillGeneralData));
			Set(overseer, "gameModeData", Asset<GameModeDataContainer>("Game Mode Data"));
			Set(overseer, "garageData", Asset<GarageDataContainer>("Garage Data", FillGarageData));
			Set(overseer, "aiData", Asset<AIDataContainer>("AI Data", FillAIData));
			Set(overseer, "storyData", Asset<StoryDataContainer>("Story Data"));
			Set(overseer, "weaponDropData", Asset<WeaponDropDataContainer>("Weapon Drop Data", GameScene.FillWeaponDrops));
			Set(overseer, "textStyleData", Asset<BradaNo.Tools.NGUI.TextStylesContainer>("Text Styles"));
			Set(overseer, "riderNames", Asset<RiderNames>("Rider Names", names => Set(names, "nonGangAssociatedNames", new[] { "Rider" })));

			Loaded(root);
			return overseer;
		}

		/// <summary>The quick race missions: one per row of the MissionData table, in the Game scene; the endless run; the road's layer.</summary>
		private static void FillGeneralData(GeneralDataContainer data)
		{
			List<MissionReference> missions = new List<MissionReference>();
			foreach (MissionData row in DataManager.GetMissionDataList())
			{
				missions.Add(new MissionReference(RRScene.Game, row.missionID, "Level " + row.missionID, row.missionType.ToString()));
			}
			Set(data, "quickRaceMissions", missions);
			Set(data, "endlessMission", new MissionReference(RRScene.Game, GameScene.EndlessMissionID, "Endless", "Endless"));
			Set(data, "roadLayer", GameScene.RoadLayer);
			Set(data, "guiLayer", MenuLayout.GUILayer);
			Set(data, "playerCameraLayers", new int[4]);
			GameScene.BuildAssets(data);
		}

		/// <summary>
		/// How AI riders drive: the speeds they aim for (the bikes' top speed is 80) and how they hold
		/// them, race and takedown rubber-banding, staying near and closing in on the player, lane
		/// changes. The numbers are the host's placeholders.
		/// </summary>
		private static void FillAIData(AIDataContainer ai)
		{
			var values = new (string, float)[]
			{
				("baseSpeed", 60f), ("minimumSpeed", 30f), ("baseGasPedal", 1f), ("maximumGasPedalAmount", 1f), ("minimumGasPedalForMaintainingSpeed", 0.1f),
				("maintainGasPedalAtThisSpeed", 2f), ("adjustGasPedalWhenThisCloseToDesiredSpeed", 5f), ("breakWhenOverTargetSpeedByThisAmountBikers", 10f),
				("breakWhenOverTargetSpeedByThisAmountAdvCars", 10f), ("raceParticipantRubberbandingSpeedModifier", 0.5f),
				("minimumRaceMissionParticipantRubberbandingSpeed", 45f), ("maximumRaceMissionParticipantRubberbandingSpeed", 75f),
				("takedownParticipantRubberbandingSpeedModifier", 0.5f), ("minimumTakedownParticipantRubberbandingSpeed", 45f),
				("maximumTakedownParticipantRubberbandingSpeed", 75f), ("distToPlayerToBehaveLikeStayNearPlayer", 30f), ("stayNearPlayerCatchUpSpeed", 75f),
				("stayNearPlayerSlowDownSpeed", 50f), ("stayNearPlayerMagnetingDistance", 30f), ("defaultFullyMagnetingDistance", 15f), ("magnetingSpeedModifier", 1f),
				("magnetingInFrontFactor", 1f), ("magnetingBehindFactor", -1f), ("minimumMagnetingSpeed", 30f), ("maximumMagnetingSpeed", 75f),
				("minimumTimeBetweenLaneSwitches", 2f), ("maximumTimeBetweenLaneSwitches", 5f),
			};
			foreach ((string field, float value) in values)
			{
				Set(ai, field, value);
			}
		}

		/// <summary>The garage: the bike, rider and weapon a new save starts with (SavedDataManager.PlayerSave), and a bike, a rider and a weapon to buy.</summary>
		private static void FillGarageData(GarageDataContainer garage)
		{
			GarageBike deathMoto = GarageBikeOf(GameScene.BikeModel("Death Moto"));
			// A second bike, so the garage's wheel has a next one to turn to; its name and price are the host's placeholders.
			GarageBike secondMoto = GarageBikeOf(GameScene.BikeModel("Second Moto"));
			secondMoto.BikePrefab.bikeAdditionalInfo.moneyCostToUnlock = 500;
			GarageRider garageRider = GarageRiderOf(GameScene.RiderModel("Tom"));
			RiderAttributes rider = garageRider.RiderPrefab;
			// Tom's base attack (the garage shows attack over 2.8) and two upgrade steps each of attack and HP: the host's placeholders.
			rider.PlayerAttackMultiple = 1.4f;
			rider.riderAdditionalInfo.damageUpgradeInfos = new[] { new AttributeUpgrade { amount = 0.7f, price = 100 }, new AttributeUpgrade { amount = 0.7f, price = 200 } };
			rider.riderAdditionalInfo.healthUpgradeInfos = new[] { new AttributeUpgrade { amount = 50f, price = 100 }, new AttributeUpgrade { amount = 50f, price = 200 } };
			// A second rider to buy; its name and price are the host's placeholders.
			GarageRider secondRider = GarageRiderOf(GameScene.RiderModel("Second Rider"));
			secondRider.RiderPrefab.riderAdditionalInfo.moneyCostToUnlock = 400;
			GarageWeapon axe = new GarageWeapon();
			Set(axe, "weaponPrefab", GameScene.MeleeWeapon("Axe"));
			// The weapon the garage's store tutorial has the player buy: weapon item 1, named "Pipe" (GUISelectionItem), a melee
			// weapon as the weapon info panel shows melee stats only. Its price is the host's placeholder.
			GarageWeapon pipe = new GarageWeapon();
			Set(pipe, "weaponPrefab", GameScene.MeleeWeapon("Pipe"));
			pipe.WeaponPrefab.moneyCostToUnlock = 300;
			Set(garage, "selectableBikes", new List<GarageBike> { deathMoto, secondMoto });
			Set(garage, "selectableRiders", new List<GarageRider> { garageRider, secondRider });
			Set(garage, "selectableWeapons", new List<GarageWeapon> { axe, pipe });
			foreach (Component prefab in new Component[] { deathMoto.BikePrefab, secondMoto.BikePrefab, rider, secondRider.RiderPrefab, axe.WeaponPrefab, pipe.WeaponPrefab })
			{
				Loaded(prefab.gameObject);
			}
		}

		/// <summary>
		/// The pre-race store: one entry for each kind of enhancement, the item prefab it sells beside it.
		/// Names, prices and amounts are the host's placeholders.
		/// </summary>
		private static void FillStore(StoreMenu store)
		{
			EnhancementBase[] items =
			{
				Prefab<AmmoUpEnhancement>("Ammo Up"), Prefab<AttackDamageUpEnhancement>("Damage Up"),
				Prefab<MaxNitroAndHealthUpEnhancement>("Health And Nitro Up"), Prefab<OneUpEnhancement>("One Up"),
			};
			Transform parent = Get<Transform>(store, "storeItemsParent");
			foreach (EnhancementBase item in items)
			{
				Set(item, "itemName", item.name);
				Set(item, "basePrice", 100);
				item.AmountToAddToStat = item is AttackDamageUpEnhancement ? 0.1f : item is AmmoUpEnhancement ? 0.25f : 20f;
				Set(Make<GUIStoreItem>(parent, item.name), "cashAmountFormatText", "{0}");
				Loaded(item.gameObject);
			}
			Set(store, "storeItems", items);
			// The mission's line on a panel of its own, which an endless run hides.
			GameObject missionPanel = new GameObject("Mission Panel");
			missionPanel.transform.SetParent(store.transform, false);
			Get<UILabel>(store, "missionDescribe").transform.SetParent(missionPanel.transform, false);
		}

		/// <summary>A garage entry for the bike prefab, which is given its unlock price holder.</summary>
		private static GarageBike GarageBikeOf(BikeAttributes bike)
		{
			bike.bikeAdditionalInfo = bike.gameObject.AddComponent<RiderAdditionalInfo>();
			GarageBike entry = new GarageBike();
			Set(entry, "bikePrefab", bike);
			return entry;
		}

		/// <summary>A garage entry for the rider prefab, which is given its unlock price and upgrade steps holder.</summary>
		private static GarageRider GarageRiderOf(RiderAttributes rider)
		{
			rider.riderAdditionalInfo = rider.gameObject.AddComponent<RiderAdditionalInfo>();
			GarageRider entry = new GarageRider();
			Set(entry, "riderPrefab", rider);
			return entry;
		}

		/// <summary>A prefab (outside the scene, copied by Instantiate) with the component.</summary>
		private static T Prefab<T>(string name) where T : Component
		{
			GameObject prefab = new GameObject(name);
			Engine.MakePrefab(prefab);
			return prefab.AddComponent<T>();
		}

		/// <summary>The serialized fields that the scene's objects have filled, by type (see Loader.Make).</summary>
		private static void DescribeParts()
		{
			Parts.Clear();
			Extras.Clear();
			Extras[typeof(GUIPopup)] = c => c.gameObject.AddComponent<UIPanel>();
			Extras[typeof(GUICamera)] = c => c.gameObject.AddComponent<Camera>();
			// A uGUI button is drawn by the image beside it.
			Extras[typeof(UnityEngine.UI.Button)] = c => c.gameObject.AddComponent<UnityEngine.UI.Image>();
			Extras[typeof(GUIInteractable)] = c => ((GUIInteractable)c).selectionCollider = c.gameObject.AddComponent<BoxCollider>();
			Extras[typeof(GUIAnimator)] = c =>
			{
				Animator animator = c.gameObject.AddComponent<Animator>();
				animator.runtimeAnimatorController = menuAnimations;
				animator.updateMode = AnimatorUpdateMode.UnscaledTime;
				Set(c, "animController", menuAnimations);
				foreach (string state in new[] { "Show", "ShowReverse", "Idle", "Hide", "HideReverse" })
				{
					Set(c, char.ToLowerInvariant(state[0]) + state.Substring(1) + "Animation", new AnimatorStateReference { name = state, nameHash = Animator.StringToHash(state) });
				}
			};

			Parts[typeof(AudioManager)] = new[] { "musicPlayerAudioSource" };
			Parts[typeof(SplashScreenControl)] = new[] { "openingSplashes[1]", "mainMenuSplash" };
			Parts[typeof(PopupTips)] = new[] { "tipsLabel" };
			Parts[typeof(LoadingScreen)] = new[] { "hintLabel" };
			Parts[typeof(MainMenu)] = new[] { "garageButton", "quickRaceButton", "endlessButton", "optionButton", "iapStoreButton", "onSaleButton", "onSaleCountDownLabel", "playerMoney", "animationList[1]" };
			Parts[typeof(OptionMenu)] = new[] { "backButton", "musicButton", "musicCheckMark", "soundButton", "soundCheckMark", "notifitionButton", "notificationCheckMark", "creditButton", "animationList[1]" };
			Parts[typeof(DailyBonusMenu)] = new[] { "closeButton" };
			Parts[typeof(IAPMenu)] = new[] { "iapItems[" + DataManager.GetIAPItemDataList().Count + "]", "playerMoney", "BackButton", "animationList[1]" };
			Parts[typeof(GUIIAPItem)] = new[] { "buyButton", "goldLabel", "priceLabel", "goldIcon" };
			Parts[typeof(OnSaleMenu)] = new[] { "playerMoney", "iapStoreButton", "backButton", "purchaseButton", "countDown", "animationList[1]" };
			Parts[typeof(BikeSelectionMenu)] = new[] { "playerRegion", "tutorialIcon", "button_ForToturial", "weaponIcon_ForTutorial", "backButton", "readyButton" };
			// The garage region: its tabs, info and icon panels, ready banner and shared parts (selection wheel, slider, buy button...).
			Parts[typeof(GUIPlayerJoinRegion)] = new[] { All };
			Parts[typeof(GUIInteractable)] = new string[0];
			// A slider's arrows are buttons of their own beside its track.
			Parts[typeof(GUISlider)] = new[] { "leftArrowButton", "rightArrowButton", All };
			Parts[typeof(GUIAnimator)] = new string[0];
			Parts[typeof(QuickRaceLevelSelectMenu)] = new[] { "listItemTemplate", "scenePreviewTexture", "lockSprite", "missionDescriptionLabel",
				"levelNodePoints[" + DataManager.GetMissionDataList().Count + "]", "BackButton", "scrollView", "playerMoney", "iapStoreButton" };
			Parts[typeof(GUIQuickRaceListItem)] = new[] { "missionButton", "missionIDLabel_Unlocked", "missionIDLabel_Locked", "missionIDSprite_Locked", "stars[3]", "pathBg_Sprite", "pathFill_Sprite" };
			Parts[typeof(StoreMenu)] = new[] { "storeItemsParent", "startButton", "iapStoreButton", "playerMoney", "missionDescribe", "animationList[1]",
				"playerRegion.purchasedItemsParent", "playerRegion.doneNavButton", "playerRegion.doneIndicator", "playerRegion.moneyLabel" };
			Parts[typeof(GUIStoreItem)] = new[] { "selectionInfo.animator", "itemNameLabel", "itemIcon", "itemCostLabel" };
			Parts[typeof(PauseMenu)] = new[] { "retryButton", "resumeButton", "mapButton", "closeButton", "musicButton", "musicCheckMark", "soundButton", "soundCheckMark", "animationList[1]" };
			Parts[typeof(QuickRaceResultsMenu)] = new[] { "resultEntryTemplate", "grid", "winTexture", "failTexture", "nextButton", "retryButton", "mapButton", "menuButtton_Normal",
				"iapStoreButton", "playerMoney", "normalMode", "endlessMode", "distanceLabel", "killNumbersLabel", "rewardLabel", "menuButton_Endless", "retryButton_EndLess",
				"background", "tutorialIcon", "buttonSprite_ForTutorial", "animationList_NormalMode[3]", "animationList_EndlessMode[3]", All };
			Parts[typeof(GUIQuickRaceResultsEntry)] = new[] { "racerNameLabel", "finishPositionLabel", "finishPositionSprite", "finishTimeLabel", "playerNumberLabel", "bestLabel" };
			Parts[typeof(RateMenu)] = new[] { "rateButton", "closeButton", "animationList[1]" };
			Parts[typeof(CreditDialog)] = new[] { "closeButton" };
			Parts[typeof(ExitDialog)] = new[] { "quitButton", "cancelButton" };
		}
	}
}
