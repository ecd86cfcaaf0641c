using System.Collections.Generic;
using UnityEngine;
using SGF;

/// <summary>
/// The human player: the chosen bike, rider, helmet and starting weapons, and once InitializePlayer has
/// run, the Actor built from them with its stats, health tracker, HUD and camera. The game mode creates
/// it for a playthrough; it follows the Overseer's gameplay stages from then on (scene init at gameplay
/// init, actuation with gameplay actuation), and each stage can also be called directly and more than
/// once.
/// </summary>
public class RRPlayer
{
	// Where on the main road the player starts each scene (a couple of nodes in, so there is road
	// behind him for the summoners), and how high above it.
	private const int StartRoadNodeIndex = 2;
	private const float StartHeightAboveRoad = 1f;

	#region Chosen In The Garage

	public BikeAttributes bikePrefab;
	public RiderAttributes riderPrefab;
	public Helmet helmetPrefab;
	public List<WeaponBase> startingWeaponList;

	#endregion

	#region Built By InitializePlayer

	public Actor actor { get; private set; }
	public PlayerStats stats { get; private set; }
	public PlayerHealthTracker health { get; private set; }
	public RRHUD rrHUD { get; private set; }
	public RRCamera rrCamera { get; private set; }
	public PlayerCameraPivot cameraPivot
	{
		get { return actor != null && actor.UnchangingElements != null ? actor.UnchangingElements.myCameraPivot : null; }
	}

	#endregion

	public InputSource inputSource { get; private set; }
	/// <summary>
	/// The weapon slot last selected, kept so a restarted mission starts with the same slot.
	/// </summary>
	public int LastWeaponInventoryIndex { get; set; }
	/// <summary>
	/// The weapons picked up during this playthrough, oldest first.
	/// </summary>
	public List<WeaponBase> WeaponsAcquiredThisPlaythrough { get; private set; }

	public RRPlayer()
	{
		inputSource = InputSource.AcceleromaterAndButton;
		WeaponsAcquiredThisPlaythrough = new List<WeaponBase>();
	}

	#region Initialization

	public bool IsInitialized { get; private set; }

	/// <summary>
	/// Builds the player's actor from the prefab, with the chosen bike, rider and helmet in place of the
	/// prefab's variants. The actor and the HUD survive scene loads, like the playthrough.
	/// </summary>
	public bool InitializePlayer(Actor actorPrefab)
	{
		if (IsInitialized) { return true; }
		if (actorPrefab == null)
		{
			Debuger.LogError("Init-RRPlayer cannot initialize without a player actor prefab.");
			return false;
		}

		actor = Object.Instantiate(actorPrefab);
		actor.name = actorPrefab.name;
		Object.DontDestroyOnLoad(actor.gameObject);
		if (bikePrefab != null) { actor.motorcycleVariantsPrefabs = new BikeAttributes[] { bikePrefab }; }
		if (riderPrefab != null) { actor.riderVariantsPrefabs = new RiderAttributes[] { riderPrefab }; }
		if (helmetPrefab != null) { actor.helmetVariantsPrefabs = new Helmet[] { helmetPrefab }; }
		if (actor.allegiance != Participant.Allegiance.PlayerTeamSecondary) { actor.allegiance = Participant.Allegiance.PlayerTeamPrimary; }

		// The stats set the max health that the health tracker starts from, so they come first.
		stats = actor.actorStats as PlayerStats;
		if (stats == null)
		{
			Debuger.LogError(string.Format("Asset-The player actor prefab '{0}' needs PlayerStats as its actorStats.", actorPrefab.name));
			DestroyActor();
			return false;
		}
		stats.RRInitialize(this);

		// The HUD must exist before any weapon is acquired or health is shown.
		if (!InstantiateHUD())
		{
			DestroyActor();
			return false;
		}

		if (!actor.InitializeParticipant(this))
		{
			Debuger.LogError("Init-RRPlayer failed to initialize the player's actor.");
			DestroyActor();
			return false;
		}

		health = actor.RRHealthTracker as PlayerHealthTracker;
		if (health == null)
		{
			Debuger.LogError(string.Format("Asset-The player actor prefab '{0}' needs a PlayerHealthTracker.", actorPrefab.name));
			actor.TeardownParticipant();
			DestroyActor();
			return false;
		}
		health.InitializeHealthTracker(actor);

		actor.RRActorController.SetInputSource(inputSource);

		if (!RRDebug.IgnoreGameModeStartingWeapons)
		{
			actor.UnchangingElements.myWeaponSelectScript.SetupStartingWeaponsForPlayerActor(startingWeaponList);
		}

		Overseer.InitializingGameplayAction += OnInitializingGameplay;
		Overseer.TearingDownGameplayAction += OnTearingDownGameplay;
		Overseer.RRActuatingGameplayAction += OnActuatingGameplay;
		Overseer.RRDeactuatingGameplayAction += OnDeactuatingGameplay;

		IsInitialized = true;
		return true;
	}

	public bool TeardownPlayer()
	{
		if (!IsInitialized) { return true; }

		TeardownPlayerForScene();

		Overseer.InitializingGameplayAction -= OnInitializingGameplay;
		Overseer.TearingDownGameplayAction -= OnTearingDownGameplay;
		Overseer.RRActuatingGameplayAction -= OnActuatingGameplay;
		Overseer.RRDeactuatingGameplayAction -= OnDeactuatingGameplay;

		if (health != null) { health.TeardownHealthTracker(); }
		if (actor != null) { actor.TeardownParticipant(); }
		stats.RRTeardown();
		if (rrHUD != null)
		{
			rrHUD.RRTeardownHUD();
			Object.DestroyImmediate(rrHUD.gameObject);
		}
		DestroyActor();

		health = null;
		stats = null;
		rrHUD = null;
		IsInitialized = false;
		return true;
	}

