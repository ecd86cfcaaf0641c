/*
 * Turns a weapon hit on a collider into a damage amount and hands it to the target's health
 * tracker, and decides whether a melee hit or a weapon clash counts as deflected.
 * AttemptToDamageTarget finds the target's HealthTracker through the collider's HPColliderScript.
 * It asks CalculateDamageToDealToTarget for the amount plus crit and hard-counter flags, then
 * reports kill credit and damage. The deflect checks read our own and the opponent's
 * MeleeCombatScript state, and a clash accepted by CheckIfOurAttackHitAValidDeflectCollider ends
 * with CancelCurrentCombatAction. InitializeGenCombatController must run before any damage is
 * calculated, since the calculation dereferences the Actor it stores.
 */
using SGF;
using System.Collections.Generic;
using UnityEngine;

public class GeneralCombatController : MonoBehaviour
{
	#region EDITOR SET VARS --------------------------------------------------
	/// <summary>
	/// Set in the editor: the melee script supplies crit and swing state, and the weapon selector
	/// supplies the currently held weapon.
	/// </summary>
	[SerializeField]
    MeleeCombatScript myMeleeCombatScript;
	[SerializeField]
    WeaponSelector myWeaponSelectorScript;
    #endregion

    #region CACHED COMPONENTS ------------------------------------------------
    /// <summary>
    /// Stored by InitializeGenCombatController; this is the attacker whose stats scale damage and
    /// who is given kill credit.
    /// </summary>
    Actor associatedActor;
    #endregion

    #region TYPE DEFINITIONS -------------------------------------------------
    #endregion

    #region PROPERTIES: PUBLIC I/O -------------------------------------------
    public float CurrentCriticalAttackPoints { get; private set; }
    public bool IsGenCombatControllerInitialized { get; private set; }
    /// <summary>
    /// Stores the actor and marks the controller ready. A second call keeps the first actor and
    /// still returns true.
    /// </summary>
    public bool InitializeGenCombatController(Actor actor)
    {
        if (IsGenCombatControllerInitialized) return true;

        associatedActor = actor;
        IsGenCombatControllerInitialized = true;

		return true;
    }
    /// <summary>
    /// Clears the flag so that a later InitializeGenCombatController call can store a new actor;
    /// the stored actor reference is left as it is.
    /// </summary>
    public void TeardownGenCombatController()
    {
        if (!IsGenCombatControllerInitialized) return;

        IsGenCombatControllerInitialized = false;
    }
	public bool IsGenCombatControllerActuated { get; private set; }
    /// <summary>
    /// Only sets the actuated flag; it does not re-enable the component that
    /// DeactuateGenCombatController disables.
    /// </summary>
    public void ActuateGenCombatController()
    {
		if (IsGenCombatControllerActuated) return;


		IsGenCombatControllerActuated = true;
    }
	public void DeactuateGenCombatController()
	{
		if (!IsGenCombatControllerActuated) return;

		// Ends coroutines started on this component, including the disarm coroutine begun in
		// CheckIfOurAttackHitAValidDeflectCollider.
		StopAllCoroutines();

		enabled = false;
		IsGenCombatControllerActuated = false;
	}
    #endregion

