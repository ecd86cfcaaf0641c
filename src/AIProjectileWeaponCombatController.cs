using UnityEngine;
using SGF;
using System.Collections;

// Controls the firing of a projectile weapon that AI puts in his hand
public class AIProjectileWeaponCombatController : AICombatControllerBase
{
	/// <summary>
	/// Seconds after spawn, and also after mission start, during which this rider will not fire.
	/// </summary>
	private const int howLongToStopEnemyFromFiring = 3;
	/// <summary>
	/// A burst lasts 2 seconds and is followed by a 0.7 second rest, so bursts start at most every
	/// 2.7 seconds.
	/// </summary>
	protected const float BurstDuration = 2f;
	protected const float TimeBetweenBursts = 0.7f;

	/// <summary>
	/// The focus time on a player scales with distance but never drops below 3 seconds.
	/// </summary>
	private const float MinTimeToFocusOnPlayerActorInOrderToHit = 3f;
	private const float MaxTimeToFocusOnPlayerActorInOrderToHit = 4f;

	[SerializeField]
	[Tooltip( "When our AI tries to get line of sight with his target, objects in these layers will block the line of sight" )]
	private LayerMask lineOfSightBlockingLayers;
	[Tooltip( "The layers that can be impacted by bullets when the AI takes a shot. This doesn't include layers on the riders themselves, which are shot in a more determined manner." )]
	[SerializeField]
	private LayerMask nonRiderShootableLayers;


	/// <summary>
	/// Compared against Random.Range(0, 1), so 0.05 means about one shot in twenty lands on a
	/// non-player target.
	/// </summary>
	[SerializeField]
	[Tooltip( "If the weapon's target is AI-controlled (such as an ally to the player), this actor's shots will only actually connect and deal damage this often.")]
	private float PercentChanceOfHittingAITargetOnAGivenShot = 0.05f;

	[Tooltip( "When these run out, our AI actor will drop his weapon.")]
	[SerializeField]
	private int StartingRounds = 10;

	protected bool usingAimingAnimationSys = false;
	protected float momentOfMostRecentProjectileFire = 0f;
	protected ProjectileWeaponBase myProjectileWeapon;
	protected RayTraceProjectileWeapon myRayTraceProjectileWeapon;
	protected AIProjectileTargetFinderZone projectileTargetFinderZone;
	protected float momentOfLastTargetCheck = 0f;
	protected float TimeBetweenAutoTargetChecks = 1f;
	private int remainingRounds;
	private Participant currentTarget;
	private Transform currentTargetTransform;
	private bool targetFoundToAimAt;
	private Vector3 LocalTargetOffset = new Vector3(0f, -0.1f, 0f);
	/// <summary>
	/// Starts at float.MinValue so the first call to RestingBetweenBursts opens a new burst at
	/// once.
	/// </summary>
	protected float momentOfStartOfMostRecentBurst = float.MinValue;
	private float momentOfLastFocusOnTargetTimerReset;
	private bool stopEnemyFromFiringRightAfterSpawning;
	private float timeOfSpawn;
	private RaycastHit lineOfSightForAdvancedCarResult;
	private float distanceFromPlayerTargetForMaxFocusingTime;
	private bool aimOnRiderLeftHemisphere;

	float BulletTracerLength = 300f;
	#region Unity Methods
	/// <summary>
	/// The spawn guard is checked first so that no target checks or aiming happen in the first
	/// seconds after spawning.
	/// </summary>
	void Update()
	{
		if(stopEnemyFromFiringRightAfterSpawning)
		{
			if(Time.time - timeOfSpawn < howLongToStopEnemyFromFiring)
			{
				return;
			}
			
			stopEnemyFromFiringRightAfterSpawning = false;
		}
		
		GunWielderAIBehavior();
	}
	void OnDisable()
	{
		// A full-auto loop keeps playing after the component is disabled unless it is stopped
		// here.
		if(myProjectileWeapon && myProjectileWeapon.fullAuto)
		{
			myProjectileWeapon.AutomaticLoopingFireSource.Stop();
		}
	}
	void OnEnable()
	{
		StopEnemyFromFiringRightAfterSpawning();
	}
	#endregion


