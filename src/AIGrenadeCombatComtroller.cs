/*
 * Runs an AI rider's grenade attack against the player. StartupAIWeapon caches the player's actor,
 * the player's bike transform and the ThrowableExplosiveWeapon on this object. Until it runs,
 * Update does nothing because the cached transform is null. Each frame Update tests range,
 * cooldown, remaining FireRound and capability, then calls AttemptToThrowGrenade, which spawns
 * three pooled indicators on distinct lanes with a pooled grenade thrown at each. When FireRound
 * reaches zero, fireCompleteEvent is raised fireCompleteDelay seconds later.
 */
using UnityEngine;
using System.Collections;
using SGF;


public class AIGrenadeCombatComtroller : AICombatControllerBase {

    public ThrowableExplosiveWeapon ThrowableWeapon { get; private set; }

    public Grenade grenadePrefab;
    public GameObject grenadeIndicatorPrefab;

    public float trajectoryHeight;
    public int trajectorySectionDetail;

    public enum EnumThrowableWeaponState {
       Ready_To_Warming,
       Warming,
       Waiting_Between_Throw,
    }
    public EnumThrowableWeaponState currentThrowableWeaponState;
    protected GameObject currentCopyOfExpendableObjectInHand;
    private bool grenadeInHandReadyToThrow;
    float ThrowableSpinTorque = -5f;
    float momentOfLastThrow;
    Actor target;
    Transform targetTransform;
    public ExplosionScript Explosion;
    Vector3[] currentTrajectoryNods;

    public override void StartupAIWeapon() {
        base.StartupAIWeapon();
        
        target = GameMode.Current.Player.actor;
        targetTransform = target.RRBike.transform;
        ThrowableWeapon = GetComponent<ThrowableExplosiveWeapon>();
        // Starting the clock here makes the first throw wait MinTimeBetweenThrow plus WarmingTime
        // after startup.
        momentOfLastThrow = Time.time;

        if (ThrowableWeapon == null) {
            Debuger.LogWarning("We have a droppable weapon combat script assigned to a weapon that isn't a Droppable Weapon (doesn't have the DroppableWeapon script assigned to it)");
        }
    }

    void OnDisable() {
        // If we existed, this is what gets triggered when an AI dies. 
        if (grenadeInHandReadyToThrow) {
            riderAnimScript.ThrowGrenadeForBoss();
            grenadeInHandReadyToThrow = false;
        }

        // Resetting the state lets the controller throw again if it is re-enabled.
        currentThrowableWeaponState = EnumThrowableWeaponState.Ready_To_Warming;
    }

    void Update() {
        if (targetTransform == null) {
            return;
        }
        // Squared distances avoid a square root, so the bounds below are squared to match. For
        // example, a maxThrowRange of 40 compares against 1600, and the 15-unit minimum compares
        // against 225.
        float sqrMagnitude = (targetTransform.position - associatedActor.VehicleTransform.position).sqrMagnitude;
        // Throws only between 15 units and maxThrowRange from the player. The wait after the last
        // throw is MinTimeBetweenThrow plus WarmingTime. Nothing is thrown, and no round is used,
        // once FireRound reaches zero or while the rider is stunned.
        if (targetTransform != null && sqrMagnitude <= ThrowableWeapon.maxThrowRange * ThrowableWeapon.maxThrowRange && sqrMagnitude >= 15 * 15 && Time.time > momentOfLastThrow + ThrowableWeapon.MinTimeBetweenThrow + ThrowableWeapon.WarmingTime && FireRound > 0
                && associatedActor.currentCapabilityState == Actor.CapabilityState.NORMAL) {
            // This should be called from the ride anim script, just after the "grenade in hand" animation, so we have some windup.

            AttemptToThrowGrenade(targetTransform);
            // The round is spent even if AttemptToThrowGrenade spawned nothing because a prefab
            // was unassigned.
            FireRound--;
            if (FireRound == 0 && fireCompleteEvent != null) {
                StartCoroutine(DelayFireCompleteEvent());
            }
        }
    }

    private IEnumerator DelayFireCompleteEvent() {
        yield return new WaitForSeconds(fireCompleteDelay);
        fireCompleteEvent();
    }

    public void AttemptToThrowGrenade(Transform target) {
        if (associatedActor.currentCapabilityState != Actor.CapabilityState.NORMAL || currentThrowableWeaponState != EnumThrowableWeaponState.Ready_To_Warming) {
            return;
        }

        if (grenadeIndicatorPrefab != null && grenadePrefab != null) {
            // The first three entries of the shuffled set are distinct values from 1 to 4, so the
            // three grenades go to three different lanes and one lane gets none.
            int[] lanes = ShuffleLaneIndex(3);
            for (int i = 0; i < 3; i++) {
                GameObject tempIndicator = Manager<RRSpawnPool>.Instance.Spawn(grenadeIndicatorPrefab, true) as GameObject;
                // Each indicator is tied to the player actor and a lane, and it is set to expire
                // after 2.2 seconds.
                tempIndicator.GetComponent<GrenadeIndicatorController>().InitializeIndicator(this.target, lanes[i]);
                tempIndicator.GetComponent<DestroyAfterTime>().TimeBeforeDestroy = 2.2f;
                Grenade tempGrenade = Manager<RRSpawnPool>.Instance.Spawn(grenadePrefab, true) as Grenade;
                tempGrenade.ThrowGrenade(associatedActor.VehicleTransform, tempIndicator.transform, ThrowableWeapon, true);
            }
        }

        // The cooldown restarts on every call that gets past the state check, whether or not
        // anything was spawned.
        momentOfLastThrow = Time.time;
        
        // Would be "In Warming", but we don't actually use the warming up state in this implementation. 
        currentThrowableWeaponState = EnumThrowableWeaponState.Ready_To_Warming;
    }

    /// <summary>
    /// Swaps each of the first shuffleTimes slots with a random slot among all four, so the array
    /// stays a permutation of 1 to 4 and any prefix has no repeats. With shuffleTimes 2, rand 3
    /// gives {4,2,3,1}, then rand 0 gives {2,4,3,1}.
    /// </summary>
    private int[] ShuffleLaneIndex(int shuffleTimes) {
        int[] set = new int[]{1,2,3,4};
        for (int i = 0; i < shuffleTimes; i++) {
            int rand = UnityEngine.Random.Range(0, 4);
            int item = set[rand];
            set[rand] = set[i];
            set[i] = item;
        }
        return set;
    }

    protected GameObject CreateExpendableCopyOfPhysicalWeapon() {
        WeaponBase currentWeapon = WeaponSelector.currentWeaponSelected;

        // Clones the selected weapon's physical object at its current world pose and puts the
        // clone under the same parent, so it appears where the held weapon is.
        GameObject copyOfPhysicalWeapon = UnityEngine.Object.Instantiate(currentWeapon.PhysicalWeapon, currentWeapon.PhysicalWeapon.transform.position, currentWeapon.PhysicalWeapon.transform.rotation) as GameObject;
        copyOfPhysicalWeapon.transform.parent = currentWeapon.PhysicalWeapon.transform.parent;

        return copyOfPhysicalWeapon;
    }
}
