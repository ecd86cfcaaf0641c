/*
 * Builds and runs a rider-on-motorcycle participant. On initialization it instantiates a shared
 * element prefab, then bike, rider, helmet and health tracker prefabs, and wires them into the
 * combat, weapon, AI and animation components. The Participant lifecycle overrides (initialize,
 * initialize for scene, actuate, deactuate, teardown for scene, teardown) pass each phase on to
 * those components. They also keep static lists of initialized and actuated actors and raise one
 * static event per phase. Actuation subscribes non-player actors to road recentering in endless
 * missions, and deactuation unsubscribes them. Update returns stun states to NORMAL once their
 * time has passed, and ragdolls are taken from a pool on demand and returned on release.
 */
using System.Collections.ObjectModel;
using UnityEngine;

using BradaNo.Tools;
using SGF;
using System;
using System.Collections.Generic;

public class Actor : Participant
{
    /// <summary>
    /// Each event is raised only after the matching static list has been updated, so subscribers
    /// already see this actor added to or removed from it.
    /// </summary>
    public static event Action<Actor> Initializing_Event;
    public static event Action<Actor> TearingDown_Event;
    public static event Action<Actor> Actuating_Event;
    public static event Action<Actor> Deactuating_Event;

    /// <summary>
    /// Holds each actor from the end of a successful AttemptToInitializeParticipant until teardown;
    /// an actor whose prefab setup returns false early is never added.
    /// </summary>
    private static List<Actor> allInitialized = new List<Actor>();
    /// <summary>
    /// Holds only actuated actors whose IsPlayer is true; it is filled on actuate and emptied on
    /// deactuate.
    /// </summary>
    private static List<Actor> allActuatedPlayersAndAllies = new List<Actor>();
    private static List<Actor> allActuated = new List<Actor>();
    /// <summary>
    /// AsReadOnly wraps the live list rather than copying it, so a returned collection reflects
    /// later adds and removes, but callers cannot change it.
    /// </summary>
    public static ReadOnlyCollection<Actor> AllActuatedPlayersAndAllies { get { return allActuatedPlayersAndAllies.AsReadOnly(); } }
    public static ReadOnlyCollection<Actor> AllActuated { get { return allActuated.AsReadOnly(); } }

    /// <summary>
    /// Update acts only on the two STUNNED states; GRABBED_BY_OTHER_RIDER makes
    /// StunRiderAttackAndDeflectAbility do nothing.
    /// </summary>
    public enum CapabilityState
    {
        NORMAL,
        GRABBED_BY_OTHER_RIDER,
        STUNNED_CANT_ATTACK_AND_AI_CANT_DEFLECT,
        STUNNED_CANT_ATTACK_NOR_DEFLECT_NOR_DRIVE
    }

    public bool IsPlayerControlled
    {
        get
        {
            if (IsPlayer) { return true; }
            return false;
        }
    }
    [Tooltip("The script on the actor where the developer sets all of the AI parameters.")]
    public ActorAISettings actorAISettings;
    [Tooltip("The enhancements currently applying their enhancement to the player")]
    [Header("Player-only Setup")]
    public List<EnhancementBase> currentPlayerEnhancementList;
    [Tooltip("This script has stuff like the player's health, attack power, and other unique powers.")]
    public ActorStats actorStats;
    [Tooltip("Reference to the script that coordinates inputs from all of our input devices (mouse&keyboard, gamepad, etc)")]
    [SerializeField]
    private ActorController actorController;
    public ActorController RRActorController { get { return actorController; } }
    /// <summary>
    /// The three variant arrays are read with the same index, so bike, rider and helmet come from
    /// matching slots; an index past the end falls back to the last element, and an empty array
    /// yields no prefab.
    /// </summary>
    [Tooltip("One of these prefabs will be chosen, at random, if our actor is AI-controlled. The order of the indices here will correspond to the indices for the helmet and bike variants. So if index 2 is chosen here, it will be chosen for the other two arrays too.")]
    public RiderAttributes[] riderVariantsPrefabs;
    [Tooltip("One of these prefabs will be chosen, at random for our actor if our actor is AI-controlled. The order of the indices here will correspond to the indices for the rider and motorcycle variants. So if index 2 is chosen here, it will be chosen for the other two arrays too.")]
    public Helmet[] helmetVariantsPrefabs;
    [Tooltip("One of these prefabs will be chosen, at random for our actor, if our actor is AI-controlled. The order of the indices here will correspond to the indices for the rider and helmet variants. So if index 2 is chosen here, it will be chosen for the other two arrays too.")]
    public BikeAttributes[] motorcycleVariantsPrefabs;
    private BikeAttributes bikeAttribute;
    private ParticleSystem spawnSmoke;
    /// <summary>
    /// Height passed to MultiIndicator.SetTransformToFollow in InitializeMultiIndicator.
    /// </summary>
    private float indicatorVerticalOffset = 1.2f;

