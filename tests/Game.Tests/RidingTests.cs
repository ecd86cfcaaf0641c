using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Riding: the rider's input driving the bike, falling off and getting back on, the AI choosing to
/// attack, and a car's health. The riders are built as the game builds them, from an actor and the
/// unchanging elements, bike, rider and health tracker prefabs, on a straight road.
/// </summary>
public class RidingTests : IDisposable
{
	private const int RoadNodeCount = 200;
	private const float RoadNodeSpacing = 5f;

	private static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "riding-tests-" + Guid.NewGuid().ToString("N"));

	private readonly string previousSaveFolder;
	private readonly RideOverseer overseer;
	private static readonly List<Actor> actors = new List<Actor>();

	/// <summary>
	/// The ride needs none of the boot's menus, data tables or level building: its stages are up as
	/// they are. Actuating gameplay is the Overseer's own, with the events the riders listen to.
	/// </summary>
	private class RideOverseer : Overseer
	{
		protected override bool AttemptToInitializeForApplication() { return true; }
		protected override bool AttemptToTeardownForApplication() { return true; }
		protected override bool AttemptToInitializeForPlaythrough() { return true; }
		protected override bool AttemptToTeardownForPlaythrough() { return true; }
		protected override bool AttemptToInitializeForScene() { return true; }
		protected override bool AttemptToTeardownForScene() { return true; }
		protected override bool AttemptToInitializeForGameplay() { return true; }
		protected override bool AttemptToTeardownForGameplay() { return true; }
	}

	/// <summary>
	/// The GUI holds nothing but its camera, which the Overseer unblurs as gameplay starts.
	/// </summary>
	private class RideGUIManager : GUIManager
	{
		protected override bool AttemptToInitializeForApplication() { return true; }
		protected override bool AttemptToTeardownForApplication() { return true; }
		protected override bool AttemptToInitializeForPlaythrough() { return true; }
		protected override bool AttemptToInitializeForScene() { return true; }
	}

	/// <summary>
	/// The level: its main road is laid by the test instead of being generated.
	/// </summary>
	private class RideSceneManager : SceneManager
	{
		protected override bool AttemptToInitializeForScene() { return true; }
		protected override bool AttemptToInitializeForGameplay() { return true; }
		protected override bool AttemptToTeardownForGameplay() { return true; }
	}

	/// <summary>
	/// A game mode playing one mission with the given player (or none), with nothing to set up.
	/// </summary>
	private class RideGameMode : GameMode
	{
		private readonly RRPlayer player;

		public RideGameMode(Mission mission, RRPlayer player)
		{
			this.player = player;
			CurrentMission = mission;
			Current = this;
		}

		public static void Leave() { Current = null; }

		public override RRScene TargetScene { get { return RRScene.Game; } }
		public override bool IsNextLevelPreloaded { get { return false; } }
		public override bool IsFirstMissionOfPlaythrough { get { return true; } }
		public override Status PlaythroughStatus { get { return Status.InProgress; } }
		public override RRPlayer Player { get { return player; } }
		public override Type GameType { get { return Type.Debug; } }
		public override GameModeDataContainer.GameModeData GameData { get { return null; } }
		public override int NumberOfLevels { get { return 1; } }
		public override void RestartMission() { }
		public override void AddPlayer(RRPlayer newPlayer) { }
		public override void RemovePlayer(RRPlayer oldPlayer) { }
		public override void PlayerQuit() { }
		public override void AppendLevelInfo(System.Text.StringBuilder stringBuilder) { }
		protected override bool AttemptToInitializeForPlaythrough_GameMode() { return true; }
		protected override bool AttemptToInitializeForScene_GameMode() { return true; }
		protected override bool AttemptToInitializeForGameplay_GameMode() { return true; }
	}

	public RidingTests()
	{
		Engine.ResetWorld();
		// The player's save goes to a folder of its own.
		previousSaveFolder = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", SaveFolder);

		GameObject unchangingElementsPrefab = UnchangingElementsPrefab();
		GeneralDataContainer generalData = ScriptableObject.CreateInstance<GeneralDataContainer>();
		SetField(generalData, "actorUnchangingElementsPrefab", unchangingElementsPrefab.GetComponent<ActorUnchangingElements>());
		// A new save marks the first quick race mission as playable.
		((List<MissionReference>)GetField(generalData, "quickRaceMissions")).Add(new MissionReference(RRScene.Game, 1, "Test Ride", "A straight road."));
		RiderNames riderNames = ScriptableObject.CreateInstance<RiderNames>();
		riderNames.jackalNames = riderNames.phantomNames = riderNames.reaperNames = riderNames.sigmaNames = riderNames.copNames = new[] { "Rider" };

		overseer = new GameObject("Overseer").AddComponent<RideOverseer>();
		SetField(overseer, "generalData", generalData);
		SetField(overseer, "aiData", ScriptableObject.CreateInstance<AIDataContainer>());
		SetField(overseer, "riderNames", riderNames);

		GameObject gui = new GameObject("GUI");
		RideGUIManager guiManager = gui.AddComponent<RideGUIManager>();
		guiManager.guiAudioListener = gui.AddComponent<AudioListener>();
		SetField(guiManager, "guiCamera", Child(gui, "GUI Camera").AddComponent<GUICamera>());

		RideSceneManager sceneManager = new GameObject("Scene Manager").AddComponent<RideSceneManager>();
		sceneManager.mainRoad = StraightRoad();
		new GameObject("Spawn Pool").AddComponent<RRSpawnPool>();

		// The Overseer loads (or makes) the player's save as it starts.
		for (int i = 0; i < 10 && !SavedDataManager.ArePlayerSaveLoaded; i++)
		{
			Engine.Frame(0.02f);
		}
		Assert.NotNull(SavedDataManager.playerSave);

		overseer.SwitchFromGUIModeToGameplayMode();
	}

	public void Dispose()
	{
		// The riders leave the scene as the game takes them down, so nothing of theirs stays in the
		// game's lists and events for the next test.
		foreach (Actor actor in actors)
		{
			actor.TeardownParticipantForScene();
			actor.TeardownParticipant();
		}
		actors.Clear();
		overseer.DeactuateForGameplay();
		RideGameMode.Leave();
		Engine.ResetWorld();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", previousSaveFolder);
	}

	#region World

	private static void SetField(object target, string name, object value)
	{
		GetFieldInfo(target, name).SetValue(target, value);
	}

	private static object GetField(object target, string name)
	{
		return GetFieldInfo(target, name).GetValue(target);
	}

	private static FieldInfo GetFieldInfo(object target, string name)
	{
		for (System.Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				return field;
			}
		}
		throw new ArgumentException(name);
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	private static GameObject Prefab(string name)
	{
		GameObject prefab = new GameObject(name);
		Engine.MakePrefab(prefab);
		return prefab;
	}

	/// <summary>
	/// A straight road along +z, 12 wide, with a lane either side of the centre.
	/// </summary>
	private static RoadData StraightRoad()
	{
		RoadData road = new RoadData();
		road.baseRoadWidth = 12f;
		road.leftLaneOffsets = new[] { 3f };
		road.rightLaneOffsets = new[] { 3f };
		road.nodes = new RoadNode[RoadNodeCount];
		for (int i = 0; i < RoadNodeCount; i++)
		{
			road.nodes[i] = new RoadNode
			{
				position = new Vector3(0f, 0f, i * RoadNodeSpacing),
				direction = Vector3.forward,
				normal = Vector3.up,
				index = i,
				distanceFromStart = i * RoadNodeSpacing,
				isOnMainRoad = true,
			};
		}
		return road;
	}

	/// <summary>
	/// What every rider is built around: the bike body with its wheels and AI, and the combat object.
	/// </summary>
	private static GameObject UnchangingElementsPrefab()
	{
		GameObject root = Prefab("Unchanging Elements");
		ActorUnchangingElements elements = root.AddComponent<ActorUnchangingElements>();
		root.AddComponent<Rigidbody>();
		root.AddComponent<BoxCollider>();

		Bike bike = root.AddComponent<Bike>();
		bike.wheelColliderFront = Child(root, "Front Wheel").AddComponent<WheelCollider>();
		bike.wheelColliderRear = Child(root, "Rear Wheel").AddComponent<WheelCollider>();
		BikeScriptAI bikeScriptAI = root.AddComponent<BikeScriptAI>();
		AnimationCurve flat = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
		SetField(bikeScriptAI, "playerSteerCurve", flat);
		SetField(bikeScriptAI, "playerStrafeCurve", flat);
		bike.bikeScriptAI = bikeScriptAI;
		root.AddComponent<BikeColliderScript>();
		elements.myBikeScript = bike;
		elements.motorcyclePrefabInstantiationPoint = Child(root, "Motorcycle Point").transform;
		elements.cameraLocation = Child(root, "Camera Location").transform;

		AIBikeController aiBikeController = root.AddComponent<AIBikeController>();
		elements.myAIBikeController = aiBikeController;
		BikeAIPipebombDetector pipeBombDetector = Child(root, "Pipe Bomb Detector").AddComponent<BikeAIPipebombDetector>();
		SetField(pipeBombDetector, "thisBikeAI", aiBikeController);
		aiBikeController.pipeBombDetectorScript = pipeBombDetector;
		elements.bikeOnBikeCollideScript = Child(root, "Bike On Bike").AddComponent<BikeOnBikeColliderScript>();

		GameObject combat = Child(root, "Combat");
		elements.myCombatObject = combat;
		WeaponSelector weaponSelector = combat.AddComponent<WeaponSelector>();
		weaponSelector.DetectZoneForAIProjectileWeapons = Child(combat, "Projectile Zone").AddComponent<AIProjectileTargetFinderZone>();
		GeneralCombatController generalCombat = combat.AddComponent<GeneralCombatController>();
		MeleeCombatScript meleeCombat = combat.AddComponent<MeleeCombatScript>();
		DontHurtYourselfScript dontHurtSelf = combat.AddComponent<DontHurtYourselfScript>();
		dontHurtSelf.selfColliders = new Collider[8];
		SetField(generalCombat, "myMeleeCombatScript", meleeCombat);
		SetField(generalCombat, "myWeaponSelectorScript", weaponSelector);
		meleeCombat.kickLeftCollider = Child(combat, "Kick Left").AddComponent<BoxCollider>();
		meleeCombat.kickRightCollider = Child(combat, "Kick Right").AddComponent<BoxCollider>();
		GameObject meleeRange = Child(combat, "Melee Range");
		meleeRange.AddComponent<SphereCollider>();
		MeleeAndHeadturnRangeDetectionScript meleeRangeDetection = meleeRange.AddComponent<MeleeAndHeadturnRangeDetectionScript>();
		SetField(meleeRangeDetection, "aiBikeController", aiBikeController);
		SetField(meleeRangeDetection, "meleeCombatScript", meleeCombat);
		meleeCombat.meleeRangeDetectionScript = meleeRangeDetection;
		elements.myWeaponSelectScript = weaponSelector;
		elements.myGeneralCombatScript = generalCombat;
		elements.myMeleeCombatScript = meleeCombat;
		elements.myDontHurtSelfScript = dontHurtSelf;
		return root;
	}

	private static BikeAttributes BikePrefab()
	{
		GameObject model = Prefab("Bike Model");
		BikeAttributes bike = model.AddComponent<BikeAttributes>();
		bike.riderPivotPosition = Child(model, "Rider Pivot").transform;
		bike.blobShadow = Child(model, "Blob Shadow").transform;
		return bike;
	}

	private static RiderAttributes RiderPrefab()
	{
		GameObject riderObject = Prefab("Rider");
		RiderAttributes rider = riderObject.AddComponent<RiderAttributes>();
		Transform hips = Child(riderObject, "Hips").transform;
		SkinnedMeshRenderer body = Child(riderObject, "Body Mesh").AddComponent<SkinnedMeshRenderer>();
		body.bones = new[] { hips };
		rider.bodyMeshRenderer = body;

		GameObject bodyArea = Child(riderObject, "Body Collider");
		rider.mainBodyCollider = bodyArea.AddComponent<BoxCollider>();
		bodyArea.AddComponent<TAGRiderBodyArea>();
		bodyArea.AddComponent<HPColliderScript>();
		GameObject headArea = Child(riderObject, "Head Collider");
		rider.mainHeadCollider = headArea.AddComponent<SphereCollider>();
		headArea.AddComponent<TAGRiderHeadArea>();
		headArea.AddComponent<HPColliderScript>();

		rider.HelmetAttach = Child(riderObject, "Helmet Attach").transform;
		rider.LeftHandWeaponAttach = Child(riderObject, "Left Hand").transform;
		rider.RightHandWeaponAttach = Child(riderObject, "Right Hand").transform;
		RiderAnimScript riderAnim = riderObject.AddComponent<RiderAnimScript>();
		riderAnim.myAnimator = riderObject.AddComponent<Animator>();
		return rider;
	}

	private static HealthTracker HealthTrackerPrefab()
	{
		return Prefab("Health Tracker").AddComponent<ActorHealthTracker>();
	}

	private static SwingableMeleeWeapon AxePrefab()
	{
		GameObject axeObject = Prefab("Axe");
		SwingableMeleeWeapon axe = axeObject.AddComponent<SwingableMeleeWeapon>();
		SetField(axe, "weaponName", "Axe");
		GameObject axeMesh = Child(axeObject, "Axe Mesh");
		axeMesh.AddComponent<Rigidbody>();
		SetField(axe, "PhysicalWeaponObject", axeMesh);
		SetField(axe, "PhysicalWeaponDroppedCollider", axeMesh.AddComponent<BoxCollider>());
		axe.leftSideMeleeCollider = Child(axeObject, "Left Blade").AddComponent<BoxCollider>();
		axe.rightSideMeleeCollider = Child(axeObject, "Right Blade").AddComponent<BoxCollider>();
		return axe;
	}

	/// <summary>
	/// A rider as a scene (or summoner) holds one: the actor with its controller, stats and AI
	/// settings, and the variant prefabs it is built from.
	/// </summary>
	private static Actor NewActor(string name, Participant.Allegiance allegiance, params WeaponBase[] startingWeapons)
	{
		GameObject actorObject = new GameObject(name);
		Actor actor = actorObject.AddComponent<Actor>();
		actor.actorAISettings = actorObject.AddComponent<ActorAISettings>();
		actor.actorAISettings.percentChanceToKick = 0f;
		actor.actorAISettings.percentChanceZoneKick = 0f;
		actor.actorStats = actorObject.AddComponent<ActorStats>();
		ActorController controller = actorObject.AddComponent<ActorController>();
		MobileControls mobileControls = actorObject.AddComponent<MobileControls>();
		mobileControls.enabled = false;
		SetField(actor, "actorController", controller);
		SetField(actor, "HealthTrackerScript", HealthTrackerPrefab());
		actor.motorcycleVariantsPrefabs = new[] { BikePrefab() };
		actor.riderVariantsPrefabs = new[] { RiderPrefab() };
		actor.helmetVariantsPrefabs = new Helmet[0];
		actor.startingWeapons = startingWeapons;
		actor.currentPlayerEnhancementList = new List<EnhancementBase>();
		actor.allegiance = allegiance;
		actors.Add(actor);
		return actor;
	}

	/// <summary>
	/// Puts the actor on the road at the node, in the lane, and brings it up as the game does
	/// (participant init, scene init, actuation). A player's actor also gets what RRPlayer gives it:
	/// its health tracker and the phone's controls.
	/// </summary>
	private static void BringUp(Actor actor, RRPlayer player, int nodeIndex, float sideOffset)
	{
		actor.transform.position = new Vector3(sideOffset, 0f, nodeIndex * RoadNodeSpacing);
		Assert.True(actor.InitializeParticipant(player));
		if (player != null)
		{
			actor.RRHealthTracker.InitializeHealthTracker(actor);
			actor.RRActorController.SetInputSource(InputSource.AcceleromaterAndButton);
		}
		Assert.True(actor.InitializeParticipantForScene());
		Assert.True(actor.ActuateParticipant());
		if (player != null)
		{
			actor.RRHealthTracker.ActuateHealthTracker();
		}
	}

	private void StartMission(RRPlayer player)
	{
		Mission mission = new GameObject("Mission").AddComponent<Mission>();
		new RideGameMode(mission, player);
		Assert.True(overseer.ActuateForGameplay());
	}

	private static void RunFrames(int count, float deltaTime = 0.02f)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame(deltaTime);
		}
	}

	#endregion

	[Fact]
	public void TheRidersTiltAndThrottleDriveAndSteerTheBike()
	{
		RRPlayer player = new RRPlayer();
		StartMission(player);
		Actor rider = NewActor("Player", Participant.Allegiance.PlayerTeamPrimary);
		BringUp(rider, player, 2, 0f);
		Bike bike = rider.RRBike;
		Vector3 start = bike.bikePosition;

		// The phone lies level: the auto-throttle alone drives the bike straight down the road.
		Input.SetAcceleration(new Vector3(0f, -1f, 0f));
		RunFrames(50);
		Assert.Equal(1f, rider.RRActorController.Gas);
		Assert.True(bike.wheelColliderRear.motorTorque > 0f);
		Assert.True(bike.ForwardSpeed > 10f);
		Assert.True(bike.bikePosition.z - start.z > 5f);
		Assert.InRange(bike.bikeTransformForward.x, -0.01f, 0.01f);

		// Tilting the phone to the right steers to the right.
		Input.SetAcceleration(new Vector3(0.5f, -1f, 0f));
		RunFrames(25);
		Assert.Equal(0.75f, rider.RRActorController.Horizontal, 3);
		Assert.True(bike.bikeTransformForward.x > 0.1f);
		Assert.True(bike.bikePosition.x > 0.1f);
		Assert.True(Vector3.Dot(bike.BikeRigidbody.velocity.normalized, bike.bikeTransformForward) > 0.99f);
	}

	[Fact]
	public void ARiderBeatenOffHisBikeIsPutBackOnTheRoadAfterAWhile()
	{
		StartMission(null);
		Actor rider = NewActor("Biker", Participant.Allegiance.AITeamOne);
		rider.actorStats.ActorCanGetKnockedOffBikeFromDamage = true;
		BringUp(rider, null, 10, 4f);
		RunFrames(10);
		Bike bike = rider.RRBike;

		// A hit for more than half his health knocks him off; the bike model flies off on its own.
		Assert.True(rider.RRHealthTracker.DamageDealtAttempt(100f, null, null));
		Assert.True(rider.RRHealthTracker.isAlive);
		Assert.True(bike.IsKnockedOffBike);
		Assert.False(bike.crashedBikePhysicsModel.isKinematic);
		Assert.Null(bike.rrBikeAttributes.transform.parent);

		RunFrames(50);
		Assert.True(bike.IsKnockedOffBike);

		RunFrames(120);
		Assert.False(bike.IsKnockedOffBike);
		Assert.True(bike.crashedBikePhysicsModel.isKinematic);
		Assert.Same(rider.UnchangingElements.transform, bike.rrBikeAttributes.transform.parent);
		// Back on the road, riding along it.
		Assert.InRange(bike.bikePosition.x, -6f, 6f);
		Assert.True(Vector3.Dot(bike.bikeTransformForward, Vector3.forward) > 0.9f);
		Assert.True(bike.ForwardSpeed > 0f);
	}

	[Fact]
	public void AnAIRiderWithAMeleeWeaponGoesForAPlayerInRangeAndSwingsAtHim()
	{
		RRPlayer player = new RRPlayer();
		StartMission(null);
		Actor playerRider = NewActor("Player", Participant.Allegiance.PlayerTeamPrimary);
		BringUp(playerRider, player, 20, -1.5f);
		Actor enemy = NewActor("Enemy", Participant.Allegiance.AITeamOne, AxePrefab());
		BringUp(enemy, null, 20, 1.5f);
		AIBikeController enemyAI = enemy.RRAIBikeController;
		Assert.True(enemyAI.IsMeleeWeaponSelected);

		RunFrames(3);
		// The player is within magneting range: the AI rides at him.
		Assert.Same(playerRider, enemyAI.targetParticipantWeAreMagneting);
		Assert.Equal(AIBikeController.CurrentAIDrivingAlgorithm.Combat, enemyAI.activeDrivingAlgorithm);
		Assert.True(playerRider.RRAIBikeController.WeAreTheTargetOfAMagnet);

		// The player's bike comes into its melee range: the AI swings at him.
		Animator enemyAnimator = enemy.RiderAnim.RRAnimator;
		Assert.False(enemyAnimator.GetBool("attackLeft") || enemyAnimator.GetBool("attackRight"));
		Collider playerBikeCollider = playerRider.UnchangingElements.GetComponent<Collider>();
		enemy.UnchangingElements.myMeleeCombatScript.meleeRangeDetectionScript.gameObject.SendMessage("OnTriggerEnter", playerBikeCollider);
		RunFrames(40);
		Assert.Same(playerRider.UnchangingElements.transform, enemy.UnchangingElements.myMeleeCombatScript.meleeRangeDetectionScript.currentTargetToAttack_transform);
		Assert.True(enemyAnimator.GetBool("attackLeft") || enemyAnimator.GetBool("attackRight"));
	}

	[Fact]
	public void ACarTakesDamageUntilItsHealthTrackerReportsItDead()
	{
		GameObject carObject = new GameObject("Advanced Car");
		RRAdvancedCar car = carObject.AddComponent<RRAdvancedCar>();
		AdvancedCarHealthTracker health = carObject.AddComponent<AdvancedCarHealthTracker>();
		SetField(health, "maxHealth", 100f);
		List<RRAdvancedCar> deadCars = new List<RRAdvancedCar>();
		Action<RRAdvancedCar, Actor> onCarDied = (deadCar, killer) => deadCars.Add(deadCar);
		AdvancedCarHealthTracker.AdvancedCarDied_Event += onCarDied;
		try
		{
			Assert.True(health.InitializeHealthTracker(car));
			// Not yet on the road: hits are refused.
			Assert.False(health.DamageDealtAttempt(30f, null, null));
			health.ActuateHealthTracker();

			Assert.True(health.DamageDealtAttempt(30f, null, null));
			Assert.True(health.DamageDealtAttempt(30f, null, null));
			Assert.Equal(40f, health.CurrentHealth, 3);
			Assert.True(health.isAlive);
			Assert.Empty(deadCars);

			Assert.True(health.DamageDealtAttempt(50f, null, null));
			Assert.Equal(0f, health.CurrentHealth, 3);
			Assert.False(health.isAlive);
			Assert.Equal(new[] { car }, deadCars);
			Assert.False(health.DamageDealtAttempt(30f, null, null));
			Assert.Single(deadCars);

			// Taken off the track, the car is whole for its next use.
			health.SimpleCarRemovedFromTrack();
			Assert.True(health.isAlive);
			Assert.Equal(100f, health.CurrentHealth, 3);
		}
		finally
		{
			AdvancedCarHealthTracker.AdvancedCarDied_Event -= onCarDied;
		}
	}
}
