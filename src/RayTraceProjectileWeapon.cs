using UnityEngine;

/// <summary>
/// Hit-scan weapon settings: auto-aim radius and range, damage, tracer and impact substance.
/// </summary>
public class RayTraceProjectileWeapon : ProjectileWeaponBase {

    public enum AutoAimMode
    {
        SHORT_RANGE,
        MEDIUM_RANGE,
        LONG_RANGE
    }


    /// At closest range, our weapon will use this distance from
    /// the crosshair as our autoaim zone (based on a 1280x720 screen - it will be
    /// scaled down accordingly on different resolutions)
    /// Our auto aim mode will determine how much this radius changes
    /// with distance.
    [Tooltip("At closest range, our weapon will use this distance from the crosshair as our autoaim zone (based on a 1280x720 screen - it will be scaled down accordingly on different resolutions). The auto aim mode will determine how much this radius changes with distance.")]
    public float autoAimCloseRangePxRadiusStandard = 18f;

    /// When this weapon makes a killshot (HP becomes 0) on an RRActor,
    /// this force will be applied to the resulting ragdoll
    [Tooltip("When this weapon makes a killshot (HP becomes 0) on an RRActor, this force will be applied to the resulting ragdoll")]
    public float KillShotForce = 10f;

    /// The longer range our weapon, the less our 
    /// auto aim pixel radius will diminish as our target
    /// is farther from our player.
    [Tooltip("The longer range our weapon, the less our auto aim pixel radius will diminish as our target is farther from our player.")]
    public AutoAimMode autoAimMode;

    /// The line tracer that will be visible when the AI is using this gun,
    /// so the player can see who's shooting at him.
    [Tooltip("The line tracer that will appear when the AI is using this gun, so the player can see who's shooting at him.")]
    public LineRenderer bulletTracerPrefab;

    /// The substance tag for the raytrace projectile that will
    /// be shot out of this weapon.  This is used for creating
    /// the correct impact effect
    [Tooltip("The substance tag for the raytrace projectile that will be shot out of this weapon. This is used for creating the correct impact effect")]
    public TAGSubstance bulletRayTraceSubstanceTag;

    /// <summary>
    /// Two damage values are kept so that player and AI use can be balanced separately.
    /// </summary>
    public float RayTraceBulletDamage = 5f;
    public float RayTraceBulletDamageForAI = 5f;

    /// How far our raytrace will go
    [Tooltip("How far our raytrace will go")]
    public float RayTraceDistance = 300;

    /// If our potential target is farther away, from the weapon holder, than this distance,
    /// auto aim will not help.
    [Tooltip("If our potential target is farther away, from the weapon holder, than this distance, auto aim will not help.")]
    public float MaxTargetDistanceForAutoAim = 100;
}