    public ActorUnchangingElements UnchangingElements { get; private set; }

    public Bike RRBike { get; private set; }
    public AIBikeController RRAIBikeController { get; private set; }
    public RiderAttributes RRRiderAttributes { get; private set; }
    public BikeAttributes RRBikeAttributes { get { return bikeAttribute; } }
    public RiderAnimScript RiderAnim { get; private set; }
    [System.NonSerialized]
    public CapabilityState currentCapabilityState = CapabilityState.NORMAL;
    [SerializeField]
    private RagdollController ragdoll;
    public bool IsGettingKicked { get; set; }
    [System.NonSerialized]
    public Helmet helmet = null;
    public WeaponBase[] startingWeapons;
    public AIBossController aiBossController = null;
    [HideInInspector]
    public bool isEndlessSummond = false;

    #region Participant Overrides

    /// <summary>
    /// Returns false when the base indicator setup fails; otherwise makes the indicator follow
    /// VehicleTransform, which AttemptToInitializeParticipant sets to the UnchangingElements
    /// transform.
    /// </summary>
    public override bool InitializeMultiIndicator()
    {
        if (!base.InitializeMultiIndicator()) { return false; }
        MultiIndicator.SetTransformToFollow(VehicleTransform, indicatorVerticalOffset);


        return true;
    }

