/*
 * Fires a ray-traced gun each Update. Semi-automatic weapons fire when Attack is on and the
 * cooldown has passed. Full-auto weapons fire every minTimeBetweenShots while Attack is held,
 * start a looping sound on the first frame, and stop it with a single-shot sound when fire ends or
 * ammo runs out. Each shot plays the flash and recoil and, when the player has a camera, spends a
 * round and runs AutoAimAndRayTraceFireBullet. That call damages what the ray struck or else the
 * auto-aim target, then creates the visible bullet. Every frame the weapon model is also rolled to
 * stay level with the aim direction.
 */
using UnityEngine;
using System.Collections;
using TopDown;
using PathologicalGames;
using BradaNo.Tools;
using SGF;

/// <summary>
/// Handles shooting gun.
/// </summary>
public class PlayerRaytraceGunWeaponCombatController : PlayerRayTraceProjectileWeaponCombatController {

	#region Private Variables

	protected RayTraceProjectileWeapon myRayTraceProjectileWeapon;

	private bool rapidFireGunCurrentlyShooting;

	private const float DurationToChangeCrosshairAfterAHit = 0.5f;
	/// <summary>
	/// Read by ChangeCrosshairToShowAHitForAwhile to tell whether a newer crosshair change has
	/// happened.
	/// </summary>
	private float momentOfMostRecentCursorChange;

	private float BulletTracerLength = 300f;
	#endregion
	
	#region Methods

	public override void StartupWeapon ()
	{
		base.StartupWeapon ();

		// Element 0 is played later when full-auto fire stops, so a missing first source is warned
		// about here.
		if (projectileWeapon.SingleShotFireAudioSources.Length < 1 || projectileWeapon.SingleShotFireAudioSources[0] == null)
		{
			Debuger.LogWarning ("Asset-Your weapon " + gameObject.name + " is missing audio source(s) for gunshots.");
		}
		
		myRayTraceProjectileWeapon = GetComponent<RayTraceProjectileWeapon> ();
		// Blocks firing for a short time after the weapon is started up.
		currentGunNextShotAllowedTimer = Time.time + timePlayerHasToWaitBeforeHeCanFireRightAfterHePullsOutWeapon;
	}

	protected override void Update ()
	{
		base.Update ();
		
		
		if (projectileWeapon.fullAuto) {
			CheckForRapidFireGunFire ();
		} else {
			CheckForSingleShotGunFire ();
		}
		// Without a target the model faces along the bike's forward; otherwise it faces from this
		// object toward the target.
		Vector3 dir = currentTarget == null ? associatedPlayer.actor.RRBike.transform.forward : (currentTargetTransform.position - transform.position).normalized;
		// The cross product with world up is horizontal and at right angles to the aim; negated,
		// it serves as the up vector, rolling the model about its own forward axis.
		Vector3 weaponUp = -Vector3.Cross(dir, Vector3.up);
		weapon.PhysicalWeapon.transform.rotation = Quaternion.LookRotation(weapon.PhysicalWeapon.transform.forward, weaponUp);
	}

	protected override void OnDisable ()
	{
		base.OnDisable();
		// The loop is stopped only if it was playing, and the flag is cleared either way.
		if (rapidFireGunCurrentlyShooting) {
			projectileWeapon.AutomaticLoopingFireSource.Stop ();
		}
		rapidFireGunCurrentlyShooting = false;
		
	}
	#region Private Methods
	

	private void CheckForSingleShotGunFire () {
		if (Time.time > currentGunNextShotAllowedTimer && actorController.Attack && !IsWeaponEmpty && !associatedPlayer.actor.RRBike.IsKnockedOffBike)
		{
			// Example: minTimeBetweenShots of 0.3 at 5 s means the next shot is allowed after 5.3
			// s.
			currentGunNextShotAllowedTimer = Time.time + projectileWeapon.minTimeBetweenShots;
			
			PlayMuzzleFlash ();

			riderAnimScript.GunRecoil(projectileWeapon.RecoilAnimationPercent, aimOnLeftHemi);
			Debuger.Log("todo gun recoil");
			// Spending a round, the sound and the ray trace need a camera; flash and recoil happen
			// without one.
			if (associatedPlayer.rrCamera != null) {
				DecrementRoundsRemaining ();
				if (SavedDataManager.Settings.sfxON)
				{
					RRUtility.ChooseRandomAudioSource (projectileWeapon.SingleShotFireAudioSources).RRPlay ();
				}
			}
			if (associatedPlayer.rrCamera != null) {
				AutoAimAndRayTraceFireBullet ();
            }
            // Shell ejection starts only while ammo remains; the base coroutine just waits one
            // frame, leaving the work to overrides.
            if (!IsWeaponEmpty) {
                StartCoroutine(WaitThenEjectSpentShell());
            }
		}
	}

