/*
 * The base component for every character, built on three nested lifecycle stages.
 * InitializeParticipant picks a display name and progress icon. InitializeParticipantForScene
 * builds a road position and spawns an overhead indicator. ActuateParticipant starts the culling
 * coroutine and the initial velocity. Each public stage method checks its flag, returns early if
 * the work is already done, and otherwise stores the result of a protected virtual Attempt method
 * that subclasses extend. Teardown runs in the reverse order and first deactuates a participant
 * that is still active. The class also arbitrates overhead indicator textures by priority, pushes
 * health to an attacker's HUD, raises a death event and, in the editor, snaps the transform to a
 * road placement.
 */
using System;
using UnityEngine;
using System.Collections;
using SGF;
using RUL;

/// <summary>
/// Every exsting character in our game is a RRParticipant. 
/// This class therefore holds basic fields that all characters have. 
/// </summary>
public class Participant : MonoBehaviour {
	// For non-player controlled RRParticipants, this will increase the range at which the participant will shut down if far behind the player
	protected const int RoadNodesBehindFarthestBackPlayerToAutoCull_default = 15;
	/// <summary>
	/// Larger cull distance (40 nodes) than the default of 15 for participants summoned from
	/// behind.
	/// </summary>
	protected const int RoadNodesBehindFarthestBackPlayerToAutoCull_summonedFromBehind = 40;
	protected const int RoadNodesAheadOfFurthestPlayerToAutoCull = 100;

	// Raised when a participant is killed
	public event Action ParticipantDiedEvent;

	[Tooltip("When this is checked, road placement will update the transform position")]
	[Header("General Setup")]
	public bool useRoadPlacement;
	[Tooltip("Use this to place an object on the road")]
	public RoadPlacement roadPlacement;

	[Tooltip("The name of the gang that will appear on the healthbar in our GUI.  Also determines what icon that shows up on the health bar.")]
	[SerializeField]
	RRGang gang;

	// If this character is a cop or not. Used by the overhead indicators to change the color of indicators to match the cop cars
	public bool isThisACop;

	[Tooltip("For our boss characters, this name that will appear in the GUI when this participant is killed (HP=0). It only has GUI purposes. It's not referenced by any other part of code.  A name will be randomly chosen from this list.")]
	[SerializeField]
	private string specialBossName;

	[Tooltip("The health tracker script for this RRParticipant. Specifies the type of health system this participant will be using, as well as his max hp, etc.")]
	[SerializeField]
	protected HealthTracker HealthTrackerScript;

	[Tooltip("The indicator that will hover over this participant. It will change appearance based on things like allegiance and the type of mission playing")]
	[SerializeField]
	protected MultiIndicator indicatorPrefab;

	[SerializeField]
	private Texture2D specialIndicatorTexture;
	[Tooltip(
		"Will this actor's default overhead indicator spin?  This won't affect " +
		"the overhead indicator if this participant is a racer or takedown target")]
	[SerializeField]
	private bool indicatorSpin;

	[Tooltip("This gui element will represent this RRParticipant (distance to the mission end zone) before he's been summoned from a summoner.")]
	public Sprite progressBarIconUnsummoned;
	[Tooltip("This gui element will represent this RRParticipant  (distance to the mission end zone) when he's still alive.")]
	public Sprite progressBarIconAlive;
	[Tooltip("This gui element will represent this RRParticipant (distance to the mission end zone) when he's dead.")]
	public Sprite progressBarIconDead;

	[Tooltip("Starting speed when activated")]
	public float SpeedOnActuation;