    protected override bool AttemptToInitializeParticipant()
    {
        // Ensure that the object is active before doing inits
        base.AttemptToInitializeParticipant();
        gameObject.SetActive(true);

        // The UnchangingElements instance is spawned at this actor's pose and parented to it; its
        // transform becomes VehicleTransform, and its AI bike controller and bike script become
        // RRAIBikeController and RRBike, which every later step in this method uses.
        UnchangingElements = Instantiate(Manager<Overseer>.Instance.GeneralData.RRActorUnchangingElementsPrefab, transform.position, transform.rotation) as ActorUnchangingElements;
        UnchangingElements.transform.parent = transform;
        UnchangingElements.actor = this;
        VehicleTransform = UnchangingElements.transform;
        RRAIBikeController = UnchangingElements.myAIBikeController;
        RRBike = UnchangingElements.myBikeScript;

        // Helmet placement reads RRRiderAttributes.HelmetAttach, so the rider must exist before
        // the helmet, and the helmet's HP collider needs the health tracker. Any false return
        // stops here, before registration and the Initializing_Event.
        const int VARIANT_INDEX_TO_CHOOSE = 0;
        if (!InstantiateBikePrefab(VARIANT_INDEX_TO_CHOOSE)) { return false; }
        if (!InstantiateRiderPrefab(VARIANT_INDEX_TO_CHOOSE)) { return false; }
        if (!InstantiateHelmetPrefab(VARIANT_INDEX_TO_CHOOSE)) { return false; }
        if (!InstantiateHealthTrackerPrefab()) { return false; }


        actorController.InitializeController(this);
        RRBike.InitializeBike(this);
        UnchangingElements.bikeOnBikeCollideScript.SetupBikeOnBikeCollider(this);

        // Non-player actors turn on the bike's AI physics override, and get
        // StayInFrontNearestPlayer when the weapon selector's current weapon is a
        // ProjectileWeaponBase.
        if (!IsPlayerControlled)
        {
            RRBike.aiPhysicsOverride = true;
            RRBike.bikeScriptAI.SetupReferences(this, RRBike);

            if (UnchangingElements.myWeaponSelectScript.currentWeaponSelected is ProjectileWeaponBase) { actorAISettings.StayInFrontNearestPlayer = true; }
        }

        // The weapon selector gets the rider's animation script and hand attach points, which are
        // used as weapon mount transforms.
        UnchangingElements.myWeaponSelectScript.riderAttributes = RRRiderAttributes;
        UnchangingElements.myWeaponSelectScript.riderAnimationScript = RiderAnim;
        UnchangingElements.myWeaponSelectScript.leftHandWeaponTransform = RRRiderAttributes.LeftHandWeaponAttach;
        UnchangingElements.myWeaponSelectScript.rightHandWeaponTransform = RRRiderAttributes.RightHandWeaponAttach;

        UnchangingElements.myMeleeCombatScript.InitializeMeleeCombat(this);
        UnchangingElements.myGeneralCombatScript.InitializeGenCombatController(this);
        // The rider's body and head colliders are registered as self colliders next to the ones
        // the shared elements already hold.
        UnchangingElements.myDontHurtSelfScript.AddAdditionalSelfCollider(RRRiderAttributes.mainBodyCollider);
        UnchangingElements.myDontHurtSelfScript.AddAdditionalSelfCollider(RRRiderAttributes.mainHeadCollider);

        RRRiderAttributes.InitializeRider(this);
        if (helmet != null)
        {
            // This has to be done separately. There are two colliders on the helmet, and the HPColliderScript serves as both a hurtbox for the player, and a damagebox for taking damage
            // BUT, if the player wears a helmet colored like the AI's (so matching HP color), we don't want the AI spawned with that helmet to get hurt by that damagebox. So we just remove 
            // the collider we don't want them hurt by (the damage-dealing collider)
            UnchangingElements.myDontHurtSelfScript.AddAdditionalSelfCollider(helmet.GetComponent<Collider>());
            helmet.associatedActor = this;
            // Helmet HP starts at the actor's start-of-run maximum health.
            helmet.SetInitialHP(actorStats.startOfRunMaxHealth);
            HPColliderScript temp = helmet.GetComponent<HPColliderScript>();
            // When the helmet has an HPColliderScript, it is tied to the health tracker created
            // above, and the helmet takes the ragdoll rigidbody reference from the rider's head
            // collider.
            if (temp != null)
            {
                temp.InitializeHpCollider(RRHealthTracker);
                temp.associatedRigidbody = GetComponent<Rigidbody>();
                helmet.GetComponent<TAGRiderPart>().associatedRagdollRigidbody = RRRiderAttributes.mainHeadCollider.GetComponent<TAGRiderPart>().associatedRagdollRigidbody;
            }
        }
        RiderAnim.InitializeRiderAnim(this);

        if (!IsPlayerControlled) // non-player-controlled
        {
            Debuger.Log("todo:Ai Projectile");
            UnchangingElements.myMeleeCombatScript.SetupAIMeleeTriggerZone();
        }
        // The projectile detection zone takes this actor's allegiance, and this is set for player
        // and AI actors alike.
        UnchangingElements.myWeaponSelectScript.DetectZoneForAIProjectileWeapons.allegiance = allegiance;

        // The combat object is reparented under the instantiated bike so it moves with the bike
        // model.
        UnchangingElements.myCombatObject.transform.parent = bikeAttribute.transform;
        RRBike.GetComponent<BikeColliderScript>().associatedActor = this;

        RRBike.SetupBikePrefabInstance(bikeAttribute);
        RRBike.SetupBikeCrashedPhysicsModel();
        RRAIBikeController.InitializeBikeAI(this);
        // In this class only non-player actors initialize, actuate, deactuate and tear down their
        // health tracker.
        if (!IsPlayer) { RRHealthTracker.InitializeHealthTracker(this); }
        UnchangingElements.myWeaponSelectScript.InitializeWeaponSelector(this);
        // AI actors choose and select a weapon after the selector has been initialized.
        if (!IsPlayer)
        {
            UnchangingElements.myWeaponSelectScript.ChooseAndSetupWeaponForAIActor();
            UnchangingElements.myWeaponSelectScript.SelectInitialWeapon();
        }

        // Stay-in-front AI never magnets, and keeps within a number of road nodes of its target
        // taken from the Overseer AI data.
        if (actorAISettings.StayInFrontNearestPlayer) 
        { 
            RRAIBikeController.NeverMagnet = true;
            RRAIBikeController.numberOfRoadNodesToStayNearTarget = Manager<Overseer>.Instance.AIData.NumberOfRoadNodesAwayFromPlayerForStayInFrontAI;
        }
        // The rider is parented under the bike instance only now, at the bike's rider pivot; until
        // this point it stood unparented at the actor's pose.
        RRRiderAttributes.transform.parent = RRBike.rrBikeAttributes.transform;
        RRRiderAttributes.transform.position = RRBike.rrBikeAttributes.riderPivotPosition.position;

        // Registration and the event happen only after every step above has succeeded.
        allInitialized.Add(this);
        if (Initializing_Event != null) { Initializing_Event(this); }

        return true;
    }

