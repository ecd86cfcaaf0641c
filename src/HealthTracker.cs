using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base health and kill-credit bookkeeping. Most damage and health methods here are no-ops that
/// return true, so subclasses supply the real behaviour.
/// </summary>
public class HealthTracker : MonoBehaviour {		
    #region Instance Data
    protected float			currentHealth;
    [NonSerialized]
	public MeleeCombatScript.KillType howWasIKilled; //The movement (left, right, kick, throw-kick-up,etc.) that will increase the player's 'knock down characters' stat

    //These next few fields allow us to know who deserves the Kill Credit for killing us,
    // and how am I going to be killed (and only credit them if that kill type is Weapon (versus FallOf or Circumstance, etc.)).
    [NonSerialized]
	public bool isAlive;
    [NonSerialized]
	public RRPlayer playerWhoWillGetCreditForKill = null;
    /// <summary>
    /// Counts overlapping ClaimCreditForKill windows. Credit is cleared only when the last window
    /// expires, so a later claim is not wiped by an earlier one ending.
    /// </summary>
    private int howManyKillClaimsAreOut = 0; //When this drops to 0, reset 'playerWhoWillGetCreditForKill' to null.


    [Tooltip("Do we show the little popup numbers when we lose health?")]
	public bool displayHPPopupOnHealthChange = true;

    /// <summary>
    /// Starts far in the past so any "time since last damage" check treats the actor as not
    /// recently hit.
    /// </summary>
    protected float momentOfLastDamageDealt = -9999f;
    
    #endregion

    #region Public Methods

    #region Initialization

    public bool IsHealthTrackerInitialized { get; private set; }
    
    /// <summary>
    /// Idempotent: a second call returns true without re-running AttemptInitializeHealthTracker, so
    /// isAlive is not reset.
    /// </summary>
    public bool InitializeHealthTracker(Participant participant){
        if (IsHealthTrackerInitialized) {
            // always return true if initialized
            return true;
        }
        IsHealthTrackerInitialized = AttemptInitializeHealthTracker(participant);
        
        return IsHealthTrackerInitialized;
    }

    protected virtual bool AttemptInitializeHealthTracker(Participant participant) {
        isAlive = true;
        
        return true;
    }

    
    /// <summary>
    /// Clears pending kill credit so a torn-down tracker cannot award a kill. Returns true whether
    /// or not it was initialized.
    /// </summary>
    public bool TeardownHealthTracker() {
        if (!IsHealthTrackerInitialized) {
            // always return true if uninitialized
            return true;
        }

        playerWhoWillGetCreditForKill = null;
               
        IsHealthTrackerInitialized = false;
        return !IsHealthTrackerInitialized;
    }

    #endregion

    #region Activation/Deactivation of Controller

    public virtual bool IsHealthTrackerActuated { get; private set; }
    public virtual void ActuateHealthTracker() {
        if (IsHealthTrackerActuated) {
            // no change - already actuated
            return;
        }
        
        IsHealthTrackerActuated = true;
    }

    /// <summary>
    /// Stops every coroutine on this component, including running kill-claim countdowns. That
    /// leaves howManyKillClaimsAreOut above zero, and the component is disabled as well.
    /// </summary>
    public virtual bool DeactuateHealthTracker(){
        if (!IsHealthTrackerActuated) {
            // no change - already deactuated
            return true;
        }

        StopAllCoroutines();
        base.enabled = false;
        
        IsHealthTrackerActuated = false;
        
        return true;
    }

    #endregion

    #region Unsorted
    public float CurrentHealth
    {
        get
        {
            return currentHealth;
        }
        set
        {
            currentHealth = value;
        }
    }

    public Actor ActorWhoKilledUs { get; protected set; }
    #endregion


    /// <summary>
    /// Sets the current health.  Does not subtract from maxHealth.
    /// </summary>
    /// <param name="newHealth">New health.</param>
    public virtual void SetCurrentHealth(float newHealth)
	{
		CurrentHealth = newHealth;
	}
	
	/// <summary>
	/// A non-player attacker with a Weapon kill type wipes any existing player credit, while other
	/// kill types from non-players leave it untouched. Each player claim starts its own countdown,
	/// so claims stack rather than replace the timer.
	/// </summary>
	public virtual void ClaimCreditForKill(Actor ourAttackingActor, float timeCreditClaimedFor, MeleeCombatScript.KillType howAmIBeingKilled){ //Allows projectiles to claim kill credit for...after the time claimed for, the projectile waits until we're dead to give us the killcredit
        if (!ourAttackingActor.IsPlayer)
        {
            if (howAmIBeingKilled == MeleeCombatScript.KillType.Weapon)
            {
                playerWhoWillGetCreditForKill = null;
            }
            return;
        }
        // The latest player claim overwrites both the kill type and the credited player, even
        // while older claims are still counting down.
        howWasIKilled = howAmIBeingKilled;
        playerWhoWillGetCreditForKill = ourAttackingActor.AssociatedPlayer;
        StartCoroutine(KillClaimCreditCountdown(timeCreditClaimedFor));
	}

    /// <summary>
    /// Decrease health, leave out any weapons effects (no popups, no flash, no damage etc.)
    /// </summary>
    /// <param name="damageWeWantToTakeOff">amount of damage to be taken off our health</param>
    public virtual bool NonInterruptingDamageAttempt(float damageWeWantToTakeOff){
        return true;
    }

