using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SGF;

/// <summary>
/// The motorbike of an Actor. It sits with its Rigidbody on the root of the actor's unchanging
/// elements (the actor's VehicleTransform) and drives it each physics step: the rider's throttle,
/// brake, steering and nitro come from the ActorController (for AI riders, BikeScriptAI turns them
/// into wheel torques and steering torque first), and become the rigidbody's velocity and the
/// transform's pose. It also knocks its rider off (the bike model flies off as the crashed physics
/// model) and puts him back on the track.
/// </summary>
public class Bike : MonoBehaviour
{
	public enum WheelState
	{
		ON_GROUND,
		IN_AIR
	}

	#region Inspector

	[Header("Wheels")]
	[Tooltip("The front wheel. AI riders drive with it; its torque counts toward the bike's acceleration.")]
	public WheelCollider wheelColliderFront;
	[Tooltip("The rear wheel. Player riders drive with it; its torque counts toward the bike's acceleration.")]
	public WheelCollider wheelColliderRear;
	[Tooltip("The AI physics supplement that turns the AI's input into wheel torque and steering. Only used when the rider is not player-controlled.")]
	public BikeScriptAI bikeScriptAI;

	[Header("Driving")]
	[SerializeField]
	[Tooltip("Wheel torque at full throttle. A wheel torque of this much gives the full acceleration.")]
	private float maxMotorTorque = 3000f;
	[SerializeField]
	[Tooltip("Brake torque at a fully pulled brake. This much brake torque gives the full brake deceleration.")]
	private float maxBrakeTorque = 6000f;
	[SerializeField]
	[Tooltip("How much forward speed the bike gains per second at full throttle.")]
	private float accelerationAtFullThrottle = 25f;
	[SerializeField]
	[Tooltip("How much forward speed the bike loses per second with the brakes fully pulled.")]
	private float brakeDeceleration = 45f;
	[SerializeField]
	[Tooltip("How much forward speed the bike loses per second with no throttle, and while above its top speed.")]
	private float coastDeceleration = 3f;
	[SerializeField]
	[Tooltip("The highest forward speed the engine can push the bike to without nitro.")]
	private float topSpeed = 80f;
	[SerializeField]
	[Tooltip("The highest speed the bike can reverse at.")]
	private float reverseTopSpeed = 10f;
	[SerializeField]
	[Tooltip("How fast the bike turns, in degrees per second, at full steering.")]
	private float steeringDegreesPerSecond = 80f;
	[SerializeField]
	[Tooltip("Below this forward speed the steering is weaker; a stopped bike cannot turn.")]
	private float speedForFullSteering = 10f;
	[SerializeField]
	[Tooltip("The share of the bike's sideways speed that is kept each physics step while on the ground (tyre grip).")]
	[Range(0f, 1f)]
	private float lateralGrip = 0.85f;

	[Header("Nitro")]
	[SerializeField]
	[Tooltip("Nitro raises the top speed by this factor.")]
	private float nitroTopSpeedMultiplier = 1.35f;
	[SerializeField]
	[Tooltip("Nitro raises the acceleration by this factor.")]
	private float nitroAccelerationMultiplier = 2f;
	[SerializeField]
	[Tooltip("How much nitro is burnt per second while boosting.")]
	private float nitroConsumptionPerSecond = 20f;

	[Header("Air")]
	[SerializeField]
	[Tooltip("The wheels count as on the ground while the bike is at most this high above the road under it.")]
	private float groundContactHeight = 1.5f;
	[SerializeField]
	[Tooltip("Once both wheels have been off the ground this long, the bike counts as in the air for a while.")]
	private float timeInAirBeforeInAirForAwhile = 0.5f;

	[Header("Kicks")]
	[SerializeField]
	[Tooltip("How long the bike leans toward the side its rider kicks.")]
	private float kickLeanDuration = 0.35f;
	[SerializeField]
	[Tooltip("How far, in degrees, the bike model leans during a kick.")]
	private float kickLeanAngle = 15f;
	[SerializeField]
	[Tooltip("The sideways speed the bike drifts toward the kicked side during a kick.")]
	private float kickLeanSideSpeed = 4f;
	[SerializeField]
	[Tooltip("The sideways speed a kick gives a rider who is pushed far.")]
	private float kickPushSpeed = 12f;
	[SerializeField]
	[Tooltip("How long a kicked rider can neither attack nor deflect.")]
	private float kickStunDuration = 0.5f;