    protected virtual IEnumerator WaitThenEjectSpentShell(){
        yield return null;
    }

	private void CheckForRapidFireGunFire () {
		bool shouldFire = actorController.Attack;
		
		if (shouldFire && !IsWeaponEmpty && !associatedPlayer.actor.RRBike.IsKnockedOffBike) { // if we are attacking...
			// The looping sound starts once, when fire begins, not on every shot.
			if(!rapidFireGunCurrentlyShooting)
			{
				rapidFireGunCurrentlyShooting = true;
				if (SavedDataManager.Settings.sfxON) {
					projectileWeapon.AutomaticLoopingFireSource.RRPlay ();
				}
			}
			if (Time.time > currentGunNextShotAllowedTimer) {
				currentGunNextShotAllowedTimer = Time.time + projectileWeapon.minTimeBetweenShots;

				projectileWeapon.EjectExpendedShell ();

				PlayMuzzleFlash ();
				riderAnimScript.GunRecoil(projectileWeapon.RecoilAnimationPercent, aimOnLeftHemi);
				if (associatedPlayer.rrCamera != null) {
					DecrementRoundsRemaining ();
				}
				
				if (associatedPlayer.rrCamera != null) {
					AutoAimAndRayTraceFireBullet ();
				}
                
				
				// Running out of ammo ends fire the same way releasing Attack does: the loop stops
				// and one single-shot sound plays.
				if (IsWeaponEmpty) {
					rapidFireGunCurrentlyShooting = false;
					projectileWeapon.AutomaticLoopingFireSource.Stop ();
					if (SavedDataManager.Settings.sfxON) {
						projectileWeapon.SingleShotFireAudioSources [0].RRPlay ();
					}
				}
			}
		} else if (rapidFireGunCurrentlyShooting) { // otherwise
			rapidFireGunCurrentlyShooting = false;
			projectileWeapon.AutomaticLoopingFireSource.Stop ();
			if (SavedDataManager.Settings.sfxON) {
				projectileWeapon.SingleShotFireAudioSources [0].RRPlay ();
			}
		}
	}
    /// <summary>
    /// Turned on by the remote rapid-fire call and off by the stop call.
    /// </summary>
    public bool makeClientBulletsHappen = false;
    
	/// <summary>
	/// This method exists to make sure that multiplayer clients see the shots that are fired. It
	/// gets called by RPC, not by this class.
	/// </summary>
	public void MakeMultiplayerRapidFireGunShotHappenOnOtherClients () {
		projectileWeapon.EjectExpendedShell ();

		makeClientBulletsHappen = true;
	} 
	
	public void MakeMultiplayerGunShotStopHappeningOnOtherClients () {
		// Only full-auto weapons have a looping sound to stop.
		if(projectileWeapon.fullAuto) {
			projectileWeapon.AutomaticLoopingFireSource.Stop ();
		}
        makeClientBulletsHappen = false;
    }
	
	/// <summary>
	/// This method exists to make sure that multiplayer clients see the shots that are fired. It
	/// gets called by RPC, not by this class.
	/// </summary>
	public void MakeMultiplayerSingleShotHappenOnOtherClients () {
		projectileWeapon.EjectExpendedShell ();

		CreateBulletTracer ();
		RaytraceShootAtEnvironmentButDontDoDamage ();		
	}
	
	private float momentOfMostRecentProjectileFire;
	/// <summary>
	/// The low start leaves no cooldown in place before StartupWeapon sets the real delay.
	/// </summary>
	private float currentGunNextShotAllowedTimer = -10000;
	private void MakeMultiplayerAutomaticShotHappenOnOtherClients () {
		// Replayed automatic shots are limited to one per 0.1 seconds.
		if (Time.time - momentOfMostRecentProjectileFire < 0.1f) {
			return;
		}
		momentOfMostRecentProjectileFire = Time.time;
		
		CreateBulletTracer ();
		RaytraceShootAtEnvironmentButDontDoDamage ();
	}
	