	public override void StartupAIWeapon()
	{
		base.StartupAIWeapon();

		if(associatedActor.actorAISettings.InfiniteAmmo)
		{
			// With int.MaxValue rounds the weapon is never dropped in practice.
			remainingRounds = int.MaxValue;
		}
		else
		{
			remainingRounds = StartingRounds;
		}

		// Acquire the zone that allows us to check for targets
		projectileTargetFinderZone = associatedActor.UnchangingElements.myWeaponSelectScript.DetectZoneForAIProjectileWeapons;
		projectileTargetFinderZone.currentAIProjectileWeaponController = this;

		// Half the detect zone's depth is the distance at which focusing takes the full maximum
		// time.
		distanceFromPlayerTargetForMaxFocusingTime = projectileTargetFinderZone.GetComponent<BoxCollider>().bounds.size.z / 2;

		// Figure out what projectile weapon we're using
		myRayTraceProjectileWeapon = GetComponent<RayTraceProjectileWeapon>();
		myProjectileWeapon = GetComponent<ProjectileWeaponBase>();
		
		// A random first check time staggers target checks so riders spawned together don't all
		// check on the same frame.
		momentOfLastTargetCheck = Random.Range( 0f, TimeBetweenAutoTargetChecks );

		StopEnemyFromFiringRightAfterSpawning();
	}


	protected void DamageObjectThatProjectileHit( Collider colliderThatProjectileHit )
	{

		HPColliderScript hitObjectsHPColliderScript = colliderThatProjectileHit.GetComponent<HPColliderScript>();
		if( hitObjectsHPColliderScript != null && hitObjectsHPColliderScript.RRHealthTracker != null)
		{
			generalCombatController.AttemptToDamageTarget( colliderThatProjectileHit, myProjectileWeapon );
		}
	}


	private void GunWielderAIBehavior()
	{
		Mission activeMission = GameMode.Current.CurrentMission;
		if(activeMission == null)
		{
			return;
		}
		else if(!isWeaponStartedUp)
		{
			return;
		}
		else if(activeMission.IsMissionParticipant(associatedActor) && activeMission.MissionTime <= howLongToStopEnemyFromFiring)
		{
			return;
		}

		if ( associatedActor.currentCapabilityState == Actor.CapabilityState.NORMAL )
		{
			// Targets are re-checked only once per TimeBetweenAutoTargetChecks, and the last
			// choice is kept in between.
			if( Time.time > momentOfLastTargetCheck + TimeBetweenAutoTargetChecks )
			{
				CheckForTargets();
			}


			if( targetFoundToAimAt )
			{
				// Aims at a point slightly below the target's origin, in the target's local space.
				Vector3 vectorToTarget = (currentTargetTransform.TransformPoint(LocalTargetOffset) - bikeTransform.position);

				AdjustAimingAnimation( vectorToTarget );

				// Fires only inside a burst and once the weapon's minimum shot interval has
				// passed.
				if( !RestingBetweenBursts() && SufficientTimeSincePreviousBullet() )
				{
					if( LineOfSightWithTarget( vectorToTarget ) )
					{
						ShootWeapon( vectorToTarget );
					}
					else
					{
						ResetFocusOnTargetTime(); // If we have no line of sight to the target, then we reset then we reset the amount of time we have to focus on the target so that we have to start that part of the focusing process anew.
					}
				}
			}
			else
			{
				
				// Losing the target restarts focusing, so a reacquired player is not hit right
				// away.
				ResetFocusOnTargetTime();
			}
		}
		else
		{
			
			ResetFocusOnTargetTime(); // If the game just started and the AI is forming up above you to make sure they spawn upright, we set the focus timer to the amount of time it takes to form up so that they don't fire right after forming up
			if(myProjectileWeapon.fullAuto)
			{
				myProjectileWeapon.AutomaticLoopingFireSource.Stop();
			}
		}


		// The looping fire sound stops once the rider is dead or the muzzle flash is off, which
		// happens 0.1 seconds after the last shot.
		if(myProjectileWeapon.fullAuto)
		{
			if(!associatedActor.RRHealthTracker.isAlive)
			{
				myProjectileWeapon.AutomaticLoopingFireSource.Stop();
			}
			if(!myProjectileWeapon.MuzzleFlashPrefab.activeSelf)
			{
				myProjectileWeapon.AutomaticLoopingFireSource.Stop();
			}
		}
	}

	// When the AI orcs spawn in, there's a point when they are upright mid bunny hop. This forces them to ignore their targets during that time.
	public void StopEnemyFromFiringRightAfterSpawning()
	{
		stopEnemyFromFiringRightAfterSpawning = true;
		timeOfSpawn = Time.time;
	}