	[Header("Falling Off")]
	[SerializeField]
	[Tooltip("How long a knocked off rider stays off before he is put back on the track (if still alive).")]
	private float knockedOffRespawnDelay = 3f;
	[SerializeField]
	[Tooltip("How fast the riderless bike body slows down, per second.")]
	private float knockedOffDeceleration = 30f;
	[SerializeField]
	[Tooltip("The upward speed the crashed bike gets when the rider is beaten off it.")]
	private float beatDownCrashUpSpeed = 3f;
	[SerializeField]
	[Tooltip("The upward speed the crashed bike gets when the rider is slammed off it.")]
	private float headSlamCrashUpSpeed = 6f;
	[SerializeField]
	[Tooltip("The speed an explosion gives the crashed bike, away from the blast.")]
	private float explosionCrashSpeed = 15f;
	[SerializeField]
	[Tooltip("The delay before the ragdoll's colliders come on, so it doesn't hit the bike at the moment of the crash.")]
	private float ragdollColliderDelay = 0.1f;
	[SerializeField]
	[Tooltip("A rider put back on the track starts at least this fast.")]
	private float minimumRespawnSpeed = 20f;
	[SerializeField]
	[Tooltip("A rider put back on the track is placed this high above the road.")]
	private float respawnHeightAboveRoad = 1f;

	[Header("Camera")]
	[SerializeField]
	[Tooltip("The bike counts as in view while in front of the player's camera and at most this far from it.")]
	private float inViewDistance = 300f;

	#endregion

	#region Runtime State

	/// <summary>
	/// The bike's velocity in its own axes, refreshed at the start of each physics step. The AI
	/// supplement writes it back to the rigidbody after applying its drag.
	/// </summary>
	[System.NonSerialized]
	public Vector3 localVelocity;
	[System.NonSerialized]
	public bool aiPhysicsOverride;
	[System.NonSerialized]
	public float nearestPlayerOrAllySqrDistance = float.MaxValue;
	[System.NonSerialized]
	public bool isWithin200UnitsOfPlayerOrAlly;
	/// <summary>
	/// 0 means the bike has never been kicked.
	/// </summary>
	[System.NonSerialized]
	public float momentWhenKickedLast;
	[System.NonSerialized]
	public List<Transform> bikeTransformsWeAreCurrentlyCollidingWith = new List<Transform>();

	private Rigidbody cachedRigidbody;
	private Transform bikeModelParent;
	private Vector3 bikeModelLocalPosition;
	private Quaternion bikeModelLocalRotation = Quaternion.identity;
	private float timeInAir;
	private float kickLeanEndTime;
	private float kickLeanDirection;

	#endregion

	#region Properties

	public Actor AssociatedActor { get; private set; }
	public BikeAttributes rrBikeAttributes { get; private set; }
	/// <summary>
	/// The bike model's own rigidbody: kinematic while ridden, it flies off when the rider is
	/// knocked off.
	/// </summary>
	public Rigidbody crashedBikePhysicsModel { get; private set; }
	public AIBikeController RRAIBikeController { get { return AssociatedActor != null ? AssociatedActor.RRAIBikeController : null; } }

	public Rigidbody BikeRigidbody
	{
		get
		{
			if (cachedRigidbody == null) { cachedRigidbody = GetComponent<Rigidbody>(); }
			return cachedRigidbody;
		}
	}

	public float ForwardSpeed { get { return transform.InverseTransformDirection(BikeRigidbody.velocity).z; } }
	public float bikeSpeed { get { return BikeRigidbody.velocity.magnitude; } }
	public Vector3 bikePosition { get { return transform.position; } }
	public Vector3 bikeTransformForward { get { return transform.forward; } }
	public Vector3 bikeTransformRight { get { return transform.right; } }

