/*
 * A Unity component that only holds Inspector-assigned references to the fixed parts of an actor:
 * bike script, HUD canvas prefabs, camera anchor and pivot, combat scripts, collision helpers,
 * lights and effect anchor points. Its only logic runs in Start, which removes any copy that sits
 * in the scene without a parent.
 */
using UnityEngine;
using SGF;

public class ActorUnchangingElements : MonoBehaviour {
	//NOTE: If you add anything to this script, you must also go into actorSpawning and update it, otherwise you'll get null references for things you may have forgotten to define for your first if(player)/if(AI) condition.
	[System.NonSerialized]
	public Actor actor;
	public Bike myBikeScript;
	[Tooltip("Unity GUI canvas that we use for the HUD. We'll assign this canvas to the camera for this actor.")]
	public Canvas HUDcanvasPrefab;
	[Tooltip("Unity GUI canvas that we use for supplementing the post-misison NGUI elements")]
	public Canvas supplementalPostMissionHUDcanvasPrefab;
	[Tooltip("When our motorcycle prefab is instantiated, it will instiate here.")]
	public Transform motorcyclePrefabInstantiationPoint;
	[Tooltip("The main script for controlling this bike's AI. Does nothing if this bike is player-controlled.")]
	public AIBikeController myAIBikeController;
	[Tooltip("Where we'll want our camera, which we generate from the camera prefab, to be located")]
	public Transform cameraLocation;
	[Tooltip("The location and rotation of the particle system that appears, near the bike's tires, when the bike drives offroad")]
	public Transform offRoadParticleTransform;
	[Tooltip("The camera pivot controls the rotation of the camera associated with this player.")]
	public PlayerCameraPivot myCameraPivot;
	[Tooltip("The main object that handles combat-related things. ")]
	public GameObject myCombatObject;
	[Tooltip("The script that kindof manages our onscreen weapon inventory.")]
	public WeaponSelector myWeaponSelectScript;
	[Tooltip("Script that does the general functions, which are used by both the meleecombat script and the gun combat script")]
	public GeneralCombatController myGeneralCombatScript;
	[Tooltip("The script that manages all of our melee combat")]
	public MeleeCombatScript myMeleeCombatScript;
	[Tooltip("The script that keep track of what body parts and stuff belong to this actor so we don't end up hurting ourselves")]
	public DontHurtYourselfScript myDontHurtSelfScript;	
	[Tooltip("The triggerbox that we utilize to decide how far back to zoom the camera when enemies come near")]
	public DynamicCameraZone myDynamicCameraZone;
	[Tooltip("This object gives us the Y location for where sparks will appear when one of our (really tall) bike colliders collides with something")]
	public Transform impactEffectLocationForBikeCollisions;
	[Tooltip("The camera that displays the view behind our player's bike")]
	public Camera rearViewMirrorCamera;
	[Tooltip("The script that manages collisions with other bikes")]
	public BikeOnBikeColliderScript bikeOnBikeCollideScript;
	[Tooltip("The prefab that will be copied and placed on our bike if this is a night level / one where bikes should have headlights.")]
	public GameObject headlightsPrefab;
	[Tooltip("The audio source that taunts play from.")]
	public AudioSource TauntSystemAudioSource;
	[Tooltip("When an AI actor crashes offscreen, as a result of the player's actions, we'll activate this explosion lightsource so the player will be aware of the crash.")]
	public Light offScreenCrashLightSource;
	/// <summary>
	/// Unlike its neighbours it has no tooltip. The name marks it as player-only, but nothing in
	/// this class enforces that.
	/// </summary>
	public Light nightLight_PlayerOnly;
	[Tooltip("The location where the pickup particles will display on the player when they run into a pickup.")]
	public Transform pickupParticlesLocation;

	/// <summary>
	/// Only the direct parent is checked, so any parent at all keeps the object alive. Destroy is
	/// deferred until the end of the frame, so other Start calls in this frame can still see the
	/// object.
	/// </summary>
	private void Start()
	{
		if(transform.parent == null){
			Debuger.LogWarning("Setup-Your unchangingElements object called " + name + " is free standing in the scene. It's only meant to be used as a prefab. Destroying now!");
			Destroy(gameObject);
		}
	}
} //############################ END ACTORUNCHANGINGELEMENTS
