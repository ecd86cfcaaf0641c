/*
 * Holds throwing and explosion tuning values; Landmine reads MaxExplosionBaseDamagePts from it as
 * explosion damage.
 */
using UnityEngine;

public class ThrowableExplosiveWeapon : WeaponBase
{

    public float MinTimeBetweenThrow;
    public float MaxExplosionBaseDamagePts;
    public float ExplosionDamagePlayerPts;

    public float maxThrowRange;
    public float WarmingTime = 2.0f;

    public ThrowableExplosiveWeapon()
        : base()
    {

    }
}