    /// <summary>
    /// We've been bumped and must lost some HP.
    /// </summary>
    /// <param name="damageWeWantToTakeOff">amount of desired damage. May or may not be applied depending</param>
    /// <param name="attacker">The Actor that is trying to hurt us</param>
    /// <param name="colliderThatWasHit">The collider that was hit</param>
    /// <param name="weaponDoingDamage">If by some chance a weapon is doing the damage, set this to it - otherwise set it to null</param>
    public virtual bool DamageDealtAttempt(float damageWeWantToTakeOff, GameObject attacker, Collider colliderThatWasHit, WeaponBase weaponDoingDamage = null, bool isCritAttack = false, bool isDamageReduced = false) {
        return true;
    }

	public virtual void AddToCurrentHealth(float healthToAdd)
	{        
	}
	
	public bool DidPlayerActorHaveCreditForOurDeath () {
		return ActorWhoKilledUs != null && ActorWhoKilledUs.IsPlayer;
	}

	protected virtual IEnumerator DropItem () {
		return null;
	}

    #endregion
    
    #region Protected Members

    /// <summary>
    /// Popups only show for positive rounded damage caused by a player. For example, 0.4 rounds to
    /// 0 and shows nothing, while 0.6 shows "1".
    /// </summary>
    protected void AttemptToDisplayHealthLossPopup(Actor attacker, float healthChange, Vector3 popupPosition, bool isCritAttack = false, bool isDamageReduced = false) {        
        if (displayHPPopupOnHealthChange) {        
            float popUpSize = 1f;
            if (isCritAttack)
            {
                popUpSize = Manager<Overseer>.Instance.GeneralData.CritHitPopUpSize;
            }
            else if (isDamageReduced)
            {
                popUpSize = Manager<Overseer>.Instance.GeneralData.ReducedDmgPopUpSize;
            }
            else
            {
                popUpSize = Manager<Overseer>.Instance.GeneralData.DefaultPopUpSize;
            }
            int healthChangeApplied = Mathf.RoundToInt(healthChange);
            if (healthChangeApplied > 0 && attacker != null && attacker.IsPlayer) {
                PopupNumberCanvas.CreateNewPopup(popupPosition, attacker, healthChangeApplied.ToString(), Color.white, false, popUpSize);
            }
        }
    }

    /// <summary>
    /// Only ever sets isAlive to false. Callers that revive must set it back themselves.
    /// </summary>
    protected virtual  bool CheckForDeath()
    {
        if (CurrentHealth <= 0)
        {
            isAlive = false;
            return true;
        }
        return false;
	}

    protected virtual void SubtractFromCurrentHealth(float healthToSubtract)
    {
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// The decrement runs only if the coroutine survives the wait. StopAllCoroutines skips it, so
    /// the counter can stay above zero.
    /// </summary>
    private IEnumerator KillClaimCreditCountdown(float timeCreditClaimeFor)
    {
        howManyKillClaimsAreOut++;
        yield return new WaitForSeconds(timeCreditClaimeFor);
        howManyKillClaimsAreOut--;
        // Uses "< 1" rather than "== 0", so a counter that somehow went negative still clears the
        // credit.
        if (howManyKillClaimsAreOut < 1)
        {
            playerWhoWillGetCreditForKill = null;
            howWasIKilled = MeleeCombatScript.KillType.None;
        }
    }

    /// <summary> /// Checks to see if the player is responsible for killing us, and if he is, the RRStats adds a kill. </summary>
    /// <returns> returns the weapon we were killed by, if we were killed by a weapon.  Otherwise returns NULL.</returns>
    protected WeaponBase RecordWeaponKill()
    {
        WeaponBase weaponBaseKillCreditTo = null;
        // A kill is counted toward total and game kills for any credited player. The weapon branch
        // only adds the per-weapon stat on top.
        if (playerWhoWillGetCreditForKill != null)
        {
            if (howWasIKilled == MeleeCombatScript.KillType.Weapon) //We were killed by our weapon, so give an increase to the weapon's 'kill count together' stat

            {
                weaponBaseKillCreditTo = playerWhoWillGetCreditForKill.actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;
                if (weaponBaseKillCreditTo == null)
                {
                    SGF.Debuger.LogWarning("Actor died from a player with no myWeaponSelectScript.currentWeaponSelected.  Player is probably off their bike at the moment.");
                    // Returns early, so neither the total nor the game kill count is incremented
                    // in this case.
                    return null;
                }
                if (Manager<RRStats>.Instance != null)
                {
                    if (weaponBaseKillCreditTo is ProjectileWeaponBase)
                    {
                        Manager<RRStats>.Instance.ShootingKillCount += 1;
                    }
                    else
                    {
                        Manager<RRStats>.Instance.AddMeleeWeaponKill(weaponBaseKillCreditTo.TypeOfWeapon);
                    }
                }
            }
			if (Manager<RRStats>.Instance != null)
			{
				Manager<RRStats>.Instance.TotalKillCount += 1; //Add a kill to the player's overall kill stats
                Manager<RRStats>.Instance.GameKillCount += 1;
			}
        }
        return weaponBaseKillCreditTo;
    }

    #endregion
}