	public bool IsKnockedOffBike { get; private set; }
	public bool PuttingThisRiderBackOnThePath { get; private set; }
	public bool IsNitroOn { get; private set; }
	public bool InAirForAwhile { get; private set; }
	public WheelState FrontWheelState { get; private set; }
	public WheelState RearWheelState { get; private set; }
	public bool isInViewOfCamera { get; private set; }

	#endregion

	#region Initialization

	private void Awake()
	{
		// Stays disabled until ActuateBike.
		enabled &= IsBikeActuated;
	}

	public bool IsBikeInitialized { get; private set; }

	public bool InitializeBike(Actor actor)
	{
		if (IsBikeInitialized) { return true; }
		if (BikeRigidbody == null)
		{
			Debuger.LogError(string.Format("Asset-Bike '{0}' has no rigidbody.", name));
			return false;
		}

		AssociatedActor = actor;
		IsKnockedOffBike = false;
		momentWhenKickedLast = 0f;
		IsBikeInitialized = true;
		return true;
	}

	/// <summary>
	/// Takes the instantiated bike model; it must already sit where it is ridden, since that pose is
	/// where it goes back to when the rider is put back on the bike.
	/// </summary>
	public void SetupBikePrefabInstance(BikeAttributes bikeModel)
	{
		rrBikeAttributes = bikeModel;
		bikeModelParent = bikeModel.transform.parent;
		bikeModelLocalPosition = bikeModel.transform.localPosition;
		bikeModelLocalRotation = bikeModel.transform.localRotation;
	}

	public void SetupBikeCrashedPhysicsModel()
	{
		if (rrBikeAttributes == null)
		{
			Debuger.LogError("Init-SetupBikePrefabInstance must run before SetupBikeCrashedPhysicsModel.");
			return;
		}

		crashedBikePhysicsModel = rrBikeAttributes.GetComponent<Rigidbody>();
		if (crashedBikePhysicsModel == null) { crashedBikePhysicsModel = rrBikeAttributes.gameObject.AddComponent<Rigidbody>(); }
		crashedBikePhysicsModel.isKinematic = true;
		crashedBikePhysicsModel.velocity = Vector3.zero;
	}

	public bool TeardownBike()
	{
		if (!IsBikeInitialized) { return true; }

		if (IsBikeActuated) { DeactuateBike(); }
		if (IsKnockedOffBike) { ReattachBikeModel(); }
		IsKnockedOffBike = false;
		bikeTransformsWeAreCurrentlyCollidingWith.Clear();
		AssociatedActor = null;

		IsBikeInitialized = false;
		return true;
	}

	#endregion

	#region Actuation

	public bool IsBikeActuated { get; private set; }

	public bool ActuateBike()
	{
		if (IsBikeActuated) { return true; }
		if (!IsBikeInitialized)
		{
			Debuger.LogError(string.Format("Init-Bike '{0}' cannot actuate before it is initialized.", name));
			return false;
		}

		timeInAir = 0f;
		InAirForAwhile = false;
		IsNitroOn = false;
		kickLeanEndTime = 0f;
		enabled = true;
		IsBikeActuated = true;
		return true;
	}

	public bool DeactuateBike()
	{
		if (!IsBikeActuated) { return true; }

		StopAllCoroutines();
		SetWheelTorques(0f, 0f, 0f);
		IsNitroOn = false;
		enabled = false;
		IsBikeActuated = false;
		return true;
	}

	#endregion

	#region Driving

	private void Update()
	{
		UpdateIsInViewOfCamera();
	}

