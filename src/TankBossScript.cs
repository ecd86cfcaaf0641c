/*
 * Drives a tank boss mounted on an AI car, alternating between a sweeping gun attack and missile
 * volleys aimed at the player. ActuateTankBoss records the player as target and picks a first
 * ability, and Update then runs the current state's behaviour each frame. Each weapon starts up
 * lazily once its cooldown flag allows. When the gun sweep finishes or the last scheduled missile
 * launches, RandomChangeCurrentState draws the next ability from weighted chances and starts delay
 * coroutines that gate the next start-up. DeactuateTankBoss disables the component and stops its
 * coroutines.
 */
using UnityEngine;
using System.Collections;

public class TankBossScript : MonoBehaviour
{
#region Nested
	public enum TankBossState{None, Gun, Missile}
	public enum GunMode{None, Left, Right, Double}
	public enum GunStartSide{None, Left, Right}
#endregion Nested
#region Fields
	[HideInInspector]
	public RRAdvancedCar associatedAdvancdCar;
	private RRAdvancedCarAIController advancedCarAIController;
	
	public float minTimeBetweenStateChange;
	
	[Header("Gun Reference")]
	public Transform gunObject;
	public GameObject leftMuzzleFlash;
	public GameObject rightMuzzleFlash;
	public Transform leftGunTip;
	public Transform rightGunTip;
	
	[Header("Gun Common Setting")]
	public float gunRayTraceDistance = 100f;
	public LayerMask shootableLayers;
	public TAGSubstance gunBulletRayTraceSubstanceTag;
	public GameObject bulletPrefab;
	public float rayTraceBulletDamage;
	public float minTimeBetweenShots = 0.1f;
	
	private bool isTanKGunWeaponStartedUp;
	private Actor currentTarget;
	private Transform currentTargetTransform;
	private int numberOfTimesAttackedByPlayer;
	/// <summary>
	/// Sideways offsets from the player's point on the road that the gun sweep moves between, set
	/// by StartupTankBossGunWeapon.
	/// </summary>
	private float shootRange_To;
	private float shootRange_From;
	private float shootRangeMultipiler_From;
	private float shootRangeMultipiler_To;
	
	/// <summary>
	/// Cleared for a while by FireGunDelay after an ability change. While it is false, the gun
	/// weapon cannot start up.
	/// </summary>
	private bool canFireGun;
	private GunStartSide currentGunStartSide;
	private GunMode currentGunMode;
	
	/// <summary>
	/// Starts far in the past so the first shot after start-up is not held back by
	/// minTimeBetweenShots.
	/// </summary>
	[Header("Double Gun Shoot State")]
	private float momentOfMostRecentProjectileFire = -10000f;
	
	public float ExplosionDamage;
	public GameObject missileIndicatorPrefab_ForTankBoss;
	public TankBossMissile missilePrefab_ForTankBoss;
	
	public Transform missileWeaponTip_01;
	
	private float momentOfLastLaunch;
	private bool isTankMissileWeaponStartedUp;
	private Vector3 vectorToTarget_Double;
	/// <summary>
	/// Sweep progress from 0 to 1 between shootRange_From and shootRange_To.
	/// </summary>
	private float interpolation;
	private float rotateSpeed;
	private bool canLaunchMissile;



	public float gunAimingSpeed = 0.1f;
	public float gunRoatetSpeed = 4f;
	
	public float minTimeBetweenLaunch = 0.1f;
	/// <summary>
	/// Missiles still to schedule in the current volley. StartupTankMissileWeapon resets it to 4
	/// whatever the inspector value.
	/// </summary>
	public int missileCount = 4;
	/// <summary>
	/// Launches already scheduled whose delay has not yet elapsed. The volley ends only when this
	/// and missileCount are both zero.
	/// </summary>
	private int pendingMissileLaunches;
	