    /// <summary>
    /// Expects helmet to exist. The helmet collider is re-added only when it is missing, which
    /// avoids duplicate self-collider entries. The helmet is then reset, reattached at HelmetAttach
    /// and given start-of-run HP, and unlike initialization this also deactivates the rider's head
    /// collider.
    /// </summary>
    public void RespawnHelmetForPlayerOnRevive()
    {
        if (!UnchangingElements.myDontHurtSelfScript.selfColliders.Contains(helmet.GetComponent<Collider>())) { UnchangingElements.myDontHurtSelfScript.AddAdditionalSelfCollider(helmet.GetComponent<Collider>()); }
        helmet.associatedActor = this;
        helmet.Reset();
        helmet.transform.parent = RRRiderAttributes.HelmetAttach;
        helmet.transform.position = RRRiderAttributes.HelmetAttach.position;
        helmet.transform.rotation = RRRiderAttributes.HelmetAttach.rotation;
        helmet.SetInitialHP(actorStats.startOfRunMaxHealth);
        HPColliderScript temp = helmet.GetComponent<HPColliderScript>();
        if (temp != null)
        {
            temp.InitializeHpCollider(RRHealthTracker);
            temp.associatedRigidbody = GetComponent<Rigidbody>();
            helmet.GetComponent<TAGRiderPart>().associatedRagdollRigidbody = RRRiderAttributes.mainHeadCollider.GetComponent<TAGRiderPart>().associatedRagdollRigidbody;
        }
        else
        {
            Debuger.LogWarning(this, "Asset-Our bike is wearing a helmet that's missing its HPColliderScript!");
        }
        RRRiderAttributes.DeactivateHeadCollider();
    }

    /// <summary>
    /// ReleaseRagdoll despawns and clears the ragdoll only when RRRiderAttributes.DEBUG_IsOptimized
    /// is set; in other cases the ragdoll is still held and gets RRTeardown on the next line.
    /// </summary>
    protected override bool AttemptToTeardownParticipant()
    {
        UnchangingElements.myWeaponSelectScript.TeardownWeaponSelector();
        RRRiderAttributes.Teardown();
        ReleaseRagdoll();
        if (!IsPlayer) { RRHealthTracker.TeardownHealthTracker(); }

        if (ragdoll != null) { ragdoll.RRTeardown(); }
        RRAIBikeController.TeardownBikeAI();
        RiderAnim.TeardownRiderAnim();
        RRBike.TeardownBike();
        actorController.TeardownController();
        UnchangingElements.myMeleeCombatScript.TeardownMeleeCombat();
        UnchangingElements.myGeneralCombatScript.TeardownGenCombatController();

        // Removal comes before TearingDown_Event, so handlers no longer find this actor in the
        // list.
        allInitialized.Remove(this);
        if (TearingDown_Event != null) { TearingDown_Event(this); }

        return true;
    }

