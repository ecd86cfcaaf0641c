using UnityEngine;

/// <summary>
/// Mine that blows up when a bike with a TAGBike tag drives into its trigger, crediting the blast
/// to the weapon that placed it.
/// </summary>
public class Landmine : MonoBehaviour 
{
    public ExplosionScript Explosion;
    public GameObject fire_Buzzer;
    public StickyBombLight blinkLight;
    GameObject fire;
    public WeaponBase WeaponThatGrenadeCameFrom { get; set; }


	void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<TAGBike>() == null) return; // we're not interested in non-TAGBike collisions.
        Bike bc = collider.transform.GetComponent<Bike>();
        if (bc != null)
        {
            RRPlayer player = bc.AssociatedActor.AssociatedPlayer;
            if (player != null)
            {
                // Only bikes whose actor has a player set off the mine, so an unowned bike rolling
                // over it does nothing.
                Explode();
            }
        }
        
    }
    private void Explode()
    {
        // The mine returns to the pool before the owner check, so a lost mine is still removed
        // even though it never explodes.
        Manager<RRSpawnPool>.Instance.Despawn(gameObject);
        if (WeaponThatGrenadeCameFrom == null) return; // Means our grenade is "lost" because the player menu'd away.  We don't want to explode in this case because we won't have anyone to attribute our kills to.
        fire = Manager<RRSpawnPool>.Instance.Spawn(fire_Buzzer, transform.position, new Quaternion(), false) as GameObject;
        fire.transform.position = transform.position;
        fire.GetComponent<DestroyAfterTime>().enabled = true;
        fire.GetComponent<FireMove>().enabled = true;
        // The fire inherits the placing bike's current velocity, not the mine's, so it drifts the
        // way that bike is moving.
        fire.GetComponent<FireMove>().speed = WeaponThatGrenadeCameFrom.associatedActor.RRBike.BikeRigidbody.velocity;
        // spawn an explosion
        ExplosionScript spawnedExplosion = Manager<RRSpawnPool>.Instance.Spawn(Explosion, transform.position, new Quaternion(), true) as ExplosionScript;
        spawnedExplosion.associatedWeapon = WeaponThatGrenadeCameFrom;
        // This cast gives null unless the source weapon is a ThrowableExplosiveWeapon, and reading
        // the damage from it would then throw.
        spawnedExplosion.maxExplosionDamage = (WeaponThatGrenadeCameFrom as ThrowableExplosiveWeapon).MaxExplosionBaseDamagePts;
        spawnedExplosion.Explode(13f, false, false);
    }
}