	private void FixedUpdate()
	{
		if (!IsBikeActuated || AssociatedActor == null) { return; }
		float deltaTime = Time.fixedDeltaTime;
		if (deltaTime <= 0f) { return; }

		Rigidbody bikeRigidbody = BikeRigidbody;
		localVelocity = transform.InverseTransformDirection(bikeRigidbody.velocity);
		UpdateWheelStates(deltaTime);

		if (IsKnockedOffBike)
		{
			// Riderless, the body rolls to a stop in a straight line.
			SetWheelTorques(0f, 0f, 0f);
			IsNitroOn = false;
			localVelocity = Vector3.MoveTowards(localVelocity, Vector3.zero, knockedOffDeceleration * deltaTime);
			bikeRigidbody.angularVelocity = Vector3.zero;
			MoveBike(deltaTime);
			return;
		}

		ActorController controller = AssociatedActor.RRActorController;
		bool canDrive = controller.AllowInput && AssociatedActor.RRHealthTracker != null && AssociatedActor.RRHealthTracker.isAlive &&
			AssociatedActor.currentCapabilityState != Actor.CapabilityState.STUNNED_CANT_ATTACK_NOR_DEFLECT_NOR_DRIVE;

		UpdateNitro(controller, canDrive, deltaTime);

		if (!canDrive)
		{
			SetWheelTorques(0f, 0f, 0f);
			bikeRigidbody.angularVelocity = Vector3.zero;
		}
		else if (aiPhysicsOverride && bikeScriptAI != null)
		{
			// The AI supplement sets the wheel torques from the AI's gas and brakes, adds its steering
			// torque and drags the sideways speed; its result is read back here.
			bikeScriptAI.GetNearestPlayerOrally();
			bikeScriptAI.BikeBehaviorAISupplement();
			localVelocity = transform.InverseTransformDirection(bikeRigidbody.velocity);
		}
		else
		{
			ApplyRiderInput(controller);
		}

		ApplyWheelTorquesToSpeed(deltaTime);
		ApplyKickLean();
		MoveBike(deltaTime);
	}

	/// <summary>
	/// A player rider drives with the rear wheel: the throttle is the larger of Gas and Vertical, the
	/// brake pull the larger of Brake and Reverse (or a backward Vertical), which reverses once the bike
	/// is nearly stopped. Steering turns the bike about its up axis.
	/// </summary>
	private void ApplyRiderInput(ActorController controller)
	{
		float throttle = Mathf.Clamp01(Mathf.Max(controller.Gas, controller.Vertical));
		float brake = Mathf.Clamp01(Mathf.Max(controller.Brake, Mathf.Max(controller.Reverse, -controller.Vertical)));
		if (IsNitroOn) { throttle = nitroAccelerationMultiplier; }

		float rearTorque = throttle * maxMotorTorque;
		float brakeTorque = 0f;
		if (brake > 0f && throttle <= 0f)
		{
			if (localVelocity.z > 1f) { brakeTorque = brake * maxBrakeTorque; }
			else { rearTorque = -Mathf.Clamp01(Mathf.Max(controller.Reverse, -controller.Vertical)) * maxMotorTorque; }
		}
		SetWheelTorques(0f, rearTorque, brakeTorque);

		float steering = Mathf.Clamp(controller.Horizontal, -1f, 1f);
		float steeringStrength = Mathf.Clamp01(Mathf.Abs(localVelocity.z) / speedForFullSteering);
		// Reversing turns the other way round, as on a real bike.
		float yawRate = steering * steeringDegreesPerSecond * Mathf.Deg2Rad * steeringStrength * Mathf.Sign(localVelocity.z == 0f ? 1f : localVelocity.z);
		BikeRigidbody.angularVelocity = transform.up * yawRate;
	}

	/// <summary>
	/// Turns the wheels' torques into forward speed. Wheels off the ground give no grip. The engine
	/// never pushes the bike past its top speed; extra speed from elsewhere bleeds off.
	/// </summary>
	private void ApplyWheelTorquesToSpeed(float deltaTime)
	{
		bool hasGrip = FrontWheelState == WheelState.ON_GROUND || RearWheelState == WheelState.ON_GROUND;
		float forward = localVelocity.z;
		float drive = hasGrip ? (wheelColliderFront.motorTorque + wheelColliderRear.motorTorque) / maxMotorTorque : 0f;
		float brake = hasGrip ? Mathf.Max(wheelColliderFront.brakeTorque, wheelColliderRear.brakeTorque) / maxBrakeTorque : 0f;
		float maxForwardSpeed = topSpeed * (IsNitroOn ? nitroTopSpeedMultiplier : 1f);

		if (drive > 0f && forward < maxForwardSpeed)
		{
			forward = Mathf.Min(forward + drive * accelerationAtFullThrottle * deltaTime, maxForwardSpeed);
		}
		else if (drive < 0f)
		{
			// Negative torque brakes a moving bike and then reverses it.
			forward = Mathf.Max(forward + drive * brakeDeceleration * deltaTime, -reverseTopSpeed);
		}
		else if (drive == 0f && hasGrip)
		{
			forward = Mathf.MoveTowards(forward, 0f, coastDeceleration * deltaTime);
		}

		if (brake > 0f) { forward = Mathf.MoveTowards(forward, 0f, brake * brakeDeceleration * deltaTime); }
		if (forward > maxForwardSpeed) { forward = Mathf.Max(maxForwardSpeed, forward - coastDeceleration * deltaTime); }

		localVelocity.z = forward;
		if (hasGrip) { localVelocity.x *= lateralGrip; }
	}

