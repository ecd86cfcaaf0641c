/*
 * Tracks an actor's health and optional power shield, turns incoming hits into stun, damage,
 * knock-off and death, and then runs a staged teardown of the dead actor. Setup scales max health
 * by an ally bonus and by mission difficulty, and derives the shield from the result.
 * DamageDealtAttempt, RemoveBikeCrashedHP and NonInterruptingDamageAttempt each record a
 * methodOfDeath and then call DoDeadActorStuff. That call rewards the credited player and, for
 * non-players, starts coroutines that wait until the wreck is off camera before disabling
 * components, ragdoll and objects frame by frame. The delayed kill message reads methodOfDeath
 * after a short wait, so it sees whatever value was last written.
 */
using UnityEngine;
using System.Collections;

public class ActorHealthTracker : HealthTracker 
{
	#region LOCAL VARIABLES
	/// <summary>
	/// Seconds every shutdown coroutine waits before its first camera check; the same value is also
	/// used as the 2.5 crash-damage multiplier in RemoveBikeCrashedHP.
	/// </summary>
	private const float TimeToWaitAfterDeathToAttemptShutdown = 2.5f;
	/// <summary>
	/// Delay in seconds before the kill bonus message is shown on the credited player's HUD.
	/// </summary>
	private const float DelayBeforeKillHudPopups = 0.35f;
	/// <summary>
	/// Share of starting health given as power shield, e.g. 70 health yields 28 shield HP.
	/// </summary>
	private const float PowerShieldHPMultiplier = 0.4f;
	#endregion
	
	#region CONSTANTS
	/// <summary>
	/// Hitstun seconds passed to StunRiderAttackAndDeflectAbility by DamageDealtAttempt; the gun
	/// value also serves as the Hard difficulty health multiplier, and the not-using-gun value
	/// scales player-on-player damage.
	/// </summary>
	protected const float StunTimeOnTakeDamage_Player 				= 0.06f;
	protected const float StunTimeOnTakeDamage_AIAndNotUsingGun 	= 0.25f;
	protected const float StunTimeOnTakeDamage_AIAndUsingGun 		= 1.5f;
	#endregion
	
	#region EVENTS
	public static event System.Action<Actor> IncomingAttackLanded_Event;
	/// <summary>
	/// Raised once per killing hit in DamageDealtAttempt with the victim first and the attacking
	/// actor second; the attacker is null when the hit came from a non-actor object.
	/// </summary>
	public static event System.Action<Actor, Actor> ActorDied_Event;
	#endregion
	
	#region PROPERTIES
	public Actor AssociatedActor 		
	{get; private set;}
	
	/// <summary>
	/// Remaining shield HP; while above zero, DamageDealtAttempt and RemoveBikeCrashedHP route
	/// damage to SubtractFromPowershieldHP and skip health, helmet and knock-off handling.
	/// </summary>
	public float CurrentPowershieldHP	
	{get; protected set;}
	
	/// <summary>
	/// True only for the two environment causes, crash and death zone; any actor-caused or nitro
	/// death reads false.
	/// </summary>
	public bool WereWeKilledByEnvironment {
		get {
			return methodOfDeath == MethodOfActorDeath.KILLED_BY_CRASH_INTO_SOMETHING || methodOfDeath == MethodOfActorDeath.KILLED_BY_DEATHZONE;
		}
	}
	#endregion

	#region INSPECTOR VARIABLES

	/// <summary>
	/// Window in seconds after a landed hit during which DamageDealtAttempt rejects further hits
	/// and returns false.
	/// </summary>
	[SerializeField]
	[Tooltip("How long the actor will be invincible for, after he takes damage")]
	private float InvincibleAfterHitDuration;
	
	[SerializeField]
	private AudioSource attackedHealthAudio;
	#endregion
	
	#region INTERNAL VARIABLES
	/// <summary>
	/// Last recorded cause of death, shared by the damage paths that set it and the delayed
	/// coroutines that read it; as an enum field it holds the first member,
	/// KILLED_BY_ACTOR_MELEE_WEAPON_NO_DECAP, until assigned.
	/// </summary>
	private MethodOfActorDeath methodOfDeath;
	/// <summary>
	/// Shield HP at setup, sent to the attacker's HUD as the full-bar reference for the shield.
	/// </summary>
	private float initPowershieldHP;
	private GameObject decapitatedHead;
	/// <summary>
	/// Offset from the vehicle position where damage popups appear, 1.1 units up.
	/// </summary>
	protected Vector3 healthPopupOffset = new Vector3(0, 1.1f, 0);
	#endregion

	#region METHODS
	
