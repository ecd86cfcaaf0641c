/*
 * Runs an AI rider's landmine attack against the player. StartupAIWeapon caches the player's bike
 * transform and the ThrowableExplosiveWeapon, and Update then checks range, cooldown, remaining
 * FireRound and capability each frame. When all pass, Update calls AttemptToThrowGrenade, which
 * places two pooled landmines on two distinct lanes ten road nodes ahead of the AI. When FireRound
 * reaches zero, fireCompleteEvent is raised after fireCompleteDelay.
 */
using UnityEngine;
using System.Collections;
using SGF;


public class AILandmineCombatController : AICombatControllerBase {

    public ThrowableExplosiveWeapon ThrowableWeapon { get; private set; }

    public Landmine landminePrefab;

    public enum EnumThrowableWeaponState {
       Ready_To_Warming,
       Warming,
       Waiting_Between_Throw,
    }
    protected GameObject currentCopyOfExpendableObjectInHand;
    float momentOfLastThrow;
    Actor target;
    Transform targetTransform;
    private bool grenadeInHandReadyToThrow;

    public override void StartupAIWeapon() {
        base.StartupAIWeapon();
        
        target = GameMode.Current.Player.actor;
        targetTransform = target.RRBike.transform;
        ThrowableWeapon = GetComponent<ThrowableExplosiveWeapon>();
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
    }

    void Update() {
        if (targetTransform != null) {
            // There is no minimum distance here: only maxThrowRange, compared squared, bounds how
            // far the player may be.
            if ((targetTransform.position - associatedActor.VehicleTransform.position).sqrMagnitude <= ThrowableWeapon.maxThrowRange * ThrowableWeapon.maxThrowRange
                    && Time.time > momentOfLastThrow + ThrowableWeapon.MinTimeBetweenThrow + ThrowableWeapon.WarmingTime
                    && FireRound > 0
                    && associatedActor.currentCapabilityState == Actor.CapabilityState.NORMAL) {
                // This should be called from the ride anim script, just after the "grenade in hand" animation, so we have some windup.

                AttemptToThrowGrenade(targetTransform);
                FireRound--;
                if (FireRound == 0 && fireCompleteEvent != null) {
                    StartCoroutine(DelayFireCompleteEvent());
                }
            }
        }
    }

    private IEnumerator DelayFireCompleteEvent() {
        yield return new WaitForSeconds(fireCompleteDelay);
        fireCompleteEvent();
    }

    public void AttemptToThrowGrenade(Transform target) {
        // Unlike grenades, there is no state check. The distance, cooldown and capability tests in
        // Update are the only gating.
        if (associatedActor.currentCapabilityState != Actor.CapabilityState.NORMAL) {
            return;
        }

        if (landminePrefab != null) {
            // Two distinct lanes from 1 to 4 come from the shuffled set, so the two mines never
            // share a lane.
            int[] lanes = ShuffleLaneIndex(2);
            for (int i = 0; i < 2; i++) {
                var lane = lanes[i];
                var laneOffset = 0f;
                // Lanes 1 and 2 read the left offsets and lanes 3 and 4 read the right, with lanes
                // 2 and 3 both using index 0. For example, lane 1 reads leftLaneOffsets[1] and
                // lane 4 reads rightLaneOffsets[1]. Left offsets are negated so they fall on the
                // other side of the node position.
                if (lane <= 2)
                    laneOffset = -Manager<SceneManager>.Instance.mainRoad.leftLaneOffsets[2 - lane];
                else if (lane <= 4)
                    laneOffset = Manager<SceneManager>.Instance.mainRoad.rightLaneOffsets[lane - 3];
                // The target node is ten nodes past the AI's previous node, clamped to the array.
                // For example, PrevNodeIndex 95 on a 100-node road gives 99.
                var roadNodeIndex = Mathf.Clamp(associatedActor.RRRoadPosition.PrevNodeIndex + 10, 0, Manager<SceneManager>.Instance.mainRoad.nodes.Length - 1);
                var roadNode = Manager<SceneManager>.Instance.mainRoad.nodes[roadNodeIndex];
                // Crossing the road direction with the negated normal gives a sideways axis across
                // the road, and the lane offset is applied along it.
                var lane_dir = Vector3.Cross(roadNode.direction, -roadNode.normal);
                var lane_pos = roadNode.position + laneOffset * lane_dir;

                var tempLandmine = Manager<RRSpawnPool>.Instance.Spawn(landminePrefab, true) as Landmine;
                tempLandmine.WeaponThatGrenadeCameFrom = ThrowableWeapon;
                tempLandmine.transform.position = lane_pos;
                // Aligning the mine's up axis with the node's normal lays it flat on the road
                // surface.
                tempLandmine.transform.up = roadNode.normal;
                // The blink coroutine is started on this controller, not on the mine.
                StartCoroutine(tempLandmine.blinkLight.MakeLightBlink());
            }
        }

        // The cooldown restarts even when landminePrefab is unassigned and nothing was placed.
        momentOfLastThrow = Time.time;
    }

    /// <summary>
    /// This is the same partial shuffle as before: the first shuffleTimes entries are distinct
    /// values from 1 to 4.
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

        GameObject copyOfPhysicalWeapon = UnityEngine.Object.Instantiate(currentWeapon.PhysicalWeapon, currentWeapon.PhysicalWeapon.transform.position, currentWeapon.PhysicalWeapon.transform.rotation) as GameObject;
        copyOfPhysicalWeapon.transform.parent = currentWeapon.PhysicalWeapon.transform.parent;

        return copyOfPhysicalWeapon;
    }
}