	/// <summary>
	/// The stand-in physics moves nothing by itself, so the bike turns by its yaw rate, takes its
	/// velocity along its new heading and moves by it.
	/// </summary>
	private void MoveBike(float deltaTime)
	{
		Rigidbody bikeRigidbody = BikeRigidbody;
		if ((bikeRigidbody.constraints & RigidbodyConstraints.FreezeRotationY) == 0)
		{
			float yawRate = transform.InverseTransformDirection(bikeRigidbody.angularVelocity).y;
			if (yawRate != 0f)
			{
				transform.rotation = Quaternion.AngleAxis(yawRate * Mathf.Rad2Deg * deltaTime, transform.up) * transform.rotation;
			}
		}

		bikeRigidbody.velocity = transform.TransformDirection(localVelocity);
		bikeRigidbody.position = bikeRigidbody.position + bikeRigidbody.velocity * deltaTime;
	}

	private void SetWheelTorques(float frontMotorTorque, float rearMotorTorque, float brakeTorque)
	{
		if (wheelColliderFront != null)
		{
			wheelColliderFront.motorTorque = frontMotorTorque;
			wheelColliderFront.brakeTorque = brakeTorque;
		}
		if (wheelColliderRear != null)
		{
			wheelColliderRear.motorTorque = rearMotorTorque;
			wheelColliderRear.brakeTorque = brakeTorque;
		}
	}

	/// <summary>
	/// Nitro burns from the actor's nitro tank while NitroDown is held; infinite-nitro riders and the
	/// debug switch burn nothing.
	/// </summary>
	private void UpdateNitro(ActorController controller, bool canDrive, float deltaTime)
	{
		ActorStats stats = AssociatedActor.actorStats;
		RRPlayer player = AssociatedActor.AssociatedPlayer;
		bool infiniteNitro = RRDebug.InfiniteNitro ||
			(player != null && player.riderPrefab != null && player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.INFINITE_NITRO_AND_JUMP);

		IsNitroOn = canDrive && controller.NitroDown && (infiniteNitro || stats.CurrentNitro > 0f);
		if (!IsNitroOn || infiniteNitro) { return; }

		stats.CurrentNitro = Mathf.Max(0f, stats.CurrentNitro - nitroConsumptionPerSecond * deltaTime);
		if (player != null && player.rrHUD != null) { player.rrHUD.UpdateNitroDisplay(true); }
	}

	/// <summary>
	/// A wheel is on the ground when the physics reports a ground hit for it, or when the bike is
	/// within reach of the road under it (the road is the ground here). Before the actor has a road
	/// position, the bike counts as grounded.
	/// </summary>
	private void UpdateWheelStates(float deltaTime)
	{
		bool nearRoad = true;
		if (AssociatedActor.RRRoadPosition != null && AssociatedActor.RRRoadPosition.RoadNodes.Count > 1)
		{
			nearRoad = bikePosition.y - AssociatedActor.RRRoadPosition.ProjectedPosition.y <= groundContactHeight;
		}

		WheelHit hit;
		FrontWheelState = (nearRoad || (wheelColliderFront != null && wheelColliderFront.GetGroundHit(out hit))) ? WheelState.ON_GROUND : WheelState.IN_AIR;
		RearWheelState = (nearRoad || (wheelColliderRear != null && wheelColliderRear.GetGroundHit(out hit))) ? WheelState.ON_GROUND : WheelState.IN_AIR;

		if (FrontWheelState == WheelState.IN_AIR && RearWheelState == WheelState.IN_AIR) { timeInAir += deltaTime; }
		else { timeInAir = 0f; }
		InAirForAwhile = timeInAir > timeInAirBeforeInAirForAwhile;
	}