	public void CheckForTargets()
	{
		// The timer is stamped even when nothing is found, so the next check still waits a full
		// interval.
		momentOfLastTargetCheck = Time.time;
		
		int numberOfPotentialTargets = projectileTargetFinderZone.potentialTargets.Count;
		if(numberOfPotentialTargets > 0)
		{
			// Turn the aiming rig on
			if(!usingAimingAnimationSys)
			{
			    usingAimingAnimationSys = true;
				riderAnimScript.SetAimingGunToggle( true );
			}
			// Point the ight hand at the target if you have a target
			if(!targetFoundToAimAt)
			{
				targetFoundToAimAt = true;			
				// Stamping the fire time on first acquisition delays the first shot by one minimum
				// shot interval.
				momentOfMostRecentProjectileFire = Time.time;
			}
			
			if(numberOfPotentialTargets == 1)
			{
				currentTarget = projectileTargetFinderZone.potentialTargets[0];
			}
			else
			{
				// With several candidates, the one closest to our bike is chosen.
				currentTarget = projectileTargetFinderZone.GetClosestRRParticipantToPosition(bikeTransform.position);
			}
			currentTargetTransform = currentTarget.VehicleTransform;
		}
		else
		{
			targetFoundToAimAt = false;
			
			if(usingAimingAnimationSys)
			{
			    usingAimingAnimationSys = false;
				riderAnimScript.SetAimingGunToggle( false );
			}
		}
		
	}


	/// <summary>
	/// Returns true only in the 0.7 second gap after a burst; once that gap ends, a new burst
	/// starts and false is returned.
	/// </summary>
	bool RestingBetweenBursts()
	{
		// If you're real early in your fullAuto burst, return false
		if(Time.time <= momentOfStartOfMostRecentBurst + BurstDuration)
		{
			return false;
		}

		// Shift the start of your next burst back to the last burst moment if you've waited longer than BurstDuration + TimeBetweenBursts. This should happen roughly at any point after BurstDuration + TimeBetweenBursts after your first burst
		if(Time.time > momentOfStartOfMostRecentBurst + BurstDuration + TimeBetweenBursts)
		{
			momentOfStartOfMostRecentBurst = Time.time;
			return false;
		}

		return true;
	}


	bool SufficientTimeSincePreviousBullet()
	{
		return Time.time > momentOfMostRecentProjectileFire + myProjectileWeapon.minTimeBetweenShots;
	}


	bool LineOfSightWithTarget( Vector3 vectorToTarget )
	{
		// The ray length uses the target's origin while the ray direction uses the offset aim
		// point.
		float distanceToTarget = (currentTargetTransform.position - bikeTransform.position).magnitude;

		if(currentTarget is Actor)
		{
			return IsThereLineOfSightToRRActorTarget(vectorToTarget.normalized, distanceToTarget);
		}
		else if (currentTarget is RRAdvancedCar)
		{
			return IsThereLineOfSightToRRAdvancedCarTarget(vectorToTarget.normalized, distanceToTarget);
		}

		// A target that is neither an Actor nor an RRAdvancedCar is never fired at.
		return false;
	}


	bool IsThereLineOfSightToRRActorTarget( Vector3 rayCastDirection, float distanceToTarget ) 
	{
		return !Physics.Raycast( bikeTransform.position, rayCastDirection , distanceToTarget, lineOfSightBlockingLayers);
	}


	// The logic for this is a little more complicated than for the Actor target because the colliders that represent a car are constructed slightly differently.
	bool IsThereLineOfSightToRRAdvancedCarTarget( Vector3 rayCastDirection, float distanceToTarget  )
	{
		// If the raycast hits nothing, then our target has line of sight
		if(!Physics.Raycast( bikeTransform.position, rayCastDirection , out lineOfSightForAdvancedCarResult, distanceToTarget, lineOfSightBlockingLayers))
		{
			return true;
		}

		// If the raycast happens to hit the car target, then our target has line of sight
		RRCarReferences hitCarsReferencesComponent = lineOfSightForAdvancedCarResult.collider.GetComponent<RRCarReferences>();
		
		if( hitCarsReferencesComponent != null )
		{
			// A car blocks its own line of sight, so a hit on a car counts as clear only if that
			// car is the current target.
			RRAdvancedCar hitAdvancedCar = hitCarsReferencesComponent.RRCar.GetComponent<RRAdvancedCar>();

			return hitAdvancedCar != null && hitAdvancedCar == currentTarget;
		}

		// If the raycast hits something else in the environment, then our target doesn't have line of sight
		return false;
	}