	/// <summary>
	/// Scales max health for allies and difficulty, sets current health, and seeds the shield; it
	/// returns true whatever the base call reports.
	/// </summary>
	protected override bool AttemptInitializeHealthTracker(Participant participant)
	{
		base.AttemptInitializeHealthTracker(participant);
		
		AssociatedActor = (Actor)participant;
				
		float healthboost = 1f;
		// Only non-player actors on a player team get the ally bonus; with a rank bonus of 0.2, a
		// max health of 100 becomes 100 * 1.2 = 120 before difficulty scaling.
		if(AssociatedActor.allegiance == Participant.Allegiance.PlayerTeamPrimary || AssociatedActor.allegiance == Participant.Allegiance.PlayerTeamSecondary)
		{
			if(!AssociatedActor.IsPlayer)
			{
				RRPlayer player = GameMode.Current.Player;
				float rankHealthBonus = player.actor.actorStats.alliesHaveIncreasedHealth;
				healthboost += rankHealthBonus;
				
				AssociatedActor.actorStats.currentMaxHealth = AssociatedActor.actorStats.currentMaxHealth * healthboost;
			}
		}
		
		float difficultyBasedHealthMultiplier = 1.0f;
		// Players and endless-mission actors keep multiplier 1, and difficulties other than the
		// three listed also leave it at 1.
		if(!AssociatedActor.IsPlayer && !(GameMode.Current.CurrentMission is EndlessMission)) 
		{
			switch (GameMode.Current.CurrentMission.missionDifficulty) {
			case Mission.MissionDifficulty.Easy:
				difficultyBasedHealthMultiplier = 0.7f;
				break;
			case Mission.MissionDifficulty.Normal:
				difficultyBasedHealthMultiplier = 1.0f;
				break;
			case Mission.MissionDifficulty.Hard:
				// Hard uses the value 1.5 from this constant, so 100 max health becomes 150.
				difficultyBasedHealthMultiplier = StunTimeOnTakeDamage_AIAndUsingGun;
				break;
			}
		}
		
		// Current health starts at the scaled maximum. For example, an enemy with 100 max health
		// on Easy starts at 100 * 0.7 = 70. The same product is then written back as the new
		// maximum, so the clamp in SubtractFromCurrentHealth uses the scaled value.
		CurrentHealth = AssociatedActor.actorStats.currentMaxHealth * difficultyBasedHealthMultiplier;
		AssociatedActor.actorStats.currentMaxHealth = AssociatedActor.actorStats.currentMaxHealth * difficultyBasedHealthMultiplier;

		// The shield is derived from the already scaled current health, so difficulty scales it
		// too.
		if(AssociatedActor.actorStats.hasPowerShield)
		{
			initPowershieldHP = CurrentHealth * PowerShieldHPMultiplier;
			CurrentPowershieldHP = initPowershieldHP;
		}
		
		return true;
	}
	
	public override void ClaimCreditForKill(Actor ourAttackingActor, float timeCreditClaimedFor, MeleeCombatScript.KillType howAmIBeingKilled)
	{
		base.ClaimCreditForKill(ourAttackingActor, timeCreditClaimedFor, howAmIBeingKilled);
		if(ourAttackingActor.IsPlayer) {}
	}
	
	/// <summary>
	/// Applies the fixed crash HP loss to shield or health, and checks for a crash death.
	/// </summary>
	public void RemoveBikeCrashedHP()
	{
		// A non-player crash with no credited player is ignored entirely; players always continue.
		if(!AssociatedActor.IsPlayer && playerWhoWillGetCreditForKill == null) return;
		// Clearing the tracker restarts the damage count toward the next damage-based knock-off.
		AssociatedActor.actorStats.actorDamageTakenTrackerForPurposeOfFallingOff = 0;
		
		if(CurrentPowershieldHP > 0)
		{
			SubtractFromPowershieldHP(-AssociatedActor.actorStats.ActualHPLossOnCrash);
		}
		else
		{
			// Health is reduced by a negative amount because SubtractFromCurrentHealth adds its
			// argument; with a crash loss of 20, the first profile loses 20 * 2.5 = 50, the second
			// 40, and every other actor 20.
			if(AssociatedActor.IsPlayer && AssociatedActor.AssociatedPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.INFINITE_NITRO_AND_JUMP)
			{
				SubtractFromCurrentHealth(-AssociatedActor.actorStats.ActualHPLossOnCrash * TimeToWaitAfterDeathToAttemptShutdown);
			}
			else if(AssociatedActor.IsPlayer && AssociatedActor.AssociatedPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.SHOVEL_KNIGHT)
			{
				SubtractFromCurrentHealth(-AssociatedActor.actorStats.ActualHPLossOnCrash * 2);
			}
			else 
			{
				SubtractFromCurrentHealth(-AssociatedActor.actorStats.ActualHPLossOnCrash);
			}
			
			// Death is only checked in this health branch, so a crash absorbed by the shield
			// cannot kill here.
			if(!RRDebug.InvincibleEnemies)
			{	
				if(CheckForDeath())
				{
					methodOfDeath = MethodOfActorDeath.KILLED_BY_CRASH_INTO_SOMETHING;
					DoDeadActorStuff();
				}
			}
		}
	}
	
