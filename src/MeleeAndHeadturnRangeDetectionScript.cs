/*
 * Drives an AI actor's melee behaviour around a trigger volume. An actor entering the trigger
 * becomes the current target, and Update then runs timed attack checks and deflect checks against
 * it by pressing inputs on the ActorController. Awake keeps the component disabled until Actuate,
 * which loads AI difficulty data and subscribes to static MeleeCombatScript events; Deactuate
 * unsubscribes and stops coroutines. Hits from the player step the deflect chance through a
 * per-hit table and can queue an instant counter-attack, while landed or deflected outgoing
 * attacks reset that count.
 */
using SGF;
using System.Collections;
using UnityEngine;

public class MeleeAndHeadturnRangeDetectionScript : MonoBehaviour
{
	const float TimeToWaitBeforeNearlyInstantAttack = 0.01f;
	/// <summary>
	/// After any deflect roll that reaches a decision, success or failure, no new roll happens for
	/// 1.2 seconds.
	/// </summary>
	const float TimeToWaitAfterFailedDeflectDiceRoll = 1.2f;
	/// <summary>
	/// Deflect checks are throttled to one every 0.01 seconds.
	/// </summary>
	const float TimeToWaitForDeflectCheck = 0.01f;

	public Actor associatedActor;
	public ActorController inputController;

    [SerializeField] private AIBikeController aiBikeController;
	[SerializeField] private MeleeCombatScript meleeCombatScript;
	private AIDataContainer aiDataContainer;

	/// <summary>
	/// Minimum gap between attack checks. ResetMeleeDifficulty replaces it with an override, a
	/// random pick or the difficulty data.
	/// </summary>
	[SerializeField] private float timeBetweenMeleeAttackChecks = 0.2f;
	private float momentOfMostRecentMeleeAttackCheck;

	/// <summary>
	/// Minimum time after an attack before the next check, skipped when nextAttackShouldBeInstant
	/// is set.
	/// </summary>
	float timeBetweenAttacks = 0.5f;
	float momentOfMostRecentDeflectCheck;
	float momentOfMostRecentDeflectDiceRoll;
	/// <summary>
	/// Set by the counter-attack coroutine and by boss deflects, so that the next check bypasses
	/// both attack timers.
	/// </summary>
	private bool nextAttackShouldBeInstant;
	private float momentOfMostRecentAttack;

	[Header("SET AT RUNTIME")] public Transform currentTargetToAttack_transform;
	private ActorUnchangingElements currentTargetToAttackUnchangingRefs;
	private float delayBeforeCounterAttack;
	public AIBikeController.AIMeleeDifficulty currentMeleeDifficulty = AIBikeController.AIMeleeDifficulty.VeryHard;
	private int numberOfTimesAttackedByPlayer;
	public int NumberOfTimesAttackedByPlayer { get { return numberOfTimesAttackedByPlayer; } }
	private bool doMeleeAttackChecks;
	private bool doDeflectChecks;

	/// <summary>
	/// isActuated starts false, so this keeps the component disabled until Actuate enables it.
	/// </summary>
	private void Awake()
	{
		enabled &= isActuated;
	}

	/// <summary>
	/// Only actors that enter while a melee weapon is selected are considered. Objects without
	/// ActorUnchangingElements are ignored.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (!aiBikeController.IsMeleeWeaponSelected)
			return;

		ActorUnchangingElements unchangingIt = other.transform.GetComponent<ActorUnchangingElements>();

		if (unchangingIt == null)
			return;