	void ShootWeapon( Vector3 vectorToTarget )
	{
		momentOfMostRecentProjectileFire = Time.time;
		// Only ray-trace weapons use up rounds and play the flash and recoil.
		if(myProjectileWeapon is RayTraceProjectileWeapon)
		{
			remainingRounds --;

			StartCoroutine(PlayMuzzleFlash());
			PlayTweakedRecoilAnimation();
		}

		if(currentTarget.IsPlayer)
		{
			// If the target is the palyer and the player is within bullet danger distance, stop shooting to give the player a reaction window
			if(!TargetIsInFrontOfUs(3f))
			{
				if(FocusingOnPlayerForLongEnoughToActuallyHit())
				{
					ActuallyHitRRActorTarget(vectorToTarget);
					// After a real hit the player gets another full focus period before the next
					// one.
					ResetFocusOnTargetTime();
				}
				else
				{
					RaytraceShootAtEnvironmentButDontDoDamage(vectorToTarget);
				}
			}
			else
			{
				ResetFocusOnTargetTime();
				RaytraceShootAtEnvironmentButDontDoDamage(vectorToTarget);
			}

		}
		// If one of the enemy AI on the field is the target, do a series of dice rolls to determine whether it hits.
		else if (Random.Range(0f, 1f) < PercentChanceOfHittingAITargetOnAGivenShot)
		{
			if(currentTarget is Actor)
			{
				ActuallyHitRRActorTarget(vectorToTarget);
			}
			else if(currentTarget is RRAdvancedCar)
			{
				ActuallyHitRRAdvancedCarTarget(vectorToTarget);
			}
		}
		// If the enemy dice roll is unsuccessful, shoot the environment but don't do damage
		else
		{
			RaytraceShootAtEnvironmentButDontDoDamage(vectorToTarget);
		}

		// Use up your weapon if you run out of rounds
		if(remainingRounds <= 0)
		{
			Debug.Log("todo acquire new weapon");
			// Drops the current currentWeaponSelected weapon
			associatedActor.UnchangingElements.myWeaponSelectScript.DropCurrentlySelectedOutOfAmmoWeaponFromInventory();
			
			riderAnimScript.SetAimingGunToggle( false );

			if(myProjectileWeapon.fullAuto)
			{
				myProjectileWeapon.AutomaticLoopingFireSource.Stop();
			}
		}
	}


	void PlayTweakedRecoilAnimation()
	{
		if(myProjectileWeapon.fullAuto)
		{
			// This should run 1/3 of the time
			if(Random.Range(0,3) == 0)
			{
				riderAnimScript.GunRecoil(myProjectileWeapon.RecoilAnimationPercent * 0.25f, aimOnRiderLeftHemisphere);
			}
		}
		else
		{
			riderAnimScript.GunRecoil(myProjectileWeapon.RecoilAnimationPercent, aimOnRiderLeftHemisphere);
		}
	}


	bool TargetIsInFrontOfUs( float zOffset )
	{
		return bikeTransform.InverseTransformPoint( currentTargetTransform.position ).z > zOffset;
	}


	bool FocusingOnPlayerForLongEnoughToActuallyHit()
	{
		float distanceToPlayerTarget = Vector3.Distance(bikeTransform.position, currentTargetTransform.position);
		// For example, with a zone 40 deep (half is 20), a player 10 away needs 10/20*4 = 2
		// seconds, which is raised to the 3 second minimum; a player 30 away needs 6 seconds.
		float timeToFocusOnTarget = distanceToPlayerTarget/distanceFromPlayerTargetForMaxFocusingTime * MaxTimeToFocusOnPlayerActorInOrderToHit;
		timeToFocusOnTarget = Mathf.Max(timeToFocusOnTarget, MinTimeToFocusOnPlayerActorInOrderToHit);

		return Time.time > momentOfLastFocusOnTargetTimerReset + timeToFocusOnTarget;
	}


	public void ResetFocusOnTargetTime()
	{
		momentOfLastFocusOnTargetTimerReset = Time.time;
	}