    #region METHODS: PUBLIC --------------------------------------------------
    /// <summary>
    /// Returns whether the hit was hard-countered, so the caller can react to a blocked swing. The
    /// collider must carry an HPColliderScript; if its health tracker is null, damage is still
    /// computed but nothing is applied.
    /// </summary>
    public bool AttemptToDamageTarget(Collider targetColliderThatWehit, WeaponBase attackingWeapon)
    {
        HealthTracker targetHealth = targetColliderThatWehit.GetComponent<HPColliderScript>().RRHealthTracker;

        bool isCritAttack;
        bool attackHardCountered;
        float damageToDeal = CalculateDamageToDealToTarget(attackingWeapon, targetColliderThatWehit, targetHealth, out attackHardCountered, out isCritAttack);

        if (targetHealth != null)
        {
            // Kill credit is registered before the damage call, so it is already in place when
            // DamageDealtAttempt runs.
            targetHealth.ClaimCreditForKill(associatedActor, 0.4f, MeleeCombatScript.KillType.Weapon);
            targetHealth.DamageDealtAttempt(damageToDeal, associatedActor.gameObject, targetColliderThatWehit, attackingWeapon, isCritAttack, attackHardCountered);
        }

        return attackHardCountered;
    }
    /// <summary>
    /// Damage is the weapon's base points times an attacker multiplier, a helmet factor and, for
    /// each weapon family, the target's resistances. Families are tested in order: swingable melee,
    /// ray-trace, droppable explosive, physical projectile, throwable explosive. The first match
    /// returns.
    /// </summary>
    float CalculateDamageToDealToTarget(WeaponBase currentWeapon, Collider targetColliderThatWeHit, HealthTracker targetHealth, out bool attackHardCountered, out bool isCritAttack)
    {
        attackHardCountered = false;
        isCritAttack = false;
        float currentDamageMutliplier = 1.0f;
        float currentDamageResistanceMultiplier = 1.0f;
        // Scales the target's combatDmgResistance stat. For example, a stat of 10 gives 1 - 10 *
        // 0.03 = 0.7, which is 30% less damage.
        float combatDmgResistanceMultiplier = 0.03f;

        // The stat attack multiplier applies only to player attackers. The anti-AI multiplier
        // below applies to any attacker that hits a non-player actor.
        if (associatedActor.IsPlayer)
        {
            currentDamageMutliplier *= associatedActor.actorStats.currentAttackDamageMultiplier;
        }

        if (targetHealth is ActorHealthTracker && !(targetHealth as ActorHealthTracker).AssociatedActor.IsPlayer)
        {
            currentDamageMutliplier *= associatedActor.actorStats.attackDamageMultiplierAgainstAI;
        }

        // Either helmet tag marks the collider as a helmet, and only helmet hits get a resistance
        // multiplier other than 1.
        bool targetColliderIsHelmet = (targetColliderThatWeHit.GetComponent<TAGSubstanceHelmet>() != null || targetColliderThatWeHit.GetComponent<TAGSubstanceMetalHelmet>() != null);

        if (targetColliderIsHelmet)
        {
            // On helmets, Stun deals nothing, Axe deals half, Sharp depends on the wearer, and the
            // other types deal full damage.
            switch (currentWeapon.weaponDamageType)
            {
                case WeaponBase.WeaponDamageType.None:
                    currentDamageResistanceMultiplier = 1.0f;
                    break;
                case WeaponBase.WeaponDamageType.Stun:
                    currentDamageResistanceMultiplier = 0f;
                    break;
                case WeaponBase.WeaponDamageType.Sharp:
                    // A player attacker plays the deflect animation for its current swing side,
                    // whatever the helmet outcome below.
                    if (associatedActor.IsPlayer)
                    {
                        Debug.Log("todo toturial");
                        if (associatedActor.UnchangingElements.myMeleeCombatScript.currentAttackSide == MeleeCombatScript.AttackSide.LEFT)
                        {
                            associatedActor.RiderAnim.AttackDeflectedLeftSide();
                        }
                        else
                        {
                            associatedActor.RiderAnim.AttackDeflectedRightSide();
                        }
                    }

                    // A helmet worn by a player takes full sharp damage. Any other helmet,
                    // including a collider with no Helmet component, hard-counters the hit and
                    // lets 20% through.
                    Helmet helmet = targetColliderThatWeHit.GetComponent<Helmet>();
					if (helmet != null && helmet.associatedActor.IsPlayer)
					{
						currentDamageResistanceMultiplier = 1.0f;
					}
					else
					{
						attackHardCountered = true;
						currentDamageResistanceMultiplier = 0.2f;
					}
                    break;
                case WeaponBase.WeaponDamageType.Blunt:
                    currentDamageResistanceMultiplier = 1.0f;
                    break;
                case WeaponBase.WeaponDamageType.Bullets:
                    currentDamageResistanceMultiplier = 1.0f;
                    break;
                case WeaponBase.WeaponDamageType.Explosive:
                    currentDamageResistanceMultiplier = 1.0f;
                    break;
                case WeaponBase.WeaponDamageType.Axe:
                    currentDamageResistanceMultiplier = 0.5f;
                    break;
            }
        }

        // Example: a player with attack multiplier 1.5 hits an AI (anti-AI multiplier 1.2) on its
        // helmet with an axe, giving 1.5 * 1.2 * 0.5 = 0.9.
        float damageMutliplier = currentDamageMutliplier * currentDamageResistanceMultiplier;

        #region SWINGABLE MELEE WEAPON DEALT DAMAGE

        if (currentWeapon is SwingableMeleeWeapon)
        {
			float critMultFactor = 1.0f;
			float genCombatDmgResistanceFactor = 1.0f;
			float specificWeaponDmgResistanceFactor = 1.0f;

			ActorHealthTracker actorHealthTracker = targetHealth as ActorHealthTracker;

			// Resistance stats apply only when the target carries a PlayerHealthTracker, so other
			// targets take unresisted melee damage.
			if (actorHealthTracker != null && actorHealthTracker.GetComponent<PlayerHealthTracker>())
			{
				genCombatDmgResistanceFactor = 1.0f - (actorHealthTracker.AssociatedActor.actorStats.combatDmgResistance * combatDmgResistanceMultiplier);
				// Blunt uses bluntWeaponDmgResistance, Sharp uses swordWeaponDmgResistance, and
				// other types use none. A resistance of 0.25 keeps 75% of the damage.
				specificWeaponDmgResistanceFactor = currentWeapon.weaponDamageType == WeaponBase.WeaponDamageType.Blunt ?
					1.0f - actorHealthTracker.AssociatedActor.actorStats.bluntWeaponDmgResistance :
					(currentWeapon.weaponDamageType == WeaponBase.WeaponDamageType.Sharp ? 1.0f - actorHealthTracker.AssociatedActor.actorStats.swordWeaponDmgResistance : 1.0f);
			}

            // While our melee crit state is active, the crit multiplier applies and the hit is
            // reported as a crit.
            if (myMeleeCombatScript.CurrentMeleeWeaponCritAttackState == MeleeCombatScript.CriticalAttackState.CRIT_ATTACK_ACTIVE)
			{
				critMultFactor = associatedActor.actorStats.currentCritDamageMultiplier;
				isCritAttack = true;
            }

			// Players and AI take base damage from different values on the same weapon. Example:
			// 20 base * 0.9 * crit 2 * 0.7 * 0.75 = 18.9.
			if (associatedActor.IsPlayer)
			{
				return (currentWeapon.GetComponent<SwingableMeleeWeapon>().GetPlayerWeaponDamagePoints() * damageMutliplier * critMultFactor * genCombatDmgResistanceFactor * specificWeaponDmgResistanceFactor);
			}
			else
			{
				return currentWeapon.GetComponent<SwingableMeleeWeapon>().WeaponBaseAttackDamagePtsForAI * damageMutliplier * critMultFactor * genCombatDmgResistanceFactor * specificWeaponDmgResistanceFactor;
			}
        }

        #endregion

        #region RAY TRACE PROJECTILE WEAPON DEALT DAMAGE

        if (currentWeapon is RayTraceProjectileWeapon)
        {
            float genCombatDmgResistanceFactor = 1.0f;
			float specificWeaponDmgResistanceFactor = 1.0f;

			ActorHealthTracker actorHealthTracker = targetHealth as ActorHealthTracker;

			// As with melee, general combat resistance applies only to targets carrying a
			// PlayerHealthTracker.
			if (actorHealthTracker != null && actorHealthTracker.GetComponent<PlayerHealthTracker>())
			{
				genCombatDmgResistanceFactor = (float)(1.0 - (actorHealthTracker.AssociatedActor.actorStats.combatDmgResistance * combatDmgResistanceMultiplier));
			}
								
			// Bullet resistance applies to any actor target, player or AI, when the weapon deals
			// Bullets damage.
			if ((actorHealthTracker != null ? actorHealthTracker.AssociatedActor : null) != null)
            {
                specificWeaponDmgResistanceFactor = currentWeapon.weaponDamageType == WeaponBase.WeaponDamageType.Bullets ? 
					1.0f - actorHealthTracker.AssociatedActor.actorStats.bulletDmgResistance : 1.0f;
            }

            if (associatedActor.IsPlayer)
            {
                return (currentWeapon.GetComponent<RayTraceProjectileWeapon>().RayTraceBulletDamage * damageMutliplier * genCombatDmgResistanceFactor * specificWeaponDmgResistanceFactor);
            }
            else
            {
				return (currentWeapon.GetComponent<RayTraceProjectileWeapon>().RayTraceBulletDamageForAI * damageMutliplier * genCombatDmgResistanceFactor * specificWeaponDmgResistanceFactor);
            }
        }

        #endregion

        #region DROPPABLE EXPLOSVIVE WEAPON DEALT DAMAGE

        if (currentWeapon is DroppableExplosiveWeapon)
        {
            // Player targets take the weapon's fixed player damage, which skips every multiplier
            // and resistance.
            if (targetHealth != null && targetHealth.GetComponent<PlayerHealthTracker>())
            {
                return currentWeapon.GetComponent<DroppableExplosiveWeapon>().ExplosionDamagePlayerPts;
            }

            Actor actor = (targetHealth as ActorHealthTracker) != null ? (targetHealth as ActorHealthTracker).AssociatedActor : null;
            // Explosive resistance applies to actor targets only when the weapon's damage type is
            // Explosive. For example, a resistance of 0.4 keeps 60%.
            float specificDamageResistanceFactor = (actor != null && currentWeapon.weaponDamageType == WeaponBase.WeaponDamageType.Explosive) ?
                (1.0f - actor.actorStats.explosiveDmgResistance) : 1.0f;

            return currentWeapon.GetComponent<DroppableExplosiveWeapon>().MaxExplosionBaseDamagePts * damageMutliplier * specificDamageResistanceFactor;
        }

        #endregion

        #region PHYSICAL PROJECTILE WEAPON DEALT DAMAGE

        if (currentWeapon is PhysicalProjectileWeapon)
        {
            // Same rule as droppable explosives: players take the fixed player damage, and other
            // actors get explosive resistance.
            if (targetHealth != null && targetHealth.GetComponent<PlayerHealthTracker>())
            {
                return currentWeapon.GetComponent<PhysicalProjectileWeapon>().ExplosionDamagePlayerPts;
            }
            Actor actor = targetHealth is ActorHealthTracker ? (targetHealth as ActorHealthTracker).AssociatedActor : null;
            float specificDamageResistanceFactor = (actor != null && currentWeapon.weaponDamageType == WeaponBase.WeaponDamageType.Explosive) ? 
                (1.0f - actor.actorStats.explosiveDmgResistance) : 1.0f;
            
            return currentWeapon.GetComponent<PhysicalProjectileWeapon>().MaxExplosionBaseDamagePts * damageMutliplier * specificDamageResistanceFactor;
        }

        #endregion

        #region THROWABLE EXPLOSIVE WEAPON DEALT DAMAGE

        if (currentWeapon is ThrowableExplosiveWeapon)
        {
            // Same split between fixed player damage and resisted damage for other targets.
            if (targetHealth != null && targetHealth.GetComponent<PlayerHealthTracker>())
            {
                return (currentWeapon as ThrowableExplosiveWeapon).ExplosionDamagePlayerPts;
            }
            Actor actor = targetHealth is ActorHealthTracker ? (targetHealth as ActorHealthTracker).AssociatedActor : null;
            float specificDamageResistanceFactor = (actor != null && currentWeapon.weaponDamageType == WeaponBase.WeaponDamageType.Explosive) ? 
                (1.0f - actor.actorStats.explosiveDmgResistance) : 1.0f;
            
            return (currentWeapon as ThrowableExplosiveWeapon).MaxExplosionBaseDamagePts * damageMutliplier * specificDamageResistanceFactor;
        }

        #endregion

        // A weapon that matches none of the five families deals no damage.
        return 0f;
    }
    /// <summary>
    /// Cancels the swing, kick and deflect on this actor's melee script. For a player holding a
    /// weapon, it then tells the PlayerCombatController on that weapon's object that the move was
    /// cancelled.
    /// </summary>
    public void CancelCurrentCombatAction()
    {
        myMeleeCombatScript.CancelCurrentSwingingMeleeWeaponAttack();
        myMeleeCombatScript.CancelCurrentKick();
        myMeleeCombatScript.CancelCurrentDeflectMove();

        WeaponBase tempMWB = myWeaponSelectorScript.currentWeaponSelected;
        if (tempMWB != null && associatedActor.IsPlayer)
        {
            PlayerCombatController pcc = tempMWB.GetComponent<PlayerCombatController>();

            if (pcc != null)
            {
                pcc.CurrentMoveCancelled();
            }
        }
    }
    #region COLLISIONS WITH OPPONENT ARE CHECKED HERE FOR DEFLECT CHECK