	[System.NonSerialized]
	public string participantName;
	/// <summary>
	/// IsAllyOfPlayer covers the two player teams, and IsEnemyOfPlayer covers the three AI teams
	/// plus Assassin. DoNotAttackThisTeam is neither, so default indicator setup assigns it no
	/// allegiance texture.
	/// </summary>
	public enum Allegiance{
		PlayerTeamPrimary,
		PlayerTeamSecondary,
		AITeamOne,
		AITeamTwo,
		AITeamThree,
		DoNotAttackThisTeam, //don't attack these allied npc bikes, don't attack monsters
		Assassin
	}
	[Tooltip("Every RRParticipants. AI Bikers and cars will not attack other bikers or advancedCars that are on the same team, but will attack everyone who's not on their team. This goes for attacking other AI and Player team members.")]
	public Allegiance allegiance = Allegiance.DoNotAttackThisTeam;

	[Tooltip("The items (money, health, nitro) that this particular participant will drop upon death. It's ok to leave this slot empty if you don't want anything to be dropped on death.")]
	[Header("AI-only setup")]
	public ItemDropScript ItemDropPrefab;

	[System.NonSerialized]
	//If a bike gets summoned from the back, he "warms" up as he drives toward his target: increasing in speed/damage etc.
	public RRSummonerMaster.RelativeSummonPosEnum summonedPositionRelativeToPlayers = RRSummonerMaster.RelativeSummonPosEnum.NotSummonedAtAll; //we don't want this to go through serialization process, so [System.NonSerialized] was put here

	public HealthTracker RRHealthTracker { get; protected set; }
	/// <summary>
	/// Being a player depends only on whether InitializeParticipant was given a non-null RRPlayer.
	/// </summary>
	public bool IsPlayer { get { return AssociatedPlayer != null; } }
	public RRPlayer AssociatedPlayer { get; private set; }

	public RoadPosition RRRoadPosition { get; private set; }

	public Transform VehicleTransform { get; protected set; }

	public MultiIndicator MultiIndicator { get; private set; }
	public Sprite CurrentProgressBarIcon { get; private set; }

	[SerializeField]
	private bool hideOnLowDevice;

	[SerializeField]
	private bool hideOnSuperLowDevice;
	
	public RRGang Gang { get { return gang; } }

	// Is this participant allied with the player in any way
	public bool IsAllyOfPlayer { get { return allegiance == Allegiance.PlayerTeamPrimary || allegiance == Allegiance.PlayerTeamSecondary; } }
	// Is this participant enemied with the player in any way
	public bool IsEnemyOfPlayer { get { return allegiance == Allegiance.AITeamOne || allegiance == Allegiance.AITeamTwo || allegiance == Allegiance.AITeamThree || allegiance == Allegiance.Assassin; } }
	// Get the forward speed of this participant
	public float CurrentForwardSpeed {
		// Only Actor and RRAdvancedCar report a speed. Any other subclass returns 0.
		get {
			Actor actor = this as Actor;
			if (actor != null) {
				return actor.RRAIBikeController.bikeScript.ForwardSpeed;
			}
		
			RRAdvancedCar car = this as RRAdvancedCar;
			if (car != null) {
				return car.thisCar.ForwardSpeed;
			}

			return 0;
		}
	}

	public bool HideOnLowDevice { get { return hideOnLowDevice; } }

	public bool HideOnSuperLowDevice { get { return hideOnSuperLowDevice; } }

	public bool IsParticipantInitialized { get; private set; }
	/// <summary>
	/// A repeat call returns true and ignores its argument, so the associated player cannot be
	/// changed once initialization has succeeded. If the attempt fails, AssociatedPlayer is still
	/// stored and a later call retries.
	/// </summary>
	public bool InitializeParticipant(RRPlayer associatedPlayer = null) {
		if (IsParticipantInitialized) {
			return true;
		}

		AssociatedPlayer = associatedPlayer;

		IsParticipantInitialized = AttemptToInitializeParticipant();
		return IsParticipantInitialized;
	}

