/*
 * Runs one rider's melee combat: weapon swings, kicks, deflects and the held-button critical
 * attack, all read each frame from the actor's controller in Update. An attack request picks a
 * side, clears the per-swing hit lists, starts an animation and enters the critical-attack cycle.
 * Collider callbacks (OurMeleeWeaponAttackCollision, CollisionOnOurDeflectCollider,
 * KickedSomething) then apply damage, deflect reactions, kill credit and effects. The class uses
 * the actor, weapon selector and combat controller wired up by InitializeMeleeCombat, and stays
 * disabled until ActuateMeleeCombat. Static events report landed and deflected attacks from every
 * instance to any subscriber.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BradaNo.Tools;
using UnityEngine;

public class MeleeCombatScript : MonoBehaviour {

	/// <summary>
	/// Cycle of a critical attack: each new swing or kick starts at HOLDING_BUTTON_DOWN, a swing
	/// becomes CRIT_ATTACK_ACTIVE once the button has been held past 0.26 s, and reaches
	/// CRIT_ATTACK_OVER on release, on cancel, or after the player's first critical hit.
	/// </summary>
	public enum CriticalAttackState{ 
		HOLDING_BUTTON_DOWN, 
		CRIT_ATTACK_ACTIVE, 
		CRIT_ATTACK_OVER}
 
	/// <summary>
	/// Only read in this class: any value other than NONE blocks swing and deflect input in Update
	/// and makes the actor count as involved in a grab when kicked.
	/// </summary>
	public enum GrabMoveState{
		NONE,
		ATTEMPTING_GRAB,
		OTHER_RIDER_GRABBED,
		HEADSLAMMING_GRABBED_RIDER }

	/// <summary>
	/// Passed with kill credit; a kick uses Kick.
	/// </summary>
	public enum KillType : int {
		None,
		Kick,
		Weapon,
	    Bump
	}

	/// <summary>
	/// NONE on a request means the side is chosen automatically; BOTH is forced for two-handed
	/// weapons.
	/// </summary>
	public enum AttackSide{
		LEFT, RIGHT, BOTH, NONE
	}
	public AttackSide currentAttackSide;

	/// <summary>
	/// Gates new swings and the enabling of attack colliders; this class only ever clears it.
	/// </summary>
	public bool currentlyPerformingMeleeWeaponAttack;
	public bool currentlyPerformingUninterruptableSwing;
	[Tooltip("One of these random sound effects will play when we attempt to deflect an attack.")]
	[SerializeField]
	private AudioSource DeflectAttemptSounds; // One of these random sound effects will play when we attempt to deflect an attack.
	[System.NonSerialized]
	public bool currentlyKicking;
	[SerializeField]
	private float TargetsDistanceDifference;

	/// <summary>
	/// Time.time of the last player deflect, used for the deflect cooldown.
	/// </summary>
	private float momentOfMostRecentDeflectOrCrouch = 0;
	/// <summary>
	/// Seconds handed to ClaimCreditForKill when a kick lands.
	/// </summary>
	private float TimeAfterKickToGetKillCredit = 4.5f;
	/// <summary>
	/// Kept so the deflect coroutine and CancelCurrentDeflectMove can turn off the collider that
	/// was enabled.
	/// </summary>
	private Collider currentDeflectCollider;

	public Collider kickLeftCollider;
	public Collider kickRightCollider;

	public MeleeAndHeadturnRangeDetectionScript meleeRangeDetectionScript;
	/// <summary>
	/// Filled by the melee range triggers, then pruned and sorted nearest-first in
	/// AutoChooseAttackSide.
	/// </summary>
	public List<Transform> potentialMeleeTargets = new List<Transform>();

	/// <summary>
	/// Static, so one subscriber hears about every rider that has this component.
	/// </summary>
	public static event System.Action<Actor> OutgoingAttackLanded_Event;
	public static event System.Action<Actor> OutgoingAttackDeflected_Event;
	public static event System.Action<Actor, Actor> IncomingAttackDeflected_Event;

	/// <summary>
	/// Cleared at each new swing so a collider is processed at most once per swing.
	/// </summary>
	public List<Collider> collidersHitOnCurrentWeaponSwing = new List<Collider>();
	/// <summary>
	/// Stops one rider from being damaged twice in a swing through separate body and head
	/// colliders.
	/// </summary>
	private List<HealthTracker> healthTrackerScriptsAlreadyOnCurrentWeaponSwing = new List<HealthTracker>();

	private DontHurtYourselfScript dontHurtSelfScript;
	private MeleeWeaponBase currentMeleeWeapon;
	private SwingableMeleeWeapon currentSwingableMeleeWeapon;
	private WeaponSelector weaponSelector;
	private float lastMeleeWeaponAttackTime;
	private float currentMeleeWeaponAttackInitMoment_ForCritAttacks;
	private float currentKickInitMoment_ForCritAttacks;

	private float DeflectCoolDownDuration = 0.2f;
	private float maximumTimeBetweenAttacks = 100.0f;
	private float CamShakeAmount_KickedOtherBike = 0.11f;

	private CriticalAttackState currentMeleeWeaponCritAttackState = CriticalAttackState.CRIT_ATTACK_OVER;
	private CriticalAttackState currentKickCritAttackState = CriticalAttackState.CRIT_ATTACK_OVER;

	/// <summary>
	/// Null until InitializeMeleeCombat runs; Update and most methods dereference it.
	/// </summary>
	public Actor AssociatedActor { get; private set; }
	public GeneralCombatController RRGeneralCombatController { get; private set; }
	public bool EndOfWarmupSwing_UsedByAIDeflectAlgorithm { get; private set; }
	public bool AttackColliderOn_UsedByAIDeflectAlgorithm { get; private set; }
	public bool CurrentlyDeflecting { get; private set; }
	public CriticalAttackState CurrentMeleeWeaponCritAttackState { get {
			return currentMeleeWeaponCritAttackState;
		}
	}
	public GrabMoveState CurrentGrabMoveState { get; private set; }

	/// <summary>
	/// Needs AssociatedActor, so call it after InitializeMeleeCombat.
	/// </summary>
	public void SetupAIMeleeTriggerZone()
	{
		meleeRangeDetectionScript.associatedActor = AssociatedActor;
		meleeRangeDetectionScript.inputController = AssociatedActor.RRActorController;
	}

	private void Awake()
	{
		// The component switches itself off at load unless melee combat is already actuated, so
		// Update does not run before ActuateMeleeCombat.
		enabled &= IsMeleeCombatActuated;
	}

	/// <summary>
	/// Being knocked off the bike skips everything, including crit tracking and kicks. A grab only
	/// blocks swings and deflects. Left input wins over right, which wins over the generic attack.
	/// </summary>
	private void Update()
	{
		if(AssociatedActor.RRBike.IsKnockedOffBike)
			return;
		
		if(CurrentGrabMoveState == GrabMoveState.NONE)
		{
			if(weaponSelector.currentWeaponSelected is MeleeWeaponBase)
			{
				if(weaponSelector.currentWeaponSelected is SwingableMeleeWeapon)
				{
					if(AssociatedActor.RRActorController.AttackLeft)
						AttemptToExecuteMeleeAttack(AttackSide.LEFT);
					else if(AssociatedActor.RRActorController.AttackRight)
						AttemptToExecuteMeleeAttack(AttackSide.RIGHT);
					else if(AssociatedActor.RRActorController.Attack)
						AttemptToExecuteMeleeAttack(AttackSide.NONE);
				}
				// Deflect input is checked after attack input in the same frame, and also with a
				// non-swingable melee weapon.
				CheckForDeflectInputs(hasMeleeWeapon: true);
			}
			else
				CheckForDeflectInputs(hasMeleeWeapon: false);
		}
		// Runs every frame even during a grab, so a held button can still move a started swing
		// into its critical phase.
		ManageCriticalMeleeWeaponAttacks();

		if(AssociatedActor.RRActorController.Kick)
			AttemptToExecuteKick(AttackSide.NONE);
	}

	public bool IsMeleeCombatInitialized { get; private set; }

	/// <summary>
	/// Runs only once until torn down; kick colliders start off and are only switched on by
	/// EnableKickingCollider.
	/// </summary>
	public void InitializeMeleeCombat(Actor actor)
	{
		if(IsMeleeCombatInitialized)
			return;

		AssociatedActor = actor;
		weaponSelector = GetComponent<WeaponSelector>();
		RRGeneralCombatController = GetComponent<GeneralCombatController>();
		dontHurtSelfScript = GetComponent<DontHurtYourselfScript>();

		if(kickLeftCollider != null)
			kickLeftCollider.enabled = false;
		if(kickRightCollider != null)
			kickRightCollider.enabled = false;

		IsMeleeCombatInitialized = true;
	}

	/// <summary>
	/// Only clears the flag; the cached actor and components stay assigned.
	/// </summary>
	public void TeardownMeleeCombat()
	{
		if(!IsMeleeCombatInitialized)
			return;
		
		IsMeleeCombatInitialized = false;
	}

	public bool IsMeleeCombatInitializedForScene { get; private set; }

	public void InitializeMeleeCombatForScene()
	{
		if(IsMeleeCombatInitializedForScene)
			return;
		
		IsMeleeCombatInitializedForScene = true;
	}

	/// <summary>
	/// Drops targets collected in the scene so stale transforms do not carry over.
	/// </summary>
	public void TeardownMeleeCombatForScene()
	{
		if(!IsMeleeCombatInitializedForScene)
			return;
		
		potentialMeleeTargets.Clear();

		IsMeleeCombatInitializedForScene = false;
	}
		
	public bool IsMeleeCombatActuated { get; private set; }

	/// <summary>
	/// Turning the component on is what lets Update start reading input.
	/// </summary>
	public void ActuateMeleeCombat()
	{
		if(IsMeleeCombatActuated)
			return;
		
		enabled = true;

		IsMeleeCombatActuated = true;
	}

	public void DeactuateMeleeCombat()
	{
		if(!IsMeleeCombatActuated)
			return;
		
		// Stops the running deflect coroutine, if any, along with any other coroutine on this
		// component.
		StopAllCoroutines();
		enabled = false;

		IsMeleeCombatActuated = false;
	}

	/// <summary>
	/// Picking a weapon that is not swingable leaves currentSwingableMeleeWeapon unchanged.
	/// </summary>
	public void AssignCurrentMeleeWeapon(MeleeWeaponBase currentSelectedWeapon)
	{
		currentMeleeWeapon = currentSelectedWeapon;
		if(currentSelectedWeapon is SwingableMeleeWeapon)
		{
			currentSwingableMeleeWeapon = currentSelectedWeapon as SwingableMeleeWeapon;
		}
	}

	/// <summary>
	/// Handles everything our weapon's attack collider touches: damage and hit feedback for rider
	/// colliders, deflect reactions for deflect colliders, and an impact effect at the end.
	/// </summary>
	public void OurMeleeWeaponAttackCollision(Collider otherColliderThatWasHit)
	{
		// Ignores our own colliders and any collider already handled in this swing.
		if(dontHurtSelfScript.selfColliders.Contains(otherColliderThatWasHit) || ColliderAlreadyHitDuringThisSwing(otherColliderThatWasHit))
			return;

		// Recorded before any other check, so colliders that do no damage, such as deflect
		// colliders or scenery, are also handled only once per swing.
		collidersHitOnCurrentWeaponSwing.Add(otherColliderThatWasHit);

		HPColliderScript otherColliderHPCollisionScript = otherColliderThatWasHit.gameObject.GetComponent<HPColliderScript>();

		if(otherColliderHPCollisionScript != null)
		{
			// No damage when this rider's tracker was already hit this swing, when the hit is
			// deflected or dodged, or when the collider is neither a body nor a head area.
			if(healthTrackerScriptsAlreadyOnCurrentWeaponSwing.Contains(otherColliderHPCollisionScript.RRHealthTracker) ||
				AttackDeflectedOrDodged(otherColliderThatWasHit, otherColliderHPCollisionScript) ||
				(otherColliderThatWasHit.GetComponent<TAGRiderBodyArea>() == null && otherColliderThatWasHit.GetComponent<TAGRiderHeadArea>() == null))
					return;
			
			// The tracker is recorded after the damage call, so further colliders of the same
			// rider in this swing are skipped.
			bool attackHardCountered = RRGeneralCombatController.AttemptToDamageTarget(otherColliderThatWasHit, currentMeleeWeapon);
			healthTrackerScriptsAlreadyOnCurrentWeaponSwing.Add(otherColliderHPCollisionScript.RRHealthTracker);

			// * We only care about attacking outcomes with our player (UI feedback)
			if(AssociatedActor.IsPlayer)
			{
				// A critical hit shakes harder (0.14 against 0.1) and always pauses. It then ends
				// the critical state, so later hits in the same swing count as normal.
				if(currentMeleeWeaponCritAttackState == CriticalAttackState.CRIT_ATTACK_ACTIVE)
				{
					var cam = AssociatedActor.AssociatedPlayer.rrCamera.CameraShake;
					cam.DoShakeSimple(5, Vector3.one, 0.14f, 67.3f, 0.4f);
					Manager<ImpactEffectsManager>.Instance.DoImpactPause(0.1f, 0.05f);

					if(AssociatedActor.IsPlayer)
						currentMeleeWeaponCritAttackState = CriticalAttackState.CRIT_ATTACK_OVER;
				}
				else
				{
					// A normal hit pauses only when not hard-countered, adds 20 critical attack
					// points and raises OutgoingAttackLanded_Event; this feedback and the event
					// are for the player only.
					var cam = AssociatedActor.AssociatedPlayer.rrCamera.CameraShake;
					cam.DoShakeSimple(5, Vector3.one, 0.1f, 67.3f, 0.4f);
					if(!attackHardCountered)
						Manager<ImpactEffectsManager>.Instance.DoImpactPause(0.1f, 0.04f);

					RRGeneralCombatController.AddToCriticalAttackPoints(20);

					if(OutgoingAttackLanded_Event != null)
						OutgoingAttackLanded_Event(AssociatedActor);
				}
			} // (AssociatedActor.IsPlayer) - end
		}

		// Reached for any collider that got past the first check, including ones without
		// HPColliderScript; a critical swing can never be deflected.
		if(currentMeleeWeaponCritAttackState != CriticalAttackState.CRIT_ATTACK_ACTIVE)
		{
			if(currentSwingableMeleeWeapon.CanBeDeflected())
			{
				AttackSide tmpSide = currentAttackSide;
				var deflectCollider = otherColliderThatWasHit.GetComponent<DeflectCollider>();
				if(deflectCollider != null)
				{
					// An invalid deflect collider returns early, which also skips the impact
					// effect.
					if(!RRGeneralCombatController.CheckIfOurAttackHitAValidDeflectCollider(deflectCollider, healthTrackerScriptsAlreadyOnCurrentWeaponSwing))
						return;
					ReactToOurMeleeAttackDeflected(tmpSide, otherColliderThatWasHit);
				}
			}
		}

		DoMeleeWeaponImpactVisualAndSoundEffect(otherColliderThatWasHit);
	}

	/// <summary>
	/// Called when something enters our deflect collider; only an enemy melee collider counts. Both
	/// events fire whether or not the weapon can be deflected, and only the visual reaction depends
	/// on that.
	/// </summary>
	public void CollisionOnOurDeflectCollider(Collider otherColliderThatWasHit)
	{
		var meleeCollider = otherColliderThatWasHit.GetComponent<MeleeColliderScript>();
		if(meleeCollider == null)
			return;
		
		if(AssociatedActor.IsPlayer && meleeCollider.myParentWeaponScript.CanBeDeflected())
			DoSpecialVisualReactionToWeaponDeflect();

		if(OutgoingAttackDeflected_Event != null)
			OutgoingAttackDeflected_Event(meleeCollider.myParentWeaponScript.associatedActor);

		if(IncomingAttackDeflected_Event != null)
			IncomingAttackDeflected_Event(AssociatedActor, meleeCollider.myParentWeaponScript.associatedActor);
	}

	public void MeleeRangeTriggerEnter(Collider other)
	{
		// List.Add keeps duplicates, and Remove on exit takes out only one copy.
		potentialMeleeTargets.Add(other.transform);
	}

	public void MeleeRangeTriggerExit(Collider other)
	{
		potentialMeleeTargets.Remove(other.transform);
	}

	/// <summary>
	/// Needs the rider on the bike and in NORMAL state. A new swing starts when none is running, or
	/// when a different side is asked for and more than maximumTimeBetweenAttacks (100 s) have
	/// passed since the last start.
	/// </summary>
	private void AttemptToExecuteMeleeAttack(AttackSide newAttackSide)
	{
		if(!AssociatedActor.RRBike.IsKnockedOffBike &&
			AssociatedActor.currentCapabilityState == Actor.CapabilityState.NORMAL)
		{
			if(!currentlyPerformingMeleeWeaponAttack || (newAttackSide != currentAttackSide && Time.time - lastMeleeWeaponAttackTime > maximumTimeBetweenAttacks))
			{
				currentMeleeWeaponAttackInitMoment_ForCritAttacks = Time.time;
				lastMeleeWeaponAttackTime = Time.time;
				// Two-handed weapons always swing on BOTH sides, whatever was pressed.
				if(currentSwingableMeleeWeapon.IsTwoHandedWeapon)
					newAttackSide = AttackSide.BOTH;
				else if(newAttackSide == AttackSide.NONE)
					newAttackSide = AutoChooseAttackSide();
				StartNewMeleeWeaponAttack(newAttackSide);
			}
		}
	}

	/// <summary>
	/// Cancels the current combat action and empties both per-swing hit lists before the new swing,
	/// so hits from the last swing do not block this one.
	/// </summary>
	private void StartNewMeleeWeaponAttack(AttackSide attackSide)
	{
		RRGeneralCombatController.CancelCurrentCombatAction();
		collidersHitOnCurrentWeaponSwing.Clear();
		healthTrackerScriptsAlreadyOnCurrentWeaponSwing.Clear();
		currentAttackSide = attackSide;

		ShiftMeleeWeaponToAppropriateHand(attackSide);

		// The player and AI read separate attack speeds from the weapon.
		SwingableMeleeWeapon.MeleeWeaponAttackSpeed selectedAttackSpeed = currentSwingableMeleeWeapon.playerWpnAttackSpeed;
		if(!AssociatedActor.IsPlayer)
			selectedAttackSpeed = currentSwingableMeleeWeapon.AIWpnAttackSpeed;
		
		switch(attackSide)
		{
		case AttackSide.LEFT:
			AssociatedActor.RiderAnim.MeleeAttackLeft(selectedAttackSpeed);
			break;
		case AttackSide.RIGHT:
			AssociatedActor.RiderAnim.MeleeAttackRight(selectedAttackSpeed);
			break;
		case AttackSide.BOTH:
			AssociatedActor.RiderAnim.MeleeAttackBothSide();
			break;
		default:
			break;
		}
		currentMeleeWeaponCritAttackState = CriticalAttackState.HOLDING_BUTTON_DOWN;
	}

	/// <summary>
	/// Enables only the collider for the side that was asked for, and only when it matches the
	/// running swing; a weapon missing either side's collider enables none.
	/// </summary>
	public void EnableMeleeWeaponAttackCollider(AttackSide requestAttackSide)
	{
		if(currentMeleeWeapon == null || !currentlyPerformingMeleeWeaponAttack)
			return;

		if(currentMeleeWeapon.rightSideMeleeCollider == null || currentMeleeWeapon.leftSideMeleeCollider == null)
		{
			SGF.Debuger.Log("NO ATTACK COLLIDER FOUND FOR CURRENT MELEE WEAPON");
			return;
		}

		if(requestAttackSide == AttackSide.RIGHT && currentAttackSide == AttackSide.RIGHT)
			currentMeleeWeapon.rightSideMeleeCollider.enabled = true;
		else if(requestAttackSide == AttackSide.LEFT && currentAttackSide == AttackSide.LEFT)
			currentMeleeWeapon.leftSideMeleeCollider.enabled = true;
		else if(requestAttackSide == AttackSide.BOTH && currentAttackSide == AttackSide.BOTH)
		{
			currentMeleeWeapon.rightSideMeleeCollider.enabled = true;
			currentMeleeWeapon.leftSideMeleeCollider.enabled = true;
		}
			
	}

	/// <summary>
	/// While kicking, a NONE request (the only kind Update sends) is ignored, so a kick cannot
	/// restart itself.
	/// </summary>
	private void AttemptToExecuteKick(AttackSide newAttackSide)
	{
		if(AssociatedActor.RRBike.IsKnockedOffBike)
			return;
		if(AssociatedActor.currentCapabilityState != Actor.CapabilityState.NORMAL)
			return;
		if(currentlyKicking && (newAttackSide == currentAttackSide || newAttackSide == AttackSide.NONE))
			return;

		currentKickInitMoment_ForCritAttacks = Time.time;
		// The side passed in is always replaced by the automatic choice.
		newAttackSide = AutoChooseAttackSide();
		StartNewKick(newAttackSide);
	}

	private void StartNewKick(AttackSide newAttackSide)
	{
		RRGeneralCombatController.CancelCurrentCombatAction();
		currentAttackSide = newAttackSide;

		// The bike lean starts before the animation, on the same side.
		AssociatedActor.RRBike.StartNewKickAttackBikeLean(currentAttackSide);

		// Any side other than RIGHT plays the left kick.
		if(currentAttackSide == AttackSide.RIGHT)
			AssociatedActor.RiderAnim.KickRight();
		else
			AssociatedActor.RiderAnim.KickLeft();

		currentKickCritAttackState = CriticalAttackState.HOLDING_BUTTON_DOWN;
	}

	/// <summary>
	/// Any side other than RIGHT switches on the left kick collider.
	/// </summary>
	public void EnableKickingCollider(AttackSide attackSideToEnable)
	{
		if(!currentlyKicking)
			return;

		if(attackSideToEnable == AttackSide.RIGHT)
			kickRightCollider.enabled = true;
		else
			kickLeftCollider.enabled = true;
	}

	/// <summary>
	/// Resets the kick state, turns off both kick colliders and clears both AI deflect hints.
	/// </summary>
	public void CancelCurrentKick()
	{
		currentlyKicking = false;
		currentKickCritAttackState = CriticalAttackState.CRIT_ATTACK_OVER;

		ToggleCriticalAttackEffectsOnKicks(false);

		if(kickLeftCollider.enabled)
			kickLeftCollider.enabled = false;
		if(kickRightCollider.enabled)
			kickRightCollider.enabled = false;

		AttackColliderOn_UsedByAIDeflectAlgorithm = false;
		EndOfWarmupSwing_UsedByAIDeflectAlgorithm = false;
	}

	private void ToggleCriticalAttackEffectsOnKicks(bool effectToggle)
	{
	}
		
	/// <summary>
	/// Drops null or inactive targets, then sorts nearest first. With no targets, or with the two
	/// nearest on opposite sides at close range, the horizontal input decides: above 0 gives RIGHT,
	/// 0 or less gives LEFT. Otherwise it is the side of the nearest target.
	/// </summary>
	public AttackSide AutoChooseAttackSide()
	{
		potentialMeleeTargets.RemoveAll(mt => mt == null ? true : (!mt.gameObject.activeSelf));
		potentialMeleeTargets.Sort(new System.Comparison<Transform>(CompareDistanceToPlayer));
		if(potentialMeleeTargets.Count == 0 || OpposingTargetsAtSimilarDistances())
			return AssociatedActor.RRActorController.Horizontal > 0 ? AttackSide.RIGHT : AttackSide.LEFT;

		return ToOurRight(potentialMeleeTargets[0]) ? AttackSide.RIGHT : AttackSide.LEFT;
	}
		
	private bool ColliderAlreadyHitDuringThisSwing(Collider colliderOurWeaponSwingHit)
	{
		return collidersHitOnCurrentWeaponSwing.Contains(colliderOurWeaponSwingHit);
	}

	/// <summary>
	/// BOTH or NONE is resolved by where the hit collider lies across the bike: positive local x
	/// plays the right-side reaction.
	/// </summary>
	public void ReactToOurMeleeAttackDeflected(AttackSide attackSide, Collider otherColliderThatWasHit)
	{
		if(attackSide == AttackSide.LEFT)
			AssociatedActor.RiderAnim.AttackDeflectedLeftSide();
		else if(attackSide == AttackSide.RIGHT)
			AssociatedActor.RiderAnim.AttackDeflectedRightSide();
		else 
		{
			if(AssociatedActor.VehicleTransform.InverseTransformPoint(otherColliderThatWasHit.transform.position).x > 0)
				AssociatedActor.RiderAnim.AttackDeflectedRightSide(); // colliderHit is to the right
			else
				AssociatedActor.RiderAnim.AttackDeflectedLeftSide(); // colliderHit is to the left
		}

		// The stun lasts 0.6 s for the player and 1.5 s for AI riders.
		AssociatedActor.StunRiderAttackAndDeflectAbility(stunDuration: (AssociatedActor.IsPlayer)? 0.6f : 1.5f);

		if(AssociatedActor.IsPlayer)
			DoSpecialVisualReactionToWeaponDeflect();
	}

	/// <summary>
	/// The shake is skipped when the camera has no shake component, but the impact pause always
	/// runs.
	/// </summary>
	private void DoSpecialVisualReactionToWeaponDeflect()
	{
		var cam = AssociatedActor.AssociatedPlayer.rrCamera.CameraShake;
		if(cam != null)
			cam.DoShakeSimple(5, Vector3.one, 0.1f, 67.3f, 0.4f);
		Manager<ImpactEffectsManager>.Instance.DoImpactPause(0.1f, 0.06f);
	}

	/// <summary>
	/// Our own colliders are ignored. A kicked bike must be on the side we kicked toward, and its
	/// rider must not be in a grab, before we take kill credit, push it and raise the landed event.
	/// Impact visuals run for any kicked object.
	/// </summary>
	public void KickedSomething(Transform kickColliderObj, GameObject thingThatWasKicked)
	{
		if(dontHurtSelfScript.selfColliders.Contains(thingThatWasKicked.GetComponent<Collider>()))
			return;

		//! Are we kicking another rider
		Bike bike = thingThatWasKicked.GetComponent<Bike>();
		if(bike != null)
		{
			if(!BikeWeKickedIsOnCorrectAttackSide(currentAttackSide, thingThatWasKicked.transform.position))
				return;

			// When the rider is in a grab, this block is skipped, but the impact visuals below
			// still run.
			if(!ActorInvolvedInAGrab(bike.AssociatedActor))
			{
				bike.AssociatedActor.RRHealthTracker.ClaimCreditForKill(AssociatedActor, TimeAfterKickToGetKillCredit, KillType.Kick);

				if(AssociatedActor.IsPlayer)
					SGF.Debuger.Log("ToDo: critical kick");

				// A right kick pushes along the bike's right axis, and any other side pushes along
				// the opposite direction.
				Vector3 kickDirection = currentAttackSide == AttackSide.RIGHT? AssociatedActor.RRBike.transform.right : -AssociatedActor.RRBike.transform.right;
				bike.WeWereKicked(kickDirection, currentAttackSide);
				bike.AssociatedActor.RiderAnim.AttemptToPlayKickedAnimation(ToOurRight(bike.transform));

				if(OutgoingAttackLanded_Event != null)
					OutgoingAttackLanded_Event(AssociatedActor);

				if(AssociatedActor.IsPlayer)
				{
					AssociatedActor.AssociatedPlayer.rrCamera.StartCameraDynamicZoomoutBecauseWeKickedSomeone(bike.transform);

					var cam = AssociatedActor.AssociatedPlayer.rrCamera.CameraShake;
					if(cam != null)
						cam.DoShakeSimple(5, Vector3.one, CamShakeAmount_KickedOtherBike, 67.3f, 0.4f);
					Debug.Log("ToDo: camera shake");
				}
			}
		}

		//! Visuals
		if(kickColliderObj.GetComponent<TAGSubstance>() == null || thingThatWasKicked.GetComponent<TAGSubstance>() == null)
			return;
		// Both the kick collider and the kicked object need a TAGSubstance, or no impact effect is
		// made.
		Manager<ImpactEffectsManager>.Instance.CreateImpactEffect(kickColliderObj.GetComponent<TAGSubstance>(), 
			thingThatWasKicked.GetComponent<TAGSubstance>(), thingThatWasKicked.transform, kickColliderObj.position, kickColliderObj.rotation);
	}

	/// <summary>
	/// The target is checked in our bike's local space. Example: a bike at local x = -1.2 passes a
	/// LEFT kick and fails a RIGHT one. BOTH, NONE or x exactly 0 always fail.
	/// </summary>
	private bool BikeWeKickedIsOnCorrectAttackSide(AttackSide kickSide, Vector3 positionOfBikeWeKicked)
	{
		var localBikePosOfTarget = AssociatedActor.RRBike.transform.InverseTransformPoint(positionOfBikeWeKicked);
		if(kickSide == AttackSide.LEFT)
			return localBikePosOfTarget.x < 0;
		else if(kickSide == AttackSide.RIGHT)
			return localBikePosOfTarget.x > 0;
		return false;
	}

	/// <summary>
	/// True when the actor is held by someone or is grabbing someone.
	/// </summary>
	private bool ActorInvolvedInAGrab(Actor actor)
	{
		if(actor.currentCapabilityState == Actor.CapabilityState.GRABBED_BY_OTHER_RIDER)
			return true;
		if(actor.UnchangingElements.myMeleeCombatScript.CurrentGrabMoveState != GrabMoveState.NONE)
			return true;
		return false;
	}

	/// <summary>
	/// Nulls sort first. Squared distances keep the same order as real distances without square
	/// roots.
	/// </summary>
	private int CompareDistanceToPlayer(Transform targetToCompare1, Transform targetToCompare2)
	{
		if(targetToCompare1 == null && targetToCompare2 == null)
			return 0;
		if(targetToCompare1 == null)
			return -1;
		if(targetToCompare2 == null)
			return 1;
		return (targetToCompare1.position - this.transform.position).sqrMagnitude.CompareTo
			((targetToCompare2.position - this.transform.position).sqrMagnitude);
	}

	/// <summary>
	/// Measures the distance between the two nearest targets, not from us to each of them. Example:
	/// targets at local x -2 and +2 are 4 apart, so with a TargetsDistanceDifference of 5 this
	/// returns true and the input decides the side.
	/// </summary>
	private bool OpposingTargetsAtSimilarDistances()
	{
		if(potentialMeleeTargets.Count < 2 || ToOurRight(potentialMeleeTargets[0]) == ToOurRight(potentialMeleeTargets[1]))
			return false;
		if(Vector3.Distance(potentialMeleeTargets[0].position, potentialMeleeTargets[1].position) <= TargetsDistanceDifference)
			return true;
		
		return false;
	}

	/// <summary>
	/// x of exactly 0 counts as right, so a target dead ahead is treated as on our right.
	/// </summary>
	private bool ToOurRight(Transform other) {return AssociatedActor.VehicleTransform.InverseTransformPoint(other.position).x >= 0f; }

	/// <summary>
	/// Plays a random clip from the weapon when sound effects are on, then switches on and starts
	/// the normal weapon trail.
	/// </summary>
	public void PlayMeleeAttackSoundAndShowWeaponEffects()
	{
		if(SavedDataManager.Settings.sfxON)
			currentSwingableMeleeWeapon.AttackAudioSources.Random().RRPlay();

		var trailController = currentMeleeWeapon.GetComponent<WeaponTrailController>();
		if(trailController != null)
		{
			trailController.enabled = true;
			trailController.StartDrawingNonCritAttackTrail();
		}
	}

	/// <summary>
	/// Skipped with no weapon selected or with a two-handed weapon; any side other than RIGHT moves
	/// the weapon to the left hand.
	/// </summary>
	public void ShiftMeleeWeaponToAppropriateHand(AttackSide newAttackSide)
	{
		if(weaponSelector.currentWeaponSelected == null || currentSwingableMeleeWeapon.IsTwoHandedWeapon)
			return;
		
		if(newAttackSide == AttackSide.RIGHT)
			weaponSelector.PutPhysicalWeaponInRightHand();
		else
			weaponSelector.PutPhysicalWeaponInLeftHand();
	}

	/// <summary>
	/// Example: a swing starting at t = 10.00 becomes critical if the button is still held at any
	/// frame after t = 10.26; release before then ends it. Crit effects only start if a swing is
	/// actually running.
	/// </summary>
	private void ManageCriticalMeleeWeaponAttacks()
	{
		if(currentMeleeWeaponCritAttackState == CriticalAttackState.HOLDING_BUTTON_DOWN) // This is after initial attack start
		{
			if(AssociatedActor.RRActorController.MeleeAttackDown)
			{
				if(Time.time > currentMeleeWeaponAttackInitMoment_ForCritAttacks + 0.26f)
				{
					currentMeleeWeaponCritAttackState = CriticalAttackState.CRIT_ATTACK_ACTIVE;
					if(currentlyPerformingMeleeWeaponAttack)
						ToggleCriticalAttackEffectsOnMeleeWeapon(true);
				}
			}
			else
				currentMeleeWeaponCritAttackState = CriticalAttackState.CRIT_ATTACK_OVER;
		}
	}

	/// <summary>
	/// Public wrapper over the private toggle.
	/// </summary>
	public void Temp_ToggleCriticalAttackEffectsOnMeleeWeapon(bool effectToggle)
	{
		ToggleCriticalAttackEffectsOnMeleeWeapon(effectToggle);
	}

	/// <summary>
	/// Only the player and bosses get crit effects. Turning them on starts the crit trail and
	/// particles; turning them off stops only the particles, since
	/// CancelCurrentSwingingMeleeWeaponAttack stops the trail itself.
	/// </summary>
	private void ToggleCriticalAttackEffectsOnMeleeWeapon(bool effectToggle)
	{
		//! Exit if this is an AI and not a boss
		if(!AssociatedActor.IsPlayer && !AssociatedActor.actorAISettings.isBoss)
			return;

		if(effectToggle)
		{
			if(currentSwingableMeleeWeapon != null)
			{
				var trailController = currentMeleeWeapon.GetComponent<WeaponTrailController>();
				if(trailController != null)
				{
					trailController.enabled = true;
					trailController.StartDrawingCritAttackTrail();
				}
				if(currentSwingableMeleeWeapon.CritAttackParticleEffect != null)
				{
					currentSwingableMeleeWeapon.CritAttackParticleEffect.Play();
					if(currentSwingableMeleeWeapon.IsTwoHandedWeapon)
						currentSwingableMeleeWeapon.OtherHandCritAttackParticleEffect.Play();
				}
				else
				{
					SGF.Debuger.LogWarning("Missing crit attack particle effect on weapon: " + currentSwingableMeleeWeapon.name);
				}
			}
		}
		else
		{
			if(currentSwingableMeleeWeapon != null)
			{
				if(currentSwingableMeleeWeapon.CritAttackParticleEffect != null)
				{
					currentSwingableMeleeWeapon.CritAttackParticleEffect.Stop();
					if(currentSwingableMeleeWeapon.IsTwoHandedWeapon)
						currentSwingableMeleeWeapon.OtherHandCritAttackParticleEffect.Stop();
				}
				else
				{
					SGF.Debuger.LogWarning("Missing crit attack particle effect on weapon: " + currentSwingableMeleeWeapon.name);
				}
			}
		}
	}

	/// <summary>
	/// A critical swing skips the check entirely, so it can't be deflected or dodged.
	/// </summary>
	private bool AttackDeflectedOrDodged(Collider otherColliderThatWasHit, HPColliderScript otherColliderHPCollisionScript)
	{
		if(currentMeleeWeaponCritAttackState != CriticalAttackState.CRIT_ATTACK_ACTIVE)
		{
			if(RRGeneralCombatController.MeleeCollisionOnBodyPartOfDeflectingOpponent(otherColliderThatWasHit, otherColliderHPCollisionScript))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Only a non-critical hit spawns an impact effect, built from the weapon's and the hit
	/// object's TAGSubstance.
	/// </summary>
	private void DoMeleeWeaponImpactVisualAndSoundEffect(Collider colliderTahtOurWeaponHit)
	{
		SGF.Debuger.Log("todo:MeleeWeaponEffect");
		if(currentMeleeWeaponCritAttackState == CriticalAttackState.CRIT_ATTACK_ACTIVE)
		{
			SGF.Debuger.Log("todo: crit_attack_effect");
		}
		else
		{
			Manager<ImpactEffectsManager>.Instance.CreateImpactEffect(currentMeleeWeapon.GetComponent<TAGSubstance>(), colliderTahtOurWeaponHit.gameObject.GetComponent<TAGSubstance>(),
				colliderTahtOurWeaponHit.transform, colliderTahtOurWeaponHit.transform.position, colliderTahtOurWeaponHit.transform.rotation);
		}
	}

	public bool ExecutingUninterruptableSwing()
	{
		// Needs a powershield above 0 and both swing flags set; the tracker is cast to
		// ActorHealthTracker.
		return (AssociatedActor.RRHealthTracker as ActorHealthTracker).CurrentPowershieldHP > 0 && currentlyPerformingMeleeWeaponAttack && currentlyPerformingUninterruptableSwing;
	}

	private void CheckForDeflectInputs(bool hasMeleeWeapon)
	{
		// Because && binds tighter than ||, this returns when there is no deflect input, or when
		// the state is not NORMAL, with one exception: a player in
		// STUNNED_CANT_ATTACK_AND_AI_CANT_DEFLECT may still deflect.
		if(!AssociatedActor.RRActorController.Deflect || AssociatedActor.currentCapabilityState != Actor.CapabilityState.NORMAL &&
			!(AssociatedActor.IsPlayer && AssociatedActor.currentCapabilityState == Actor.CapabilityState.STUNNED_CANT_ATTACK_AND_AI_CANT_DEFLECT))
			return;
		
		if(hasMeleeWeapon)
		{
			//! Deflect Moves
			const float stunnedPenalty = 0.5f; // player can still deflect if stunned, although currently you can't deflect AND attack
			// The player's cooldown is 0.5 + 0.2 = 0.7 s: after a deflect at t = 3.0, the next is
			// allowed after t = 3.7. AI riders have no cooldown here.
			if(AssociatedActor.IsPlayer && Time.time < momentOfMostRecentDeflectOrCrouch + stunnedPenalty + DeflectCoolDownDuration)
				return;
			
			RRGeneralCombatController.CancelCurrentCombatAction(); // Cancels any combat actions already in progress...
			momentOfMostRecentDeflectOrCrouch = Time.time;
			StartCoroutine(ExecuteADeflectMove());
		}
		else
		{
			//! Crouch
			SGF.Debuger.Log("todo: crouch");
		}
	}

	/// <summary>
	/// Hint for AI deflect logic; cleared when a swing or kick is cancelled.
	/// </summary>
	public void NotifyAIEnemiesItsTimeToDeflect()
	{
		EndOfWarmupSwing_UsedByAIDeflectAlgorithm = true;
	}

	/// <summary>
	/// Picks a side, enables that side's deflect collider, and plays the matching animation and
	/// sound. After 0.5 s (player) or 0.25 s (AI) it disables the collider and clears
	/// CurrentlyDeflecting. A missing collider only logs a warning after one frame.
	/// </summary>
	private IEnumerator ExecuteADeflectMove()
	{
		CurrentlyDeflecting = true;
		currentAttackSide = AutoChooseAttackSide();
		if(currentAttackSide == AttackSide.RIGHT)
			currentDeflectCollider = currentMeleeWeapon.rightSideDeflectCollider;
		else
			currentDeflectCollider = currentMeleeWeapon.leftSideDeflectCollider;

		if(currentDeflectCollider != null)
		{
			currentDeflectCollider.enabled = true;
			ShiftMeleeWeaponToAppropriateHand(currentAttackSide);

			if(currentAttackSide == AttackSide.LEFT)
				AssociatedActor.RiderAnim.DeflectAttackLeft();
			else
				AssociatedActor.RiderAnim.DeflectAttackRight();
			
			if(SavedDataManager.Settings.sfxON)
				DeflectAttemptSounds.RRPlay();
			
			float deflectDuration = (AssociatedActor.IsPlayer)? 0.5f : 0.25f;  // Slower for the player
			yield return new WaitForSeconds(deflectDuration);

			if(currentDeflectCollider != null)
				currentDeflectCollider.enabled = false;
			CurrentlyDeflecting = false;
		}
		else
		{
			yield return null;

			SGF.Debuger.LogWarning($"Deflect collider not found on weapon '{currentMeleeWeapon.name}'. You might want to check to make sure the colliders are properly setup on this actor's current weapon.");
		}
	}

	public bool CurrentlyCrouching { get; private set; }
	public void AttemptCrouch() 
	{
		SGF.Debuger.Log("ToDo: Crouch");
	}
		
	/// <summary>
	/// The swing flags and side are reset first, so a weapon missing a collider still ends the
	/// swing; the early return skips the collider, AI hint and effect cleanup.
	/// </summary>
	public void CancelCurrentSwingingMeleeWeaponAttack()
	{
		currentlyPerformingMeleeWeaponAttack = false;
		currentlyPerformingUninterruptableSwing = false;
		currentAttackSide = AttackSide.NONE;

		if(currentMeleeWeapon == null || currentMeleeWeapon.rightSideMeleeCollider == null || currentMeleeWeapon.leftSideMeleeCollider == null)
			return;

		if(currentMeleeWeapon.rightSideMeleeCollider.enabled)
			currentMeleeWeapon.rightSideMeleeCollider.enabled = false;
		if(currentMeleeWeapon.leftSideMeleeCollider.enabled)
			currentMeleeWeapon.leftSideMeleeCollider.enabled = false;
		EndOfWarmupSwing_UsedByAIDeflectAlgorithm = false;
		AttackColliderOn_UsedByAIDeflectAlgorithm = false;
		ToggleCriticalAttackEffectsOnMeleeWeapon(false);

		var trailController = currentMeleeWeapon.GetComponent<WeaponTrailController>();
		if(trailController != null)
		{
			trailController.StopDrawingTrailImmediately();
		}
	}

	/// <summary>
	/// Does not stop the deflect coroutine, which still runs its closing steps when its wait ends.
	/// </summary>
	public void CancelCurrentDeflectMove()
	{
		CurrentlyDeflecting = false;
		if(currentDeflectCollider != null)
			currentDeflectCollider.enabled = false;
	}
}