    /// <summary>
    /// Boss actors need aiBossController assigned, because isBoss makes this method call it without
    /// a check.
    /// </summary>
    protected override bool AttemptToInitializeParticipantForScene()
    {
        base.AttemptToInitializeParticipantForScene();

        UnchangingElements.myMeleeCombatScript.InitializeMeleeCombatForScene();
        RRAIBikeController.InitialzeBikeAIForGameplay();
        AttemptToSetDefaultIndicatorTexture();

        if (actorAISettings.isBoss) { aiBossController.InitializeAIBoss(this); }
        return true;
    }
    protected override bool AttemptToTeardownParticipantForScene()
    {
        base.AttemptToTeardownParticipantForScene();

        UnchangingElements.myMeleeCombatScript.TeardownMeleeCombatForScene();
        RRAIBikeController.TeardownBikeAIForGameplay();

        if (actorAISettings.isBoss) { aiBossController.TeardownAIBossController(); }
        return true;
    }

    /// <summary>
    /// SetActive(true) cannot make the object active in the hierarchy while a parent is inactive;
    /// in that case actuation logs an error and returns false before any component is actuated or
    /// listed.
    /// </summary>
    protected override bool AttemptToActuateParticipant()
    {
        gameObject.SetActive(true);
        if (!gameObject.activeInHierarchy) { Debuger.LogError(string.Format("Init-RRActor '{0}' cannot actuate because the GameObject is not activated ", name)); return false; }

        base.AttemptToActuateParticipant();

        UnchangingElements.myMeleeCombatScript.ActuateMeleeCombat();
        UnchangingElements.myGeneralCombatScript.ActuateGenCombatController();
        UnchangingElements.myWeaponSelectScript.ActuateWeaponSelector();
        RRAIBikeController.ActuateBikeAI();

        actorController.ActuateController();
        RRBike.ActuateBike();      
        RiderAnim.ActuateRiderAnim();
      
        if (!IsPlayer) { RRHealthTracker.ActuateHealthTracker(); }
        // Enabling the behaviour turns on Update, which runs the stun timers.
        enabled = true;

        if (IsPlayer)
        {
            allActuatedPlayersAndAllies.Add(this);
        }
        allActuated.Add(this);
        if (Actuating_Event != null) { Actuating_Event(this); }

        if (actorAISettings.isBoss) { aiBossController.ActuateAIBoss(); }

        // In endless missions non-player actors follow road recentering through OnRecenter;
        // deactuation removes the same handler under the same condition.
        if (!IsPlayer && GameMode.Current.CurrentMission is EndlessMission) { Manager<SceneManager>.Instance.roadManager.onRecenterEvent += OnRecenter; }
        if (RRBikeAttributes.blobShadow != null) { RRBikeAttributes.blobShadow.gameObject.SetActive(true); }
        return true;
    }

    /// <summary>
    /// Stops all coroutines and disables the behaviour, so Update stops polling stun states until
    /// the next actuation.
    /// </summary>
    protected override bool AttemptToDeactuateParticipant()
    {
        RiderAnim.DeactuateRideAnim();
        RRBike.DeactuateBike();
        actorController.DeactuateController();
        UnchangingElements.myWeaponSelectScript.DeactuateWeaponSelector();
        UnchangingElements.myMeleeCombatScript.DeactuateMeleeCombat();
        UnchangingElements.myGeneralCombatScript.DeactuateGenCombatController();
        RRAIBikeController.DeactuateBikeAI();
        if (ragdoll != null) { ragdoll.RRDeactuateRagdollController(); }
        if (!IsPlayer) { RRHealthTracker.DeactuateHealthTracker(); }
        this.StopAllCoroutines();
        enabled = false;

        if (IsPlayer)
        {
            allActuatedPlayersAndAllies.Remove(this);
        }
        allActuated.Remove(this);
        if (Deactuating_Event != null) { Deactuating_Event(this); }

        if (actorAISettings.isBoss) { aiBossController.DeactuateAIBoss(); }

        if (!IsPlayer && GameMode.Current.CurrentMission is EndlessMission) { Manager<SceneManager>.Instance.roadManager.onRecenterEvent -= OnRecenter; }
        return true;
    }

    #endregion

