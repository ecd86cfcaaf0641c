/*
 * A Unity physics car component with three guarded lifecycle stages, each with its own teardown:
 * RRInitializeCar, RRInitializeCarForScene and RRActuateCar. Initialization must come first,
 * because it creates the AI controller that the later stages and the frame loops call. Update
 * decides whether the car is in view or near the player. From that it switches the part and bike
 * colliders, spins the wheel meshes and blinks the emissive materials. FixedUpdate samples the
 * wheels and checks every fifth step for a flip. It then gathers extra gravity and rubberbanding
 * into one acceleration, and finishes with motor torque, brake torque and a cap on upward speed. A
 * static material cache lets every car reuse one recoloured material per source material and
 * colour.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BradaNo.Tools;
using SGF;

/// <summary>
/// Holds editor-tuned fields alongside runtime driving state. Most runtime fields are written in
/// FixedUpdate and read again within the same step.
/// </summary>
public class RRCar : MonoBehaviour
{
  // Variables---showing to public so defaults are assigned in editor

  // === Configurable fields ===
  [Tooltip("Should we use the color picker in this script to assign a color")]
  public bool shouldWeSetAColorToThisCar = true;
  /// <summary>
  /// InstantiateAIPrefab spawns this prefab once during initialization and takes its
  /// RRCarAIController as AIController. An RRAdvancedCarAIController also needs an RRAdvancedCar on
  /// this object.
  /// </summary>
  [SerializeField, Tooltip("This determines the car's behavior. Is this an intelligent car that will rubberband and actively try to hurt its enemies or is it a dumb NPC car?")]
  private GameObject carAIPrefab;
  [Tooltip("our traffic manager will enable this if we're an NPC simple car. Otherwise, we'll turn it on ourselves.")]
  public AudioSource engineAudioSource;
  /// <summary>
  /// SetCarToRandomColor picks one entry from this list for each call.
  /// </summary>
  public List<Color> CarMainColors;
  /// <summary>
  /// Turned into additionalGravityVector only in RRInitializeCar, so a change after initialization
  /// has no effect.
  /// </summary>
  public float additionalGravityForce = 10f;
  [Tooltip("Make the vehicle turn at half speed")]
  public bool halfTurningSpeed;
  [Tooltip("The healthscript of the car, only applies to simple cars")]
  public CarHealthTracker carHealthScript;
  [Tooltip("Should we apply additional gravity?  Only seems to be used by advance cars")]
  public bool shouldWeApplyAdditionalGravity;
  [Tooltip("This is how far we move the wheel mesh so it aligns well with the wheel collider")]
  public float wheelSuspensionOffset = 0.05f;

  public GameObject carMeshGameObject;
  public Material brakeLights;
  [SerializeField, Tooltip("The car's headlights object. These will become active if the current camera is set to 'headlightsOn'.")]
  private GameObject headLights;
  public float suspensionSpringFront = 18500f;
  public float suspensionSpringRear = 9000f;
  /// <summary>
  /// Multiplied by MaxMotorTorque for every wheel collider in ApplyForwardMotorTorque.
  /// TemporarilyDisableEngine sets it to 0, and a debug car sets it itself.
  /// </summary>
  public float throttle;
  /// <summary>
  /// Local z of the rigidbody velocity, refreshed at the start of each FixedUpdate; it is negative
  /// when rolling backwards.
  /// </summary>
  public float ForwardSpeed;
  /// <summary>
  /// For traffic cars driving on a path, UpdateSteering overwrites this with a value in [-0.63,
  /// 0.63]. Otherwise it is read as set from outside.
  /// </summary>
  public float steer;
  /// <summary>
  /// Indexed in step with allWheelColliders, so that array must not hold more than four colliders.
  /// </summary>
  public float[] wheelSlip = new float[4];
  public float[] wheelRPM = new float[4];
  public bool handbrake;
  public Transform centerOfMass;
  public Transform[] frontWheels;
  public Transform[] rearWheels;
  /// <summary>
  /// When set, ApplyForwardMotorTorque removes all motor torque and releases the handbrake.
  /// </summary>
  public bool carAtEndOfPath;

  [Tooltip("The non-trigger colliders that the cars use to interact physically with the world")]
  public Collider[] carOnWorldColliders;
  [Tooltip("The non-trigger collider that the car uses to interact with RRActors")]
  public Collider carOnBikeCollider;
  [Tooltip("The parent object of all of our car's special C4 attach transforms. If someone tries to attach C4 to this car, the C4 will take on the values of the closest transform point.")]
  public Transform C4attachPointsParent;
  [Tooltip("If the vehicle has more than four wheels we need to make sure to add them to this array so that they can spin as well. This is for cosmetic purposes only.")]
  public Transform[] additionalWheels;

  /// <summary>
  /// Read with the same running index as frontWheels, so its order must match frontWheels.
  /// </summary>
  public WheelCollider[] frontWheelColliders;
  /// <summary>
  /// Expected in order: front wheels first, then rear. Rear wheel i pairs with index
  /// frontWheels.Length + i.
  /// </summary>
  public WheelCollider[] allWheelColliders;
  public float[] skidmarkTime;
  /// <summary>
  /// Set by ShutdownCarMovement and cleared by RRActuateCar. While true, FixedUpdate only keeps the
  /// colliders switched off.
  /// </summary>
  public bool suspendUpdates;
  [Tooltip("How much a car can turn, based on the forwardspeed of his vehicle.")]
  public AnimationCurve carSteerCurve;
  public bool isCarFlipped;
  public float brakeForceForAdvCars = 0.2f;
  /// <summary>
  /// Together with handbrake, this selects the normal braking branch in ApplyBrakeTorque.
  /// </summary>
  public bool applyNormalBrakeThisFixedUpdate;
  /// <summary>
  /// Checked before the normal brake, so it wins when both are set.
  /// </summary>
  public bool fullBrake;
  [SerializeField] private int voiceID;
  public float MaxMotorTorque = 6500f;
  public float steeringMultiplier = 150f;
  public float emissiveLightMax = 2.5f;
  public float emissiveLightMin;
  /// <summary>
  /// Zero turns emissive blinking off. Any other value is the number of seconds between switches
  /// from min to max brightness.
  /// </summary>
  public float emissiveLightTimer = 0f;


  // Member variables
  private const float ReducedAngularDragMultiplier = 0.25f;
  /// <summary>
  /// Together with the multiplier above: TemporarilyReduceAngularDrag cuts angular drag to a
  /// quarter, and UpdateDisableTimers restores it after 5 seconds.
  /// </summary>
  private const float TimeToReduceAngularDragFor = 5f;
  [NonSerialized] public bool isAnAdvancedCar;
  [NonSerialized] public AudioSource carHornAudioSource;
  /// <summary>
  /// Traffic-car braking decelerates by mass / 50. A 1500 kg car gets 30 units/s² of backward
  /// acceleration.
  /// </summary>
  private float brakeForceDivisor = 50f;
  /// <summary>
  /// Base strength of the rubberbanding pull toward or away from the player's bike.
  /// </summary>
  private float blackHoleAttractionMultiplier = 20f;
  private List<Transform> nearbyActorsTransforms = new List<Transform>();
  /// <summary>
  /// Starts at float.MinValue, so the restore check cannot fire before the first reduction.
  /// </summary>
  private float momentWhenAngularDragReduced = float.MinValue;
  /// <summary>
  /// Alternates emissive brightness: true writes the minimum next, false the maximum.
  /// </summary>
  private bool flipflop = true;
  private WheelFrictionCurve initialHorizontalWheelFriction;
  private float initialLODValue;
  private LODGroup lodGroup;
  private List<DamagePartState> damageMeshes = new List<DamagePartState>();
  private Wheel2[] wheels;
  /// <summary>
  /// The flip and ground check runs on every fifth FixedUpdate.
  /// </summary>
  private int thresholdForCarFlippedCheck = 5;
  private Vector3 thisCarVelocity = Vector3.zero;
  private float currentMotorTorque;
  private bool limitMaxYVelocity = true;
  /// <summary>
  /// Makes a dead car zero its motor torque only once, not on every step.
  /// </summary>
  private bool motorTorqueTurnedOffOnDeadCar;
  private Vector3 additionalGravityVector;
  /// <summary>
  /// Filled by GetNearestPlayer and read by ApplyEnhancedRubberbanding in the same step.
  /// </summary>
  private float nearestPlayerSqrDistance;
  private Bike nearestPlayerBikeScript;
  private bool isInFrontOfPlayer;
  /// <summary>
  /// Net count reported by trigger zones through ModifyNumberOfNearbyActors. A positive count lets
  /// Update enable the car-on-bike collider.
  /// </summary>
  private int nearbyActorTriggerZones;
  private bool updateSteeringEveryOtherFixedUpdateBoolCheck;
  private bool engineTemporarilyDisabled;
  private float currentEngineDisableTime;
  private float initAngularDrag;
  private bool angularDragTemporarilyReduced;
  public bool horizontalFrictionPermanentlyReduced;
  private int iteratorThresholdForCarFlippedCheck;
  /// <summary>
  /// Cleared at the start of each gameplay FixedUpdate and applied once with
  /// ForceMode.Acceleration, so the rigidbody's mass does not scale it.
  /// </summary>
  private Vector3 totalForcesToApplyThisFixedUpdate;
  [NonSerialized] public bool amITouchingTheGround = true;
  private float emissiveTimer = 0f;
  private CarHealthTracker healthTracker;
  private CarMainColliderScript carMainColliderScript;
  private CarPartHealthTracker[] carPartHealthTrackers;
  public ClosePassCarBoostZone closePassController;
  /// <summary>
  /// Shared by all cars. The outer key is the source material and the inner key is the exact Color,
  /// so each pair creates at most one Material.
  /// </summary>
  private static Dictionary<Material, Dictionary<Color, Material>> colorChangeMaterialInstances = new Dictionary<Material, Dictionary<Color, Material>>(20);
  public Material ColorChangingMaterial;
  private int colliderCheckIterator;
  private bool spinMultiplayerWheels;
  private Rigidbody cachedRigidbody;
  private Transform cachedTransform;
  private Vector3 lastWheelSpin = Vector3.zero;
  /// <summary>
  /// Degrees of wheel-mesh rotation per unit of forward speed per second. At 20 units/s and a 1/60
  /// s frame, that is about 16.7 degrees per frame.
  /// </summary>
  private float spinModifier = 50f;
  public RoadPosition roadPosition;
  public bool thisIsADebugCar;
  private MeshRenderer[] allVehicleMeshes;

  public int VoiceID { get { return voiceID; } }
  /// <summary>
  /// Receives the car's own nearbyActorsTransforms list, not a copy.
  /// </summary>
  public static event System.Action<RRCar,List<Transform>> ActorsAreNearby_Event;

  #region Overrides

  void Awake()
  {
    // IsCarRRActuated is still false here, so the component starts disabled until RRActuateCar
    // sets enabled to true.
    enabled &= this.IsCarRRActuated;
  }

  /// <summary>
  /// Runs visibility and proximity checks each frame. It uses them to decide which colliders are
  /// live and whether the wheel meshes spin, then ticks the timers and emissive blink.
  /// </summary>
  void Update()
  {
    if (this.suspendUpdates) return;

    // Both flags are reset each frame and set again only when their test passes.
    this.IsInViewOfCamera = false;
    if (Overseer.IsGameplayModeActive)
    {
      this.IsCloseToPlayer = false;

      RRPlayer player = GameMode.Current.Player;
      Transform playerTransform = player.actor.VehicleTransform;

      Vector3 playerToCarVector = playerTransform.position - this.transform.position;
      // A squared distance of 30000 is a radius of about 173 units around the player's vehicle.
      if (playerToCarVector.sqrMagnitude < 30000f)
      {
        this.IsCloseToPlayer = true;
      }
    }

    // Setting suspendUpdates keeps both Update and FixedUpdate idle until RRActuateCar clears it.
    if (GameMode.Current == null)
    {
      Debuger.LogError("Car is running when it should not be: " + this.name);
      this.suspendUpdates = true;
      return;
    }

    Debuger.Log("todo quality setting");

    RRPlayer curPlayer = GameMode.Current.Player;
    Camera playerCamera = curPlayer.rrCamera.Camera;
    Vector3 viewportLocation = playerCamera.WorldToViewportPoint(this.Transform.position);
    // The x band of ±10.2 is much wider than the screen, and y allows 0.1 of margin. The z test
    // keeps cars from 20 units behind to 100 units in front of the camera. For example, a point at
    // viewport (5, 0.5, 50) counts as in view.
    if ((viewportLocation.x < 10.2f && viewportLocation.x > -10.2f)
        &&
        (viewportLocation.y < 1.1f && viewportLocation.y > -0.1f)
        &&
        (viewportLocation.z < 100f && viewportLocation.z > -20f))
    {
      this.IsInViewOfCamera = true;
    }

    this.UpdateDisableTimers();

    // Part colliders are allowed only for visible or nearby cars. The bike collider also needs at
    // least one trigger zone reporting an actor.
    if (this.IsInViewOfCamera || this.IsCloseToPlayer)
    {
      this.carMainColliderScript.AllowForCarPartsToBeEnabledBecauseCarInView();

      if (this.nearbyActorTriggerZones > 0)
      {
        this.EnableCarOnBikeCollider();
      }
      else
      {
        this.DisableCarOnBikeCollider();
      }
    }
    else
    {
      // Outside view and range, both part colliders and the bike collider are switched off.
      this.carMainColliderScript.DisableAllPartCollidersBecauseCarOutOfView();
      this.DisableCarOnBikeCollider();
    }

    if (this.IsInViewOfCamera && this.GetCurrentLODGRoup() == 0)
    {
      this.UpdateWheelGraphics();
    }

    // Runs every frame, whether or not the car is visible.
    this.UpdateEmissives();
  }

  /// <summary>
  /// Samples the wheels, then runs the gameplay physics: flip check, accumulated forces, steering,
  /// torque, brakes and a cap on vertical speed.
  /// </summary>
  void FixedUpdate()
  {
    if (this.suspendUpdates)
    {
      // While suspended, the car's colliders are forced off on every physics step.
      this.carMainColliderScript.DisableAllPartCollidersBecauseCarOutOfView();
      this.DisableCarOnWorldColliders();
      if (this.carOnBikeCollider.enabled)
      {
        this.DisableCarOnBikeCollider();
      }
      return;
    }

    // Speed along the car's own forward axis; it is negative when reversing.
    this.ForwardSpeed = this.Transform.InverseTransformDirection(this.CarRigidbody.velocity).z;
    for (int i = 0; i < this.allWheelColliders.Length; i++)
    {
      WheelCollider wheel = this.allWheelColliders[i];
      WheelHit hit;
      wheel.GetGroundHit(out hit);

      this.wheelSlip[i] = hit.forwardSlip;
      this.wheelRPM[i] = wheel.rpm;
    }

    // Outside gameplay mode, only wheel slip, wheel RPM and speed are kept up to date.
    if (this.suspendUpdates || !Overseer.IsGameplayModeActive)
    {
      return;
    }

    this.thisCarVelocity = this.CarRigidbody.velocity;
    this.iteratorThresholdForCarFlippedCheck++;
    this.totalForcesToApplyThisFixedUpdate = Vector3.zero;

    // With a threshold of 5, the counter reaches it on every fifth step and resets to 0.
    if (this.thresholdForCarFlippedCheck == this.iteratorThresholdForCarFlippedCheck)
    {
      this.iteratorThresholdForCarFlippedCheck = 0;
      for (int i = 0; i < this.allWheelColliders.Length; i++)
      {
        WheelCollider wheelC = this.allWheelColliders[i];
        WheelHit wheelHit;

        // If any wheel lacks ground contact, the whole rest of this step is skipped, including
        // forces, torque, brakes and the Y cap.
        if (!wheelC.GetGroundHit(out wheelHit))
        {
          this.amITouchingTheGround = false;
          return;
        }
      }
      this.amITouchingTheGround = true;

      float zRotation = this.transform.localEulerAngles.z;

      // A z angle between 90 and 270 degrees means the car has rolled past its side. The engine is
      // then held off for 0.5 s.
      if (zRotation > 90f && zRotation < 270f)
      {
        this.TemporarilyDisableEngine(0.5f);
        this.isCarFlipped = true;
      }
      else
      {
        this.isCarFlipped = false;
      }
    }

    if (this.shouldWeApplyAdditionalGravity)
    {
      this.totalForcesToApplyThisFixedUpdate += this.additionalGravityVector;
    }

    // A debug car neither steers from this code nor rubberbands.
    if (!this.thisIsADebugCar)
    {
      if (this.healthTracker.isAlive)
      {
        this.UpdateSteering();
      }

      RRAdvancedCarAIController controller = this.AIController as RRAdvancedCarAIController;
      // Only advanced AI controllers can turn on rubberbanding.
      if (controller != null && controller.applyRubberbanding)
      {
        this.ApplyEnhancedRubberbanding();
      }
    }

    // The zero check avoids calling AddForce when no force was gathered.
    if (this.totalForcesToApplyThisFixedUpdate != Vector3.zero)
    {
      this.CarRigidbody.AddForce(this.totalForcesToApplyThisFixedUpdate, ForceMode.Acceleration);
    }

    this.ApplyForwardMotorTorque();
    this.ApplyBrakeTorque();

    // Uses the velocity sampled at the start of the step. An upward speed above 11 is cut to 11,
    // and the x and z parts are kept.
    if (this.limitMaxYVelocity)
    {
      Vector3 velocity = this.thisCarVelocity;
      if (velocity.y > 11f)
      {
        velocity.y = 11f;
        this.CarRigidbody.velocity = velocity;
      }
    }
  }

  /// <summary>
  /// Draws an editor icon at each child of the C4 attach parent.
  /// </summary>
  void OnDrawGizmos()
  {
    if (this.C4attachPointsParent != null)
    {
      for (int i = 0; i < this.C4attachPointsParent.childCount; ++i)
      {
        Gizmos.DrawIcon(this.C4attachPointsParent.GetChild(i).position, "C4Attach.png", false);
      }
    }
  }

  #endregion

  #region RR3 Lifecycle

  public bool IsCarRRInitialized
  {
    get;
    private set;
  }

  /// <summary>
  /// Runs once until RRTeardownCar clears the flag. The order matters: healthTracker and
  /// allVehicleMeshes must exist before the AI prefab and recolouring, which goes through
  /// AIController.AssociatedCar. The wheels array is only sized here; SetupWheelColliders fills it
  /// at actuation.
  /// </summary>
  public void RRInitializeCar(RRAdvancedCar advancedCar)
  {
    if (this.IsCarRRInitialized)
    {
      return;
    }

    this.healthTracker = this.GetComponent<CarHealthTracker>();
    this.healthTracker.InitializeHealthTracker(advancedCar);
    this.ConfigureHeadlights();

    if (this.carMeshGameObject == null)
    {
      Debug.LogError("You must assign a carMeshGameObject to " + this.name); // don't convert to SGF.Debuger.LogError
    }

    // Includes inactive children, so hidden parts are recoloured too.
    this.allVehicleMeshes = this.carMeshGameObject.GetComponentsInChildren<MeshRenderer>(true);

    if (this.allVehicleMeshes.Length == 0)
    {
      Debug.LogError("It seems like there are no meshes for " + this.name); // don't convert to SGF.Debuger.LogError
    }

    DamagedCarPart[] damageScripts = this.carMeshGameObject.GetComponentsInChildren<DamagedCarPart>();
    for (int i = 0; i < damageScripts.Length; i++)
    {
      // Records each damage part's starting parent and local pose so RepairVehicle can put it
      // back.
      this.damageMeshes.Add(new DamagePartState(damageScripts[i]));
    }

    this.wheels = new Wheel2[this.frontWheels.Length + this.rearWheels.Length];

    if (this.carOnBikeCollider == null)
    {
      Debug.LogError(("The carOnBikeCollider variable is unnassigned in the CarScript for car: " + this.name));
    }

    this.carMainColliderScript = this.GetComponent<CarMainColliderScript>();
    if (this.carMainColliderScript == null)
    {
      Debug.LogWarning("Car '" + this.name + "' is missing its main car collider script.", this.gameObject);
    }

    this.carMainColliderScript.InitializeHpCollider(this.healthTracker);
    for (int i = 0; i < this.carOnWorldColliders.Length; i++)
    {
      HPColliderScript colliderScript = this.carOnWorldColliders[i].GetComponent<HPColliderScript>();
      if (colliderScript)
      {
        colliderScript.InitializeHpCollider(this.healthTracker);
      }
    }

    this.additionalGravityVector = Vector3.down * this.additionalGravityForce;

    // Both the car-wide and the per-part health trackers receive the same advanced car reference.
    this.carPartHealthTrackers = this.gameObject.GetComponentsInChildren<CarPartHealthTracker>();
    for (int i = 0; i < this.carPartHealthTrackers.Length; i++)
    {
      this.carPartHealthTrackers[i].InitializeHealthTracker(advancedCar);
    }

    // Captured before any reduction, so UpdateDisableTimers always restores the original drag.
    this.initAngularDrag = this.CarRigidbody.angularDrag;
    this.InstantiateAIPrefab();
    if (this.shouldWeSetAColorToThisCar)
    {
      this.AIController.AssociatedCar.SetCarToRandomColor();
    }
    
    this.DisableCarOnBikeCollider();
    // Wheel 0's sideways friction is saved for ResetVehicleToStartingConditions to restore.
    this.initialHorizontalWheelFriction = this.allWheelColliders[0].sidewaysFriction;
    this.IsCarRRInitialized = true;
  }

  /// <summary>
  /// Tears down only the AI, then clears the flag so RRInitializeCar can run again.
  /// </summary>
  public void RRTeardownCar()
  {
    if (!this.IsCarRRInitialized)
    {
      return;
    }

    this.AIController.RRTeardownCarAI();

    this.IsCarRRInitialized = false;
  }

  public bool IsCarRRInitializedForScene
  {
    get;
    private set;
  }

  /// <summary>
  /// An RRAdvancedCar supplies its own road position. Any other car tracks a new RoadPosition over
  /// the main road's nodes.
  /// </summary>
  public void RRInitializeCarForScene()
  {
    if (this.IsCarRRInitializedForScene)
    {
      return;
    }

    RRAdvancedCar advCarScript = this.GetComponent<RRAdvancedCar>();
    if (advCarScript != null)
    {
      this.roadPosition = advCarScript.RRRoadPosition;
    }
    else
    {
      this.roadPosition = new RoadPosition(Manager<SceneManager>.Instance.mainRoad.nodes);
    }

    this.AIController.RRInitializeCarAIForScene();
    this.SetupLOD();

    this.IsCarRRInitializedForScene = true;
  }

  /// <summary>
  /// Drops the road position, so ChooseRespawnPosition cannot be used until scene initialization
  /// runs again.
  /// </summary>
  public void RRTeardownCarForScene()
  {
    if (!this.IsCarRRInitializedForScene)
    {
      return;
    }

    this.AIController.RRTeardownCarAIForScene();

    this.roadPosition = null;

    this.IsCarRRInitializedForScene = false;
  }

  public bool IsCarRRActuated
  {
    get;
    private set;
  }

  /// <summary>
  /// Traffic cars take their motor torque and steering multiplier from the shared AI data,
  /// replacing the editor values. Wheels, centre of mass and colliders are set before updates
  /// resume.
  /// </summary>
  public void RRActuateCar()
  {
    if (this.IsCarRRActuated)
    {
      return;
    }

    this.healthTracker.ActuateHealthTracker();

    this.AIController.RRActuateCarAI();

    AIDataContainer aiData = Manager<Overseer>.Instance.AIData;
    if (!this.isAnAdvancedCar)
    {
      this.MaxMotorTorque = aiData.TrafficCarMaxMotorTorque;
      this.steeringMultiplier = aiData.TrafficCarSteeringMultiplier;
    }

    this.SetupWheelColliders();
    this.SetupCenterOfMass();
    this.EnableCarOnBikeCollider();
    this.EnableCarOnWorldColliders();
    this.carMainColliderScript.ActuateHpCollider();

    Debuger.Log("todo: car audio");
    this.suspendUpdates = false;
    this.enabled = true;

    // The centre of mass is applied now and again at the end of the frame.
    this.StartCoroutine(this.SetupCenterOfMassNextFrame());

    // Subscribes only when the current mission is an EndlessMission. RRDeactuateCar unsubscribes
    // under the same test.
    if (GameMode.Current.CurrentMission is EndlessMission)
    {
      Manager<SceneManager>.Instance.roadManager.onRecenterEvent += this.OnRecenter;
    }

    this.IsCarRRActuated = true;
  }

  /// <summary>
  /// Zeroes motor torque and stops every coroutine on this component, including reset and
  /// centre-of-mass coroutines. Then it disables the component and suspends updates.
  /// </summary>
  public void ShutdownCarMovement()
  {
    for (int i = 0; i < this.allWheelColliders.Length; ++i)
    {
      WheelCollider collider = this.allWheelColliders[i];
      collider.motorTorque = 0;
    }
    this.AIController.RRDeactuateCarAI();

    this.StopAllCoroutines();

    Debuger.Log("todo: car enigne audio");
    this.enabled = false;
    this.suspendUpdates = true;
  }

  /// <summary>
  /// Movement is shut down first, then health and the main HP collider are deactuated.
  /// </summary>
  public void RRDeactuateCar()
  {
    this.ShutdownCarMovement();

    this.healthTracker.DeactuateHealthTracker();
    this.carMainColliderScript.DeactuateHpCollider();

    if (GameMode.Current.CurrentMission is EndlessMission)
    {
      Manager<SceneManager>.Instance.roadManager.onRecenterEvent -= this.OnRecenter;
    }

    this.IsCarRRActuated = false;
  }


  #endregion

  #region Properties

  /// <summary>
  /// Looked up lazily. Unity's null check also makes it fetch the component again if the cached one
  /// was destroyed.
  /// </summary>
  public Rigidbody CarRigidbody
  {
    get
    {
      if (this.cachedRigidbody == null)
      {
        this.cachedRigidbody = this.GetComponent<Rigidbody>();
      }
      return this.cachedRigidbody;
    }
  }

  public Transform Transform
  {
    get
    {
      if (this.cachedTransform == null)
      {
        this.cachedTransform = this.transform;
      }
      return this.cachedTransform;
    }
  }

  #endregion

  #region Public Runtime Interface

  /// <summary>
  /// Stays null when carAIPrefab is unassigned.
  /// </summary>
  public RRCarAIController AIController
  {
    get;
    private set;
  }

  public bool IsInViewOfCamera
  {
    get;
    private set;
  }

  public bool IsCloseToPlayer
  {
    get;
    private set;
  }

  /// <summary>
  /// Finds materials whose name equals ColorChangingMaterial's name and swaps in a shared copy
  /// tinted with one random colour. The copy is taken from the static cache or created there.
  /// </summary>
  public void SetCarToRandomColor()
  {
    if (this.ColorChangingMaterial == null)
    {
      Debug.LogWarning("Car " + this.name + " is missing a reference to the Color Changing Material.", this.gameObject);
      return;
    }

    Color randomColor = this.CarMainColors.Random();

    for (int i = 0; i < this.allVehicleMeshes.Length; ++i)
    {
      MeshRenderer mesh = this.allVehicleMeshes[i];
      if (mesh != null)
      {
        // Tracks whether this renderer needs its material array written back.
        bool materialHasChanged = false;
        Material[] materials = mesh.sharedMaterials;
        if (materials == null)
        {
          Debuger.LogWarning(string.Format("Car '{0}' has a null material in MeshRenderer '{1}'", this.name, mesh.name));
        }
        else
        {
          for (int j = 0; j < materials.Length; ++j)
          {
            if (materials[j] == null)
            {
              Debuger.LogWarning(string.Format("Car '{0}' has a null material in MeshRenderer '{1}'", this.name, mesh.name));
            }
            else
            {
              Material material = materials[j];
              if (material.name == this.ColorChangingMaterial.name)
              {
                materialHasChanged = true;

                // The cache is looked up by material reference, while a match was found by name.
                if (!RRCar.colorChangeMaterialInstances.ContainsKey(material))
                {
                  RRCar.colorChangeMaterialInstances[material] = new Dictionary<Color, Material>(20);
                }
                Dictionary<Color, Material> colorToMaterialDict = RRCar.colorChangeMaterialInstances[material];
                if (!colorToMaterialDict.ContainsKey(randomColor))
                {
                  Material newMaterial = new Material(material);
                  // The copy's name gets the colour appended with two decimals, for example
                  // "(r1.00, g0.50, b0.00)".
                  newMaterial.name = string.Format("{0} (r{1:0.00}, g{2:0.00}, b{3:0.00})", material.name, randomColor.r, randomColor.g, randomColor.b);
                  newMaterial.color = randomColor;
                  colorToMaterialDict[randomColor] = newMaterial;
                }

                materials[j] = colorToMaterialDict[randomColor];
              }
            }
          }

          // Skip if materials have not changed
          if (materialHasChanged)
          {
            // The array is assigned back only when at least one slot was replaced.
            mesh.materials = materials;
          }
        }
      }
    }
  }

  #endregion

  public void ConfigureHeadlights()
  {
  }

  /// <summary>
  /// Does nothing when no headlights object is assigned.
  /// </summary>
  public void ToggleHeadLights(bool headLightsToggle)
  {
    if (this.headLights != null)
    {
      this.headLights.SetActive(headLightsToggle);
    }
  }

  /// <summary>
  /// Setup the WheelColliders with the appropriate settings
  /// </summary>
  public void SetupWheelColliders()
  {
    int colliderIterator = 0;
    for (int i = 0; i < this.frontWheels.Length; i++)
    {
      Transform wheelMesh = this.frontWheels[i];
      this.wheels[colliderIterator] = this.SetupWheel(wheelMesh, true, this.frontWheelColliders[colliderIterator]);
      colliderIterator++;
    }

    for (int i = 0; i < this.rearWheels.Length; i++)
    {
      Transform wheelMesh = this.rearWheels[i];
      this.wheels[colliderIterator] = this.SetupWheel(wheelMesh, false, this.allWheelColliders[colliderIterator]);
      colliderIterator++;
    }
  }

  public void PlayEngineAudio()
  {
    if (this.engineAudioSource != null && this.engineAudioSource.clip != null)
    {
      this.engineAudioSource.Play();
    }
  }

  /// <summary>
  /// Measures the squared distance to the current player's vehicle and caches its Bike. It then
  /// works out from the dot product which of the two is ahead.
  /// </summary>
  public void GetNearestPlayer()
  {
    this.nearestPlayerSqrDistance = float.MaxValue;
    this.nearestPlayerBikeScript = null;

    Vector3 ourTransformPosition = this.Transform.position;
    RRPlayer player = GameMode.Current.Player;
    Transform playerVehicleTransform = player.actor.VehicleTransform;

    float curSqrDistance = (playerVehicleTransform.position - ourTransformPosition).sqrMagnitude;
    if (this.nearestPlayerSqrDistance > curSqrDistance)
    {
      this.nearestPlayerSqrDistance = curSqrDistance;
      this.nearestPlayerBikeScript = playerVehicleTransform.GetComponent<Bike>();
    }

    if (this.nearestPlayerBikeScript != null)
    {
      // A positive dot means the bike is further along its own forward than the car, so the car is
      // behind. A dot of exactly 0 leaves isInFrontOfPlayer unchanged.
      float calculatedDotProductToBike = Vector3.Dot(this.nearestPlayerBikeScript.bikePosition - ourTransformPosition, this.nearestPlayerBikeScript.bikeTransformForward);
      if (calculatedDotProductToBike > 0f)
      {
        this.isInFrontOfPlayer = false;
      }
      else if (calculatedDotProductToBike < 0f)
      {
        this.isInFrontOfPlayer = true;
      }
    }
  }

  public void SetupLOD()
  {
    Debuger.Log("todo lod");
  }

  public int GetCurrentLODGRoup()
  {
    Debuger.Log("todo: lod");
    return 0;
  }

  #region Public or Private Runtime Interface

  /// <summary>
  /// Guards run in order: flipped, end of path, full slip on wheel 0, engine disabled. Each one
  /// zeroes every wheel's torque and returns before throttle is applied.
  /// </summary>
  private void ApplyForwardMotorTorque()
  {
    if (this.thisIsADebugCar)
    {
      // A debug car drives at full throttle until its forward speed passes 65.
      this.throttle = 1f;
      if (this.ForwardSpeed > 65f)
      {
        this.throttle = 0f;
      }
    }

    if (this.isCarFlipped)
    {
      for (int j = 0; j < this.allWheelColliders.Length; ++j)
      {
        WheelCollider collider = this.allWheelColliders[j];
        collider.motorTorque = 0f;
      }
      return;
    }

    if (this.carAtEndOfPath)
    {
      this.handbrake = false;
      for (int j = 0; j < this.allWheelColliders.Length; ++j)
      {
        WheelCollider collider = this.allWheelColliders[j];
        collider.motorTorque = 0f;
      }
      return;
    }

    // An exact forward slip of 1 on the first wheel cuts drive to all wheels.
    if (this.wheelSlip[0] == 1)
    {
      for (int j = 0; j < this.allWheelColliders.Length; ++j)
      {
        WheelCollider collider = this.allWheelColliders[j];
        collider.motorTorque = 0f;
      }
      return;
    }

    if (this.engineTemporarilyDisabled)
    {
      for (int j = 0; j < this.allWheelColliders.Length; ++j)
      {
        WheelCollider collider = this.allWheelColliders[j];
        collider.motorTorque = 0f;
      }
      return;
    }

    //now let's add torque to or wheels based off of whether our car is alive or not
    if (this.healthTracker.isAlive) //if we're alive let's apply a normal amount of torque
    {
      this.motorTorqueTurnedOffOnDeadCar = false;
      // Every wheel collider is driven, not only the rear wheels. With 6500 torque and 0.5
      // throttle, each wheel gets 3250.
      this.currentMotorTorque = this.MaxMotorTorque * this.throttle;

      for (int j = 0; j < this.allWheelColliders.Length; ++j)
      {
        WheelCollider collider = this.allWheelColliders[j];
        collider.motorTorque = this.currentMotorTorque;
      }
    }
    else if (!this.motorTorqueTurnedOffOnDeadCar)//if not let's call it once
    {
      this.motorTorqueTurnedOffOnDeadCar = true;
      for (int j = 0; j < this.allWheelColliders.Length; ++j)
      {
        WheelCollider collider = this.allWheelColliders[j];
        collider.motorTorque = 0f;
      }
    }
  }

  /// <summary>
  /// Does nothing for a dead car. Full brake sets torque 0.3 on traffic cars. The normal brake
  /// above 20 units/s releases wheel torque and decelerates traffic cars with a force instead.
  /// Advanced cars use brakeForceForAdvCars.
  /// </summary>
  private void ApplyBrakeTorque()
  {
    if (this.healthTracker.isAlive)
    {
      if (this.fullBrake)
      {
        if (!this.isAnAdvancedCar)
        {
          for (int i = 0; i < this.allWheelColliders.Length; i++)
          {
            WheelCollider wheelCollider = this.allWheelColliders[i];
            wheelCollider.brakeTorque = 0.3f;
          }
        }
      }
      else if (this.applyNormalBrakeThisFixedUpdate || this.handbrake)
      {
        // A traffic car at 20 or below that asks for a brake matches neither branch, so its brake
        // torque stays as it was.
        if (this.ForwardSpeed > 20f && !this.isAnAdvancedCar)
        {
          for (int i = 0; i < this.allWheelColliders.Length; i++)
          {
            WheelCollider wheelCollider = this.allWheelColliders[i];
            wheelCollider.brakeTorque = 0f;
          }

          float mass = this.CarRigidbody.mass;
          // Mass / 50 is used as an acceleration, so a 1500 kg car slows by 30 units/s², applied
          // along its local -z.
          float forceNeeded = mass / this.brakeForceDivisor;
          Vector3 input = new Vector3(0f, 0f, -forceNeeded);
          this.CarRigidbody.AddRelativeForce(input, ForceMode.Acceleration);
        }
        else if (this.isAnAdvancedCar)
        {
          for (int i = 0; i < this.allWheelColliders.Length; i++)
          {
            WheelCollider wheelCollider = this.allWheelColliders[i];
            wheelCollider.brakeTorque = this.brakeForceForAdvCars;
          }
        }
      }
      else
      {
        for (int i = 0; i < this.allWheelColliders.Length; i++)
        {
          WheelCollider wheelCollider = this.allWheelColliders[i];
          wheelCollider.brakeTorque = 0f;
        }
      }
    }
  }

  /// <summary>
  /// Runs only on alternate calls. Steering is applied as yaw torque scaled by the speed curve, not
  /// through the wheel colliders.
  /// </summary>
  private void UpdateSteering()
  {
    this.updateSteeringEveryOtherFixedUpdateBoolCheck = !this.updateSteeringEveryOtherFixedUpdateBoolCheck;
    if (!this.updateSteeringEveryOtherFixedUpdateBoolCheck)
    {
      return;
    }

    if (this.AIController.isThisACarRainVehicle)
    {
      return;
    }

    float forwardSpeedToUseForSteeringCurve = this.ForwardSpeed;
    if (!this.isAnAdvancedCar)
    {
      // Below 20, speed is clamped at 0 and scaled by 0.0125, so 10 gives 0.125 and negative
      // speeds give 0. At 20 and above, the curve input jumps to 1.
      if (this.ForwardSpeed < 20f)
      {
        forwardSpeedToUseForSteeringCurve = Mathf.Clamp(forwardSpeedToUseForSteeringCurve, 0f, 80f);
        forwardSpeedToUseForSteeringCurve *= 0.0125f;
      }
      else
      {
        forwardSpeedToUseForSteeringCurve = 1f;
      }
    }
    else
    {
      forwardSpeedToUseForSteeringCurve = 1f;
    }

    if (this.AIController.areWeDrivingOnPath)
    {
      if (!this.isAnAdvancedCar)
      {
        // Doubles the sideways part of the unit direction to the path target. A target 30 degrees
        // to the right gives 0.5 × 2 = 1.0, which is clamped to 0.7 and then scaled by 0.9 to
        // 0.63.
        float steer = this.Transform.InverseTransformDirection(this.AIController.targetPositionForDriveOnPath - this.Transform.position ).normalized.x * 2f;
        steer = Mathf.Clamp(steer, -0.7f, 0.7f);

        // Small corrections are damped harder. An input of 0.08 becomes 0.04.
        if (Mathf.Abs(steer) < 0.1f)
        {
          steer *= 0.5f;
        }
        else
        {
          steer *= 0.9f;
        }
        this.steer = steer;
      }

      // Both branches compute the same yaw: steer × multiplier × curve value.
      float finalSteer = this.steer * this.steeringMultiplier;
      Vector3 relativeTorque = Vector3.up * this.carSteerCurve.Evaluate(forwardSpeedToUseForSteeringCurve) * finalSteer;
      this.CarRigidbody.AddRelativeTorque(relativeTorque, ForceMode.Acceleration);
    }
    else
    {
      Vector3 relativeTorque = Vector3.up * this.steer * this.carSteerCurve.Evaluate(forwardSpeedToUseForSteeringCurve) * this.steeringMultiplier;
      this.CarRigidbody.AddRelativeTorque(relativeTorque, ForceMode.Acceleration);
    }
  }

  /// <summary>
  /// Pulls an advanced AI car toward the player's bike as an extra acceleration gathered into the
  /// step's total. It requires at least 30 speed, being within 60 units, a different allegiance and
  /// the bike's nitro being off.
  /// </summary>
  private void ApplyEnhancedRubberbanding()
  {
    if (this.AIController.forwardSpeed < 30f)
    {
      return;
    }

    this.GetNearestPlayer();
    if (this.nearestPlayerSqrDistance > 60f * 60f)
    {
      return;
    }

    RRAdvancedCarAIController advAIController = this.AIController as RRAdvancedCarAIController;
    // Reached only from FixedUpdate after the controller was found to be an
    // RRAdvancedCarAIController.
    if (advAIController.myAllegiance == this.nearestPlayerBikeScript.AssociatedActor.allegiance)
    {
      return;
    }

    float hyperAggressiveMultiplier = 1f;
    if (advAIController.areWeHyperAggressive)
    {
      hyperAggressiveMultiplier = 1.25f;
    }

    Bike bikeToChase = this.nearestPlayerBikeScript;
    bool calculateIsInFrontOfPlayer = this.isInFrontOfPlayer;
    float calculateNearestPlayerSqrDistance = this.nearestPlayerSqrDistance;

    if (bikeToChase != null)
    {
      if (advAIController.myAllegiance == bikeToChase.AssociatedActor.allegiance)
      {
        return;
      }

      if (bikeToChase.IsNitroOn)
      {
        return;
      }

      Vector3 forceToApply = Vector3.zero;
      float zSpeed = this.Transform.InverseTransformDirection(this.thisCarVelocity).z;
      Vector3 zForward = this.Transform.forward;

      //car behind bike----------------------------------------------------------------
      if (!calculateIsInFrontOfPlayer)
      {
        // A car behind the bike is pushed along the bike's forward with strength 26, or 32.5 when
        // hyper-aggressive. A hyper-aggressive car farther than 35 units gets 46 instead.
        forceToApply = bikeToChase.bikeTransformForward * this.blackHoleAttractionMultiplier * hyperAggressiveMultiplier * 1.3f;
        if (calculateNearestPlayerSqrDistance > 35f * 35f && advAIController.areWeHyperAggressive)
        {
          forceToApply = bikeToChase.bikeTransformForward * this.blackHoleAttractionMultiplier * 2.3f;
        }

        // If the car outruns the bike by more than 5% within 25 units, a braking term is
        // subtracted. For example, at 10 units away, speeds 40 and 35 give a difference of 5, cut
        // by 0.2 to 1.0, and 7 × 1.0 is subtracted along the car's forward.
        if (zSpeed > bikeToChase.ForwardSpeed * 1.05f)
        {
          if (calculateNearestPlayerSqrDistance < 7f * 7f)
          {
            float zSpeedDiff = zSpeed - bikeToChase.ForwardSpeed;
            if (zSpeedDiff > 2f)
            {
              zSpeedDiff *= 0.4f;
            }
            forceToApply -= zForward * 10f * zSpeedDiff;
          }
          else if (calculateNearestPlayerSqrDistance < 12f * 12f)
          {
            float zSpeedDiff = zSpeed - bikeToChase.ForwardSpeed;
            if (zSpeedDiff > 2f)
            {
              zSpeedDiff *= 0.2f;
            }
            forceToApply -= zForward * 7f * zSpeedDiff;
          }
          else if (calculateNearestPlayerSqrDistance < 25f * 25f)
          {
            float zSpeedDiff = zSpeed - bikeToChase.ForwardSpeed;
            if (zSpeedDiff > 8f)
            {
              zSpeedDiff *= 0.13f;
            }
            forceToApply -= zForward * 3f * zSpeedDiff;
          }
        }
      }

      //bike behind car-----------------------------------------------------------------------
      else
      {
        // A car ahead of the bike is pulled back along the bike's forward, toward the bike, with
        // strength 20 or 25.
        forceToApply = -bikeToChase.bikeTransformForward * this.blackHoleAttractionMultiplier * hyperAggressiveMultiplier;
        if (calculateNearestPlayerSqrDistance > 35f * 35f && advAIController.areWeHyperAggressive)
        {
          forceToApply = -bikeToChase.bikeTransformForward * this.blackHoleAttractionMultiplier * 2.3f;
        }

        // When the car is between 30 and 97% of the bike's speed, it gets a forward boost that is
        // larger the closer it is.
        if (zSpeed > 30f && zSpeed < bikeToChase.ForwardSpeed * 0.97f)
        {
          if (calculateNearestPlayerSqrDistance < 7f * 7f)
          {
            float zSpeedDiff = bikeToChase.ForwardSpeed - zSpeed;
            if (zSpeedDiff > 2f)
            {
              zSpeedDiff *= 0.4f;
            }
            forceToApply += zForward * 14f * zSpeedDiff;
          }
          else if (calculateNearestPlayerSqrDistance < 12f * 12f)
          {
            float zSpeedDiff = bikeToChase.ForwardSpeed - zSpeed;
            if (zSpeedDiff > 5f)
            {
              zSpeedDiff *= 0.2f;
            }
            forceToApply += zForward * 5f * zSpeedDiff;
          }
          else if (calculateNearestPlayerSqrDistance < 25f * 25f)
          {
            float zSpeedDiff = bikeToChase.ForwardSpeed - zSpeed;
            if (zSpeedDiff > 8f)
            {
              zSpeedDiff *= 0.13f;
            }
            forceToApply += zForward * 3f * zSpeedDiff;
          }
        }
      }
      // The vertical part is removed so the pull stays horizontal.
      forceToApply.y = 0f;
      this.totalForcesToApplyThisFixedUpdate += forceToApply;
      Debug.DrawRay(this.Transform.position, forceToApply.normalized * 5f, Color.red);
    }
  }

  /// <summary>
  /// Restores driving flags, brakes, colliders and friction. Unless the car is in car-rain or crazy
  /// mode, it zeroes motion now, then sets half of max speed forward two physics steps later and
  /// keeps spin zeroed for 60 steps.
  /// </summary>
  public void ResetVehicleToStartingConditions(bool isCarRainOrCrazyMode = false)
  {
    this.limitMaxYVelocity = true;
    this.carAtEndOfPath = false;

    this.engineTemporarilyDisabled = false;
    this.currentEngineDisableTime = 0f;

    this.steer = 0f;
    this.handbrake = false;

    for (int i = 0; i < this.allWheelColliders.Length; i++)
    {
      WheelCollider wheel = this.allWheelColliders[i];
      wheel.brakeTorque = 0f;
    }
    this.fullBrake = false;

    this.AIController.RRActuateCarAI();
    this.EnableCarOnWorldColliders();

    for (int i = 0; i < this.allWheelColliders.Length; ++i)
    {
      WheelCollider collider = this.allWheelColliders[i];
      // Wheel colliders are switched back on only here; EnableCarOnWorldColliders does not
      // re-enable them.
      collider.enabled = true;
      collider.motorTorque = 0f;
    }

    if (this.horizontalFrictionPermanentlyReduced)
    {
      for (int i = 0; i < this.allWheelColliders.Length; i++)
      {
        // Friction is restored only if it was reduced, from the value saved at initialization.
        this.allWheelColliders[i].sidewaysFriction = this.initialHorizontalWheelFriction;
      }
    }
    this.horizontalFrictionPermanentlyReduced = false;

    if (!isCarRainOrCrazyMode)
    {
      this.CarRigidbody.velocity = Vector3.zero;
      this.CarRigidbody.angularVelocity = Vector3.zero;
      this.StartCoroutine(this.ResetVelocityandAngularVelocityNextFrame());
      this.StartCoroutine(this.ZeroOutAngularVelocityDuringReEnable());
    }

    this.SetInitialLODValues();
  }

  private void GetInitialLODValues()
  {
    Debug.Log("todo: lod");
  }


  private void SetInitialLODValues()
  {
    Debuger.Log("todo: lod");
  }

  /// <summary>
  /// Resets the health trackers and returns each damage part to its saved parent and local pose
  /// before hiding its damage mesh.
  /// </summary>
  public void RepairVehicle()
  {
    this.healthTracker.SimpleCarRemovedFromTrack();

    for (int i = 0; i < this.carPartHealthTrackers.Length; i++)
    {
      this.carPartHealthTrackers[i].StopAllCoroutines();
      this.carPartHealthTrackers[i].ResetHealthScript();
    }

    for (int i = 0; i < this.damageMeshes.Count; i++)
    {
      DamagePartState state = this.damageMeshes[i];

      state.script.transform.parent = state.initialParent;
      state.script.transform.localPosition = state.initialPosition;
      state.script.transform.localRotation = state.initialRotation;

      state.script.DisableThisDamageMesh();
    }
  }

  private IEnumerator ZeroOutAngularVelocityDuringReEnable()
  {
    // At Unity's default 0.02 s physics step, 60 steps is about 1.2 seconds of zeroed spin.
    for (int i = 0; i != 60; ++i)
    {
      yield return new WaitForFixedUpdate();

      this.CarRigidbody.angularVelocity = Vector3.zero;
    }
    yield break;
  }

  private IEnumerator ResetVelocityandAngularVelocityNextFrame()
  {
    yield return new WaitForFixedUpdate();
    yield return new WaitForFixedUpdate();

    // The second wait places this after the zeroing done at reset, so the car restarts at half of
    // maxPossibleSpeed along its forward.
    this.CarRigidbody.velocity = this.CarRigidbody.transform.forward * this.AIController.maxPossibleSpeed * 0.5f;
    this.CarRigidbody.angularVelocity = Vector3.zero;
    yield break;
  }

  /// <summary>
  /// This is called by the car's triggerZones. It let's the car know when an actor is near, so that the car can
  /// relax its rubberbanding force and actuate its car-bike collider.
  /// </summary>
  public void ModifyNumberOfNearbyActors(int actorNumberChange, Transform actorTransform)
  {
    this.nearbyActorTriggerZones += actorNumberChange;

    //if an actor is added to our pool
    if (actorNumberChange == 1)
    {
      this.nearbyActorsTransforms.Add(actorTransform);
      if (RRCar.ActorsAreNearby_Event != null)
      {
        RRCar.ActorsAreNearby_Event(this, this.nearbyActorsTransforms);
      }
    }
    else if (actorNumberChange == -1)
    {
      this.nearbyActorsTransforms.Remove(actorTransform);
    }
  }

  private void EnableCarOnBikeCollider()
  {
    // Applies only to traffic cars. The centre of mass is re-applied after the collider changes.
    if (!this.isAnAdvancedCar && !this.carOnBikeCollider.enabled)
    {
      this.carOnBikeCollider.enabled = true;
      this.SetupCenterOfMass();
    }
  }

  public void DisableCarOnBikeCollider()
  {
    if (!this.isAnAdvancedCar && this.carOnBikeCollider.enabled)
    {
      this.carOnBikeCollider.enabled = false;
      this.SetupCenterOfMass();
    }
  }

  private void EnableCarOnWorldColliders()
  {
    // The whole set is enabled only when element 0 is off.
    if (!this.carOnWorldColliders[0].enabled)
    {
      for (int i = 0; i < this.carOnWorldColliders.Length; i++)
      {
        this.carOnWorldColliders[i].enabled = true;
      }

      this.SetupCenterOfMass();
    }
  }

  public void DisableCarOnWorldColliders()
  {
    if (this.carOnWorldColliders[0].enabled)
    {
      for (int i = 0; i < this.carOnWorldColliders.Length; i++)
      {
        this.carOnWorldColliders[i].enabled = false;
      }

      // Wheel colliders go off together with the world colliders.
      for (int i = 0; i < this.allWheelColliders.Length; i++)
      {
        WheelCollider collider = this.allWheelColliders[i];
        collider.enabled = false;
      }
    }
  }

  /// <summary>
  /// Calling this again restarts the 5-second window from the current time.
  /// </summary>
  public void TemporarilyReduceAngularDrag()
  {
    this.angularDragTemporarilyReduced = true;
    this.momentWhenAngularDragReduced = Time.time;
    this.CarRigidbody.angularDrag = this.initAngularDrag * RRCar.ReducedAngularDragMultiplier;
  }

  public void TemporarilyDisableEngine(float disableLength)
  {
    // An engine that is already disabled keeps its remaining time; a new call does not extend it.
    if (!this.engineTemporarilyDisabled)
    {
      //we're going to momentarily disable the engine while we adjust our angle
      this.engineTemporarilyDisabled = true;
      this.currentEngineDisableTime = disableLength;
      this.throttle = 0f;
      for (int i = 0; i < this.allWheelColliders.Length; i++)
      {
        WheelCollider wheel = this.allWheelColliders[i];
        wheel.motorTorque = 0f;
      }
    }
  }

  /// <summary>
  /// Called from Update, so it counts in frame time. A 0.5 s disable ends on the first frame after
  /// the remaining time reaches 0 or below.
  /// </summary>
  public void UpdateDisableTimers()
  {
    if (this.currentEngineDisableTime > 0f)
    {
      this.currentEngineDisableTime -= Time.deltaTime;
    }

    if (this.engineTemporarilyDisabled && this.currentEngineDisableTime <= 0f)
    {
      this.engineTemporarilyDisabled = false;
    }

    if (this.angularDragTemporarilyReduced && Time.time > this.momentWhenAngularDragReduced + RRCar.TimeToReduceAngularDragFor)
    {
      this.angularDragTemporarilyReduced = false;
      this.CarRigidbody.angularDrag = this.initAngularDrag;
    }
  }

  public void PermanentlyReduceSidewaysTireFriction()
  {
    this.horizontalFrictionPermanentlyReduced = true;
    // Copies wheel 0's curve, sets its stiffness to 1.25 and applies it to every wheel.
    // ResetVehicleToStartingConditions restores the saved curve.
    WheelFrictionCurve friction = this.allWheelColliders[0].sidewaysFriction;
    friction.stiffness = 1.25f;
    for (int i = 0; i < this.allWheelColliders.Length; i++)
    {
      this.allWheelColliders[i].sidewaysFriction = friction;
    }
  }

  public void DisableYVelocityLimitation()
  {
    this.limitMaxYVelocity = false;
  }

  /// <summary>
  /// Switches _EmissionColor on this object's own renderer between white × min and white × max
  /// every emissiveLightTimer seconds. The first switch uses the minimum.
  /// </summary>
  private void UpdateEmissives()
  {
    if (this.emissiveLightTimer == 0f)
    {
      return;
    }

    this.emissiveTimer += Time.deltaTime;
    if (this.emissiveTimer >= this.emissiveLightTimer)
    {
      this.emissiveTimer = 0f;
      // Renderer.materials gives this renderer its own material instances, so the blink does not
      // touch shared materials.
      Material[] materials = this.carMeshGameObject.GetComponent<Renderer>().materials;
      if (this.flipflop)
      {
        for (int i = 0; i < materials.Length; i++)
        {
          materials[i].SetColor("_EmissionColor", Color.white * this.emissiveLightMin);
        }
      }
      else
      {
        for (int i = 0; i < materials.Length; i++)
        {
          materials[i].SetColor("_EmissionColor", Color.white * this.emissiveLightMax);
        }
      }
      this.flipflop = !this.flipflop;
    }
  }

  public void enableClosePassZone()
  {
    if (this.closePassController != null)
    {
      this.closePassController.gameObject.SetActive(true);
    }
  }

  public void disableClosePassZone()
  {
    if (this.closePassController != null)
    {
      this.closePassController.gameObject.SetActive(false);
    }
  }
  
  /// <summary>
  /// The spawned AI object is parented to the car before RRInitializeCarAI runs. An advanced
  /// controller is then linked to this object's RRAdvancedCar.
  /// </summary>
  private void InstantiateAIPrefab()
  {
    if (this.carAIPrefab == null)
    {
      Debuger.LogWarning("The CarAIPrefab variable is unnassigned in the CarScript for car " + this.name);
      return;
    }

    GameObject aiContainer = Instantiate(this.carAIPrefab, this.transform.position, this.transform.rotation) as GameObject;
    this.AIController = aiContainer.GetComponent<RRCarAIController>();
    this.AIController.transform.parent = this.Transform;
    this.AIController.RRInitializeCarAI(this);

    RRAdvancedCarAIController advAIController = this.AIController as RRAdvancedCarAIController;
    if (advAIController != null)
    {
      RRAdvancedCar advCarScript = this.GetComponent<RRAdvancedCar>();
      if (advCarScript != null)
      {
        advAIController.SetRRAdvancedCarScript(advCarScript);
      }
      else
      {
        Debuger.LogWarning("You've assigned an AdvancedUnityCarAI prefab to a car that isn't setup to be an RRAdvancedCar");
      }

    }
  }

  /// <summary>
  /// Front wheels are flagged for steering and rear wheels for driving.
  /// </summary>
  Wheel2 SetupWheel(Transform wheelTransform, bool isFrontWheel, WheelCollider wCollider)
  {
    Wheel2 wheelInfo = new Wheel2();

    wheelInfo.collider = wCollider;
    wheelInfo.wheelGraphic = wheelTransform;

    if (isFrontWheel)
    {
      wheelInfo.steerWheel = true;
    }
    else
    {
      wheelInfo.driveWheel = true;
    }
    return wheelInfo;
  }

  /// <summary>
  /// Repeats the centre-of-mass setup once the current frame has finished.
  /// </summary>
  private IEnumerator SetupCenterOfMassNextFrame()
  {
    yield return new WaitForEndOfFrame();
    this.SetupCenterOfMass();
    yield break;
  }

  /// <summary>
  /// Traffic cars share the centre of mass and inertia values from AIData. Advanced cars use the
  /// local position of the centerOfMass transform.
  /// </summary>
  private void SetupCenterOfMass()
  {
    AIDataContainer aiData = Manager<Overseer>.Instance.AIData;

    if (!this.isAnAdvancedCar)
    {
      this.CarRigidbody.centerOfMass = aiData.TrafficCarCenterOfMass;
      this.CarRigidbody.inertiaTensor = aiData.TrafficCarInertiaTensor;
      this.CarRigidbody.inertiaTensorRotation = aiData.TrafficCarInertiaTensorRotation;
    }
    else
    {
      this.CarRigidbody.centerOfMass = this.centerOfMass.localPosition;
    }
  }

  /// <summary>
  /// Rotates every wheel mesh about its local x by speed × 50 × frame time. In the air, each wheel
  /// repeats the rotation stored on the previous visible frame.
  /// </summary>
  private void UpdateWheelGraphics()
  {
    if (!this.IsInViewOfCamera)
    {
      return;
    }

    Vector3 SpeedPer60Fps = Vector3.zero;
    bool v3IsCalculated = false;

    for (int i = 0; i < this.wheels.Length; i++)
    {
      Wheel2 wheel = this.wheels[i];
      if (!v3IsCalculated)
      {
        SpeedPer60Fps = Vector3.right * this.ForwardSpeed * this.spinModifier * Time.deltaTime;
        v3IsCalculated = true;
      }

      if (this.amITouchingTheGround)
      {
        wheel.wheelGraphic.Rotate(SpeedPer60Fps);
      }
      else
      {
        wheel.wheelGraphic.Rotate(this.lastWheelSpin);
      }
    }

    SpeedPer60Fps = Vector3.right * this.ForwardSpeed * this.spinModifier * Time.deltaTime;

    for (int i = 0; i < this.additionalWheels.Length; i++)
    {
      Transform wheel = this.additionalWheels[i];
      if (this.amITouchingTheGround)
      {
        wheel.Rotate(SpeedPer60Fps);
      }
      else
      {
        wheel.Rotate(this.lastWheelSpin);
      }
    }

    // Stored every time, even in the air, so airborne spin follows the speed from one frame
    // earlier.
    this.lastWheelSpin = SpeedPer60Fps;
  }

  float ConvertMilesPerHourToMetersPerSecond(float value)
  {
    // 1 mph is 0.44704 m/s, so 60 mph gives about 26.8 m/s.
    return value * 0.44704f;
  }

  float ConvertMetersPerSecondToMilesPerHour(float value)
  {
    // The inverse of the factor above: 26.8224 m/s gives 60 mph.
    return value * 2.2369363f;
  }

  /// <summary>
  /// Optionally deals 10 damage. If the car survives, it stops all motion and teleports to the
  /// respawn point. The AI recomputes its road nodes in either case.
  /// </summary>
  public void PutCarBackOnTrack(bool dealDamage)
  {
    if (dealDamage)
    {
      this.healthTracker.DamageDealtAttempt(10f, null, null, null, false, false);
    }

    if (this.healthTracker.isAlive)
    {
      this.CarRigidbody.velocity = Vector3.zero;
      this.CarRigidbody.angularVelocity = Vector3.zero;

      Quaternion rotation;
      this.transform.position = ChooseRespawnPosition(out rotation);
      this.transform.rotation = rotation;
    }
    
    this.AIController.DetermineRoadNodesInFrontAndBehindCar(true);
  }

  Vector3 ChooseRespawnPosition(out Quaternion rotation)
  {
    RoadNode[] nodes = Manager<SceneManager>.Instance.mainRoad.nodes;
    // Searches every main road node for the one closest to the car. Its direction gives the
    // facing; the position comes from the road position's previous node.
    int closestNodeIndex = RRUtility.FindClosestRoadNode(this.transform.position, nodes, 0, nodes.Length - 1);

    rotation = Quaternion.LookRotation(nodes[closestNodeIndex].direction);
    return this.roadPosition.PrevNodePosition;
  }

  /// <summary>
  /// Shifts the rigidbody by the same offset the endless road recentered by, then lets the AI find
  /// its road nodes again.
  /// </summary>
  void OnRecenter(Vector3 offset)
  {
    this.CarRigidbody.position -= offset;

    this.AIController.DetermineRoadNodesInFrontAndBehindCar(true);
  }

  #endregion



  #region Private Data Types

  /// <summary>
  /// One entry per wheel mesh, pairing the mesh with its collider. Only wheelGraphic is read by
  /// UpdateWheelGraphics.
  /// </summary>
  [Serializable]
  public class Wheel2
  {
    public WheelCollider collider;
    public Transform wheelGraphic;
    public bool driveWheel;
    public bool steerWheel;
  }

  /// <summary>
  /// A snapshot of a damage part's starting parent and local pose, taken in RRInitializeCar and
  /// read back by RepairVehicle.
  /// </summary>
  struct DamagePartState
  {
    public DamagedCarPart script;
    public Vector3 initialPosition;
    public Quaternion initialRotation;
    public Transform initialParent;

    public DamagePartState(DamagedCarPart script)
    {
      this.script = script;
      this.initialPosition = script.transform.localPosition;
      this.initialRotation = script.transform.localRotation;
      this.initialParent = script.transform.parent;
    }
  }

  #endregion
}