	void RaytraceShootAtEnvironmentButDontDoDamage( Vector3 vectorToTarget )
	{
		//Shoot out a raycast to see if we hit anything and what to do about it
		RaycastHit myBulletRaycastHit;

		if( myRayTraceProjectileWeapon != null && Physics.Raycast(myProjectileWeapon.WeaponTip.position, vectorToTarget, out myBulletRaycastHit ,myRayTraceProjectileWeapon.RayTraceDistance, nonRiderShootableLayers ))
		{
			Manager<ImpactEffectsManager>.Instance.CreateImpactEffect(myRayTraceProjectileWeapon.bulletRayTraceSubstanceTag, myBulletRaycastHit.collider.GetComponent<TAGSubstance>(), myBulletRaycastHit.transform, myBulletRaycastHit.point, Quaternion.LookRotation(myBulletRaycastHit.normal));
		}
	}


	void ActuallyHitRRActorTarget( Vector3 vectorToTarget )
	{
		// Player and Actor hits skip the raycast and strike the main body collider directly, so
		// they always connect.
		Collider collider = (currentTarget as Actor).RRRiderAttributes.mainBodyCollider;

		if( myRayTraceProjectileWeapon != null )
			Manager<ImpactEffectsManager>.Instance.CreateImpactEffect( myRayTraceProjectileWeapon.bulletRayTraceSubstanceTag, collider.GetComponent<TAGSubstance>(), collider.transform, collider.transform.position, Quaternion.LookRotation(vectorToTarget.normalized));
		DamageObjectThatProjectileHit( collider );
	}


	void ActuallyHitRRAdvancedCarTarget( Vector3 vectorToTarget )
	{
		//Shoot out a raycast to see if we hit anything and what to do about it
		RaycastHit myBulletRaycastHit;

		if( myRayTraceProjectileWeapon != null && Physics.Raycast(myProjectileWeapon.WeaponTip.position, vectorToTarget, out myBulletRaycastHit ,myRayTraceProjectileWeapon.RayTraceDistance, nonRiderShootableLayers ))
		{
			Manager<ImpactEffectsManager>.Instance.CreateImpactEffect(myRayTraceProjectileWeapon.bulletRayTraceSubstanceTag, myBulletRaycastHit.collider.GetComponent<TAGSubstance>(), myBulletRaycastHit.transform, myBulletRaycastHit.point, Quaternion.LookRotation(myBulletRaycastHit.normal));

			//Damage the thing that the raycast hits, probably not the player
			DamageObjectThatProjectileHit(myBulletRaycastHit.collider);
		}
	}

	
	void CreateBulletTracer(Vector3 positionOfTarget)
	{
		LineRenderer bulletTracer = (myProjectileWeapon as RayTraceProjectileWeapon).bulletTracerPrefab;
		if ( bulletTracer != null )
		{
			bulletTracer = Manager<RRSpawnPool>.Instance.Spawn( bulletTracer, true ) as LineRenderer;
			bulletTracer.SetPosition( 0, bulletTracer.transform.InverseTransformPoint( myProjectileWeapon.WeaponTip.position ) );

			Vector3 localPositionOfEndOfTracer = myProjectileWeapon.WeaponTip.position + myProjectileWeapon.WeaponTip.forward * BulletTracerLength;
			bulletTracer.SetPosition( 1, bulletTracer.transform.InverseTransformPoint( localPositionOfEndOfTracer ) );
			
			// The tracer's points were set in its local space before reparenting, so they move
			// with the bike afterward.
			bulletTracer.transform.parent = bikeTransform; // Because this is inside a fx prefab, we need to put right side up in the world
		}
		else
		{
			Debuger.LogWarning( this, "Bullet tracer prefab not found for weapon " + name  );
		}
	}

	void AdjustAimingAnimation( Vector3 vectorToTarget )
	{
		Vector3 vectorToTargetNormalized = bikeTransform.InverseTransformDirection( vectorToTarget.normalized );

		// The side follows local x and the vertical aim value follows local z, which is
		// forward-ness, not height.
		aimOnRiderLeftHemisphere = vectorToTargetNormalized.x < 0;
		float verticalAxis = vectorToTargetNormalized.z;

		riderAnimScript.SetGunAimDirection( aimOnRiderLeftHemisphere, verticalAxis, 0f );
	}
	
	protected IEnumerator PlayMuzzleFlash()
	{
		myProjectileWeapon.MuzzleFlashPrefab.SetActive( true );
		yield return new WaitForSeconds(0.1f);
		myProjectileWeapon.MuzzleFlashPrefab.SetActive( false );
	}
}