	private void UpdateIsInViewOfCamera()
	{
		RRPlayer player = GameMode.Current != null ? GameMode.Current.Player : null;
		RRCamera playerCamera = player != null ? player.rrCamera : null;
		if (playerCamera == null)
		{
			isInViewOfCamera = false;
			return;
		}

		Vector3 fromCamera = playerCamera.transform.InverseTransformPoint(bikePosition);
		isInViewOfCamera = fromCamera.z > 0f && fromCamera.sqrMagnitude < inViewDistance * inViewDistance;
	}

	#endregion

	#region Kicks

	/// <summary>
	/// The bike sways toward the side its rider kicks, so the kick reaches the bike beside it.
	/// </summary>
	public void StartNewKickAttackBikeLean(MeleeCombatScript.AttackSide kickSide)
	{
		if (kickSide == MeleeCombatScript.AttackSide.RIGHT) { kickLeanDirection = 1f; }
		else if (kickSide == MeleeCombatScript.AttackSide.LEFT) { kickLeanDirection = -1f; }
		else { kickLeanDirection = 0f; }
		kickLeanEndTime = Time.time + kickLeanDuration;
	}

	private void ApplyKickLean()
	{
		bool leaning = Time.time < kickLeanEndTime && kickLeanDirection != 0f;
		if (leaning)
		{
			localVelocity.x = Mathf.MoveTowards(localVelocity.x, kickLeanDirection * kickLeanSideSpeed, kickLeanSideSpeed);
		}
		if (rrBikeAttributes != null && !IsKnockedOffBike)
		{
			rrBikeAttributes.transform.localRotation = leaning ? bikeModelLocalRotation * Quaternion.Euler(0f, 0f, -kickLeanDirection * kickLeanAngle) : bikeModelLocalRotation;
		}
	}

	/// <summary>
	/// A kick pushes the bike along the kick's direction, as far as the rider's kick vulnerability
	/// allows, and briefly stuns the rider.
	/// </summary>
	public void WeWereKicked(Vector3 kickDirection, MeleeCombatScript.AttackSide kickSide)
	{
		momentWhenKickedLast = Time.time;
		if (AssociatedActor == null || IsKnockedOffBike) { return; }

		float push = 0f;
		switch (AssociatedActor.actorStats.kickVulnerability)
		{
			case ActorStats.KickVulnerability.PUSHED_FAR:
				push = kickPushSpeed;
				break;
			case ActorStats.KickVulnerability.BARELY_PUSHED:
				push = kickPushSpeed * 0.25f;
				break;
		}
		if (AssociatedActor.actorAISettings != null && AssociatedActor.actorAISettings.CannotBePushed) { push = 0f; }
		if (push > 0f) { BikeRigidbody.velocity += kickDirection.normalized * push; }

		AssociatedActor.IsGettingKicked = true;
		AssociatedActor.StunRiderAttackAndDeflectAbility(kickStunDuration);
	}

	#endregion

	#region Falling Off

	// Each of these knocks the rider off as soon as it starts (the caller's StartCoroutine runs it
	// to its first yield); the wait before the rider is put back runs on the bike itself, so it
	// survives the caller being stopped or despawned.

	public IEnumerator FallOffBikeFromBeatDown()
	{
		KnockRiderOffBike(Vector3.up * beatDownCrashUpSpeed);
		yield break;
	}

	public IEnumerator FallOffBikeFromHeadSlam()
	{
		KnockRiderOffBike(Vector3.up * headSlamCrashUpSpeed);
		yield break;
	}

	public IEnumerator FallOffBikeFromGettingShot(Vector3 shooterPosition, float shotForce)
	{
		Vector3 awayFromShooter = bikePosition - shooterPosition;
		awayFromShooter.y = 0f;
		KnockRiderOffBike(awayFromShooter.normalized * shotForce);
		yield break;
	}

