/*
 * Drives a rider's pipe bomb as a four-state cycle run from Update. With a fuse, the first
 * ranged-attack click makes an expendable copy in the chosen hand and starts its countdown, and a
 * second click starts the drop or throw animation; a fuse-less weapon goes straight to the
 * animation. DropBombAnimationPlayed then releases the copy, which spends a round, spins it and,
 * for throwable weapons, launches it at the best target in the attack cone or straight ahead.
 * CountdownOver spawns the explosion wherever the copy is, and the waiting state returns to ready
 * once MinTimeBetweenDrops has passed and rounds remain. StartupWeapon must run first so the
 * throwable and hasFuse flags are set.
 */
using System;
using UnityEngine;
using SGF;

public class PlayerPipeBombCombatController : PlayerExpendablesCombatController {

	void Update () {
		CheckForDroppableWeaponInput ();
	}

	/// <summary>
	/// Scaled by the bike's right axis and applied as a velocity change on release, so the copy's
	/// spin does not depend on its mass.
	/// </summary>
	private const float DroppableSpinTorque = -5f;

	/// <summary>
	/// Starts at READY_TO_LIGHT_FUSE, the first member, unless set otherwise.
	/// </summary>
	public EnumFuseDroppableWeaponState currentDroppableWeaponState;
	/// <summary>
	/// States advance from ready to lit, to animating, to waiting, then back to ready; a weapon
	/// without a fuse skips FUSE_LIT.
	/// </summary>
	public enum EnumFuseDroppableWeaponState
	{
		READY_TO_LIGHT_FUSE,
		FUSE_LIT,
		DOING_DROP_ANIMATION,
		WAITING_AFTER_DROP
	}
	public DroppableWeapon droppableWeapon;
	/// <summary>
	/// Copied from the DroppableExplosiveWeapon in StartupWeapon; it and hasFuse stay false when
	/// the weapon is not of that type.
	/// </summary>
	bool throwable;
	[SerializeField] AudioSource grenadeThrowAudio;
	bool hasFuse;
	/// <summary>
	/// Starts at -float.MaxValue so the first cooldown check in the waiting state passes at once.
	/// </summary>
	private float momentOfDropOfPreviousPipeBomb = -float.MaxValue;
	/// <summary>
	/// Only y (upward) and z (forward) are read in this class; both are applied with
	/// ForceMode.Acceleration, so the copy's mass does not matter.
	/// </summary>
	private Vector3 pipeBombPhysProjectileInitForce = new Vector3 (0f, 490f, 1250f);
	/// <summary>
	/// Chosen every frame by the melee script for non-throwable weapons; throwable weapons leave it
	/// at NONE and use the right hand.
	/// </summary>
	private MeleeCombatScript.AttackSide attackSide = MeleeCombatScript.AttackSide.NONE;

	public override void StartupWeapon ()
	{
		base.StartupWeapon ();
		// Without a DroppableWeapon component only a warning is logged, leaving droppableWeapon
		// unassigned and both flags false.
		if (GetComponent<DroppableWeapon> ()) {
			droppableWeapon = GetComponent<DroppableWeapon> ();
            DroppableExplosiveWeapon explosive = droppableWeapon  as DroppableExplosiveWeapon;
            throwable = explosive == null ? false : explosive.throwable;
            hasFuse = explosive == null ? false : explosive.hasFuse;
		} else {
			Debuger.LogWarning ("Setup-We have a droppable weapon combat script assigned to a weapon that isn't a Droppable Weapon (doesn't have the DroppableWeapon script assigned to it)");
		}
	}

	public void DropBombAnimationPlayed ()
	{
		ReleaseCopyOfPhysicalWeaponInHand ();
		MakeCountdownTextInRearviewMirror();
	}