	/// <summary>
	/// Handles a death that nitro damage already caused: when isAlive is false it disables the head
	/// collider, records nitro as the cause, and runs the fall-off routine and the dead-actor
	/// sequence. It always returns true.
	/// </summary>
	public virtual bool NonInterruptingDamageAttempt(float damageWeWantToTakeOff)
	{
		if(!RRDebug.InvincibleEnemies)
		{	
			if(!isAlive)
			{
				AssociatedActor.RRRiderAttributes.mainHeadCollider.enabled = false;
				methodOfDeath = MethodOfActorDeath.KILLED_BY_NITRO_DAMAGE;
				DoKilledFromANonActorRoutines();
				DoDeadActorStuff();
			}	
		}
		
		return true;
	}
	
	/// <summary>
	/// Applies one hit. It rejects the hit during the invincibility window, and otherwise stuns and
	/// animates unless the actor is in an uninterruptible swing. It then charges shield or health,
	/// helmet and the knock-off meter, shows a popup, and on death picks the cause and runs the
	/// kill routines. Returns false only when the window rejects the hit.
	/// </summary>
	public override bool DamageDealtAttempt(float damageWeWantToTakeOff, GameObject attacker, Collider ourColliderThatWasAttacked, 
	                                                WeaponBase weaponDoingDamage = null, bool isCritAttack = false, bool isDamageReduced = false)
	{	
		if(Time.time < momentOfLastDamageDealt + InvincibleAfterHitDuration) 	return false; 		// All actors are immune for a bit of time after taking damage so they don't take a ton of damage at once
		// The timestamp is taken before the alive check, so hits on a dead actor still restart the
		// window and return true without further effect.
		momentOfLastDamageDealt = Time.time;
		if(!isAlive)																return true;
		
		// An uninterruptible swing keeps its action; otherwise the current action is cancelled and
		// hitstun is chosen: 0.06 for the player, 1.5 for an AI holding a projectile weapon, and
		// 0.25 for any other AI.
		if(!AssociatedActor.UnchangingElements.myMeleeCombatScript.ExecutingUninterruptableSwing())
		{
			AssociatedActor.UnchangingElements.myGeneralCombatScript.CancelCurrentCombatAction();
			float hitstunTime;
			if(!AssociatedActor.IsPlayer)
			{
				if(AssociatedActor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected is ProjectileWeaponBase)
					 hitstunTime= StunTimeOnTakeDamage_AIAndUsingGun;
				else
					hitstunTime = StunTimeOnTakeDamage_AIAndNotUsingGun;
			}
			else
				hitstunTime = StunTimeOnTakeDamage_Player;
			
			AssociatedActor.StunRiderAttackAndDeflectAbility(hitstunTime);
	
			PlayAttackedAnimation(attacker, ourColliderThatWasAttacked);
			
			if(AssociatedActor.currentCapabilityState == Actor.CapabilityState.GRABBED_BY_OTHER_RIDER)
			{
				AssociatedActor.TellActorToReleaseUsFromGrab();
			}
		}	

		Actor actorThatAttackedUs = null;
		if(attacker != null)
			actorThatAttackedUs = attacker.GetComponent<Actor>();
		
		// Player-on-player hits are scaled by 0.25, so 40 damage becomes 10.
		if(actorThatAttackedUs != null && actorThatAttackedUs.IsPlayer && AssociatedActor.IsPlayer)
			damageWeWantToTakeOff *= StunTimeOnTakeDamage_AIAndNotUsingGun;

		if(actorThatAttackedUs != null && AssociatedActor.UnchangingElements.myMeleeCombatScript.meleeRangeDetectionScript != null 
		   && actorThatAttackedUs.IsPlayer && !AssociatedActor.IsPlayer)
		   		AssociatedActor.UnchangingElements.myMeleeCombatScript.meleeRangeDetectionScript.EnemyWasAttackedByPlayer();
		
		// When the shield absorbs the hit, health, helmet, ally and knock-off handling are all
		// skipped, but the boss notification and popup below still run.
		if(CurrentPowershieldHP > 0)
		{
			SubtractFromPowershieldHP(-damageWeWantToTakeOff);
		}
		else
		{
			AttemptToShowWoundedMaterial(ourColliderThatWasAttacked, weaponDoingDamage);
			
			SubtractFromCurrentHealth(-damageWeWantToTakeOff);

			// isAlive is set here rather than through CheckForDeath, and the death block further
			// down keys off it.
			if(CurrentHealth <= 0) isAlive = false;
			
			AssociatedActor.actorStats.actorDamageTakenTrackerForPurposeOfFallingOff += damageWeWantToTakeOff;
			
			if(actorThatAttackedUs != null && actorThatAttackedUs.IsPlayer && !AssociatedActor.IsPlayer)
			{
				if(AssociatedActor.allegiance == Participant.Allegiance.PlayerTeamPrimary || AssociatedActor.allegiance == Participant.Allegiance.PlayerTeamSecondary)
				{
					GameMode.Current.CurrentMission.PlayerAttackingAlly();
				}
			}
			
			// Non-player helmets take the same damage as health; e.g. a helmet at 15 armor hit for
			// 20 drops to -5 and ArmorDestroyed runs.
			if(!AssociatedActor.IsPlayer) 
			{ 
				Helmet helmetWithCurrentHealth = null;
				if (AssociatedActor.helmet != null && !AssociatedActor.helmet.isDestroyed)
				{
					helmetWithCurrentHealth = AssociatedActor.helmet; 
				}
				if (helmetWithCurrentHealth != null) 
				{
					helmetWithCurrentHealth.currentArmorHp -= damageWeWantToTakeOff;
					if (helmetWithCurrentHealth.currentArmorHp <= 0) 
					{
						helmetWithCurrentHealth.ArmorDestroyed();
					}
				}
			}

			ActorStats stats = AssociatedActor.actorStats;
			if(stats.ActorCanGetKnockedOffBikeFromDamage)
			{
				// Knock-off triggers once accumulated damage exceeds a share of starting max
				// health; with 100 health and 0.3, damage totalling more than 30 knocks the rider
				// off, after which the meter resets. A player attacker also receives the actor's
				// item drops, recorded as a melee kill.
				if(stats.actorDamageTakenTrackerForPurposeOfFallingOff > stats.startOfRunMaxHealth * stats.ActorPercentageDamageToFallOffBike)
				{
					if(AssociatedActor.ItemDropPrefab != null)
					{
						if(actorThatAttackedUs != null)
						{
							if(actorThatAttackedUs.IsPlayer)
							{
								ItemDropScript itemDrop = Instantiate(AssociatedActor.ItemDropPrefab) as ItemDropScript;
								StartCoroutine(itemDrop.TransferDropsToRecipient(actorThatAttackedUs.gameObject, MethodOfActorDeath.KILLED_BY_ACTOR_MELEE_WEAPON_NO_DECAP));
							}
						}
					}
					
					stats.actorDamageTakenTrackerForPurposeOfFallingOff = 0;
					AssociatedActor.RRBike.FallOffBikeFromReceivingTooMuchDamage();
				}
			}
		}

	// The boss notification is only sent when the boss survives the hit.
	if(actorThatAttackedUs != null && actorThatAttackedUs.IsPlayer && AssociatedActor.actorAISettings != null && AssociatedActor.actorAISettings.isBoss && isAlive)
			GameMode.Current.CurrentMission.PlayerAttackingBoss();
		
		// The popup is shown for every accepted hit, including ones the shield absorbed, at the
		// vehicle position plus healthPopupOffset.
		AttemptToDisplayHealthLossPopup(actorThatAttackedUs, damageWeWantToTakeOff, AssociatedActor.VehicleTransform.position + healthPopupOffset,  isCritAttack,  isDamageReduced);
	
		if(!isAlive)
		{
			if(ActorDied_Event != null)
				ActorDied_Event(AssociatedActor, actorThatAttackedUs);

			// A player who lands the killing hit gains 10 nitro and 10 health.
			if(actorThatAttackedUs != null && actorThatAttackedUs.IsPlayer)
			{
				actorThatAttackedUs.AssociatedPlayer.stats.AddToNitro(10.0f); //It needs to count for nitro and Health
				actorThatAttackedUs.AssociatedPlayer.health.AddToCurrentHealth(10.0f);
			}
			AssociatedActor.RRRiderAttributes.mainHeadCollider.enabled = false;
			if(actorThatAttackedUs != null)
			{
				// The checks run in order, and the projectile check comes last, so a projectile
				// weapon overrides any earlier match: the missile launcher counts as an explosion
				// and other guns as gun kills. Decapitation needs a player attacker, a sharp
				// weapon and a hit collider without a Helmet. If no branch matches, methodOfDeath
				// keeps its previous value.
				if(actorThatAttackedUs.UnchangingElements.myWeaponSelectScript.useHandsAsWeapon)
					methodOfDeath = MethodOfActorDeath.KILLED_BY_ACTOR_HEADSLAM;
				else if(actorThatAttackedUs.IsPlayer && weaponDoingDamage != null && weaponDoingDamage.weaponDamageType == WeaponBase.WeaponDamageType.Sharp && ourColliderThatWasAttacked.GetComponent<Helmet>() == null)
					methodOfDeath = MethodOfActorDeath.KILLED_BY_ACTOR_DECAPITATION;
				else if((weaponDoingDamage is SwingableMeleeWeapon))
					methodOfDeath = MethodOfActorDeath.KILLED_BY_ACTOR_MELEE_WEAPON_NO_DECAP;
				if(weaponDoingDamage is ProjectileWeaponBase)
				{
					if(weaponDoingDamage.GetComponent<PlayerMissileLauncherCombatController>() != null)
					{
						methodOfDeath = MethodOfActorDeath.KILLED_BY_EXPLOSION;
					}
					else
					{
						methodOfDeath = MethodOfActorDeath.KILLED_BY_ACTOR_GUN;
					}
				}
				
				DoKilledByRRActorRoutines(actorThatAttackedUs, methodOfDeath);
			}
			else
			{
				// Without an attacking actor, the actor simply falls off as if beaten down.
				Debug.Log("todo dead zone");
				DoKilledFromANonActorRoutines();
			}
			DoDeadActorStuff();
		}
	
		return true;
	}

