/*
 * Runs an AI rider's pipe bomb drop. AttemptToDropPipe checks capability, FireRound, state and the
 * AI's speed, then picks a random hand, clones the held weapon there and starts the clone's
 * countdown. The DropPipe coroutine then lets go after 0.05 seconds and spends the round.
 * ReleaseCopyOfExpendableWeaponInHand, reached from the drop animation or a cancelled move, turns
 * the clone into a free physics body. CountdownOver spawns the explosion at the clone and starts
 * the cooldown that returns the state to READY_TO_LIGHT_FUSE.
 */
using UnityEngine;
using System.Collections;
using SGF;


public class AIPipeBombCombatController : AICombatControllerBase {

    public DroppableWeapon DroppableWeapon { get; private set; }

    public enum EnumFuseDroppableWeaponState {
        READY_TO_LIGHT_FUSE,
        FUSE_LIT,
        WAITING_BETWEEN_DROPS,
    }
    public EnumFuseDroppableWeaponState currentDroppableWeaponState;
    protected GameObject currentCopyOfExpendableObjectInHand;

    public bool IsACopyOfThePhysicalWeaponInHand { get { return currentCopyOfExpendableObjectInHand != null; } }

    private bool pipeInHandReadyToDrop;
    float DroppableSpinTorque = -5f;
    private MeleeCombatScript.AttackSide attackSide;

    public override void StartupAIWeapon() {
        base.StartupAIWeapon();

        DroppableWeapon = GetComponent<DroppableWeapon>();
        
        if (DroppableWeapon == null) {
            Debuger.LogWarning("We have a droppable weapon combat script assigned to a weapon that isn't a Droppable Weapon (doesn't have the DroppableWeapon script assigned to it)");
        }
    }

    void OnDisable() {
        // If we existed, this is what gets triggered when an AI dies. 
        if (pipeInHandReadyToDrop) {
            riderAnimScript.LetGoOfDroppableWeapon();
            pipeInHandReadyToDrop = false;
        }
        // This is different from the BikeCombatController in that the fuse being lit
        // doesn't change the status of the weapon itself or make the player unable to drop it.

        currentDroppableWeaponState = EnumFuseDroppableWeaponState.READY_TO_LIGHT_FUSE;
    }

    public virtual Rigidbody GetCopyOfExpendableWeaponInHand() {
        if (currentCopyOfExpendableObjectInHand == null) {
            Debuger.LogWarning("We're trying to release a copy of an expendable weapon from our hand, but there's no copy to release. This may not be an error.");
            return null;
        }

        // This copy stuff is to help reduce the cost of Instantiate at runtime.
        currentCopyOfExpendableObjectInHand.transform.parent = null;
        // Enabling the collider and clearing isKinematic hand the copy over to physics. Taking the
        // bike's velocity makes it leave at the rider's speed instead of from rest.
        currentCopyOfExpendableObjectInHand.GetComponentInChildren<Collider>().enabled = true;
        Rigidbody returnRigidbody = currentCopyOfExpendableObjectInHand.GetComponentInChildren<Rigidbody>();
        if (returnRigidbody) {
            returnRigidbody.isKinematic = false;
            returnRigidbody.velocity = bikeRigidbody.velocity;
            returnRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }
        return returnRigidbody;
    }

