using UnityEngine;
using SGF;

/// <summary>
/// Handles explosion damage and physics. Radius, damage source and ignore flags are all decided per
/// call to Explode.
/// </summary>
public class ExplosionScript : MonoBehaviour
{
    const float DefaultExplosionForcesAndDamageRadius_ForAI = 13f;
    const float ExplosionForcesAndDamageRadiusFor_ForPlayers = 4f;
    const float MaxForceAtCenterOfExplosion_forBikes = 40f;
    const float MaxForceAtCenterOfExplosion_forCars = 600f;

    const float ExplosionUpwardsModifier = 4.5f;

    const float BaseCarExplosionForceMultiplier = 3.6f;

    [Header("Cosmetic")]
    [SerializeField]
    [Tooltip("The audio source that plays when our explosion is created")]
    private AudioSource explosionAudio;

    [SerializeField]
    [Tooltip("What layers do we want our 'camera shake sphere' to collide with?  It should only be the" +
             " one that player bikes are on")]
    LayerMask cameraShakeCollisionLayers;

    [Header("Forces & Damage")]
    [SerializeField]
    [Tooltip("When a car is damaged by an explosion, this audio source plays")]
    private AudioSource explosionHitCarSupplementAudio;

    [SerializeField]
    [Tooltip("When a car is damaged by an explosion, we'll attach this to a car that's" +
             " hit by our explosion, so it will seem as though the car is on fire when it" +
             " lands.")]
    GameObject SmokeForCarPrefab;

    [SerializeField]
    [Tooltip("When an RRActor is damaged by an explosion, we'll attach this to a motorcycle" +
              " that's hit by our explosion, so it will seem as though the motorcycle is on" +
              " fire when it lands.")]
    GameObject SmokeForBikePrefab;

    [System.NonSerialized]
    public float maxExplosionDamage;

	[System.NonSerialized]
	public WeaponBase associatedWeapon;
    bool ignorePlayer;
    bool ignoreBoss;

    [SerializeField]
    [Tooltip("The sphere that checks to see if players are in the vicinity of the explosion, so" +
             " we can make their cameras shake")]
    float ExplosionCameraShakeRadius = 30f;

    float MaxCameraShake = 0.15f;

    /// <summary>
    /// The ignore flags are stored on the instance because ApplyExplosiveForcesAndDamage reads
    /// them. Pooled instances have them overwritten on each call.
    /// </summary>
    public void Explode(float explosionRadiusForAI = DefaultExplosionForcesAndDamageRadius_ForAI, bool ignorePlayer = false, bool ignoreBoss = false)
    {
        this.ignorePlayer = ignorePlayer;
        this.ignoreBoss = ignoreBoss;

        ApplyExplosiveForcesAndDamage(explosionRadiusForAI);

        // The sound plays only after all forces and damage have been applied, and only when SFX is
        // enabled.
        if (SavedDataManager.Settings.sfxON)
            explosionAudio.RRPlay(true);
    }

    /// <summary>
    /// Go through the explosion sphere and apply positive forces and damage to cars / actors
    /// </summary>
    /// <param name="explosionRadiusForAI"></param>
    private void ApplyExplosiveForcesAndDamage(float explosionRadiusForAI)
    {
        //Go through every collider hit by this explosion so we can find HPColliders child objects of RRActors
        foreach (Collider currentCollider in Physics.OverlapSphere(transform.position, explosionRadiusForAI))
        {
            // Any collider carrying TAGRiderHeadArea is skipped completely, so head colliders
            // never apply force or damage a second time.
            TAGRiderHeadArea riderHeadArea = currentCollider.GetComponent<TAGRiderHeadArea>(); //get rider's head area

            if (!riderHeadArea) //if had, it's ok, don't need to be apply more force
            {
                //FOR HEALTH TRACKING (RR ACTORS TAKING DAMAGE)
                HPColliderScript HPColliderScript = currentCollider.GetComponent<HPColliderScript>();

                #region apply force/damage to player
                //if we are sure hitting HP collider
                if (HPColliderScript != null &&
                    HPColliderScript.RRHealthTracker != null)
                {
                    //try to deal damage/apply force
                    ActorHealthTracker actorHealthTracker =
                    HPColliderScript.RRHealthTracker.GetComponent<ActorHealthTracker>();

                    //actors with high explosive resistance only take damage
                    if (actorHealthTracker != null &&
                        actorHealthTracker.AssociatedActor.actorStats.explosiveDmgResistance < 0.4f)
                    {
                        //prevent player to be hitted by bomb
                        if (actorHealthTracker.AssociatedActor.IsPlayer &&
                            (ignorePlayer ||
                            (actorHealthTracker.AssociatedActor.VehicleTransform.position - transform.position).sqrMagnitude > 25f) || ignoreBoss && actorHealthTracker.AssociatedActor.actorAISettings.isBoss)
                        {
                            continue;
                        }

                        StartCoroutine(actorHealthTracker.AssociatedActor.RRBike.FallOffBikeFromExplosion(transform.position)); //OK so, we'll kick actors off their bikes
                        if (SmokeForBikePrefab != null)
                        {
                            Transform crashedBikeTransform = actorHealthTracker.AssociatedActor.RRBike.crashedBikePhysicsModel.transform;

                            GameObject smokeToWatchObject = Manager<RRSpawnPool>.Instance.Spawn(SmokeForBikePrefab, crashedBikeTransform.position, Quaternion.identity, true) as GameObject;
                            smokeToWatchObject.transform.parent = crashedBikeTransform;
                        }
                    }

                    // Damage runs for every HP collider whose tracker is set, whatever the
                    // resistance.
                    ApplyExplosionDamage(currentCollider);
                }
                #endregion

                #region apply force to car
                RRCarReferences associatedRRCarReferencesScript = currentCollider.GetComponent<RRCarReferences>();

                if (associatedRRCarReferencesScript != null)
                {
                    Rigidbody associatedCarRigidbody = associatedRRCarReferencesScript.Rigidbody;

                    if (associatedCarRigidbody != null)
                    {
                        // This passes null when the car's rigidbody has no CarMainColliderScript,
                        // and the callee then does nothing.
                        ExplosionActOnCar(associatedCarRigidbody.GetComponent<CarMainColliderScript>(), explosionRadiusForAI);

                    }
                }
                #endregion
            }
        }
    }