	/// <summary>
	/// Adds its argument to health, so callers pass negative damage; the result is clamped between
	/// 0 and current max health, e.g. 15 health minus 20 gives 0. The attacker's HUD bar is
	/// refreshed only when a player holds kill credit.
	/// </summary>
	protected override void SubtractFromCurrentHealth(float hpToSubtract)
	{
		CurrentHealth = Mathf.Clamp(CurrentHealth + hpToSubtract, 0, AssociatedActor.actorStats.currentMaxHealth);
		if(playerWhoWillGetCreditForKill != null)
		AssociatedActor.UpdateOnscreenHealthAndPowershieldBarOnAttackersHUD(CurrentHealth, CurrentPowershieldHP, AssociatedActor.actorStats.currentMaxHealth, initPowershieldHP, playerWhoWillGetCreditForKill.actor);	
	}
	
	/// <summary>
	/// A knockoff version of DoKilledFromANonActorRoutines()
	/// Differences to it:
	/// Now triggers as a result of RR Actors
	/// Now handles ragdolling from weapon slams as well
	/// </summary>
	/// <param name="attackingActor">Attacking actor.</param>
	/// <param name="methodOfDeath">Method of death.</param>
	private void DoKilledByRRActorRoutines(Actor attackingActor, MethodOfActorDeath methodOfDeath)
	{
		// Starts the fall-off reaction that matches the cause unless the rider is already off the
		// bike; explosion, nitro, crash and death-zone causes start nothing here.
		Bike bikeComponent = AssociatedActor.UnchangingElements.myBikeScript;
		if(!AssociatedActor.UnchangingElements.myBikeScript.IsKnockedOffBike)
		{
			switch(methodOfDeath)
			{
				case MethodOfActorDeath.KILLED_BY_ACTOR_MELEE_WEAPON_NO_DECAP: 
				{
					StartCoroutine(bikeComponent.FallOffBikeFromBeatDown());
					break;
				}
				case MethodOfActorDeath.KILLED_BY_ACTOR_GUN: 
				{
					Vector3 vec = attackingActor.VehicleTransform.position;
					// The force comes from the attacker's currently selected weapon and is passed
					// along with the attacker's vehicle position.
					float amount = (attackingActor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected as RayTraceProjectileWeapon).KillShotForce;
					StartCoroutine(bikeComponent.FallOffBikeFromGettingShot(vec, amount));
					break;
				}
				case MethodOfActorDeath.KILLED_BY_ACTOR_GRAPPLING_HOOK: 
				{
					Debug.Log("todo fall off bike from getting grappling hooked");
					break;
				}
				case MethodOfActorDeath.KILLED_BY_ACTOR_DECAPITATION: 
				{
					StartCoroutine(bikeComponent.FallOffBikeFromBeatDown());
					Decapitate();
					break;
				}
				case MethodOfActorDeath.KILLED_BY_ACTOR_HEADSLAM:
				{
					StartCoroutine(bikeComponent.FallOffBikeFromHeadSlam());
					break;
				}
			}
		}
	}
	