	protected virtual bool AttemptToInitializeParticipant(){
		// Assassins and bosses take specialBossName. If that is empty, they fall through to the
		// generic name below.
		if (allegiance == Allegiance.Assassin || (this is Actor && ((this as Actor).actorAISettings.isBoss))) {
			participantName = specialBossName;
		}
		else { // Get a random name for a rider, picking from a list that matches this gang. Great for the minimap arrows pointing to participants!
			// The gang checks come before isThisACop, so a cop that also has one of these gangs
			// gets a gang name.
			if (gang == RRGang.JACKAL) {
				participantName = Rul.RandElement(Manager<Overseer>.Instance.RiderNames.jackalNames);
			} else if (gang == RRGang.PHANTOM) {
				participantName = Rul.RandElement(Manager<Overseer>.Instance.RiderNames.phantomNames);
			} else if (gang == RRGang.REAPER) {
				participantName = Rul.RandElement(Manager<Overseer>.Instance.RiderNames.reaperNames);
			} else if (gang == RRGang.SIGMA) {
				participantName = Rul.RandElement(Manager<Overseer>.Instance.RiderNames.sigmaNames);
			}
			else if (isThisACop) {
				participantName = Rul.RandElement(Manager<Overseer>.Instance.RiderNames.copNames);
			}
		}

		// Fallback for any participant still without a name, including a boss whose
		// specialBossName is empty.
		if (string.IsNullOrEmpty(participantName)) {
			participantName = Manager<Overseer>.Instance.RiderNames.RandomNonGangAssociatedNames; //if this guy isn't boss and doesn't have a gang, then maybe he'll get the best of both worlds: a non-gang ridername xD.
		}

		CurrentProgressBarIcon = progressBarIconAlive;
		return true;
	}

	/// <summary>
	/// Returns true when there is nothing to undo. If the participant is still actuated, it must
	/// deactuate first; when that fails, teardown stops and the participant stays initialized.
	/// </summary>
	public bool TeardownParticipant() {
		if (!IsParticipantInitialized) {
			return true;
		}

		if (IsParticipantActuated) {
			// This participant is active. Shut him down and then teardown
			Debuger.Log(string.Format("Attempting to Teardown participent but it is still actuated. Attempting to Deactuate participant"));
			if (!DeactuateParticipant()) { return false; }
		}

		// The flag is the inverse of the attempt's success, so a failed teardown leaves the
		// participant initialized.
		IsParticipantInitialized = !AttemptToTeardownParticipant();
		return !IsParticipantInitialized;
	}
	protected virtual bool AttemptToTeardownParticipant() {
		return true;
	}

	public bool IsParticipantInitializedForScene { get; private set; }
	/// <summary>
	/// Requires InitializeParticipant to have succeeded. Otherwise it logs an error and returns
	/// false without attempting anything.
	/// </summary>
	public bool InitializeParticipantForScene() {
		if (IsParticipantInitializedForScene) {
			return true;
		}

		if (!IsParticipantInitialized) {
			Debuger.LogError(string.Format("Attempting to initialize {0} for scene but it isn't initialize.", name));
			return false;
		}


		IsParticipantInitializedForScene = AttemptToInitializeParticipantForScene();
		return IsParticipantInitializedForScene;
	}
	protected virtual bool AttemptToInitializeParticipantForScene() {

		// A new RoadPosition is built over the scene's main road nodes each time the participant
		// is set up for a scene.
		RRRoadPosition = new RoadPosition(Manager<SceneManager>.Instance.mainRoad.nodes);

		// The return value is ignored, so a participant with no indicator prefab still counts as
		// initialized for the scene.
		InitializeMultiIndicator();

		return true;
	}

	/// <summary>
	/// Mirrors TeardownParticipant at scene level: deactuate first, then undo the scene setup. The
	/// flag is cleared only if the attempt succeeds.
	/// </summary>
	public bool TeardownParticipantForScene() {
		if (!IsParticipantInitializedForScene) {
			return true;
		}


		if (IsParticipantActuated) {
			// This participant is active. Shut him down and then teardown
			Debuger.Log(string.Format("Attempting to Teardown {0} for scene but it is still actuated. Attempting to Deactuate it", name));
			if (!DeactuateParticipant()) { return false; }
		}

		IsParticipantInitializedForScene = !AttemptToTeardownParticipantForScene();
		return !IsParticipantInitializedForScene;
	}
	protected virtual bool AttemptToTeardownParticipantForScene() {

		TeardownMultiIndicator();

		RRRoadPosition = null;
		return true;
	}