	public AbilityData[] abilitys;
	private AbilityData currentAbility;
	public TankBossState currentTankBossState;
	public 	float[] DEBUG_AbilityChance;
	public 	float DEBUG_Random;
	public 	AbilityData DEBUG_CurrentAbility;
#endregion Fields

#region Properties
	public bool IsTankBossActuated
	{
		get;private set;
	}
#endregion Properties

#region Methods
#region Public
	public void ActuateTankBoss(RRAdvancedCar advancedCar)
	{
		// Repeated calls are ignored until DeactuateTankBoss clears the flag.
		if(IsTankBossActuated)
		{
			return;
		}
		
		IsTankBossActuated = true;
		
		this.enabled = true;
		
		currentTargetTransform = GameMode.Current.Player.actor.VehicleTransform;
		currentTarget = GameMode.Current.Player.actor;
		
		associatedAdvancdCar = advancedCar;
		advancedCarAIController = associatedAdvancdCar.thisCar.AIController as RRAdvancedCarAIController;
		
		// Starting from None makes a first Missile pick switch the AI controller to missile mode
		// and use the 2 s delay.
		currentTankBossState = TankBossState.None;
		
		canFireGun = true;
		canLaunchMissile = true;
		
		RandomChangeCurrentState();
	}
	
	public void DeactuateTankBoss()
	{
		if(!IsTankBossActuated)
		{
			return;
		}
		
		IsTankBossActuated = false;
		
		this.enabled = false;
		
		// This also stops pending missile launches and delay timers, so their volley is dropped.
		StopAllCoroutines();
		TeardownTankMissile();
	}
#endregion Public

#region Unity Event Functions
	void Awake()
	{
		// Keeps the component off from load until ActuateTankBoss enables it, unless it is already
		// actuated.
		this.enabled &= IsTankBossActuated;
	}
	
	void Update ()
	{
		// While gameplay is inactive, the player is knocked off the bike or the boss car is dead,
		// the sweep and missile scheduling pause, but already started coroutines keep running.
		if(!Overseer.IsGameplayModeActive || currentTarget.RRBike.IsKnockedOffBike || !associatedAdvancdCar.RRHealthTracker.isAlive)
		{
			return;
		}
		
		if(currentTankBossState == TankBossState.Gun)
		{
			currentTarget.AssociatedPlayer.rrCamera.tankBossZoomON = true;
		}
		else
		{
			// Outside the gun attack, the gun eases back toward the boss's own forward.
			currentTarget.AssociatedPlayer.rrCamera.tankBossZoomON = false;
			
			AdjustAimingTarget(transform.forward);
		}
		
		switch(currentTankBossState)
		{
		case TankBossState.None:
		break;
		
		case TankBossState.Gun:
		GunAIBehaviour_TankBossState(currentGunMode, currentGunStartSide);
		break;
		
		case TankBossState.Missile:
		MissileAIBehaviour_TankBossState();
		break;
		
		default:
		break;
		}
	}
#endregion Unity Event Functions

#region Gun Behaviours
	private void StartupTankBossGunWeapon(GunMode gunMode, GunStartSide gunStartSide)
	{
		if(!canFireGun)
		{
			return;
		}
		
		
		isTanKGunWeaponStartedUp = true;
		
		vectorToTarget_Double = gunObject.forward;
		
		if(gunMode == GunMode.Double)
		{
			leftGunTip.localEulerAngles = new Vector3(0f, -7f, 0f);
			rightGunTip.localEulerAngles = new Vector3(0f, 7f, 0f);
			
			shootRangeMultipiler_From = 1f;
			shootRangeMultipiler_To = 1f;
		
			// Double mode sweeps from just beyond the player's own offset toward the opposite road
			// edge. With the player right of the road at 4 from centre and road width 10, From is
			// 4 × 1 × 1.3 = 5.2 and To is 10 × 1 × -1 = -10.
			int multiplpier = (currentTarget.RRAIBikeController.toRightOfRoad)? 1 : -1;
		
			shootRange_To = Manager<SceneManager>.Instance.mainRoad.baseRoadWidth * shootRangeMultipiler_To * -multiplpier;
		
			shootRange_From = currentTarget.RRAIBikeController.distanceFromCenterOfRoad * multiplpier * 1.3f;
		}
		else
		{
			leftGunTip.localEulerAngles = new Vector3(0f, 0f, 0f);
			rightGunTip.localEulerAngles = new Vector3(0f, 0f, 0f);
			
			// Single-gun modes start on gunStartSide and cross to the other side, and the
			// multipliers set how far out each end lies. For Right mode starting Left with road
			// width 10, From is 10 × 0.8 = 8 and To is 10 × 1.5 × -1 = -15.
			if(gunMode == GunMode.Right)
			{
				if(gunStartSide == GunStartSide.Left)
				{
					shootRangeMultipiler_From = 0.8f;
					shootRangeMultipiler_To = 1.5f;
				}
				else if(gunStartSide == GunStartSide.Right)
				{
					shootRangeMultipiler_From = 1.5f;
					shootRangeMultipiler_To = 0.8f;
				}
			}
			else if(gunMode == GunMode.Left)
			{
				if(gunStartSide == GunStartSide.Left)
				{
					shootRangeMultipiler_From = 1.5f;
					shootRangeMultipiler_To = 0.8f;
				}
				else if(gunStartSide == GunStartSide.Right)
				{
					shootRangeMultipiler_From = 0.8f;
					shootRangeMultipiler_To = 1.5f;
				}
			}
			
			int sideMid = 1; //LEFT
			if(gunStartSide == GunStartSide.Right)
			{
				sideMid = -1;  //RIGHT
			}
			
			shootRange_To = Manager<SceneManager>.Instance.mainRoad.baseRoadWidth * shootRangeMultipiler_To * -sideMid;
			shootRange_From = Manager<SceneManager>.Instance.mainRoad.baseRoadWidth * shootRangeMultipiler_From * sideMid;
		}
		
		
		// Resetting to 0 puts the first aim exactly at shootRange_From.
		interpolation = 0f;
	}
	