	public IEnumerator FallOffBikeFromExplosion(Vector3 explosionPosition)
	{
		Vector3 awayFromBlast = (bikePosition - explosionPosition).normalized + Vector3.up;
		KnockRiderOffBike(awayFromBlast.normalized * explosionCrashSpeed);
		yield break;
	}

	public void FallOffBikeFromReceivingTooMuchDamage()
	{
		KnockRiderOffBike(Vector3.up * beatDownCrashUpSpeed);
	}

	/// <summary>
	/// The rider leaves the bike: the bike model flies off as the crashed physics model with the
	/// bike's velocity plus the hit's, the rider goes limp if a ragdoll is available, and after a
	/// while a rider still alive is put back on the track.
	/// </summary>
	private void KnockRiderOffBike(Vector3 crashedBikeVelocityChange)
	{
		if (IsKnockedOffBike || !IsBikeActuated || AssociatedActor == null) { return; }

		IsKnockedOffBike = true;
		IsNitroOn = false;
		SetWheelTorques(0f, 0f, 0f);
		AssociatedActor.UnchangingElements.myGeneralCombatScript.CancelCurrentCombatAction();

		if (crashedBikePhysicsModel != null)
		{
			rrBikeAttributes.transform.SetParent(null, true);
			crashedBikePhysicsModel.isKinematic = false;
			crashedBikePhysicsModel.velocity = BikeRigidbody.velocity + crashedBikeVelocityChange;
			crashedBikePhysicsModel.angularVelocity = BikeRigidbody.angularVelocity;
		}

		if (Manager<Overseer>.Instance != null && Manager<Overseer>.Instance.GeneralData != null && Manager<Overseer>.Instance.GeneralData.RagdollPrefab != null)
		{
			RagdollController ragdoll = AssociatedActor.GetRagdoll(true);
			if (ragdoll != null) { ragdoll.ToggleRagdoll(true, ragdollColliderDelay); }
		}

		StartCoroutine(RespawnAfterKnockedOff());
	}

	private IEnumerator RespawnAfterKnockedOff()
	{
		yield return new WaitForSeconds(knockedOffRespawnDelay);
		// Putting the rider back costs him his crash HP.
		AttemptRespawnAfterKnockedOffBike(true);
	}

	/// <summary>
	/// Puts a knocked off rider who is still alive back on the track. Returns whether he is riding
	/// again.
	/// </summary>
	public bool AttemptRespawnAfterKnockedOffBike(bool dealCrashDamage)
	{
		if (!IsKnockedOffBike) { return true; }
		if (AssociatedActor == null || AssociatedActor.RRHealthTracker == null || !AssociatedActor.RRHealthTracker.isAlive) { return false; }

		PutThisBikerBackOnTheTrack(dealCrashDamage);
		return !IsKnockedOffBike;
	}

	/// <summary>
	/// Puts the bike back on the main road at the node closest to it, facing along the road.
	/// </summary>
	public void PutThisBikerBackOnTheTrack(bool dealCrashDamage)
	{
		Vector3 position;
		Quaternion rotation;
		if (!FindRoadPose(bikePosition, out position, out rotation))
		{
			position = bikePosition;
			rotation = transform.rotation;
		}
		PutBack(dealCrashDamage, position, rotation);
	}

	/// <summary>
	/// Puts the bike back at the given point, facing along the road there.
	/// </summary>
	public void PutThisBikerBackOnTheTrack(bool dealCrashDamage, Vector3 respawnPosition)
	{
		Vector3 roadPosition;
		Quaternion rotation;
		if (!FindRoadPose(respawnPosition, out roadPosition, out rotation)) { rotation = transform.rotation; }
		PutBack(dealCrashDamage, respawnPosition, rotation);
	}

