using UnityEngine;

/// <summary>
/// Weapon that fires Missile projectiles from the weapon tip.
/// </summary>
public class PhysicalProjectileWeapon : ProjectileWeaponBase {

    public Missile PhysicalProjectile;
    public float MaxExplosionBaseDamagePts;

    [Tooltip("If this weapon's explosion comes in contact with a player, we want it to deal less damage, for the purpose of balancing. We don't want a player to accidentily kill himself so easily.")]
    public float ExplosionDamagePlayerPts;


    /// <summary>
    /// Create an instance of this bullet projectile in space, with the correct forward direction and behavior
    /// </summary>
    public void CreateGrenade(Vector3 forwardDirection, Transform target, WeaponBase ownWeapon)
    {
        if (PhysicalProjectile)
        {
            Vector3 newrot = associatedActor.RRBike.transform.rotation.eulerAngles;
            newrot.y = WeaponTip.eulerAngles.y;

            Missile grenadeInstance = Manager<RRSpawnPool>.Instance.Spawn(PhysicalProjectile, true) as Missile;
            // Spawned 1.5 units above the tip, facing the given direction with a slight upward
            // tilt of 0.1.
            grenadeInstance.transform.position = WeaponTip.position + new Vector3(0, 1.5f, 0);  // let's hardcode our bullet spawn to be our transform's position, for now.  IF WE CHANGE THIS, the raycast that detects the hit may fail.
            grenadeInstance.transform.forward = forwardDirection + new Vector3(0, 0.1f, 0);
            // The missile inherits the bike's velocity, which matters for drop-delayed launches
            // and the initial speed override.
            grenadeInstance.GetComponent<Missile>().LaunchMissile(target, associatedActor.RRBike.BikeRigidbody.velocity, ownWeapon);

        }

    }
}