	private void TeardownTankGun()
	{
		if(!isTanKGunWeaponStartedUp)
		{
			return;
		}
		
		isTanKGunWeaponStartedUp = false;
	}
	
	private void GunAIBehaviour_TankBossState(GunMode gunMode, GunStartSide gunStartSide = GunStartSide.None)
	{
		Mission currMission = GameMode.Current.CurrentMission;
		// Beyond 40 units, or with no current mission, the gun neither starts up nor fires.
		if(Vector3.SqrMagnitude(currentTargetTransform.position - gunObject.position) > 40f*40f || currMission == null)
		{
			return;
		}
		
		
		if(!isTanKGunWeaponStartedUp)
		{
			// Start-up fails while canFireGun is false, so this branch repeats every frame until
			// FireGunDelay finishes.
			StartupTankBossGunWeapon(gunMode, gunStartSide);
			return;
		}
		
		currentTarget.AssociatedPlayer.rrCamera.tankBossZoomON = true;
		
		RoadNode currNode = Manager<SceneManager>.Instance.mainRoad.nodes[currentTarget.RRRoadPosition.NextNodeIndex];
		
		// The sweep is centred on the player's nearest point on the segment between the previous
		// and next road nodes.
		Vector3 playerPos = Pathfinding.Mathfx.NearestPoint(currentTarget.RRRoadPosition.PrevNodePosition,
			currentTarget.RRRoadPosition.NextNodePosition, currentTarget.VehicleTransform.position);
				
					
		// Sideways axis of the road at the next node. The sweep offset from the Lerp below is
		// applied along it.
		Vector3 rightDir = Vector3.Cross(currNode.direction, -currNode.normal);
		
		float sideScaler = 0f;
		
		sideScaler = Mathf.Lerp(shootRange_From, shootRange_To, interpolation);
		
		Vector3 playerTargetPos = playerPos + rightDir * sideScaler + currNode.direction * 0f;
		
		Vector3 vectorToTarget = playerTargetPos - ((leftGunTip.position + rightGunTip.position) / 2f );
		
		AdjustAimingTarget(vectorToTarget);
		
		// With gunAimingSpeed 0.1, the sweep takes about 10 s to go from 0 to 1.
		interpolation += Time.deltaTime * gunAimingSpeed;
		interpolation = Mathf.Clamp01(interpolation);
		
		
		// A finished sweep picks the next ability, but the shot check below still runs in this
		// same frame.
		if(interpolation >= 1f)
		{
			TeardownTankGun();
			RandomChangeCurrentState();
		}
		
		//shoot the bullet
		if(Time.time > momentOfMostRecentProjectileFire + minTimeBetweenShots)
		{
			// Firing is time-gated: with minTimeBetweenShots 0.1, there is at most one shot per
			// frame and about ten per second.
			momentOfMostRecentProjectileFire = Time.time;
			
			ActuallyRayTraceGunHitTarget(gunMode);
			
			StartCoroutine(PlayMuzzleFlash(gunMode));
		}
	}
#endregion Gun Behaviours

#region Missile AI Behaviours
	private void StartupTankMissileWeapon()
	{
		if(!canLaunchMissile)
		{
			return;
		}
		
		isTankMissileWeaponStartedUp = true;
		
		missileCount = 4;
		pendingMissileLaunches = 0;
	}
	