		RespondToActorInMeleeAttackRange(other.transform, unchangingIt);
	}
	/// <summary>
	/// Leaving the trigger matters only for the current target.
	/// </summary>
	private void OnTriggerExit(Collider other)
	{
		if (other.transform != currentTargetToAttack_transform)
			return;

		TargetLeftAttackRange();
	}

	/// <summary>
	/// Attack checks run before deflect checks each frame, and each check clears its own flag when
	/// the weapon or the target is gone.
	/// </summary>
	private void Update()
	{
		if (doMeleeAttackChecks)
		{
			MeleeAttackCheck();
		}
		if (!doDeflectChecks)
			return;

		CheckToSeeIfShouldDeflect();
	}

	//because we gave ourselves the ability to wonder and do other things, we need to do a more specific
	//check for meleeing, versus the global collider, so only when we are in that range, when something
	//walks into YOUR trigger, we'll respond to it specifically here.
	void RespondToActorInMeleeAttackRange(Transform transformOfBikeThatEnteredTrigger, ActorUnchangingElements unchangingRefsOfBikeThatEnteredTrigger)
	{
		// A player target is kept until it leaves range, while an AI target can be replaced.
		// Bosses and DoNotAttackThisTeam actors are never taken as targets.
		if (currentTargetToAttackUnchangingRefs != null && currentTargetToAttackUnchangingRefs.actor.IsPlayer)
			return;

		if (unchangingRefsOfBikeThatEnteredTrigger.actor.actorAISettings.isBoss || unchangingRefsOfBikeThatEnteredTrigger.actor.allegiance == Participant.Allegiance.DoNotAttackThisTeam)
			return;

		currentTargetToAttackUnchangingRefs = unchangingRefsOfBikeThatEnteredTrigger;
		currentTargetToAttack_transform = transformOfBikeThatEnteredTrigger;
		// Difficulty is reset after the target is stored, because the random attack-rate branch
		// depends on whether the target is a player.
		ResetMeleeDifficulty();

		inputController.inputAction.AttackLeft = inputController.inputAction.AttackRight = false;
		ResetAttackedByPlayerCounter();

		// Easy difficulty gets deflect checks but no attack checks.
		if (currentMeleeDifficulty != AIBikeController.AIMeleeDifficulty.Easy)
		{
			doMeleeAttackChecks = true;
			momentOfMostRecentMeleeAttackCheck = Time.time;
		}
		doDeflectChecks = true;
		momentOfMostRecentDeflectCheck = Time.time;
	}
	void ResetAttackedByPlayerCounter()
	{
		numberOfTimesAttackedByPlayer = 0;
		// The deflect chance restarts at the first entry of the per-hit table, or 0 if the table
		// is empty.
		associatedActor.RRAIBikeController.percentChanceToDeflectAttack = associatedActor.actorAISettings.chanceToDeflectAttackPerHitPercent.Length > 0 ? associatedActor.actorAISettings.chanceToDeflectAttackPerHitPercent[0] : 0f;

		if (associatedActor.actorAISettings.isBoss)
		{
			// Integer Random.Range excludes its upper bound, so a boss picks a threshold from 3 to
			// 7.
			associatedActor.aiBossController.whenAttackedCountReachedThisValueChangeState = Random.Range(3, 8);
		}
	}
	/// <summary>
	/// Called every frame while attack checks are on, but it acts at most once per gap. With a 0.5
	/// attack gap, an attack at t=10 blocks checks until 10.5. A set nextAttackShouldBeInstant
	/// skips both waits.
	/// </summary>
	void MeleeAttackCheck()
	{
		if (currentTargetToAttack_transform == null || currentTargetToAttackUnchangingRefs == null)
		{
			Debuger.LogWarning(gameObject.name + " tried to do its melee attack check but its target was null.  This shouldn't happen!");
			doMeleeAttackChecks = false;
			return;
		}
		else if (!aiBikeController.IsMeleeWeaponSelected)
		{
			doMeleeAttackChecks = false;
			return;
		}
		else if (!nextAttackShouldBeInstant)
		{
			if (Time.time < momentOfMostRecentAttack + timeBetweenAttacks)
				return;
			//check if has been timeout since we last did this check
			if (Time.time < momentOfMostRecentMeleeAttackCheck + timeBetweenMeleeAttackChecks)
				return;
		}
		if (aiBikeController.aiMode != AIBikeController.AIType.Standard)
			return;
		momentOfMostRecentMeleeAttackCheck = Time.time;

		//check to see if player left range of our long-range collider
		if ((currentTargetToAttack_transform.position - associatedActor.RRBike.bikePosition).sqrMagnitude > 25)
		{
			TargetLeftAttackRange();
			return;
		}

		//if we are currently attacking or kicking or deflecting, back out of this method until we are finished
		if (meleeCombatScript.currentlyPerformingMeleeWeaponAttack || meleeCombatScript.currentlyKicking || meleeCombatScript.CurrentlyDeflecting || associatedActor.currentCapabilityState != Actor.CapabilityState.NORMAL)
			return;
		
		// Both timers restart once a check gets this far, and the instant flag is used up.
		momentOfMostRecentAttack = Time.time;
		nextAttackShouldBeInstant = false;

		//roll dice for random attack
		float chanceOfKick = Random.value * 100;
		if (aiBikeController.IsAIInKickingZone && chanceOfKick <= aiBikeController.percentChanceZoneKick)
		{
			inputController.Kick_PressAndRelease();
		}
		else if (chanceOfKick < aiBikeController.percentChanceToKick)
		{
			// A boss kicks once this way, and its kick chance stays 0 until a boss deflect sets it
			// back to 100.
			if (associatedActor.actorAISettings.isBoss)
			{
				aiBikeController.percentChanceToKick = 0;
			}
			inputController.Kick_PressAndRelease();
		}
		else if (transform.InverseTransformPoint(currentTargetToAttack_transform.position).x > 0)
		{
			// Only swings count down attackCount_AIOnly; kicks do not.
			attackCount_AIOnly--;
			inputController.AttackLeft_PressAndRelease();
		}
		else
		{
			attackCount_AIOnly--;
			inputController.AttackRight_PressAndRelease();
		}

		// When the count reaches exactly zero, the completion event fires after
		// attackCompleteDelay and is then cleared, so it runs once.
		if (attackCount_AIOnly == 0 && attackCompleteEvent_AIOnly != null)
		{
			StartCoroutine(DelayAttackComplete_AIOnly());
		}
	}
	public int attackCount_AIOnly;
	public float attackCompleteDelay;
	public System.Action attackCompleteEvent_AIOnly;
	private System.Collections.IEnumerator DelayAttackComplete_AIOnly()
	{
		yield return new WaitForSeconds(attackCompleteDelay);
		attackCompleteEvent_AIOnly.Invoke();
		attackCompleteEvent_AIOnly = null;
	}
	/// <summary>
	/// Rolls whether to answer the target's swing. An actor that is a player, already deflecting,
	/// or mid-swing with powershield HP left does not roll. A successful roll made before the
	/// swing's collider is on or its warmup has ended is discarded without starting the 1.2 second
	/// wait, so the next check rolls again.
	/// </summary>
	void CheckToSeeIfShouldDeflect()
	{
		if (!aiBikeController.IsMeleeWeaponSelected)
		{
			doDeflectChecks = false;
			return;
		}
		if (currentTargetToAttack_transform == null || currentTargetToAttackUnchangingRefs == null)
		{
			doDeflectChecks = false;
			return;
		}

		if (aiBikeController.aiMode != AIBikeController.AIType.Standard)
			return;

		if ( Time.time < momentOfMostRecentDeflectCheck + TimeToWaitForDeflectCheck )
			return;

		momentOfMostRecentDeflectCheck = Time.time;

		if ((associatedActor.RRHealthTracker as ActorHealthTracker).CurrentPowershieldHP > 0 && associatedActor.UnchangingElements.myMeleeCombatScript.currentlyPerformingMeleeWeaponAttack)
			return;

		MeleeCombatScript opponentMeleeCombatScript = currentTargetToAttackUnchangingRefs.actor.UnchangingElements.myMeleeCombatScript;

		if (!opponentMeleeCombatScript.currentlyPerformingMeleeWeaponAttack)
		{
			return;
		}

		if (associatedActor.IsPlayer || associatedActor.UnchangingElements.myMeleeCombatScript.CurrentlyDeflecting)
		{
			return;
		}

		if (Time.time < momentOfMostRecentDeflectDiceRoll + TimeToWaitAfterFailedDeflectDiceRoll)
			return;

		int randomChanceToDeflect = Random.Range(0, 100);
		if (randomChanceToDeflect < associatedActor.RRAIBikeController.percentChanceToDeflectAttack)
		{
			if ((!opponentMeleeCombatScript.AttackColliderOn_UsedByAIDeflectAlgorithm && !opponentMeleeCombatScript.EndOfWarmupSwing_UsedByAIDeflectAlgorithm))
			{
				return;
			}

			MeleeWeaponBase opponentWeapon = currentTargetToAttackUnchangingRefs.myWeaponSelectScript.currentWeaponSelected as MeleeWeaponBase;
			bool canDeflectIncomingWeapon = opponentWeapon.CanBeDeflected();

			// Against an undeflectable weapon, an actor that can dodge crouches; an actor that
			// cannot dodge still presses deflect.
			if (!canDeflectIncomingWeapon && associatedActor.actorAISettings.CanDodgeUnblockableWeapons)
			{
				//instead of sitting and dealing with it, dodge the unblockable weapons
				associatedActor.UnchangingElements.myMeleeCombatScript.AttemptCrouch();
			}
			else
			{
				inputController.Deflect_PressAndRelease();
				// A boss that deflects stops deflecting, raises its kick chance to 100 and attacks
				// on the next check without waiting.
				if (associatedActor.actorAISettings.isBoss)
				{
					associatedActor.RRAIBikeController.percentChanceToDeflectAttack = 0;
					associatedActor.RRAIBikeController.percentChanceToKick = 100;
					nextAttackShouldBeInstant = true;
				}
			}
			momentOfMostRecentDeflectDiceRoll = Time.time;
		}
		else
		{
			momentOfMostRecentDeflectDiceRoll = Time.time;
		}
	}
	/// <summary>
	/// The static events fire for every actor, so each handler first filters to this one.
	/// </summary>
	void MeleeCombatScript_OutgoingAttackLanded_Event(Actor actor)
	{
		if (actor != associatedActor)
			return;

		ResetAttackedByPlayerCounter();
	}
	void MeleeCombatScript_OutgoingAttackDeflected_Event(Actor actor)
	{
		if (actor != associatedActor)
			return;

		ResetAttackedByPlayerCounter();
	}
	/// <summary>
	/// Cancels a pending counter-attack when we deflect a swing from our current target.
	/// </summary>
	void MeleeCombatScript_IncomingAttackDeflected_Event(Actor deflectingActor, Actor deflectedActor)
	{
		if (deflectingActor != associatedActor || currentTargetToAttackUnchangingRefs == null || deflectedActor != currentTargetToAttackUnchangingRefs.actor)
			return;

		StopCounterAttackCoroutine();
		Debuger.Log("todo:cancledeflect");
	}

	/// <summary>
	/// An AttackSpeedOverride above 0 takes priority and leaves delayBeforeCounterAttack unchanged.
	/// Against a non-player target the check gap is a random pick from 0.3 to 0.8 seconds. Against
	/// a player, or with no target yet, it comes from the difficulty data.
	/// </summary>
	public void ResetMeleeDifficulty()
	{
		if (associatedActor.actorAISettings.AttackSpeedOverride > 0)
		{
			timeBetweenMeleeAttackChecks = associatedActor.actorAISettings.AttackSpeedOverride;
			return;
		}

		if (currentTargetToAttackUnchangingRefs != null && !currentTargetToAttackUnchangingRefs.actor.IsPlayer)
		{
			delayBeforeCounterAttack = 0.22f;

			switch (Random.Range(0, 6))
			{
				case 0:
					timeBetweenMeleeAttackChecks = .5f;
					break;
				case 1:
					timeBetweenMeleeAttackChecks = .6f;
					break;
				case 2:
					timeBetweenMeleeAttackChecks = .7f;
					break;
				case 3:
					timeBetweenMeleeAttackChecks = .4f;
					break;
				case 4:
					timeBetweenMeleeAttackChecks = .8f;
					break;
				case 5:
					timeBetweenMeleeAttackChecks = .3f;
					break;
			}
		}
		else
		{
			// aiDataContainer is filled in Actuate, so this branch depends on Actuate having run.
			switch (currentMeleeDifficulty)
			{
				case AIBikeController.AIMeleeDifficulty.Easy:
					delayBeforeCounterAttack = 1.0f;
					timeBetweenMeleeAttackChecks = aiDataContainer.MeleeDifficultyEasyFrequency;
					break;
				case AIBikeController.AIMeleeDifficulty.Normal:
					delayBeforeCounterAttack = 0.3f;
					timeBetweenMeleeAttackChecks = aiDataContainer.MeleeDifficultyNormalFrequency;
					break;
				case AIBikeController.AIMeleeDifficulty.Hard:
					delayBeforeCounterAttack = 0.22f;
					timeBetweenMeleeAttackChecks = aiDataContainer.MeleeDifficultyHardFrequency;
					break;
				case AIBikeController.AIMeleeDifficulty.VeryHard:
					delayBeforeCounterAttack = 0.22f;
					timeBetweenMeleeAttackChecks = aiDataContainer.MeleeDifficultyVeryHardFrequency;
					break;
			}
		}
	}
	/// <summary>
	/// Clears both check flags and the target, so that a new actor entering the trigger can be
	/// taken.
	/// </summary>
	void TargetLeftAttackRange()
	{
		doMeleeAttackChecks = false;
		doDeflectChecks = false;
		nextAttackShouldBeInstant = false;
		currentTargetToAttack_transform = null;
		currentTargetToAttackUnchangingRefs = null;
	}

	/// <summary>
	/// Each hit moves the deflect chance to the table entry at the hit count; past the end of the
	/// table the last value stays. Example with {10, 30, 60}: hit 1 gives 30, hit 2 gives 60, hit 3
	/// keeps 60.
	/// </summary>
	public void EnemyWasAttackedByPlayer()
	{
		numberOfTimesAttackedByPlayer++;

		if (associatedActor.actorAISettings.chanceToDeflectAttackPerHitPercent.Length > numberOfTimesAttackedByPlayer)
		{
			associatedActor.RRAIBikeController.percentChanceToDeflectAttack = associatedActor.actorAISettings.chanceToDeflectAttackPerHitPercent[numberOfTimesAttackedByPlayer];
		}
		// From the second hit on, any pending counter-attack is replaced by a counter-attack after the
		// difficulty's delay.
		if (numberOfTimesAttackedByPlayer >= 2)
		{
			//we have been attacked on our player hit reactions, but this time we lost control, so we're gonna do a counter attack
			StopCounterAttackCoroutine();
			counterAttackCoroutine = StartCoroutine(AttemptCounterAttackPlayerCoroutine(delayBeforeCounterAttack));
		}
		else
		{
			StopCounterAttackCoroutine();
		}
	}
	/// <summary>
	/// On Easy difficulty the coroutine waits out the delay but never sets the instant attack.
	/// </summary>
	IEnumerator AttemptCounterAttackPlayerCoroutine(float delayBeforeCounterAttack)
	{
		yield return new WaitForSeconds(delayBeforeCounterAttack);
		if (currentMeleeDifficulty != AIBikeController.AIMeleeDifficulty.Easy)
		{
			nextAttackShouldBeInstant = true;
		}
	}

	/// <summary>
	/// Handle of the pending counter-attack, kept so it can be replaced or cancelled.
	/// </summary>
	private Coroutine counterAttackCoroutine;
	private void StopCounterAttackCoroutine()
	{
		if (counterAttackCoroutine != null)
		{
			StopCoroutine(counterAttackCoroutine);
			counterAttackCoroutine = null;
		}
	}

	private bool isActuated;
	public bool IsActuated { get { return isActuated; } }
	/// <summary>
	/// Actuate and Deactuate ignore repeat calls, so the static handlers are added once per
	/// actuation and removed once.
	/// </summary>
	public void Actuate()
	{
		if (isActuated) return;

		enabled = true;
		isActuated = true;

		aiDataContainer = Manager<Overseer>.Instance.AIData;
		momentOfMostRecentAttack = Time.time;
		ResetMeleeDifficulty();
		MeleeCombatScript.OutgoingAttackLanded_Event += MeleeCombatScript_OutgoingAttackLanded_Event;
		MeleeCombatScript.IncomingAttackDeflected_Event += MeleeCombatScript_IncomingAttackDeflected_Event;
		MeleeCombatScript.OutgoingAttackDeflected_Event += MeleeCombatScript_OutgoingAttackDeflected_Event;
	}
	public void Deactuate()
	{
		if (!isActuated) return;

		// Stops the counter-attack and attack-complete coroutines; counterAttackCoroutine still
		// holds its old handle.
		StopAllCoroutines();

		enabled = false;
		isActuated = false;

		MeleeCombatScript.OutgoingAttackLanded_Event -= MeleeCombatScript_OutgoingAttackLanded_Event;
		MeleeCombatScript.IncomingAttackDeflected_Event -= MeleeCombatScript_IncomingAttackDeflected_Event;
		MeleeCombatScript.OutgoingAttackDeflected_Event -= MeleeCombatScript_OutgoingAttackDeflected_Event;
	}
}