	public override Rigidbody ReleaseCopyOfPhysicalWeaponInHand ()
	{
		// State and drop time are set even when no copy is held, so cancelling with nothing in
		// hand still starts the cooldown.
		currentDroppableWeaponState = EnumFuseDroppableWeaponState.WAITING_AFTER_DROP;
		momentOfDropOfPreviousPipeBomb = Time.time;
		if (currentCopyOfPhysicalWeaponInHand != null) {
			// A round is spent only when a copy actually exists to release.
			DecrementRoundsRemaining ();
			Rigidbody releasedWeaponRigidbody = base.ReleaseCopyOfPhysicalWeaponInHand ();
			releasedWeaponRigidbody.AddTorque (bikeRigidbody.transform.right * DroppableSpinTorque, ForceMode.VelocityChange);
			if (throwable) {
				float bestDistanceRatio = 0;
				// bestDistanceRatio comes back from the target finder and scales the horizontal
				// launch force below.
				Participant bestTarg = associatedPlayer.actor.UnchangingElements.myWeaponSelectScript.DetectZoneForAIProjectileWeapons.GetParticipentInAttackRange(bikeRigidbody.transform, fov_AttackRange, minDistance_AttackRange, maxDistance_AttackRange, out bestDistanceRatio);
				Actor aiTarg = bestTarg as Actor;
				// A target that is neither an Actor nor an RRAdvancedCar leaves
				// vehicleTargTransform null, so the bomb goes straight ahead as if nothing was
				// found.
				RRAdvancedCar aiCarTarg = bestTarg as RRAdvancedCar;
				Transform vehicleTargTransform = null;
				if (aiTarg != null) {
					vehicleTargTransform = aiTarg.VehicleTransform;
				} else if(aiCarTarg != null) {
					vehicleTargTransform = aiCarTarg.VehicleTransform;
				}
				Vector3 initForce = Vector3.zero;
				if (vehicleTargTransform == null) {
					// No target: 490 straight up plus 1250 along the bike's forward.
					initForce = Vector3.up * pipeBombPhysProjectileInitForce.y + bikeRigidbody.transform.forward * pipeBombPhysProjectileInitForce.z;
				} else {
					Vector3 dirTowardTarget = vehicleTargTransform.position - releasedWeaponRigidbody.transform.position;
					float targHeightOffsetNeeded = dirTowardTarget.y;
					// Aims 1.5 above the target's origin. Example: a target 2 below gives -0.5, so
					// the upward force is 490 + (-0.5 × 4) = 488.
					targHeightOffsetNeeded += 1.5f;
					dirTowardTarget.y = 0;
					dirTowardTarget.Normalize ();
					// The horizontal part grows with the square root of the ratio; a ratio of 0.25
					// gives 52.084 × 0.5 = 26.042 along the flat direction.
					initForce = dirTowardTarget * 52.084f * Mathf.Sqrt(bestDistanceRatio) + Vector3.up * (pipeBombPhysProjectileInitForce.y + targHeightOffsetNeeded * 4f);
				}
				// The copy inherits the bike's velocity before the launch force is added, so the
				// throw is relative to the moving rider.
				releasedWeaponRigidbody.velocity = bikeRigidbody.velocity;
				releasedWeaponRigidbody.AddForce (initForce, ForceMode.Acceleration);
				if (SavedDataManager.Settings.sfxON) {
					grenadeThrowAudio.RRPlay ();
				}
				// Only thrown copies carrying a Grenade component are flagged to explode here.
				Grenade grenadeScript = currentCopyOfPhysicalWeaponInHand.GetComponent<Grenade> ();
				if (grenadeScript) {
					grenadeScript.shouldExplode = true;
				}
			}
		}
		// Callers get null on every path; the released rigidbody is used only inside this method.
		return null;
	}

	public override void CountdownOver (GameObject copyToDetonate)
	{
		// If the fuse ran out while the copy was still in hand, no release happened, so the state,
		// cooldown start and round are handled here.
		if (StillInRiderHand (copyToDetonate)) {
			currentDroppableWeaponState = EnumFuseDroppableWeaponState.WAITING_AFTER_DROP;
			momentOfDropOfPreviousPipeBomb = Time.time;
			DecrementRoundsRemaining ();
		}
		DroppableExplosiveWeapon explosive = this.droppableWeapon as DroppableExplosiveWeapon;
		// The pooled explosion is spawned at the copy's position and the copy destroyed only for
		// explosive weapons; otherwise the copy is left as is.
		if (explosive != null) {
			GameObject explosion = Manager<RRSpawnPool>.Instance.Spawn (explosive.explosionObj, copyToDetonate.transform.position, Quaternion.identity, true) as GameObject;
			explosion.GetComponent<ExplosionScript> ().associatedWeapon = this.droppableWeapon;
			explosion.GetComponent<ExplosionScript> ().maxExplosionDamage = explosive.MaxExplosionBaseDamagePts;
			explosion.GetComponent<ExplosionScript> ().Explode (13f, false, false);
			Destroy (copyToDetonate);
		}
	}

	public override void CurrentMoveCancelled ()
	{
		// Cancelling while lit or mid-animation releases the copy; the other states hold nothing
		// to let go of.
		if (currentDroppableWeaponState == EnumFuseDroppableWeaponState.FUSE_LIT || currentDroppableWeaponState == EnumFuseDroppableWeaponState.DOING_DROP_ANIMATION) {
			ReleaseCopyOfPhysicalWeaponInHand ();
		}
	}