    public void AttemptToDropPipe(Bike target) {
        //If this AI shouldn't be throwing grenades anymore... 
        if (associatedActor.currentCapabilityState != Actor.CapabilityState.NORMAL || FireRound <= 0) {
            return;
        } else if (currentDroppableWeaponState != EnumFuseDroppableWeaponState.READY_TO_LIGHT_FUSE) {
            return;
        }

        // The value only decides whether to drop at all. CalculateFuseLength returns 0 only when
        // the AI is missing or slower than 40, because every other result is clamped to at least
        // 1.65.
        float fuseLength = CalculateFuseLength(target);

        if (fuseLength == 0) {
            return;
        }

        currentDroppableWeaponState = EnumFuseDroppableWeaponState.FUSE_LIT;

        // set the physical weapon to the correct hand

        if (UnityEngine.Random.value > 0.5f) {
            attackSide = MeleeCombatScript.AttackSide.LEFT;
            riderAnimScript.HoldDroppableWeaponLeft();
            ShiftPhysicalWeaponToAppropriateHand(MeleeCombatScript.AttackSide.LEFT);
        } else {
            attackSide = MeleeCombatScript.AttackSide.RIGHT;
            riderAnimScript.HoldDroppableWeaponRight();
            ShiftPhysicalWeaponToAppropriateHand(MeleeCombatScript.AttackSide.RIGHT);
        }

        // The copy is created after the physical weapon has been moved, so it starts at the chosen
        // hand's pose and under that hand's parent.
        currentCopyOfExpendableObjectInHand = CreateExpendableCopyOfPhysicalWeapon();
        currentCopyOfExpendableObjectInHand.GetComponent<PipebombAndC4CountDownAndFuse>().StartMyCountdownAndFuse(true);

        // This should be called from the ride anim script, just after the "hold droppable weapon" animation, so we have some windup.
        pipeInHandReadyToDrop = true;
        // If the countdown ends before DropPipe resumes, CountdownOver's StopAllCoroutines cancels
        // it. That drop's FireRound decrement and hand release then do not happen.
        StartCoroutine(DropPipe());
    }

    public void DropBombAnimationPlayed() {
        ReleaseCopyOfExpendableWeaponInHand();
    }

    public Rigidbody ReleaseCopyOfExpendableWeaponInHand() {
        currentDroppableWeaponState = EnumFuseDroppableWeaponState.WAITING_BETWEEN_DROPS;

        Rigidbody released = GetCopyOfExpendableWeaponInHand();
        // If the bike hasn't been destroyed.
        if (released) {
            // An impulse torque of DroppableSpinTorque about the bike's right axis makes the
            // released bomb tumble.
            released.AddTorque(bikeRigidbody.transform.right * DroppableSpinTorque, ForceMode.Impulse);
        } else {
            Debuger.Log("Rigidbody of AI's droppable explosive is null.");
        }
        return null;
    }

    public void CountdownOver(GameObject copyToDetonate) {
        // Stopping all coroutines clears any pending DropPipe and any earlier cooldown, so only
        // the cooldown started below can restore READY_TO_LIGHT_FUSE.
        StopAllCoroutines();

        currentDroppableWeaponState = EnumFuseDroppableWeaponState.WAITING_BETWEEN_DROPS;
        StartCoroutine(WaitAndReActivatePhysicalWeaponObject());

        DroppableExplosiveWeapon explosive = DroppableWeapon as DroppableExplosiveWeapon;

        // Only a DroppableExplosiveWeapon produces an explosion. For any other DroppableWeapon,
        // the copy is not destroyed here.
        if (explosive != null) {
            GameObject go = Manager<RRSpawnPool>.Instance.Spawn(explosive.explosionObj, copyToDetonate.transform.position, Quaternion.identity, true) as GameObject;
            ExplosionScript tempExplosion = go.GetComponent<ExplosionScript>();
            tempExplosion.associatedWeapon = DroppableWeapon;
            tempExplosion.maxExplosionDamage = explosive.MaxExplosionBaseDamagePts;
            tempExplosion.Explode(13, false, associatedActor.actorAISettings.isBoss);

            Destroy(copyToDetonate);
        }
    }

    /// <summary>
    /// FUSE_LIT lasts only until DropPipe resumes 0.05 seconds later, so a cancel releases the copy
    /// only inside that window.
    /// </summary>
    public void CurrentMoveCancelled() {
        // If we're holding the fuse lit bomb in our hand, and not in the "wait" state that happens after releasing it.
        if (currentDroppableWeaponState == EnumFuseDroppableWeaponState.FUSE_LIT) {
            ReleaseCopyOfExpendableWeaponInHand();
        }
    }

    protected GameObject CreateExpendableCopyOfPhysicalWeapon() {
        WeaponBase currentWeapon = this.WeaponSelector.currentWeaponSelected;

        GameObject copyOfPhysicalWeapon = UnityEngine.Object.Instantiate(currentWeapon.PhysicalWeapon, currentWeapon.PhysicalWeapon.transform.position, currentWeapon.PhysicalWeapon.transform.rotation) as GameObject;
        copyOfPhysicalWeapon.transform.parent = currentWeapon.PhysicalWeapon.transform.parent;

        return copyOfPhysicalWeapon;
    }