	public bool IsParticipantActuated { get; private set; }
	/// <summary>
	/// If scene setup is missing, it tries that first. It never calls InitializeParticipant, so an
	/// uninitialized participant makes actuation return false.
	/// </summary>
	public bool ActuateParticipant() {
		if (IsParticipantActuated) {
			return true;
		}
	
		if (!IsParticipantInitializedForScene) {
			Debuger.LogWarning("Attempting to actuate participant but it isn't initialized for scene. Attempting to initializd for scene");
			if (!InitializeParticipantForScene()) { return false; }
		}


		IsParticipantActuated = AttemptToActuateParticipant();
		return IsParticipantActuated;
	}
	protected virtual bool AttemptToActuateParticipant() {
		// The base coroutine ends immediately. A subclass override supplies the actual culling
		// check.
		StartCoroutine(ShutDownIfTooFarBehindPlayerLoop());

		// Velocity is set along the vehicle's forward axis. For example, SpeedOnActuation 20 gives
		// 20 units per second forward. VehicleTransform is never assigned in this class, so it
		// must be set and carry a Rigidbody before this runs.
		if (SpeedOnActuation > 0.0f) {
			VehicleTransform.GetComponent<Rigidbody>().velocity = VehicleTransform.forward * SpeedOnActuation;
		}
		return true;
	}

	/// <summary>
	/// When the component is disabled or its GameObject is inactive, this returns true and leaves
	/// IsParticipantActuated unchanged.
	/// </summary>
	public bool DeactuateParticipant() {
		if (!isActiveAndEnabled) {
			return true;
		}


		IsParticipantActuated = !AttemptToDeactuateParticipant();
		return !IsParticipantActuated;
	}
	protected virtual bool AttemptToDeactuateParticipant() {
		return true;
	}

	/// <summary>
	/// The special texture is offered first at CHARACTER_BASED priority. Players stop there.
	/// Enemies and allies then offer further textures, and the priority table in
	/// AttemptToSetOverheadIndicatorTexture decides whether those replace it.
	/// </summary>
	public void AttemptToSetDefaultIndicatorTexture() {
		if(MultiIndicator == null) { return; }

		if (specialIndicatorTexture != null) {
			AttemptToSetOverheadIndicatorTexture(specialIndicatorTexture, MultiIndicator.TexturePriority.CHARACTER_BASED, false, indicatorSpin);
		}

		if(IsPlayer) { return; }

		if (IsEnemyOfPlayer) {
			Actor enemyActor = this as Actor;
			if (enemyActor != null && enemyActor.actorAISettings.isBoss) {
				// A boss in a race mission is left with whatever indicator it already has.
				if (GameMode.Current.CurrentMission as RaceMission != null) {
					Debug.Log("Not giving boss character his boss overhead indicator because he's in a race mission!!!!", this.gameObject);
				}
				else {
					AttemptToSetOverheadIndicatorTexture(Manager<Overseer>.Instance.GeneralData.BossIcon, MultiIndicator.TexturePriority.BOSS, true);
				}
			}
			else {
				// Offering NONE only hides the indicator when the current priority is also NONE.
				// Every other current priority rejects it.
				AttemptToSetOverheadIndicatorTexture(null, MultiIndicator.TexturePriority.NONE, false);
			}
		}
		else if (IsAllyOfPlayer) {
			AttemptToSetOverheadIndicatorTexture(MultiIndicator.defaultAllyTexture, MultiIndicator.TexturePriority.ALLEGIANCE_BASED, false);
		}
	}