	private void CreateBulletTracer(){
        Debug.Log("todo");
	}

	private void RaytraceShootAtEnvironmentButDontDoDamage ()
	{
        Debug.Log("todo:RaytraceShootAtEnvironmentButDontDoDamage");
	}

	protected void AutoAimAndRayTraceFireBullet ()
	{
		RayTraceProjectileWeapon rayTraceProjectileweapon = projectileWeapon as RayTraceProjectileWeapon;
		Vector3 rayTraceDirection = associatedPlayer.actor.RRBike.transform.forward;
		// With a target, the direction runs from this object to the target, and the ray is capped
		// at the distance to the target's body collider: an actor's main body collider or the
		// car's second world collider. A ray hit within that span counts; otherwise the target is
		// hit directly as an auto-aim shot. Without a target only a ray hit along the bike's
		// forward counts.
		if (currentTarget) {
			Transform raytraceOnTarget = null;
			if (currentTarget is Actor) {
				raytraceOnTarget = (currentTarget as Actor).RRRiderAttributes.mainBodyCollider.transform;
			} else if (currentTarget is RRAdvancedCar) {
				raytraceOnTarget = currentTarget.GetComponent<RRCar> ().carOnWorldColliders [1].transform;
			}
			rayTraceDirection = (currentTargetTransform.position - transform.position).normalized;
			if (RayTraceFromPlayerApproxPosition (rayTraceDirection, raytraceOnTarget)) {
				TargetHitViaRayCastBullet (rayTraceDirection);
			} else {
				TargetHitViaAutoAimBullet (raytraceOnTarget, rayTraceDirection);
			}
		} else if(RayTraceFromPlayerApproxPosition (rayTraceDirection)){
			TargetHitViaRayCastBullet (rayTraceDirection);
		}
		// The visible bullet is created on every shot, hit or miss, along the final direction.
		projectileWeapon.CreateBullet (rayTraceDirection, currentTargetTransform);
	}

	private void TargetHitViaAutoAimBullet (Transform targetHit, Vector3 directionToTarget) {
		// No ray point exists here, so the target transform's own position and rotation place the
		// force and the impact effect.
		ApplyProjectileHitForce (directionToTarget, targetHit.position, targetHit.GetComponent<Rigidbody>());
		DamageObjectThatProjectileHit (targetHit.GetComponent<Collider> ());
		Manager<ImpactEffectsManager>.Instance.CreateImpactEffect (myRayTraceProjectileWeapon.bulletRayTraceSubstanceTag, targetHit.GetComponent<TAGSubstance> (), targetHit, targetHit.position, targetHit.rotation);
	}
	
	private void TargetHitViaRayCastBullet (Vector3 rayCastDirection) {
		ApplyProjectileHitForce (rayCastDirection, rayTraceHitData.point, rayTraceHitData.transform.GetComponent<Rigidbody> ());
		DamageObjectThatProjectileHit (rayTraceHitData.collider);
		// The impact effect faces along the hit surface's normal.
		Manager<ImpactEffectsManager>.Instance.CreateImpactEffect (raytraceProjectileWeapon.bulletRayTraceSubstanceTag, rayTraceHitData.collider.GetComponent<TAGSubstance> (), rayTraceHitData.collider.transform, rayTraceHitData.point, Quaternion.LookRotation (rayTraceHitData.normal));
		CheckForCrosshairChange (rayTraceHitData.collider.transform);
	}

	private void CheckForCrosshairChange (Transform thingThatWeShot) {
	}
	
	private IEnumerator ChangeCrosshairToShowAHitForAwhile () {
		float momentWhenCoroutineStarted = Time.time;
		SetCurrentGUICrosshair (GUICrosshairHitTarget);
		yield return new WaitForSeconds (DurationToChangeCrosshairAfterAHit);
		// Only the most recent change restores the standard crosshair; if a newer change has
		// updated momentOfMostRecentCursorChange, this coroutine leaves the crosshair alone.
		if (momentWhenCoroutineStarted == momentOfMostRecentCursorChange) {
			SetCurrentGUICrosshair (GUICrosshairStandard);
		}
	}
	#endregion
	#endregion
}