	private void CheckForDroppableWeaponInput ()
	{
		// The hand is picked each frame only for dropped weapons; throwable ones always use the
		// right hand.
		if (!throwable) {
			attackSide = associatedPlayer.actor.UnchangingElements.myMeleeCombatScript.AutoChooseAttackSide ();
		}
		if (currentDroppableWeaponState == EnumFuseDroppableWeaponState.READY_TO_LIGHT_FUSE && hasFuse) {
			// Bomb fuse is not lit and we want to light it. We do nothing to drop it...we just want to light it. Next press of this button will make sure
			// we can drop it.
			if (actorController.RangedAttackClick) {
				// While knocked off the bike the click is ignored and the state stays ready.
				if(associatedPlayer.actor.RRBike.IsKnockedOffBike)
					return;
				currentDroppableWeaponState = EnumFuseDroppableWeaponState.FUSE_LIT;
				if(throwable) {
					ShiftPhysicalWeaponToAppropriateHand(MeleeCombatScript.AttackSide.RIGHT);
				} else if(attackSide == MeleeCombatScript.AttackSide.LEFT) {
					riderAnimScript.HoldDroppableWeaponLeft ();
					ShiftPhysicalWeaponToAppropriateHand (MeleeCombatScript.AttackSide.LEFT);
				} else {
					riderAnimScript.HoldDroppableWeaponRight ();
					ShiftPhysicalWeaponToAppropriateHand (MeleeCombatScript.AttackSide.RIGHT);
				}
				// The template is switched on only while the copy is made, then hidden again so
				// only the lit copy shows.
				droppableWeapon.PhysicalWeapon.SetActive (true);
				currentCopyOfPhysicalWeaponInHand = CreateExpendableCopyOfPhysicalWeapon ();
				droppableWeapon.PhysicalWeapon.SetActive (false);
				currentCopyOfPhysicalWeaponInHand.GetComponent<PipebombAndC4CountDownAndFuse> ().StartMyCountdownAndFuse (true);
			}
        } else if (currentDroppableWeaponState == EnumFuseDroppableWeaponState.FUSE_LIT || (!hasFuse && currentDroppableWeaponState == EnumFuseDroppableWeaponState.READY_TO_LIGHT_FUSE)) {
			// if we've already lit the bomb and are now trying to drop it, or we are able to just drop the bomb without having to light its fuse...
            
			if (actorController.RangedAttackClick) {
                
				// A fuse-less weapon makes its copy only now, since the lighting step was skipped.
				if (!hasFuse) {
					currentCopyOfPhysicalWeaponInHand = CreateExpendableCopyOfPhysicalWeapon ();
				}
				// The release waits for DropBombAnimationPlayed; until then no branch matches this
				// state, so further clicks do nothing.
				currentDroppableWeaponState = EnumFuseDroppableWeaponState.DOING_DROP_ANIMATION;
				if (throwable) {
					riderAnimScript.ThrowPipeBombForward ();
				} else {
					if (attackSide == MeleeCombatScript.AttackSide.LEFT) {
						riderAnimScript.LetGoDroppableWeaponLeft ();
					} else {
						riderAnimScript.LetGoDroppableWeaponRight ();
					}
					riderAnimScript.LetGoOfDroppableWeapon ();
				}
			}
        } else if (currentDroppableWeaponState == EnumFuseDroppableWeaponState.WAITING_AFTER_DROP) {
			// With no rounds left the cycle stops in the waiting state.
			if (RemainingRounds <= 0) {
				return;
			}
			float timeBetweenDrops = droppableWeapon.MinTimeBetweenDrops;
			// Example: dropped at 10 s with MinTimeBetweenDrops of 2, the weapon becomes ready
			// after 12 s.
			if (Time.time > momentOfDropOfPreviousPipeBomb + timeBetweenDrops) {
				currentDroppableWeaponState = EnumFuseDroppableWeaponState.READY_TO_LIGHT_FUSE;
				// The template is shown again in the right hand only if this weapon is still the
				// selected one.
				if (weaponSelector.currentWeaponSelected == droppableWeapon)
				{
					droppableWeapon.PhysicalWeapon.SetActive (true);
					ShiftPhysicalWeaponToAppropriateHand (MeleeCombatScript.AttackSide.RIGHT);
				}
			}
		}
	}

    private void MakeCountdownTextInRearviewMirror() {
        // Moves the held copy's countdown text onto this object's layer; it does nothing when
        // there is no copy, no countdown component or no text.
        if(currentCopyOfPhysicalWeaponInHand != null) {
            PipebombAndC4CountDownAndFuse pipebombFuseCountdown = currentCopyOfPhysicalWeaponInHand.GetComponent<PipebombAndC4CountDownAndFuse>();
            if(pipebombFuseCountdown != null && pipebombFuseCountdown.countdown3dText != null) {
                pipebombFuseCountdown.countdown3dText.gameObject.layer = this.gameObject.layer;
            }
        }
	}
}
