/*
 * Flies a projectile from launch to impact. LaunchMissile starts it either at once or after a
 * free-fall drop phase, and ActivateMissile then begins powered flight. Update and FixedUpdate
 * each call MissileGuidance and RunMissile when the matching cycle setting selects them.
 * MissileGuidance writes guidedRotation, and RunMissile turns toward it, speeds up while the motor
 * burns and moves the missile. On collision the missile resets its flags, returns to the spawn
 * pool and spawns an explosion credited to the launching weapon.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
    

    public enum GuidanceType
    {
        Pursuit     = 0,
        Lead        = 1
    }

    public enum UpdateType
    {
        FixedUpdate  = 0,
        Update       = 1
    }

    /// <summary>
    /// Floor for the closing speed in lead guidance, so the time-to-target division never uses zero
    /// or a negative speed; a closing speed of 0 is treated as 1.
    /// </summary>
    private const float MINIMUM_GUIDE_SPEED = 1f;

    /// <summary>
    /// Chooses the cycle RunMissile runs from, and also whether movement uses transform.Translate
    /// or sets the rigidbody velocity.
    /// </summary>
    public UpdateType movementUpdateCycle = UpdateType.Update;
    public UpdateType targetUpdateCycle = UpdateType.Update;

    private Rigidbody missileRigidbody;
    private CapsuleCollider missileCollider;

    public Transform trailFxPoint;


    /// <summary>
    /// Angle in degrees; a target outside this cone or beyond seekerRange turns tracking off until
    /// the next collision resets it.
    /// </summary>
    public float seekerCone = 45f;
    public float seekerRange = 5000f;


    public Transform target;
    public GuidanceType guidanceType;

    /// <summary>
    /// When true, ActivateMissile replaces initialSpeed with the forward component of the missile's
    /// velocity at activation.
    /// </summary>
    public bool overrideInitialSpeed;
    public float initialSpeed;
    /// <summary>
    /// Zero or less keeps the motor burning for the whole flight.
    /// </summary>
    public float motorLifetime = 3f;
    public float acceleration = 15f;
    public float turnRate = 45f;
    /// <summary>
    /// Seconds of free fall before activation; zero or less activates during launch.
    /// </summary>
    public float dropDelay;
    public float timeToLive = 15f;

    public Vector3 ejectVelocity = Vector3.zero;
    public bool gravity= true;

    private float launchTime;
    private float activateTime;
    private float missileSpeed;

    private bool isLaunched;
    private bool missileActive;
    private bool motorActive;
    private Vector3 targetPosLastFrame;
    private Quaternion guidedRotation;
    private Vector3 launchVelocity= Vector3.zero;

    /// <summary>
    /// Cleared by MissileGuidance and set again only in OnCollisionEnter, so a pooled instance
    /// starts its next flight with tracking on.
    /// </summary>
    private bool targetTracking = true;

    [SerializeField]
    private ParticleSystem smokeTrailPrefab;
    private ParticleSystem smokeTrail;
    public ExplosionScript Explosion;

    public WeaponBase WeaponThatGrenadeCameFrom { get; set; }
    

    public bool MissileLaunched
    {
        get { return isLaunched; }
    }

    public bool MotorActive
    {
        get { return motorActive; }
    }

    /// <summary>
    /// Components and the weapon are taken on every call, but the launch steps run only while not
    /// already launched. The smoke trail's DestroyAfterTime is disabled so the trail stays attached
    /// during flight.
    /// </summary>
    public void LaunchMissile(Transform newTarget, Vector3 inheritedVelocity, WeaponBase ownWeapon)
    {
        missileRigidbody = GetComponent<Rigidbody>();
        missileCollider = GetComponent<CapsuleCollider>();
        this.WeaponThatGrenadeCameFrom = ownWeapon;
        if (!isLaunched)
        {
            missileRigidbody.isKinematic = true;
            isLaunched = true;
            launchTime = Time.time;

            transform.parent = null;
            target = newTarget;
            launchVelocity = inheritedVelocity;
            
            missileRigidbody.isKinematic = false;

            if (smokeTrailPrefab != null)
            {
                smokeTrail = Manager<RRSpawnPool>.Instance.Spawn(smokeTrailPrefab, true) as ParticleSystem;
                smokeTrail.GetComponent<DestroyAfterTime>().enabled = false;
                smokeTrail.Play();
                smokeTrail.transform.parent = trailFxPoint;
                smokeTrail.transform.localPosition = Vector3.zero;
                smokeTrail.transform.localRotation = Quaternion.identity;
            }

            if (dropDelay > 0f)
            {
                missileRigidbody.useGravity = gravity;
                // Drop phase: velocity is the inherited velocity plus ejectVelocity turned into
                // world space; RunMissile activates the missile once dropDelay has passed.
                missileRigidbody.velocity = inheritedVelocity + transform.TransformDirection(ejectVelocity);
            }
            else
            {
                ActivateMissile();
            }
        }
    }

    /// <summary>
    /// Example: launched at 20 along its forward axis with overrideInitialSpeed set gives
    /// initialSpeed 20. Velocity is then zeroed because later movement comes from missileSpeed
    /// alone. Seeding guidedRotation with the current heading means no turn happens before the
    /// first guidance step.
    /// </summary>
    private void ActivateMissile()
    {
        if (overrideInitialSpeed)
        {
            if (dropDelay > 0f)
            {
                initialSpeed = transform.InverseTransformDirection(rigidbody.velocity).z;
            }
            else
            {
                initialSpeed = transform.InverseTransformDirection(launchVelocity).z;
            }
        }

        missileRigidbody.useGravity = false;
        missileRigidbody.velocity = Vector3.zero;
        missileActive = true;

        if (motorLifetime <= 0f)
        {
            motorActive = true;
        }

        activateTime = Time.time;
        missileSpeed = initialSpeed;
        guidedRotation = transform.rotation;

        if (target != null)
        { 
            targetPosLastFrame = target.transform.position;
        }
    }

    void Update()
    {
        if (missileActive && target != null && targetUpdateCycle == UpdateType.Update)
        {
            MissileGuidance();
        }

        if (movementUpdateCycle == UpdateType.Update)
        {
            RunMissile();
        }
    }

    void FixedUpdate()
    {
        if (missileActive && target != null && targetUpdateCycle == UpdateType.FixedUpdate)
        {
            MissileGuidance();
        }

        if (movementUpdateCycle == UpdateType.FixedUpdate)
        {
            RunMissile();
        }
    }

    /// <summary>
    /// Tracking is lost if the target leaves the cone or range; while it holds, only guidedRotation
    /// and the lead-mode target history are updated.
    /// </summary>
    private void MissileGuidance()
    {
        Vector3 pointingDir = target.position - transform.position;

        float targetAngle = Mathf.Abs( Vector3.Angle(transform.forward.normalized, pointingDir.normalized) );
        float targetDistance = Vector3.Distance(target.position, transform.position);
        if (targetAngle > seekerCone || targetDistance > seekerRange)
        {
            targetTracking = false;
        }

        if (targetTracking)
        {
            if (guidanceType == GuidanceType.Pursuit)
            {
                pointingDir = target.position - transform.position;
                guidedRotation = Quaternion.LookRotation(pointingDir, transform.up);
            }
            else
            {
                // Target velocity is estimated from its movement since the last lead update,
                // divided by the frame time.
                Vector3 targetMovementDir = target.position - targetPosLastFrame;
                targetMovementDir /= Time.deltaTime;

                // Capped at the speed at motor burnout. Example: initialSpeed 10, acceleration 15,
                // motorLifetime 3 caps it at 55; a target 110 away is then 2 seconds off, and one
                // moving at 5 per second is led by 10.
                float closingSpeed = Mathf.Min(initialSpeed + acceleration * motorLifetime, missileSpeed + acceleration * TimeSince(activateTime));

                float timeToTarget = targetDistance / Mathf.Max(closingSpeed, MINIMUM_GUIDE_SPEED);

                Vector3 predictedPosition = target.position + targetMovementDir * timeToTarget;

                Vector3 predictedDirection = predictedPosition - transform.position;
                // The aim may swing from the line of sight toward the predicted point by at most
                // 0.9 of the seeker cone, which is 40.5 degrees for a 45-degree cone.
                pointingDir = Vector3.RotateTowards(pointingDir.normalized, predictedDirection.normalized, seekerCone * Mathf.Deg2Rad * 0.9f, 0f);

                guidedRotation = Quaternion.LookRotation(pointingDir, transform.up);
                
                targetPosLastFrame = target.position;
            }
        }
    }

    /// <summary>
    /// Turning is limited to turnRate degrees per second. Example: 45 at a step of 0.02 seconds
    /// allows 0.9 degrees per step. Once tracking is lost the heading is held and the missile flies
    /// straight.
    /// </summary>
    private void RunMissile()
    {
        if (isLaunched)
        {
            if (!missileActive && dropDelay > 0f && TimeSince(launchTime) > dropDelay)
            {
                ActivateMissile();
            }

            if (missileActive)
            {
                // cut the motor once its lifetime has passed.
                if (motorLifetime > 0f && TimeSince(activateTime) > motorLifetime)
                {
                    motorActive = false;
                }
                else
                {
                    motorActive = true;
                }

                // accelerate if motor is active
                if (motorActive)
                {
                    missileSpeed += acceleration * Time.deltaTime;
                }

                // turn to face current target
                if (targetTracking)
                {
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, guidedRotation, turnRate * Time.deltaTime);
                }

                // move missile
                if (movementUpdateCycle == UpdateType.Update)
                {
                    Debug.DrawLine(transform.position, transform.position + transform.forward * 10, Color.red);
                    transform.Translate(transform.forward * missileSpeed * Time.deltaTime, Space.World);
                }
                else if (movementUpdateCycle == UpdateType.FixedUpdate)
                {
                    rigidbody.velocity = transform.forward * missileSpeed;
                }
            }
        }
    }

    /// <summary>
    /// The trail is detached and left to fade and self-destroy. The flags are reset so the pooled
    /// instance can be launched again.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (smokeTrail != null)
        {
            smokeTrail.transform.parent = null;
            smokeTrail.Stop();
            smokeTrail.GetComponent<DestroyAfterTime>().enabled = true;
        }
        isLaunched = false;
        missileActive = false;
        motorActive = false;
        targetTracking = true;
        Manager<RRSpawnPool>.Instance.Despawn(gameObject);
        Explode();
    }
    /// <summary>
    /// No explosion unless the weapon carries a PlayerMissileLauncherCombatController; its damage
    /// is read from the weapon as a PhysicalProjectileWeapon.
    /// </summary>
    private void Explode()
    {
        if (WeaponThatGrenadeCameFrom == null) return; // Means our grenade is "lost" because the player menu'd away.  We don't want to explode in this case because we won't have anyone to attribute our kills to.
        PlayerMissileLauncherCombatController playerMissileLauncherCombatController = WeaponThatGrenadeCameFrom.GetComponent<PlayerMissileLauncherCombatController>();
        if (playerMissileLauncherCombatController == null) return; // Means our grenade is "lost" because the player menu'd away.  We don't want to explode in this case because we won't have anyone to attribute our kills to.

        // spawn an explosion
        ExplosionScript spawnedExplosion = Manager<RRSpawnPool>.Instance.Spawn(Explosion, transform.position, new Quaternion(), true) as ExplosionScript;
        spawnedExplosion.associatedWeapon = WeaponThatGrenadeCameFrom;
        spawnedExplosion.maxExplosionDamage = (WeaponThatGrenadeCameFrom as PhysicalProjectileWeapon).MaxExplosionBaseDamagePts;
        spawnedExplosion.Explode(13f, true, false);


    }

    /// <summary>
    /// Seconds elapsed since a Time.time stamp.
    /// </summary>
    private float TimeSince(float since)
    {
        return Time.time - since;
    }
}