	private void DoKilledFromANonActorRoutines()
	{
		StartCoroutine(AssociatedActor.UnchangingElements.myBikeScript.FallOffBikeFromBeatDown());
	}
		
	private void Decapitate()
	{
		Debug.Log("todo decapitate");
	}
	
	/// <summary>
	/// Runs only once the tracker is actuated. Kill reward and credit happen for every actor, but
	/// players stop there. Non-players, unless summoned in endless mode, get their behaviours shut
	/// down and their indicator removed; all non-players then lose the blob shadow and notify that
	/// they died.
	/// </summary>
	private void DoDeadActorStuff() 
	{
		if(IsHealthTrackerActuated)
		{
			InformAndRewardActorThatKilledThisActor();
			if(AssociatedActor.IsPlayer)
			{
				Debug.Log("skipping dead actor stuff because our actor is a player.");
		        return;
			}
			
			if(!AssociatedActor.isEndlessSummond)
			{
				ShutDownDeadActorBehaviors();
				AssociatedActor.TeardownMultiIndicator();
			}
			if (AssociatedActor.RRBikeAttributes.blobShadow != null) { AssociatedActor.RRBikeAttributes.blobShadow.gameObject.SetActive(false); }
			
			AssociatedActor.NotifiyParticipantThatHeDied();
		}
	}
	