	private void TeardownTankMissile()
	{
		if(!isTankMissileWeaponStartedUp)
		{
			return;
		}
		
		isTankMissileWeaponStartedUp = false;
	}
	
	private void MissileAIBehaviour_TankBossState()
	{
		if(!isTankMissileWeaponStartedUp)
		{
			StartupTankMissileWeapon();
			
			return;
		}
		
		// Missiles are only scheduled within 100 units of the target. The weapon stays started
		// while out of range.
		if(Vector3.SqrMagnitude(currentTargetTransform.position - gunObject.position) > 100*100)
		{
			return;
		}
		
		// missileCount drops when a launch is scheduled; the missile itself launches 0.6 s after
		// the indicator appears.
		if(missileCount > 0 && Time.time > momentOfLastLaunch + minTimeBetweenLaunch)
		{
			momentOfLastLaunch = Time.time;
			
			// Both prefabs are needed. Without them, nothing is scheduled and missileCount stays
			// unchanged.
			if(missileIndicatorPrefab_ForTankBoss != null && missilePrefab_ForTankBoss != null)
			{
				
				GameObject missileIndicator  = Manager<RRSpawnPool>.Instance.Spawn(missileIndicatorPrefab_ForTankBoss, true) as GameObject;
				// The indicator follows the current target, and its transform becomes the
				// missile's target in LaunchMissileDelay.
				missileIndicator.GetComponent<MissileiIndicatorController>().InitializeInidicator(currentTarget);
				missileIndicator.GetComponent<DestroyAfterTime>().enabled = false;
				
				missileCount--;
				pendingMissileLaunches++;
				StartCoroutine(LaunchMissileDelay(0.6f, missileIndicator.transform));
			}
		}	
	}
		
	private IEnumerator LaunchMissileDelay(float delay, Transform target)
	{
		yield return new WaitForSeconds(delay);
		
		// The missile spawns at the launcher tip facing its forward and is handed the car's
		// rigidbody.
		TankBossMissile currMissile = Manager<RRSpawnPool>.Instance.Spawn(missilePrefab_ForTankBoss, missileWeaponTip_01.transform.position,
																	Quaternion.LookRotation(missileWeaponTip_01.transform.forward), true) as TankBossMissile;
		currMissile.LaunchTankMissile(missileWeaponTip_01, target, this, associatedAdvancdCar.thisCar.CarRigidbody);
		
		// Once every scheduled missile has launched, the volley ends and the next attack is picked.
		pendingMissileLaunches--;
		
		if(missileCount == 0 && pendingMissileLaunches == 0)
		{
			TeardownTankMissile();
			RandomChangeCurrentState();
		}
	}
#endregion Missile AI Behaviours

