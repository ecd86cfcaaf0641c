/*
 * Adds ray tracing to the projectile controller. A shot is cast against ShootableLayers from a
 * point ahead of the camera, set as far along the view as the weapon tip is from the camera, and
 * hits on the shooter's own colliders count as misses. Hit handling pushes any rigidbody by the
 * weapon's KillShotForce and damages either an HP collider, which also earns critical attack
 * points, or the main head collider of an actor that was hit.
 */
using UnityEngine;
using BradaNo.Tools;
using SGF;

/// <summary>
/// Handles attacking and aiming by a rider.
/// </summary>
public class PlayerRayTraceProjectileWeaponCombatController : PlayerProjectileWeaponCombatController {

	#region Private Variables

	private const float CritAttackPointsEarnedForShootingSomething = 1f;

	#endregion
	
	#region Protected Variables

	protected RaycastHit rayTraceHitData;
	protected RayTraceProjectileWeapon raytraceProjectileWeapon;
	
	#region Inspector Values

	[SerializeField]
	[Tooltip("The layers that will interact with our raytrace.")]
	private LayerMask ShootableLayers;
	[SerializeField]
	[Tooltip("If this is true, whenever we fire our weapon, the autoaim radius will appear onscreen for the developer's benefit.")]
	protected bool displayDebugAutoAimRadius;

	#endregion

	#endregion

	#region Methods
	public override void StartupWeapon ()
	{
		base.StartupWeapon ();
		raytraceProjectileWeapon = this.projectileWeapon as RayTraceProjectileWeapon;
	}
	
	protected bool RayTraceFromPlayerApproxPosition (Vector3 rayTraceDirection, Transform potentialAutoAimTarget = null) {
		Transform cameraTransform = associatedPlayer.rrCamera.transform;
		Vector3 lineOfFireOrigin = cameraTransform.position + cameraTransform.forward * DetermineDistanceFromCameraToLineOfFireOriginPoint ();
		// With an auto-aim target the ray reaches only as far as that target; otherwise it uses
		// the weapon's full RayTraceDistance.
		float rayTraceDistance = (potentialAutoAimTarget == null) ? (projectileWeapon as RayTraceProjectileWeapon).RayTraceDistance : Vector3.Distance(lineOfFireOrigin,  potentialAutoAimTarget.position);
		// A hit on a self collider fails the test, and rayTraceHitData still holds that hit, so
		// the else branch logs it.
		if (Physics.Raycast (lineOfFireOrigin, rayTraceDirection, out rayTraceHitData, rayTraceDistance, ShootableLayers) && !dontHurtSelfScript.selfColliders.Contains (rayTraceHitData.collider)) {
			return true;
		} else {
			if (rayTraceHitData.collider != null) {
				Debuger.Log ("Self collider hit: " + rayTraceHitData.collider.name);
			}
			return false;
		}
	}
	
	protected void ApplyProjectileHitForce (Vector3 lineOfFireDir, Vector3 weaponHitLocation, Rigidbody hitRigidbody) {
		// Hits without a rigidbody get no force.
		if(hitRigidbody == null) return;
		hitRigidbody.AddForceAtPosition(lineOfFireDir * (projectileWeapon as RayTraceProjectileWeapon).KillShotForce, weaponHitLocation);
	}
	
	protected void DamageObjectThatProjectileHit (Collider colliderThatProjectileHit) {
		HPColliderScript hitComponent = colliderThatProjectileHit.GetComponent<HPColliderScript>();
		// Only an HP collider with a health tracker earns critical points.
		if(hitComponent != null && hitComponent.RRHealthTracker != null) { // we hit an HP Collider.
			generalCombatController.AddToCriticalAttackPoints(CritAttackPointsEarnedForShootingSomething);
			generalCombatController.AttemptToDamageTarget (colliderThatProjectileHit, projectileWeapon);
		} else { // Maybe we shot the headcollider (just want to be able to kill players)
			// Otherwise damage goes to the actor's main head collider, but only if the hit object
			// carries ActorUnchangingElements with an actor.
			ActorUnchangingElements actorHit = colliderThatProjectileHit.GetComponent<ActorUnchangingElements>();
			if(actorHit != null && actorHit.actor != null) {
				Collider headHit = actorHit.actor.RRRiderAttributes.mainHeadCollider;
				generalCombatController.AttemptToDamageTarget (headHit, projectileWeapon);
			}
		}
	}
	#endregion
}