	/// <summary>
	/// Converts raw values to fractions; for example, 60 of 150 HP gives 0.4. Only an attacker tied
	/// to a player with a HUD receives the update, and other damage sources are ignored.
	/// </summary>
	public void UpdateOnscreenHealthAndPowershieldBarOnAttackersHUD(float myCurrentHP, float myCurrentShieldHP, float myMaxHP, float myMaxShieldHP, Actor actorWhoInflictedDamageOnUs) {
		float myPercentHpRemaining = myCurrentHP / myMaxHP;
		float myPercentShieldHpRemaining = myCurrentShieldHP / myMaxShieldHP;

		if (actorWhoInflictedDamageOnUs == null) { return; }
		if (actorWhoInflictedDamageOnUs.AssociatedPlayer == null) { return; }
		if (actorWhoInflictedDamageOnUs.AssociatedPlayer.rrHUD == null) { return; }

		Actor myActor = this as Actor;

		bool isBoss = myActor != null && myActor.actorAISettings.isBoss;

		actorWhoInflictedDamageOnUs.AssociatedPlayer.rrHUD.ModifyEnemyHealthBar(participantName, gang, myPercentHpRemaining, myPercentShieldHpRemaining, isBoss);
	}

	/// <summary>
	/// Returns false only when there is no prefab. The spawned indicator is named after the prefab
	/// and receives AssociatedPlayer, which is null for AI participants.
	/// </summary>
	public virtual bool InitializeMultiIndicator(){
		if(MultiIndicator != null) { return true; } //already spawned
		if(indicatorPrefab == null) { return false;}

		MultiIndicator = Manager<RRSpawnPool>.Instance.Spawn(indicatorPrefab, true) as MultiIndicator;
		MultiIndicator.name = indicatorPrefab.name;
		MultiIndicator.RRInitialize(AssociatedPlayer);

		return true;
	}
	/// <summary>
	/// After despawning, the reference is cleared so the next InitializeMultiIndicator spawns a
	/// fresh indicator.
	/// </summary>
	public virtual bool TeardownMultiIndicator() {
		if(MultiIndicator == null) { return true; }


		MultiIndicator.RRTeardown ();

		Manager<RRSpawnPool>.Instance.Despawn(MultiIndicator.gameObject);
		MultiIndicator = null;

		return true;
	}
	