	private void PutBack(bool dealCrashDamage, Vector3 position, Quaternion rotation)
	{
		if (AssociatedActor == null) { return; }
		PuttingThisRiderBackOnThePath = true;

		if (dealCrashDamage)
		{
			ActorHealthTracker actorHealth = AssociatedActor.RRHealthTracker as ActorHealthTracker;
			if (actorHealth != null) { actorHealth.RemoveBikeCrashedHP(); }
		}

		// A rider the crash damage killed stays where he fell.
		if (AssociatedActor.RRHealthTracker != null && !AssociatedActor.RRHealthTracker.isAlive)
		{
			PuttingThisRiderBackOnThePath = false;
			return;
		}

		float speed = Mathf.Max(Mathf.Abs(ForwardSpeed), minimumRespawnSpeed);
		if (IsKnockedOffBike) { RemountRider(); }

		Rigidbody bikeRigidbody = BikeRigidbody;
		transform.position = position + Vector3.up * respawnHeightAboveRoad;
		transform.rotation = rotation;
		bikeRigidbody.velocity = transform.forward * speed;
		bikeRigidbody.angularVelocity = Vector3.zero;
		bikeRigidbody.constraints = RigidbodyConstraints.None;
		localVelocity = new Vector3(0f, 0f, speed);
		timeInAir = 0f;
		InAirForAwhile = false;

		if (RRAIBikeController != null && AssociatedActor.RRRoadPosition != null)
		{
			RRAIBikeController.DetermineRoadNodesInFrontAndBehindActor(AIBikeController.SearchRadius.All);
		}
		AssociatedActor.MoveAndPlayRespawnSmoke(transform.position, transform.rotation);

		PuttingThisRiderBackOnThePath = false;
	}

	private void RemountRider()
	{
		StopAllCoroutines();
		IsKnockedOffBike = false;

		RagdollController ragdoll = AssociatedActor.GetRagdoll(false);
		if (ragdoll != null) { ragdoll.ToggleRagdoll(false); }
		AssociatedActor.ReleaseRagdoll();

		ReattachBikeModel();
		if (AssociatedActor.currentCapabilityState == Actor.CapabilityState.STUNNED_CANT_ATTACK_NOR_DEFLECT_NOR_DRIVE)
		{
			AssociatedActor.currentCapabilityState = Actor.CapabilityState.NORMAL;
		}
	}

	private void ReattachBikeModel()
	{
		if (rrBikeAttributes == null) { return; }

		if (crashedBikePhysicsModel != null)
		{
			crashedBikePhysicsModel.isKinematic = true;
			crashedBikePhysicsModel.velocity = Vector3.zero;
			crashedBikePhysicsModel.angularVelocity = Vector3.zero;
		}
		rrBikeAttributes.transform.SetParent(bikeModelParent);
		rrBikeAttributes.transform.localPosition = bikeModelLocalPosition;
		rrBikeAttributes.transform.localRotation = bikeModelLocalRotation;
	}

	/// <summary>
	/// The main road's node closest to the point, and the pose facing along the road there.
	/// </summary>
	private bool FindRoadPose(Vector3 point, out Vector3 position, out Quaternion rotation)
	{
		position = point;
		rotation = Quaternion.identity;

		SceneManager sceneManager = Manager<SceneManager>.Instance;
		RoadNode[] nodes = sceneManager != null && sceneManager.mainRoad != null ? sceneManager.mainRoad.nodes : null;
		if (nodes == null || nodes.Length == 0) { return false; }

		int closestNodeIndex = RRUtility.FindClosestRoadNode(point, nodes, 0, nodes.Length - 1);
		position = nodes[closestNodeIndex].position;
		Vector3 roadDirection = nodes[closestNodeIndex].direction;
		rotation = roadDirection != Vector3.zero ? Quaternion.LookRotation(roadDirection) : transform.rotation;
		return true;
	}

	#endregion

	#region Collisions

	private void OnCollisionEnter(Collision collision)
	{
		Bike otherBike = collision.gameObject != null ? collision.gameObject.GetComponent<Bike>() : null;
		if (otherBike == null || otherBike == this) { return; }
		if (!bikeTransformsWeAreCurrentlyCollidingWith.Contains(otherBike.transform)) { bikeTransformsWeAreCurrentlyCollidingWith.Add(otherBike.transform); }
	}

	private void OnCollisionExit(Collision collision)
	{
		Bike otherBike = collision.gameObject != null ? collision.gameObject.GetComponent<Bike>() : null;
		if (otherBike == null) { return; }
		bikeTransformsWeAreCurrentlyCollidingWith.Remove(otherBike.transform);
	}

	#endregion
}