	/// <summary>
	/// Records the weapon kill, then, when a player has kill credit, stores that player's actor as
	/// the killer and starts the item-drop and delayed-message coroutines.
	/// </summary>
	protected void InformAndRewardActorThatKilledThisActor()
	{
		RecordWeaponKill();
		if(playerWhoWillGetCreditForKill != null)
		{
			ActorWhoKilledUs = playerWhoWillGetCreditForKill.actor;
			
			StartCoroutine(DropDeadActorItems());
			StartCoroutine(InformAttackerOfThisActorOfHisKill());
		}
	}
	
	/// <summary>
	/// Waits DelayBeforeKillHudPopups, then shows a bonus message for decapitation, death zone or
	/// crash kills of non-allies; other actor-caused kills show nothing, and the nitro or undefined
	/// causes log an error.
	/// </summary>
	protected IEnumerator InformAttackerOfThisActorOfHisKill()
	{
		// The credited player is captured before the wait, and the field is read again afterwards,
		// so both must still be set for the message to show.
		RRPlayer playerWhoGetsCredit = playerWhoWillGetCreditForKill;
		
		yield return new WaitForSeconds(DelayBeforeKillHudPopups);
		
		if(AssociatedActor == null) 	yield break; 		// For when we kill many enemies in immediate succession and we delete all the remain actors)
		
		bool showBonusMessageOnGUI = false;
		string bonusMessageForGUI = string.Empty;
		if(playerWhoWillGetCreditForKill != null)
			if(!AssociatedActor.IsAllyOfPlayer)
			{
				switch(methodOfDeath)
				{
				case MethodOfActorDeath.KILLED_BY_ACTOR_MELEE_WEAPON_NO_DECAP: 
				case MethodOfActorDeath.KILLED_BY_ACTOR_GUN: 
				case MethodOfActorDeath.KILLED_BY_ACTOR_GRAPPLING_HOOK: 
				case MethodOfActorDeath.KILLED_BY_ACTOR_HEADSLAM:
				case MethodOfActorDeath.KILLED_BY_EXPLOSION:
					
					break;
				case MethodOfActorDeath.KILLED_BY_ACTOR_DECAPITATION: 
						
						showBonusMessageOnGUI = true;
						// The decapitation message is the key text followed by the formatted
						// DecapMultiplier.
						bonusMessageForGUI = string.Format("ScriptLocalization.HUD.BonusKillMessageDecapFormat" + string.Format("{0}", Manager<Overseer>.Instance.GeneralData.DecapMultiplier));
					
					break;
				case MethodOfActorDeath.KILLED_BY_DEATHZONE:
						
						showBonusMessageOnGUI = true;
						bonusMessageForGUI = "ScriptLocalization.HUD.BonusKillMessageCrash";
					
					break;
				case MethodOfActorDeath.KILLED_BY_CRASH_INTO_SOMETHING:
						
						showBonusMessageOnGUI = true;
						bonusMessageForGUI = "ScriptLocalization.HUD.BonusKillMessageCrash";
					
					break;
						
				default: SGF.Debuger.LogError(string.Format("Unimplemented {0}: {1}", methodOfDeath.GetType(), methodOfDeath));
						break;
				}
				
				if(showBonusMessageOnGUI && playerWhoGetsCredit != null) playerWhoGetsCredit.rrHUD.DisplayNewGotAKillBonusMessage(bonusMessageForGUI);
			}	
	}
	