    private void ExplosionActOnCar(CarMainColliderScript carMainColliderScript, float explosionRadiusForForcesAndDamage)
    {
        if (carMainColliderScript != null)
        {
            carMainColliderScript.AllCarPartsShouldPopOffFromExplosion();

            #region ADD SMOKE TO CARS TAHT EXPLODE
            if (SmokeForCarPrefab != null)
            {
                AddCarSmoke(carMainColliderScript.transform);
            }
            #endregion

            #region APPLY FORCE TO ALL CARS (otherwise cars will just drive through the explosion -_-)
            Rigidbody associatedCarRigidbody = carMainColliderScript.GetComponent<Rigidbody>();
            RRAdvancedCar carRRAdvancedCar = carMainColliderScript.GetComponent<RRAdvancedCar>();

            // A dying advanced car loses its linear drag, so the blast can throw it high.
            if (carRRAdvancedCar != null && !carRRAdvancedCar.RRHealthTracker.isAlive)
            {
                //Here, we're setting these, because if the car is dying, we'll send it flying up up up with the explosion
                associatedCarRigidbody.angularDrag = 0.7f;
                associatedCarRigidbody.drag = 0f;
                Debuger.Log("Changing angular drag and drag of car to 0.7 on explosion.");
            }

            // Force scales with mass, so every car gets the same change in speed. For example, a
            // mass of 1000 gives a force of 60000.
            float carMaxForceBasedOnWeight = 60f * associatedCarRigidbody.mass;
            float explosionUpwardsModifier = ExplosionUpwardsModifier;
            //tank bosses get weaker forces from the blast
            if (carRRAdvancedCar != null && carRRAdvancedCar.isTankBoss)
            {
                // Tank bosses get one fifth of the force and a lift of 4.5/1.5 = 3.
                carMaxForceBasedOnWeight = carMaxForceBasedOnWeight / 5;
                explosionUpwardsModifier = explosionUpwardsModifier / 1.5f;
            }
            associatedCarRigidbody.AddExplosionForce(carMaxForceBasedOnWeight, transform.position, explosionRadiusForForcesAndDamage, explosionUpwardsModifier);
            #endregion
        }
    }

    /// <summary>
    /// Apply damage to components that came in contact with us
    /// </summary>
    /// <param name="colliderThatExplosionHit"></param>
    private void ApplyExplosionDamage(Collider colliderThatExplosionHit)
    {
		// When a weapon is attached, damage goes through the owning actor's combat script instead
		// of maxExplosionDamage.
		if(associatedWeapon != null)	//<--- a grenade has fired us, we'll be using our own damaging system, then
		{	
			Actor actor = associatedWeapon.associatedActor;

			if(actor == null)
			{
				return; //break out, in error case where the actor has been destroyed before grenade applies explosion
			}

			// AttemptToDamageTarget is given the collider that was hit and the weapon.
			actor.UnchangingElements.myGeneralCombatScript.AttemptToDamageTarget(colliderThatExplosionHit, associatedWeapon);
		}
		else
		{
			//FOR HEALTH TRACKING (RR ACTORS TAKING DAMAGE)
			HPColliderScript colliderThatExplosionHitHPColliderScript = colliderThatExplosionHit.GetComponent<HPColliderScript>();
			if(colliderThatExplosionHitHPColliderScript.RRHealthTracker != null)
			{
				 //<--- go straight to health system and deal damage!
				colliderThatExplosionHitHPColliderScript.RRHealthTracker.DamageDealtAttempt(CalculateExplosionDamage(colliderThatExplosionHit.transform.position), gameObject, colliderThatExplosionHit, null, false, false);
			}
			else
			{
				Debuger.Log("Our explosion tried to remove hp from " + colliderThatExplosionHit.name + " but his collider script didn't link to a health script!");
			}

		}
	}

	/// <summary>
	/// Returns the full maxExplosionDamage wherever the target is; the position is not used.
	/// </summary>
	float CalculateExplosionDamage(Vector3 positionOfTarget)
    {
        //Right now, we're going to apply maximum explosion damage
        return maxExplosionDamage;
    }

    /// <summary>
    /// Add smoke smoldering to our exploding car
    /// </summary>
    /// <param name="car"></param>
    private void AddCarSmoke(Transform car)
    {
    }
}
