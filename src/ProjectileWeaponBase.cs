using UnityEngine;
using SGF;

/// <summary>
/// Shared base for guns: muzzle flash, fired bullets, shell ejection, fire sounds and timing
/// between shots.
/// </summary>
public abstract class ProjectileWeaponBase : WeaponBase
{
    public GameObject MuzzleFlashPrefab;

    /// The tip of our gun.  This is where our muzzle flash will be drawn and our physical 
    /// projectiles will emerge from
    [Tooltip("The tip of our gun. This is where our muzzle flash will be drawn and our physical projectiles will emerge from")]
    public Transform WeaponTip;
    public GameObject BulletPrefab;

    /// If our projectile is set to 'full auto', this sound effect will loop for as long as the 
    /// trigger is held down.
    [Tooltip("If our projectile is set to 'full auto', this sound effect will loop for as long as the trigger is held down.")]
    public AudioSource AutomaticLoopingFireSource;

    /// Each of these sound effects will play when the weapon is fired - these should all be sound effects
    /// associated with a single round.
    [Tooltip("One of these sound effects will play when the weapon is fired - these should all be sound effects associated with a single round.")]
    public AudioSource[] SingleShotFireAudioSources;

    /// This will play when the weapon is recharged (if we have one, it won't play recharge sounds").
    [Tooltip("This will play when the weapon is reloaded/cocked.")]
    public AudioSource GunCockAudioSource;

    /// A shell of some sort that is ejected from this weapon during shooting or reload. Doesn't actually do anything except for look cool.
    [Tooltip("The shell or cartridge that's ejected from this weapon during shooting or reload. Doesn't actually do anything except for look cool.")]
    public Rigidbody ExpendedShell;

    /// Where the shell yonder will be ejected from
    [Tooltip("Where, on our projectile weapon, the expended shell will be ejected from.")]
    public Transform ExpendedShellEjectLocation;

    /// How much force our shell should experience, upon ejecting from our gun.  The force will be directed along the z-axis of the expended shell eject location.
    [Tooltip("How much force our shell should experience when shooting out of our gun. The force will be directed along the z axis of the expended shell eject location.")]
    public float ExpendedShellEjectForce = 5f;

    /// If this is true, the player can continue to shoot by holding down the fire button, rather than having to release it 
    /// between shots.
    [Tooltip("If this is true, the player can continue to shoot by holding down the fire button, rather than having to release it between shots.")]
    public bool fullAuto;

    public float minTimeBetweenShots { get { return MinTimeBetweenShots; } }
    /// How much time we wait inbetween being allowed to take another shot
    [Tooltip("How much time we wait inbetween being allowed to take another shot")]
    public float MinTimeBetweenShots = 0.1f;

    /// How strong the recoil animation is for this weapon, when a shot is fired.
    [Tooltip("How strong the recoil animation is for this weapon, when a shot is fired.")]
    public float RecoilAnimationPercent = 1f;

    protected ProjectileWeaponBase()
        : base()
    {
        // nothing
    }

    protected override void Start()
    {
        // Without a current game mode the weapon only disables itself; base.Start never runs.
        if (GameMode.Current == null) 
        {
            Debuger.LogWarning("Our weapon was left in our scene as a standalone! Don't do this! Destroying now");
            enabled = false;
        }
        else
        {
            base.Start();
        }
    }

    public override void ActuateWeapon()
    {
        base.ActuateWeapon();
        SetupMuzzleFlash();
    }

    protected void SetupMuzzleFlash()
    {
        if (WeaponTip != null)
        {
            if (MuzzleFlashPrefab == null) return; // no muzzle flash prefab, which is fine
            // The prefab field is replaced by the new instance, so each later call clones that
            // instance and parents another flash to the tip.
            MuzzleFlashPrefab = Instantiate(MuzzleFlashPrefab) as GameObject;
            MuzzleFlashPrefab.transform.parent = WeaponTip;
            MuzzleFlashPrefab.transform.position = WeaponTip.position;
            MuzzleFlashPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
            MuzzleFlashPrefab.transform.localRotation = Quaternion.identity;
            
            // The flash starts hidden.
            MuzzleFlashPrefab.SetActive(false);
        }
        else Debuger.LogWarning("Your projectile weapon " + name + " has no weapon tip point defined. This screws up a lot of the projectile weapon algorithms!");

        
    }

    public void EjectExpendedShell()
    {
        if (ExpendedShell && ExpendedShellEjectLocation)
        {
            Rigidbody expendedShellInstance = Manager<RRSpawnPool>.Instance.Spawn(ExpendedShell, ExpendedShellEjectLocation.position, ExpendedShellEjectLocation.rotation, true) as Rigidbody;
            // The shell starts at the bike's velocity so it doesn't lag behind a moving bike, then
            // gets its eject kick.
            expendedShellInstance.velocity = associatedActor.RRBike.BikeRigidbody.velocity;
            expendedShellInstance.AddForce(ExpendedShellEjectLocation.forward * ExpendedShellEjectForce, ForceMode.VelocityChange);  // add a velocity change to send the shell flying
        }

    }
    /// <summary>
    /// Create an instance of this bullet projectile in space, with the correct forward direction and behavior
    /// </summary>
    public void CreateBullet(Vector3 forwardDirection, Transform target)
    {
        if (BulletPrefab)
        {
            Vector3 newrot = associatedActor.RRBike.transform.rotation.eulerAngles;
            newrot.y = WeaponTip.eulerAngles.y;
            GameObject bulletInstance = Manager<RRSpawnPool>.Instance.Spawn(BulletPrefab, true) as GameObject;
            
            // set up position and target
            bulletInstance.transform.forward = forwardDirection;
            // The bullet spawns 2 units ahead of the tip along its firing direction and is given
            // the bike's velocity.
            bulletInstance.transform.position = WeaponTip.position + forwardDirection.normalized * 2f;

            bulletInstance.GetComponent<SimpleBullet>().velocity = associatedActor.RRBike.BikeRigidbody.velocity;
        }

    }

}