	/// <summary>
	/// This function transfers the box drops from a dying actor onto the player that killed this actor
	/// </summary>
	/// <returns>The drops to recipient.</returns>
	private IEnumerator DropDeadActorItems()
	{
		// Instantiates the dying actor's item-drop prefab and starts its transfer to the credited
		// player's object, passing the recorded cause of death; nothing happens if no player has
		// credit or the actor has no prefab.
		if(playerWhoWillGetCreditForKill == null) 
			yield break;
		Actor recipient = playerWhoWillGetCreditForKill.actor;

		if(!GameMode.IsCurrentPlaythroughInitialized) { SGF.Debuger.LogWarning("This code should be unreachable"); yield break; }
		
		if(AssociatedActor.ItemDropPrefab != null)
		{
			if(recipient.IsPlayer) 
			{
				ItemDropScript itemDrop = Instantiate(AssociatedActor.ItemDropPrefab) as ItemDropScript;
				StartCoroutine(itemDrop.TransferDropsToRecipient(recipient.gameObject, methodOfDeath));
			}
		}
	}
	
	/// <summary>
	/// Starts the permanent weapon shutdown and the two delayed shutdown coroutines, and disables
	/// melee combat at once so the dead actor cannot swing during the wait.
	/// </summary>
	private void ShutDownDeadActorBehaviors()
	{
		WeaponSelector weaponSelect = AssociatedActor.UnchangingElements.myWeaponSelectScript;
		if(weaponSelect.currentWeaponSelected != null)
			StartCoroutine(weaponSelect.ShutDownWeapon_Permanently(weaponSelect.currentWeaponSelected));
				
		StartCoroutine(ShutDownRiderRagdoll());
		StartCoroutine(ShutDownActorScriptsAndRigidbodiesAndDeactivateActor());
				
		AssociatedActor.UnchangingElements.myMeleeCombatScript.enabled = false;
	}
	
	/// <summary>
	/// Waits in 2.5 second steps until the bike leaves the camera view, then breaks magnet links
	/// and disables the control, weapon and animation scripts.
	/// </summary>
	private IEnumerator ShutDownActorScriptsAndRigidbodiesAndDeactivateActor()
	{
		do{yield return new WaitForSeconds(TimeToWaitAfterDeathToAttemptShutdown);} while(AssociatedActor.RRBike.isInViewOfCamera);

		AssociatedActor.RRAIBikeController.BreakAllMagnetLinks();
		
		AssociatedActor.RRBike.enabled = false;
		AssociatedActor.RRActorController.enabled = false;
		AssociatedActor.UnchangingElements.myWeaponSelectScript.enabled = false;
		if(AssociatedActor.RiderAnim != null)
		{
			AssociatedActor.RiderAnim.StopAllCoroutines();
			AssociatedActor.RiderAnim.enabled = false;
		}
		yield return null;
		// The bike script is disabled one frame after the others.
		AssociatedActor.UnchangingElements.myBikeScript.enabled = false;
		
		StartCoroutine(ShutDownGameObjectAndAllChildren(AssociatedActor.UnchangingElements.gameObject));
		// For non-players, the actor root is deactivated only after ShutDownRiderRagdoll has
		// turned the rider object off, so the two coroutines finish in that order.
		if(!AssociatedActor.IsPlayer)
		{
			while((AssociatedActor.RRRiderAttributes.gameObject).activeInHierarchy)
			{
				yield return null;
			}
			AssociatedActor.gameObject.SetActive(false);
		}
	}
	