	public bool IsInitializedForScene { get; private set; }

	/// <summary>
	/// Runs once the scene's road exists (gameplay init): the actor gets its road position and the HUD
	/// and camera are bound to the scene's player camera.
	/// </summary>
	public bool InitializePlayerForScene()
	{
		if (IsInitializedForScene) { return true; }
		if (!IsInitialized)
		{
			Debuger.LogError("Init-RRPlayer cannot initialize for the scene before InitializePlayer.");
			return false;
		}

		rrCamera = GameMode.Current != null ? GameMode.Current.SceneCamera : null;
		if (!actor.InitializeParticipantForScene()) { return false; }
		PlaceOnRoadStart();
		if (rrCamera != null && rrHUD != null) { rrHUD.RRInitializeHUDForScene(this); }

		IsInitializedForScene = true;
		return true;
	}

	public bool TeardownPlayerForScene()
	{
		if (!IsInitializedForScene) { return true; }

		DeactuatePlayer();
		if (rrHUD != null) { rrHUD.RRTeardownHUDForScene(); }
		actor.TeardownParticipantForScene();
		rrCamera = null;

		IsInitializedForScene = false;
		return true;
	}

	#endregion

	#region Actuation

	public bool IsActuated { get; private set; }

	public bool ActuatePlayer()
	{
		if (IsActuated) { return true; }
		if (!IsInitializedForScene && !InitializePlayerForScene()) { return false; }

		if (!actor.ActuateParticipant()) { return false; }
		// The HUD is actuated first so the health tracker's first display lands on a visible HUD.
		rrHUD.RRActuateHUD();
		health.ActuateHealthTracker();

		IsActuated = true;
		return true;
	}

	public bool DeactuatePlayer()
	{
		if (!IsActuated) { return true; }

		health.DeactuateHealthTracker();
		rrHUD.RRDeactuateHUD();
		actor.DeactuateParticipant();

		IsActuated = false;
		return true;
	}

	#endregion

	/// <summary>
	/// Brings a dead (or knocked off) player back at full health, back on his bike.
	/// </summary>
	public void Resurrect()
	{
		if (!IsInitialized) { return; }

		health.isAlive = true;
		health.CurrentHealth = 0f;
		health.AddToCurrentHealth(stats.currentMaxHealth);
		if (actor.helmet != null) { actor.RespawnHelmetForPlayerOnRevive(); }
		if (actor.RRBike.IsKnockedOffBike) { actor.RRBike.AttemptRespawnAfterKnockedOffBike(false); }
	}

	public void NotifyPlayerWeaponWasAcquired(WeaponBase weaponAcquired)
	{
		if (weaponAcquired == null) { return; }
		WeaponsAcquiredThisPlaythrough.Add(weaponAcquired);
		Debuger.Log(string.Format("Player acquired weapon '{0}'.", weaponAcquired.WeaponName));
	}

	#region Internals

	/// <summary>
	/// The HUD comes from the canvas prefab of the actor's unchanging elements, which carries RRHUD.
	/// </summary>
	private bool InstantiateHUD()
	{
		ActorUnchangingElements elementsPrefab = Manager<Overseer>.Instance.GeneralData.RRActorUnchangingElementsPrefab;
		Canvas hudCanvasPrefab = elementsPrefab != null ? elementsPrefab.HUDcanvasPrefab : null;
		RRHUD hudPrefab = hudCanvasPrefab != null ? hudCanvasPrefab.GetComponent<RRHUD>() : null;
		if (hudPrefab == null)
		{
			Debuger.LogError("Asset-The unchanging elements prefab has no HUD canvas with an RRHUD on it.");
			return false;
		}

		rrHUD = Object.Instantiate(hudPrefab);
		rrHUD.name = hudPrefab.name;
		Object.DontDestroyOnLoad(rrHUD.gameObject);
		return rrHUD.RRInitializeHUD(this);
	}

	/// <summary>
	/// Each scene's ride starts at the beginning of its main road, in the middle, facing along it.
	/// </summary>
	private void PlaceOnRoadStart()
	{
		SceneManager sceneManager = Manager<SceneManager>.Instance;
		RoadNode[] nodes = sceneManager != null && sceneManager.mainRoad != null ? sceneManager.mainRoad.nodes : null;
		if (nodes == null || nodes.Length == 0) { return; }

		RoadNode startNode = nodes[Mathf.Min(StartRoadNodeIndex, nodes.Length - 1)];
		Transform vehicle = actor.VehicleTransform;
		vehicle.position = startNode.position + Vector3.up * StartHeightAboveRoad;
		if (startNode.direction != Vector3.zero) { vehicle.rotation = Quaternion.LookRotation(startNode.direction); }
		actor.RRBike.BikeRigidbody.velocity = Vector3.zero;
		actor.RRBike.BikeRigidbody.angularVelocity = Vector3.zero;
		actor.RRAIBikeController.DetermineRoadNodesInFrontAndBehindActor(AIBikeController.SearchRadius.All);
	}

	private void DestroyActor()
	{
		if (actor != null) { Object.Destroy(actor.gameObject); }
		actor = null;
	}

	private void OnInitializingGameplay() { InitializePlayerForScene(); }
	private void OnTearingDownGameplay() { TeardownPlayerForScene(); }
	private void OnActuatingGameplay() { ActuatePlayer(); }
	private void OnDeactuatingGameplay() { DeactuatePlayer(); }

	#endregion
}