	private void AdjustAimingTarget(Vector3 targetForward)
	{
		//calculatge the angles between the mainweaponTip and target rigidbody
		float angleBetweenVectors = Vector3.Angle(gunObject.forward, targetForward) * Mathf.Deg2Rad;
		
		//calculate the speed ratio
		float speedRatio = 1f;
		
		rotateSpeed = gunRoatetSpeed * Time.deltaTime;
		
		if(angleBetweenVectors > rotateSpeed)
		{
			speedRatio = rotateSpeed / angleBetweenVectors;			
		}
			
		//rotate the gun
		Quaternion upDownDestRot = Quaternion.LookRotation(targetForward);
		
		gunObject.rotation = Quaternion.Lerp(gunObject.rotation, upDownDestRot, speedRatio);
	}
	
	private void ActuallyRayTraceGunHitTarget(GunMode gunMode)
	{
		// Each enabled barrel does its own ray cast for damage, and spawns a visual bullet even
		// when the ray misses.
		if(gunMode == GunMode.Double || gunMode == GunMode.Left)
		{
			RaycastHit raycastHit = new RaycastHit();
			
			if(Physics.Raycast(leftGunTip.position, leftGunTip.forward, out raycastHit, gunRayTraceDistance, shootableLayers))
			{
				Manager<ImpactEffectsManager>.Instance.CreateImpactEffect(gunBulletRayTraceSubstanceTag, raycastHit.collider.GetComponent<TAGSubstance>(),
					transform, raycastHit.point, Quaternion.LookRotation(raycastHit.normal));
				
				DamageObjectThatProjectileHit(raycastHit.collider);
			}
			CreateBullet(leftGunTip, leftGunTip.forward);
		}
		
		if(gunMode == GunMode.Double || gunMode == GunMode.Right)
		{
			RaycastHit raycastHit = new RaycastHit();

			if (Physics.Raycast(rightGunTip.position, rightGunTip.forward, out raycastHit, gunRayTraceDistance, shootableLayers))
			{
				Manager<ImpactEffectsManager>.Instance.CreateImpactEffect(gunBulletRayTraceSubstanceTag, raycastHit.collider.GetComponent<TAGSubstance>(),
					transform, raycastHit.point, Quaternion.LookRotation(raycastHit.normal));
				
				DamageObjectThatProjectileHit(raycastHit.collider);
			}
			CreateBullet(rightGunTip, rightGunTip.forward);
		}
	}
	
	protected void DamageObjectThatProjectileHit(Collider colliderThatProjectileHit)
	{
		// Two separate paths can run for one hit. A collider with HPColliderScript is damaged
		// directly, and a hit on an actor element is also redirected to that actor's head
		// collider.
		HPColliderScript hpCollider = colliderThatProjectileHit.GetComponent<HPColliderScript>();
		
		if(hpCollider != null && hpCollider.RRHealthTracker != null)
		{
			AttemptToDamageTarget_ForGun(colliderThatProjectileHit);
		}
		
		ActorUnchangingElements actorElement = colliderThatProjectileHit.GetComponent<ActorUnchangingElements>();
		
		if(actorElement != null && actorElement.actor != null)
		{
			Collider targetColliderThatWehit = actorElement.actor.RRRiderAttributes.mainHeadCollider;
			Manager<ImpactEffectsManager>.Instance.CreateImpactEffect(gunBulletRayTraceSubstanceTag, targetColliderThatWehit.GetComponent<TAGSubstance>(),
					transform, targetColliderThatWehit.transform.position, Quaternion.LookRotation(targetColliderThatWehit.transform.forward));
			
			AttemptToDamageTarget_ForGun(targetColliderThatWehit);
		}
	}
	