	private IEnumerator ShutDownRiderRagdoll()
	{
		// After the initial wait, the camera check is polled once a second until the rider body is
		// off screen; only then is the ragdoll released. A decapitated head is likewise waited on
		// and then destroyed.
		yield return new WaitForSeconds(TimeToWaitAfterDeathToAttemptShutdown);
		Transform riderTransform = AssociatedActor.RRRiderAttributes.mainBodyCollider.transform;
		while(!RRUtility.IsPointNotOnCamera_Simple(riderTransform.position, 250f))
		{
			yield return new WaitForSeconds(1.0f);
		}
		AssociatedActor.ReleaseRagdoll();
		
		while(decapitatedHead != null && !RRUtility.IsPointNotOnCamera_Simple(decapitatedHead.transform.position, 250f))
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		if(decapitatedHead != null) Destroy(decapitatedHead);
		
		if(AssociatedActor.IsPlayer)
		{
			StartCoroutine(ShutDownGameObjectAndAllChildren(AssociatedActor.RRRiderAttributes.gameObject));
		}
		else 
		{
			AssociatedActor.RRRiderAttributes.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Takes the object apart over several frames: audio first, then lights, then particle objects
	/// destroyed, then mesh and skinned renderers hidden, and finally rigidbodies made kinematic
	/// and colliders disabled. Inactive children are included at each step.
	/// </summary>
	private IEnumerator ShutDownGameObjectAndAllChildren(GameObject objectToShutdown)
	{
		AudioSource[] sounds = objectToShutdown.GetComponentsInChildren<AudioSource>(true);
		for(int i = 0; i < sounds.Length; i++)
		{
			sounds[i].Stop();
			sounds[i].enabled = false;
		}
		
		yield return null;
		
		// The object is re-checked after each yield because it may have been destroyed between
		// frames.
		if(objectToShutdown != null)
		{
			Light[] lights = objectToShutdown.GetComponentsInChildren<Light>(true);
			for(int i = 0; i < lights.Length; i++)
			{
				lights[i].enabled = false;
			}
		}
		
		yield return null;
		
		if(objectToShutdown != null)
		{
			ParticleSystem[] particleSystems = objectToShutdown.GetComponentsInChildren<ParticleSystem>(true);
			for(int i = 0; i < particleSystems.Length; i++)
			{
				Destroy(particleSystems[i].gameObject);
			}
		}
		
		yield return null;
		if(objectToShutdown != null)
		{
			MeshRenderer[] renderers = objectToShutdown.GetComponentsInChildren<MeshRenderer>(true);
			for(int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = false;
			}
			
			SkinnedMeshRenderer[] skinRenderers = objectToShutdown.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			for(int i = 0; i < skinRenderers.Length; i++)
			{
				skinRenderers[i].enabled = false;
			}
		}
		
		yield return null;
		if(objectToShutdown != null)
		{
			Rigidbody[] rigidbodies = objectToShutdown.GetComponentsInChildren<Rigidbody>(true);
			for(int i = 0; i < rigidbodies.Length; i++)
			{
				rigidbodies[i].isKinematic = true;
				rigidbodies[i].interpolation = RigidbodyInterpolation.None;
			}
			
			Collider[] colliders = objectToShutdown.GetComponentsInChildren<Collider>(true);
			for(int i = 0; i < colliders.Length; i++)
			{
				colliders[i].enabled = false;
			}
		}
	}

	
	/// <summary>
	/// Cause of death as recorded by the damage paths; it selects the fall-off reaction and the
	/// bonus kill message.
	/// </summary>
	public enum MethodOfActorDeath
	{
		KILLED_BY_ACTOR_MELEE_WEAPON_NO_DECAP,
		KILLED_BY_ACTOR_GUN,
		KILLED_BY_ACTOR_GRAPPLING_HOOK,
		KILLED_BY_ACTOR_DECAPITATION,
		KILLED_BY_DEATHZONE,
		KILLED_BY_CRASH_INTO_SOMETHING,
		KILLED_BY_ACTOR_HEADSLAM,
		KILLED_BY_EXPLOSION,		//This represents the missile launcher specifically
		KILLED_BY_NITRO_DAMAGE,
		UNDEFINED
	}
	
	/// <summary>
	/// Plays hit audio and a body reaction only for melee attacks from actors; hand attacks and
	/// gunfire cause no reaction here. The second block runs for a head hit or whenever the actor
	/// wears a helmet, so a body hit on a helmeted actor enters both blocks.
	/// </summary>
	private void PlayAttackedAnimation(GameObject attacker, Collider colliderThatWasHit)
	{
		if(attacker == null) 					return;
		Actor actorThatAttackedUs = attacker.GetComponent<Actor>();
		if(actorThatAttackedUs != null)
		{
			WeaponSelector weaponSelect = actorThatAttackedUs.UnchangingElements.myWeaponSelectScript;
			if(weaponSelect.useHandsAsWeapon)
			{
				return;
			}
			else if(weaponSelect.currentWeaponSelected is SwingableMeleeWeapon) // we were attacked by melee
			{
				if(colliderThatWasHit == AssociatedActor.RRRiderAttributes.mainBodyCollider)
				{
					// Audio plays only when sound effects are enabled in the saved settings.
					if(SavedDataManager.Settings.sfxON) attackedHealthAudio.RRPlay(true);
					AssociatedActor.RiderAnim.AttackedBody();
				}
				if(colliderThatWasHit == AssociatedActor.RRRiderAttributes.mainHeadCollider || AssociatedActor.helmet != null)
				{
					if(SavedDataManager.Settings.sfxON) attackedHealthAudio.RRPlay(true);
					AssociatedActor.RiderAnim.AttackedBody();
					SGF.Debuger.Log("todo attacked head animation");
				}
			}
			else if(weaponSelect.currentWeaponSelected is ProjectileWeaponBase) // we were attacked by gun
			{
			}
		}
	}
	
#region POWERSHIELD METHODS
	
	public void SubtractFromPowershieldHP(float hpToSubtract)
	{
	}

#region VISUAL WOUND CUSTOMIZATION METHODS
	
	private void AttemptToShowWoundedMaterial(Collider ourColliderThatWasAttacked, WeaponBase weaponDoingDamage)
	{
		if(ourColliderThatWasAttacked == null || weaponDoingDamage == null) return;
	}
	
	#endregion
	#endregion
#endregion
}