    /// <summary>
    /// Headlights turn on only when requested for a player, and the light is reparented under the
    /// rider; every other call switches the light off.
    /// </summary>
    public void ToggleBikeHeadlights(bool headlightsToggle)
    {
        if (headlightsToggle && IsPlayer)
        {
            UnchangingElements.nightLight_PlayerOnly.gameObject.SetActive(true);
            UnchangingElements.nightLight_PlayerOnly.transform.SetParent(RRRiderAttributes.transform);
        }
        else
        {
            UnchangingElements.nightLight_PlayerOnly.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Polls the stun state each frame; NORMAL and GRABBED_BY_OTHER_RIDER need no per-frame work
    /// here.
    /// </summary>
    private void Update()
    {
        if (currentCapabilityState == CapabilityState.STUNNED_CANT_ATTACK_AND_AI_CANT_DEFLECT)
        {
            Manage_Stunned_Cant_Attack_Nor_Deflect_State();
        }
        else if (currentCapabilityState == CapabilityState.STUNNED_CANT_ATTACK_NOR_DEFLECT_NOR_DRIVE)
        {
            ManageStunned_Cant_Attack_Nor_Deflect_Nor_DriveState();
        }
    }

    #region Initialization

    /// <summary>
    /// Picks the bike variant by index, for example index 0 of two variants gives the first and
    /// index 5 gives the last. Returns false when no prefab or no instantiation point exists. The
    /// blob shadow is reparented to UnchangingElements so it is no longer a child of the bike
    /// instance.
    /// </summary>
    private bool InstantiateBikePrefab(int variantIndexToChoose)
    {
        BikeAttributes bikeVariantForInstantiation = null;
        if (variantIndexToChoose < motorcycleVariantsPrefabs.Length) { bikeVariantForInstantiation = motorcycleVariantsPrefabs[variantIndexToChoose]; }
        else if (motorcycleVariantsPrefabs.Length > 0) { bikeVariantForInstantiation = motorcycleVariantsPrefabs.Last(); }
        if (bikeVariantForInstantiation == null) { Debuger.LogWarning("Asset-The MotorcyclePrefab variable is unnassigned in the ActorReferencesScript for bike " + name + ". Shutting down this actor"); return false; }
        if (UnchangingElements.motorcyclePrefabInstantiationPoint == null) { Debuger.LogWarning("Asset-The instantiation point for our motorcycle prefab is unassigned in our UnchangingElements Prefab script."); return false; }

        bikeAttribute = Instantiate(bikeVariantForInstantiation) as BikeAttributes;
        bikeAttribute.transform.parent = UnchangingElements.transform;
        bikeAttribute.transform.position = UnchangingElements.motorcyclePrefabInstantiationPoint.position;
        bikeAttribute.transform.rotation = UnchangingElements.motorcyclePrefabInstantiationPoint.rotation;
        bikeAttribute.associatedActor = this;
        if (bikeAttribute.blobShadow != null) { bikeAttribute.blobShadow.SetParent(UnchangingElements.transform); }
        return true;
    }

    /// <summary>
    /// The rider is created unparented at the actor's pose, and RiderAnim is read from the same
    /// object; it returns false only when no rider prefab can be chosen.
    /// </summary>
    private bool InstantiateRiderPrefab(int variantIndexChoose)
    {
        RiderAttributes riderVariantForInstantiation = null;
        if (variantIndexChoose < riderVariantsPrefabs.Length) { riderVariantForInstantiation = riderVariantsPrefabs[variantIndexChoose]; }
        else if(riderVariantsPrefabs.Length > 0) { riderVariantForInstantiation = riderVariantsPrefabs.Last(); }
        if (riderVariantForInstantiation == null) { Debuger.LogWarning("asset- The riderPrefab variable is unnassigned in the ActorReferencesScript for bike " + name); return false; }

        RRRiderAttributes = Instantiate(riderVariantForInstantiation) as RiderAttributes;
        RRRiderAttributes.transform.position = transform.position;
        RRRiderAttributes.transform.rotation = transform.rotation;
        RiderAnim = RRRiderAttributes.GetComponent<RiderAnimScript>();
        return true;
    }

    /// <summary>
    /// A helmet is optional: this always returns true, and with no helmet variants helmet stays
    /// null. A new helmet is placed at HelmetAttach and gets a TAGRiderHeadArea component.
    /// </summary>
    public bool InstantiateHelmetPrefab(int variantIndexToChoose)
    {
        Helmet helmetToInstantiate = null;
        if (variantIndexToChoose < helmetVariantsPrefabs.Length) { helmetToInstantiate = helmetVariantsPrefabs[variantIndexToChoose]; }
        else if (helmetVariantsPrefabs.Length > 0) { helmetToInstantiate = helmetVariantsPrefabs.Last(); }

        if(helmetToInstantiate!=null) {
            helmet = Instantiate(helmetToInstantiate) as Helmet;
            helmet.transform.parent = RRRiderAttributes.HelmetAttach;
            helmet.transform.position = RRRiderAttributes.HelmetAttach.position;
            helmet.transform.rotation = RRRiderAttributes.HelmetAttach.rotation;
            helmet.gameObject.AddComponent<TAGRiderHeadArea>();
        }
        return true;
    }

    /// <summary>
    /// Uses the inherited HealthTrackerScript prefab; without it initialization fails, because this
    /// returns false.
    /// </summary>
    private bool InstantiateHealthTrackerPrefab()
    {
        if(HealthTrackerScript == null)
        {
            Debuger.LogError(string.Format("Actor doesn't have a healthtracker prefab. He won't be able to lose or gain HP!\nActor: '{0}'", name));
            return false;
        }

        RRHealthTracker = Instantiate(HealthTrackerScript) as HealthTracker;
        RRHealthTracker.transform.parent = transform;
        RRHealthTracker.transform.position = transform.position;
        RRHealthTracker.transform.rotation = transform.rotation;
        return true;
    }

    #endregion

    #region Capabilities Overriding
    /// <summary>
    /// Start time and length of the current attack-and-deflect stun, which
    /// Manage_Stunned_Cant_Attack_Nor_Deflect_State reads each frame.
    /// </summary>
    float momentWhenStunned_Cant_Attack_Nor_Deflect = 0;
    float durationOfStunned_Cant_Attack_Nor_Deflect;
    /// <summary>
    /// A new stun while one is active restarts the timer with the new duration. For example, a stun
    /// at Time.time 10 with duration 2 lasts until Time.time passes 12.
    /// </summary>
    public void StunRiderAttackAndDeflectAbility(float stunDuration)
    {
        if (currentCapabilityState == CapabilityState.GRABBED_BY_OTHER_RIDER) { return; }
        currentCapabilityState = CapabilityState.STUNNED_CANT_ATTACK_AND_AI_CANT_DEFLECT;
        momentWhenStunned_Cant_Attack_Nor_Deflect = Time.time;
        durationOfStunned_Cant_Attack_Nor_Deflect = stunDuration;
    }
    /// <summary>
    /// After the stun has run out it clears IsGettingKicked and returns to NORMAL; at exactly start
    /// plus duration the stun still holds.
    /// </summary>
    private void Manage_Stunned_Cant_Attack_Nor_Deflect_State()
    {
        if (Time.time <= momentWhenStunned_Cant_Attack_Nor_Deflect + durationOfStunned_Cant_Attack_Nor_Deflect) { return; }
        IsGettingKicked = false;
        currentCapabilityState = CapabilityState.NORMAL;
    }
    float momentWhenStunned_Cant_Attack_Nor_Drive = 0;
    /// <summary>
    /// Returns to NORMAL once Time.time is more than 1.35 seconds past
    /// momentWhenStunned_Cant_Attack_Nor_Drive.
    /// </summary>
    private void ManageStunned_Cant_Attack_Nor_Deflect_Nor_DriveState()
    {
        if (Time.time <= momentWhenStunned_Cant_Attack_Nor_Drive + 1.35f) { return; }
        currentCapabilityState = CapabilityState.NORMAL;
    }

    #endregion

    public void PlayRespawnSmoke(Vector3 smokePosition, Quaternion smokeRotation)
    {
        Debuger.Log("todo spawn smoke");
    }

    /// <summary>
    /// Particles come from the spawn pool at the pickup location and are parented there with their
    /// world pose kept; DestroyAfterTime is set to 2.5 seconds with dontAttemptToDespawn false.
    /// </summary>
    public void SpawnProvidedPickupParticleEffect(GameObject particlePrefab)
    {
        GameObject pickupParticles = Manager<RRSpawnPool>.Instance.Spawn(particlePrefab, UnchangingElements.pickupParticlesLocation.transform.position, Quaternion.Euler(0, 0, 0), true) as GameObject;
        pickupParticles.transform.SetParent(UnchangingElements.pickupParticlesLocation.transform, true);

        DestroyAfterTime temp = pickupParticles.AddComponent<DestroyAfterTime>();
        temp.TimeBeforeDestroy = 2.5f;
        temp.dontAttemptToDespawn = false;
    }

    /// <summary>
    /// Spawns a ragdoll from the pool only when none is held and spawnIfNecessary is true;
    /// otherwise it returns the current one, which may be null.
    /// </summary>
    public RagdollController GetRagdoll(bool spawnIfNecessary)
    {
        if (ragdoll == null && spawnIfNecessary)
        {
            ragdoll = Manager<RRSpawnPool>.Instance.Spawn(Manager<Overseer>.Instance.GeneralData.RagdollPrefab, false) as RagdollController;
            ragdoll.associatedActor = this;
            ragdoll.RRInitialize(); // Unity doesn't allow calling Awake manually, which this will do...
        }
        return ragdoll;
    }

    public override void OnValidate() { base.OnValidate(); }

    /// <summary>
    /// Does nothing unless a ragdoll is held and DEBUG_IsOptimized is set. It puts the helmet on
    /// the head bone at zero local offset, puts the head object back under the head bone's parent
    /// at the head bone's local position, and holsters each non-null inventory weapon. It then
    /// clears the ragdoll's actor link and returns the ragdoll to the pool.
    /// </summary>
    public void ReleaseRagdoll()
    {
        if (ragdoll != null && RRRiderAttributes.DEBUG_IsOptimized)
        {
            if (ragdoll.associatedActor.helmet != null)
            {
                ragdoll.associatedActor.helmet.gameObject.transform.SetParent(ragdoll.associatedActor.RRRiderAttributes.bones.head);
                ragdoll.associatedActor.helmet.gameObject.transform.localPosition = Vector3.zero;
                ragdoll.associatedActor.helmet.gameObject.transform.localRotation = Quaternion.identity;
            }
            if (ragdoll.associatedActor.RRRiderAttributes.headObject != null)
            {
                ragdoll.associatedActor.RRRiderAttributes.headObject.SetParent(ragdoll.associatedActor.RRRiderAttributes.bones.head.parent);
                ragdoll.associatedActor.RRRiderAttributes.headObject.localPosition = ragdoll.associatedActor.RRRiderAttributes.bones.head.localPosition;
                ragdoll.associatedActor.RRRiderAttributes.headObject.localRotation = Quaternion.identity;
            }
            for (int i = 0; i < UnchangingElements.myWeaponSelectScript.allWeaponsInInventory.Length; i++)
            {
                if (UnchangingElements.myWeaponSelectScript.allWeaponsInInventory[i] != null)
                {
                    UnchangingElements.myWeaponSelectScript.HolsterPhysicalWeaponObject(UnchangingElements.myWeaponSelectScript.allWeaponsInInventory[i]);
                }
            }
            ragdoll.associatedActor = null;

            Manager<RRSpawnPool>.Instance.Despawn(ragdoll.gameObject);
            // Clearing the field makes the next GetRagdoll(true) spawn a fresh ragdoll.
            ragdoll = null;
        }
    }

    public void TellActorToReleaseUsFromGrab()
    {
        Debug.Log("todo actor tell actor to release us from grab");
    }

    public void MoveAndPlayRespawnSmoke(Vector3 smokePosition, Quaternion smokeRotation)
    {
        Debuger.Log("todo play respawnSmoke");
    }

    /// <summary>
    /// Moves the bike by the road's recenter offset so that it keeps its place on the shifted road;
    /// for example, an offset of 1000 on z moves a bike at z 1200 to z 200.
    /// </summary>
    public void OnRecenter(Vector3 offset)
    {
        RRBike.BikeRigidbody.position -= offset;
    }
}