	public void AttemptToDamageTarget_ForGun(Collider targetColliderThatWehit)
	{
		HealthTracker healthTrackerToDamge = targetColliderThatWehit.GetComponent<HPColliderScript>().RRHealthTracker;
		
		float amountOfDamageToDeal = CalculateDamageToDealToTarget_ForGun(targetColliderThatWehit, healthTrackerToDamge);
		
		// A null tracker still goes through the damage calculation but deals nothing.
		if(healthTrackerToDamge != null)
		{
			healthTrackerToDamge.DamageDealtAttempt(amountOfDamageToDeal, gameObject, targetColliderThatWehit, null, false, false);
		}
	}
	
	public void CreateBullet(Transform gunTip, Vector3 forwardDirection)
	{
		if(bulletPrefab)
		{	
			Vector3 prefabAngles = gunTip.rotation.eulerAngles;
			var newBullet = Manager<RRSpawnPool>.Instance.Spawn(bulletPrefab, true) as GameObject;
			newBullet.transform.position = gunTip.position;
			newBullet.transform.forward = forwardDirection;
			
			// Bullets start with the boss car's velocity.
			newBullet.GetComponent<SimpleBullet>().velocity = associatedAdvancdCar.thisCar.CarRigidbody.velocity;
		}
	}
	
	private float CalculateDamageToDealToTarget_ForGun(Collider targetColliderThatWeHit, HealthTracker targetHealth)
	{
		// Every multiplier except the resistance stays at 1. So damage is rayTraceBulletDamage
		// scaled by the player's resistance: 20 damage against combatDmgResistance 10 gives 20 ×
		// (1 − 0.3) = 14.
		float multiplierForLocationOnBike = 1;
		
		float globalMultiplierAdjustment = 1f;
		
		//bonus in this time is 3%;
		float bonusMultiplierAmountPerPoint = 0.03f;
		
		//Multiplier Stats from the Target
		float targetMinigunDamageResistance = 1;
		
		float statsBonusMultiplier = 1f;


		
		float totalMultipliers = multiplierForLocationOnBike * globalMultiplierAdjustment;
		if(targetHealth != null)
		{
			ActorHealthTracker asActorTargetHealth = targetHealth as ActorHealthTracker;
			
			// Only targets whose actor health tracker also carries PlayerHealthTracker get the
			// resistance reduction. Other targets take the full value.
			if (asActorTargetHealth != null && asActorTargetHealth.GetComponent<PlayerHealthTracker>())
			{
				targetMinigunDamageResistance = 1-(asActorTargetHealth.AssociatedActor.actorStats.combatDmgResistance * bonusMultiplierAmountPerPoint);
			}
		}
		//////calculate the damage mutlipers
		float amountOfDamageToDeal = rayTraceBulletDamage * totalMultipliers * targetMinigunDamageResistance * statsBonusMultiplier;
		
		return amountOfDamageToDeal;
	}

		
	private IEnumerator PlayMuzzleFlash(GunMode gunMode)
	{
		if(gunMode == GunMode.Double || gunMode == GunMode.Left)
		{
			leftMuzzleFlash.gameObject.SetActive(true);
		}
		
		if(gunMode == GunMode.Double || gunMode == GunMode.Right)
		{
			rightMuzzleFlash.gameObject.SetActive(true);
		}
		
		// Flashes stay on for half a second. With shots every 0.1 s, several of these coroutines
		// overlap on the same flash objects.
		yield return new WaitForSeconds(0.5f);
		
		if(gunMode == GunMode.Double || gunMode == GunMode.Left)
		{
			leftMuzzleFlash.gameObject.SetActive(false);
		}
		
		if(gunMode == GunMode.Double || gunMode == GunMode.Right)
		{
			rightMuzzleFlash.gameObject.SetActive(false);
		}
	}
	