    protected bool StillInRiderHand(GameObject copyOfDroppable) {
        // Copies are parented to the physical weapon's parent, and
        // ShiftPhysicalWeaponToAppropriateHand sets that to a hand transform's parent. A match
        // with either hand's parent therefore means the copy is still held.
        return copyOfDroppable.transform.parent == this.WeaponSelector.rightHandWeaponTransform.parent || copyOfDroppable.transform.parent == this.WeaponSelector.leftHandWeaponTransform.parent;
    }

    /// <summary>
    /// Estimates the seconds the target needs to cover the gap: sqrt(d²/s²) is d/s. The result is
    /// scaled by 1.4, shifted by up to 1.5 either way, and clamped to 1.65 to 4. For example, 60
    /// units apart with the target at speed 30 gives 2 seconds, then 2.8, then anywhere from 1.3 to
    /// 4.3, which the clamp narrows to 1.65 to 4.
    /// </summary>
    private float CalculateFuseLength(Bike target) {
        if(associatedActor) {
            if(associatedActor.RRBike.ForwardSpeed < 40f) {
                return 0f;
            }
        } else {
            return 0f;
        }
        float targetSpeed = target.ForwardSpeed;
        // Flooring the target speed at 20 keeps a slow or stopped target from inflating the
        // estimate or dividing by zero.
        if(targetSpeed < 20f) {
            targetSpeed = 20f;
        }
        float distanceForRocket = (bikeTransform.position - target.bikePosition).sqrMagnitude;
        float fuseLength = Mathf.Sqrt(distanceForRocket / (targetSpeed * targetSpeed));
        fuseLength *= 1.4f;
        fuseLength += UnityEngine.Random.Range(-1.5f, 1.5f);

        if(fuseLength < 1.65f) {
            return 1.65f;
        } else if(fuseLength > 4f) {
            return 4f;
        } else {
            return fuseLength;
        }
    }

    private IEnumerator DropPipe() {
        yield return new WaitForSeconds(0.05f);

        currentDroppableWeaponState = EnumFuseDroppableWeaponState.WAITING_BETWEEN_DROPS;
        if (attackSide == MeleeCombatScript.AttackSide.LEFT) {
            riderAnimScript.LetGoDroppableWeaponLeft();
        } else {
            riderAnimScript.LetGoDroppableWeaponRight();
        }
        riderAnimScript.LetGoOfDroppableWeapon();
        pipeInHandReadyToDrop = false;

        FireRound--;
        if (FireRound == 0) {
            // Invoke calls FireComplete_Invoke by name after fireCompleteDelay, so the null check
            // on the event happens then, not now.
            Invoke("FireComplete_Invoke", fireCompleteDelay);
        }
    }

    private void FireComplete_Invoke() {
        if (fireCompleteEvent != null) {
            fireCompleteEvent();
        }
    }

    private IEnumerator WaitAndReActivatePhysicalWeaponObject() {
        // The cooldown length comes from the actor's AI settings, and a new drop can begin only
        // after it elapses.
        yield return new WaitForSeconds(associatedActor.actorAISettings.TimeBetweenPipebombAttacks);

        currentDroppableWeaponState = EnumFuseDroppableWeaponState.READY_TO_LIGHT_FUSE;
    }

    protected void ShiftPhysicalWeaponToAppropriateHand(MeleeCombatScript.AttackSide newAttackSide) {
        Transform physicalWeaponTransform = WeaponSelector.currentWeaponSelected.PhysicalWeapon.transform;
        Transform parentHandTransform = newAttackSide == MeleeCombatScript.AttackSide.RIGHT ? WeaponSelector.rightHandWeaponTransform : WeaponSelector.leftHandWeaponTransform;
        // The weapon goes under the hand transform's parent and takes the hand transform's world
        // position and rotation.
        physicalWeaponTransform.parent = parentHandTransform.parent;
        physicalWeaponTransform.rotation = parentHandTransform.rotation;
        physicalWeaponTransform.position = parentHandTransform.position;
    }
}