	/// <summary>
	/// RRHealthTracker is never assigned in this class. It must be non-null before this is called,
	/// and dead participants are ignored.
	/// </summary>
	public void AttemptToSetOverheadIndicatorTexture(Texture2D newIndicatorTexture, MultiIndicator.TexturePriority newTexturePriority, bool scaleWithDistanceFromCam, bool spin = false) {
		if(RRHealthTracker.isAlive == false) { return; }

		if (MultiIndicator == null) {
			InitializeMultiIndicator();
		}

		if (MultiIndicator != null) {
			bool setIndicatorToNewTextureAllowedForCurrentTexturePriority = false;
			// Current priority to accepted new priorities: NONE accepts anything but NONE
			// (offering NONE just hides the indicator). ALLEGIANCE_BASED accepts anything but
			// NONE. MISSION_BASED accepts MISSION_BASED or BOSS. WEAPON_BASED accepts only
			// MISSION_BASED. CHARACTER_BASED accepts WEAPON_BASED, CHARACTER_BASED or
			// MISSION_BASED. Any other current priority, BOSS included, accepts nothing. For
			// example, at CHARACTER_BASED an ally's ALLEGIANCE_BASED texture is rejected.
			switch (MultiIndicator.CurrentTexturePriority) {
				case MultiIndicator.TexturePriority.NONE:
					if (newTexturePriority == MultiIndicator.TexturePriority.NONE) {
						MultiIndicator.SetVisible(false);
					}
					else {
						setIndicatorToNewTextureAllowedForCurrentTexturePriority = true;
					}
					break;
				case MultiIndicator.TexturePriority.ALLEGIANCE_BASED:
					if (newTexturePriority != MultiIndicator.TexturePriority.NONE) {
						setIndicatorToNewTextureAllowedForCurrentTexturePriority = true;
					}
					break;
				case MultiIndicator.TexturePriority.MISSION_BASED:
					if (newTexturePriority == MultiIndicator.TexturePriority.MISSION_BASED || newTexturePriority == MultiIndicator.TexturePriority.BOSS) {
						setIndicatorToNewTextureAllowedForCurrentTexturePriority = true;
					}
					break;
				case MultiIndicator.TexturePriority.WEAPON_BASED:
					if (newTexturePriority == MultiIndicator.TexturePriority.MISSION_BASED) {
						setIndicatorToNewTextureAllowedForCurrentTexturePriority = true;
					}
					break;
				case MultiIndicator.TexturePriority.CHARACTER_BASED:
					if (newTexturePriority == MultiIndicator.TexturePriority.WEAPON_BASED || newTexturePriority == MultiIndicator.TexturePriority.CHARACTER_BASED || newTexturePriority == MultiIndicator.TexturePriority.MISSION_BASED) {
						setIndicatorToNewTextureAllowedForCurrentTexturePriority = true;
					}
					break;
				default:
					break;
			}
			if (setIndicatorToNewTextureAllowedForCurrentTexturePriority) {
				MultiIndicator.SetIndicatorTexture(newIndicatorTexture, newTexturePriority, scaleWithDistanceFromCam, spin);
			}
		}
		else {
			Debug.LogWarning("Could not change texture of multi-indicator to "+ newTexturePriority + " because multi-indicator is null", gameObject);
		}
		
	}
	/// <summary>
	/// Subscribers run before the icon changes, so while the event is being handled
	/// CurrentProgressBarIcon still shows the alive icon.
	/// </summary>
	public void NotifiyParticipantThatHeDied() {
		if (ParticipantDiedEvent != null) {
			ParticipantDiedEvent();
		}

		ChangeProgressBarIconToDead();
	}

	private void ChangeProgressBarIconToDead() {
		CurrentProgressBarIcon = progressBarIconDead;
	}

	/// <summary>
	/// In this class the coroutine yields nothing and stops at once.
	/// </summary>
	protected virtual System.Collections.IEnumerator ShutDownIfTooFarBehindPlayerLoop() {
		yield break;
	}

	#region Roadplacement Stuff

	/// <summary>
	/// An editor callback that runs when Inspector values change. It needs exactly one Mission
	/// among the parents, inactive ones included. With zero or several, it warns but still places
	/// the transform using whatever restrictToMission was set before.
	/// </summary>
	public virtual void OnValidate() {	
		if (useRoadPlacement) {
			Mission[] rrMissions = GetComponentsInParent<Mission>(true);
			if (rrMissions.Length == 1) {
				roadPlacement.restrictToMission = rrMissions[0];
			}
			else {
				Debuger.LogWarning("Could not find parent RRMission for " + name + ". Disable 'useRoadPlacement' on this object or put this object in a mission to make this warning go away.", gameObject);
			}
			roadPlacement.UpdateWorldPlacement(this);
			
			transform.position = roadPlacement.worldPlacement.position;
			transform.rotation = roadPlacement.worldPlacement.rotation;
		}
	}

	/// <summary>
	/// Searches the whole main road, from index 0 to the last node, for the closest node. It then
	/// turns road placement on and calls OnValidate so the transform moves onto that node.
	/// </summary>
	[ContextMenu("Snap To Nearest Road Node")]
	protected virtual void SnapToNearestRoadNode() {
		useRoadPlacement = true;

		RoadNode[] nodes = Manager<SceneManager>.Instance.mainRoad.nodes;

		int closestNodeIndex = RRUtility.FindClosestRoadNode(transform.position, nodes, 0, nodes.Length - 1);

		roadPlacement.nodeIndex = closestNodeIndex;

		OnValidate();
	}
	#endregion
}
