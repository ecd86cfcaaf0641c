/*
 * Fires physical grenades or rockets on each frame the attack input is held, once the post-draw
 * delay and minTimeBetweenShots allow it and rounds remain. Each shot spends a round, resets the
 * timer, plays recoil and muzzle flash, then hands a direction and target to
 * PhysicalProjectileWeapon.CreateGrenade.
 */
using UnityEngine;

public class PlayerMissileLauncherCombatController : PlayerProjectileWeaponCombatController
{
	protected PhysicalProjectileWeapon myPhysicalProjectileWeapon;

	float currentGunNextShotAllowedTimer = -10000.0f;

	public bool ExplosionAlreadyHappenedDueToRayTraceHit { get; private set; }
	
	public override void StartupWeapon()
	{
		base.StartupWeapon();
		
		myPhysicalProjectileWeapon = GetComponent<PhysicalProjectileWeapon>();
		
		bikeRigidbody = associatedPlayer.actor.RRBike.BikeRigidbody;
		
		//give us an initial wait time for grenade launcher and RPG so a player can't just fire right after choosing
		currentGunNextShotAllowedTimer = Time.time + timePlayerHasToWaitBeforeHeCanFireRightAfterHePullsOutWeapon;
	}
	
	protected override void Update()
	{
		base.Update ();

		CheckForGrenadeLauncherFire();
	}

	protected void CheckForGrenadeLauncherFire()
	{
		if(associatedPlayer.actor.RRBike.IsKnockedOffBike || Time.time <= currentGunNextShotAllowedTimer
		   || !actorController.Attack || IsWeaponEmpty)
		{
			return;
		}
		
		DecrementRoundsRemaining();
		
		// A shot at time 10 with minTimeBetweenShots 0.5 blocks firing until the time passes 10.5.
		currentGunNextShotAllowedTimer = Time.time + projectileWeapon.minTimeBetweenShots;

		riderAnimScript.GunRecoil(projectileWeapon.RecoilAnimationPercent, aimOnLeftHemi);
		
		PlayMuzzleFlash();
		
		// Without a target the projectile goes along the bike's forward axis. With one, it aims
		// from this weapon's position at the target, using an RRAdvancedCar's first world collider
		// instead of its transform.
		Vector3 directionToPointGrenadeMove = associatedPlayer.actor.RRBike.transform.forward;
		Transform targetTransform = currentTargetTransform;
		
		if(currentTarget)
		{
			Debug.Log("todo");
			if(currentTarget is RRAdvancedCar)
			{
				targetTransform = currentTarget.GetComponent<RRCar>().carOnWorldColliders[0].transform;
			}
		
			directionToPointGrenadeMove = (targetTransform.position - transform.position).normalized;
		}
		
		myPhysicalProjectileWeapon.CreateGrenade(directionToPointGrenadeMove, 
		                                         targetTransform, weapon);
		
		if(SavedDataManager.Settings.sfxON)
		{
			myPhysicalProjectileWeapon.SingleShotFireAudioSources[0].RRPlay();
		}
	}
	
	void FirePhysicalGrenade(bool rayTraceHitCausedExplosion)
	{
		
	}
}