	public void BossAttackedByPlayer()
	{
	}
	private void RandomChangeCurrentState()
	{
		// Integer overload, giving a whole number from 0 to 99.
		float randomNumber = Random.Range(0, 100);
		
		DEBUG_Random = randomNumber;
		
		float sum = 0;
		float continuousDecreasePerList = 0;
		DEBUG_AbilityChance = new float[abilitys.Length + 1];
		if(currentAbility != null)
		{
			// The previous ability's continuousDecrease is shared equally among the other
			// abilities, lowering the chance of repeating it.
			continuousDecreasePerList = currentAbility.continuousDecrease / (abilitys.Length - 1);
		}
		
		// Walks cumulative sums until one reaches the roll. Take weights 50, 30 and 20, with the
		// first ability current and continuousDecrease 10. They adjust to 40, 35 and 25, giving
		// sums of 40, 75 and 100, so a roll of 60 picks the second.
		for ( int i = 0; i < abilitys.Length; i++)
		{
			float toAdd = 0;
			if(abilitys[i] == currentAbility) //decrease the current ability and edistribute into the rest
			{
				toAdd = abilitys[i].chanceToPerform - abilitys[i].continuousDecrease;
			}
			else
			{
				toAdd = abilitys[i].chanceToPerform + continuousDecreasePerList;
			}
			
			sum += toAdd;
			// Slot 0 stays 0, so the array holds the lower and upper bound of each ability's band.
			DEBUG_AbilityChance[i+1] = sum;
			if(randomNumber <= sum)
			{
				currentAbility = abilitys[i];
				break;
			}
		}

		// If no sum reaches the roll, currentAbility keeps its previous value.
		DEBUG_CurrentAbility = currentAbility;
		
		switch(currentAbility.state)
		{
		case TankBossState.None:
		break;
		
		case TankBossState.Gun:
			// Coming from missiles, the gun waits 2 s and the AI controller switches to gun mode.
			// Otherwise it waits 1.5 s.
			if(currentTankBossState == TankBossState.Missile)
			{
				StartCoroutine(FireGunDelay(2f));
				
				advancedCarAIController.ChangeToGunMode();
			}
			else
			{
				StartCoroutine(FireGunDelay(1.5f));
			}
			
			currentTankBossState = currentAbility.state;
			
			currentGunMode = currentAbility.gunMode;
			
			currentGunStartSide = currentAbility.startSide;
		break;
		
		case TankBossState.Missile:
			// Entering missiles from the gun or from None switches the controller and waits 2 s. A
			// repeated missile ability waits 5 s.
			if(currentTankBossState == TankBossState.Gun || currentTankBossState == TankBossState.None)
			{
				advancedCarAIController.ChangeToMissileMode();
				
				StartCoroutine(LaunchMissileStateDelay(2f));	
			}
			else
			{
				StartCoroutine(LaunchMissileStateDelay(5));	
			}
			
			currentTankBossState = currentAbility.state;
		break;
		
		default:
		break;
		}
	}
	
	private IEnumerator FireGunDelay(float delay)
	{
		canFireGun = false;
		yield return new WaitForSeconds(delay);
		canFireGun = true;
	}
	
	private IEnumerator LaunchMissileStateDelay(float delay)
	{
		canLaunchMissile = false;
		yield return new WaitForSeconds(delay);
		canLaunchMissile = true;
	}
#endregion Methods

#region Nested Types
	[System.Serializable]
	public class AbilityData
	{
		public int id;
		public string name;		//Set equal to the name of the ability
		/// <summary>
		/// Chance taken from this ability right after it is used and spread over the others for the
		/// next draw.
		/// </summary>
		public float continuousDecrease;
		public float chanceToPerform;	//Weight for this specific ability
									//The higher the weight, the more chance to appear
		public TankBossState state; //State to set
		public GunMode gunMode; //Gun mode
		public GunStartSide startSide; //Gunstart side
	};
#endregion Nested Types
}