    /// <summary>
    /// Decides whether our melee hit on an opponent's rider part counts as deflected. Non-rider
    /// colliders, non-actor targets and our own active crit return false. An opponent already
    /// deflecting deflects any weapon whose CanBeDeflected is true. A non-boss AI in the NORMAL
    /// state may roll to start a deflect on the spot.
    /// </summary>
    public bool MeleeCollisionOnBodyPartOfDeflectingOpponent(Collider colliderThatOurMeleeAttackHit, HPColliderScript hpCollideScriptOfThingWeHit)
    {
        if (colliderThatOurMeleeAttackHit.GetComponent<TAGRiderPart>() != null)
        {
            if (!(hpCollideScriptOfThingWeHit.RRHealthTracker is ActorHealthTracker))
                return false;

            ActorHealthTracker opponentAHT = (hpCollideScriptOfThingWeHit.RRHealthTracker as ActorHealthTracker);
            MeleeCombatScript opponentMCS = opponentAHT.AssociatedActor.UnchangingElements.myMeleeCombatScript;

            if (myMeleeCombatScript.CurrentMeleeWeaponCritAttackState == MeleeCombatScript.CriticalAttackState.CRIT_ATTACK_ACTIVE)
                return false;

            if (opponentMCS.CurrentlyDeflecting)
            {
                MeleeWeaponBase weapon = myWeaponSelectorScript.currentWeaponSelected as MeleeWeaponBase;

                if (weapon != null && weapon.CanBeDeflected())
                {
                    return true;
                }
            }
            else
            {
                if (!opponentAHT.AssociatedActor.IsPlayer && !opponentAHT.AssociatedActor.actorAISettings.isBoss)
                {
                    if (opponentAHT.AssociatedActor.currentCapabilityState != Actor.CapabilityState.NORMAL)
                        return false;

                    bool opponentHasMeleeWeaponSelected = opponentAHT.AssociatedActor.RRAIBikeController.IsMeleeWeaponSelected && opponentAHT.AssociatedActor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected != null;

                    // Random.Range(0, 100) returns 0 to 99, so a chance of 30 deflects on rolls 0
                    // to 29, which is 30% of the time.
                    if (opponentHasMeleeWeaponSelected && Random.Range(0, 100) < opponentAHT.AssociatedActor.RRAIBikeController.percentChanceToDeflectAttack)
                    {
                        // The AI deflects unless it is mid-swing with powershield HP left, in
                        // which case it keeps attacking through the hit.
                        if ((opponentAHT.AssociatedActor.RRHealthTracker as ActorHealthTracker).CurrentPowershieldHP <= 0 || !opponentAHT.AssociatedActor.UnchangingElements.myMeleeCombatScript.currentlyPerformingMeleeWeaponAttack)
                        {
                            // The opponent's deflect input is pressed even if our weapon then
                            // turns out not to be deflectable and false is returned.
                            opponentAHT.AssociatedActor.RRActorController.Deflect_PressAndRelease();

                            MeleeWeaponBase weapon = myWeaponSelectorScript.currentWeaponSelected as MeleeWeaponBase;
                            if (weapon != null && weapon.CanBeDeflected())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;                       
    }
    public void AddToCriticalAttackPoints(float pointsToAdd)
    {
        Debuger.Log("todo");
    }
    #endregion COLLISIONS WITH OPPONENT ARE CHECKED HERE FOR DEFLECT CHECK

    #region DEFLECT CHECK

    /// <summary>
    /// Handles our weapon touching another weapon's deflect collider and reports true except in the
    /// already-hit case. The list of trackers already hit may be null.
    /// </summary>
    public bool CheckIfOurAttackHitAValidDeflectCollider(DeflectCollider deflectColliderThatWeHit,List<HealthTracker> healthTrackersWeAlreadyHitOnThisAttack = null)
	{
		MeleeCombatScript attackerMeleeCombatScript = deflectColliderThatWeHit.myParentWeapon.associatedActor.UnchangingElements.myMeleeCombatScript;

		// The extra steps run only when we are AI and the weapon's owner is a player. A player
		// already damaged this swing is ignored; otherwise that player's disarm chance is rolled.
		if (!associatedActor.IsPlayer && attackerMeleeCombatScript.AssociatedActor.IsPlayer)
		{
			if (healthTrackersWeAlreadyHitOnThisAttack != null)
			{
				for (int i = 0; i < healthTrackersWeAlreadyHitOnThisAttack.Count; i++)
				{
					//do this so that we do not deflect weapons of players that hit us this attack, this messes up the deflect VFX creation, placing them at odd positions()
					if (healthTrackersWeAlreadyHitOnThisAttack[i] == attackerMeleeCombatScript.AssociatedActor.RRHealthTracker)
					{
						Debuger.Log("Player deflect collider collision with enemy weapon ignored because already damaged that player this swing!");
						return false;
					}
				}
			}

			// Random.value lies in 0 to 1, so a currentChanceOfDisarmingEnemy of 0.25 disarms on
			// about a quarter of rolls.
			float disarmTest = Random.value;
			if (disarmTest <= attackerMeleeCombatScript.AssociatedActor.AssociatedPlayer.stats.currentChanceOfDisarmingEnemy)
			{
				StartCoroutine(associatedActor.RRAIBikeController.WeWereJustDisarmed());
				myWeaponSelectorScript.Disarmed();
			}
		}

		// Before reporting the deflect, our own attack, kick and deflect are cancelled.
		CancelCurrentCombatAction();
		return true;
	}



	#endregion
	#endregion
}
