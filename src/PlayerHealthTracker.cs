using System.Collections;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Implements all actor health logic that is unique to the player or requires player reference
/// </summary>
public class PlayerHealthTracker : ActorHealthTracker {
    #region Private Constants
    private const float CamShakeStrengthWeaponHitOtherActor = 0.1f;
    private const float PlayerHealthToDoLowHealthEffects = 50;
    private const float CameraGoalSaturationWhenPlayerIsLowHealth = 0.2f;
    private const float CameraChangeSaturationPerSecond = 0.4f;


    #endregion

    #region Instance Data

    [SerializeField] [Tooltip("How fast our health recharges (per second). Note: Our health will only recharge until our currentHP is a bit past the current knocked-off line")]
	private float HPRechargeSpeed = 1f;

    [Tooltip("How much health, from the current knocked-off line, should be eligible for recharging. " +
             "This way, if the player waits a second to recharge, his health will never be right on the knocked off line, where he'd be vulnerable of being knocked off " +
             "his bike by a single hit.")]
    [SerializeField] private float RechargeHPThreshold = 5f;

    [Tooltip("If the player receives this much damage FROM ANOTHER PLAYER, he'll fall off of his bike. " +
                "This is to make players feel more powerful, which is why it only applies to " +
                "damage received from other players")]
	[SerializeField] private float OtherPlayerFalloffDamage = 90;

    [SerializeField]
	[Tooltip("The sound that plays when the player is low on health.")]
	private AudioSource lowHealthAlertAudio;
    private float damageReceivedFromOtherPlayerSinceLastFalloff = 0;
	private bool currentlyDoingPlayerLowHealthEffects = false;
    private float? cameraSaturationBeforeLowHealth = null;
    #endregion

    #region Helpers

    private RRPlayer Player {
        get {
            return AssociatedActor.AssociatedPlayer;
        }
    }

    #endregion
    #region Public Methods

    #region Initialization

    /// <summary>
    /// Has no player-specific setup beyond the base call, and ignores the base result, always
    /// returning true.
    /// </summary>
    protected override bool AttemptInitializeHealthTracker(Participant participant) {
        base.AttemptInitializeHealthTracker(participant);
        
        return true;
    }

    #endregion

    #region Activation/Deactivation of Controller

    /// <summary>
    /// Refreshes the HUD and low-health effects right away, so they reflect health that was set
    /// before actuation.
    /// </summary>
    public override void ActuateHealthTracker() { 

        base.ActuateHealthTracker();
        
        UpdateHPOnHUD();
        CheckForStartPlayerLowHealthEffects();
    }

    public override bool DeactuateHealthTracker(){

        base.DeactuateHealthTracker();
        StopLowHealthEffects();
        
        return true;
    }

    #endregion
    /// <summary>
    /// Passes the negated amount because SubtractFromCurrentHealth adds its argument. A positive
    /// damage therefore has to be sent as a negative value.
    /// </summary>
    public override bool NonInterruptingDamageAttempt(float damageWeWantToTakeOff) {
        
        if (!Mission.IsMissionActuated) {
            return false;
        }
        if ( !isAlive ) {
            return false;
        }
        
		SubtractFromCurrentHealth (-damageWeWantToTakeOff);
		
		if(CurrentHealth <= 0){			
			isAlive = false;
		}
        return base.NonInterruptingDamageAttempt(damageWeWantToTakeOff);
    }

    public override bool DamageDealtAttempt(float damageWeWantToTakeOff, GameObject attacker, Collider ourColliderThatWasAttacked, WeaponBase weaponDoingDamage = null, bool isCritAttack = false, bool isDamageReduced = false) {
        // Damage is only refused if the player is not scene-initialized AND the bike is not being
        // put back on the path. While the rider is being repositioned, damage is allowed even
        // before initialization.
        if (!Player.IsInitializedForScene && !AssociatedActor.RRBike.PuttingThisRiderBackOnThePath) {
            return false;
        }

        if (!Mission.IsMissionActuated) {
            return false;
        }

        if (attacker != null) {
            Actor attackerActor = attacker.GetComponent<Actor>();
            // AI allies of the player can never hurt the player.
            if (attackerActor != null && !attackerActor.IsPlayer && attackerActor.IsAllyOfPlayer) {
                return false;
            }
        }
        
        // returns false if invulnerable
        bool didDamage = base.DamageDealtAttempt(damageWeWantToTakeOff, attacker, ourColliderThatWasAttacked, weaponDoingDamage);
        // if we were invulnerable just stop here
        if (didDamage) {
            // Only hits from another player build toward the forced fall. Crown of thorns
            // reflection applies only when the attacker is not a player.
            if (attacker != null && attacker.GetComponent<TAGPlayer>() != null) //Our attacker was another player - so they deserve a fall for that
            {
                damageReceivedFromOtherPlayerSinceLastFalloff += damageWeWantToTakeOff; //Add this damage to the amount of damage we've received from another player since the last fall
                // Uses Abs so the threshold is reached whatever the sign of the accumulated
                // damage. For example, three hits of 35 give 105, which is over 90, so the rider
                // falls and the total resets.
                if (Mathf.Abs(damageReceivedFromOtherPlayerSinceLastFalloff) > OtherPlayerFalloffDamage)
                {
                    StartCoroutine(AssociatedActor.RRBike.FallOffBikeFromBeatDown());
                    damageReceivedFromOtherPlayerSinceLastFalloff = 0;
                }
            }
            else if (Player.stats.hasCrownOfThorns && attacker != null)
            {
                Actor att = attacker.GetComponent<Actor>();
                if (att != null)
                {
                    // Reflected damage is this hit's damage scaled by
                    // StunTimeOnTakeDamage_AIAndNotUsingGun.
                    att.RRHealthTracker.DamageDealtAttempt(damageWeWantToTakeOff * StunTimeOnTakeDamage_AIAndNotUsingGun,
                        AssociatedActor.gameObject, AssociatedActor.RRRiderAttributes.mainHeadCollider, weaponDoingDamage); //Crown of thorns will diminish our other attacker's health
                }
            }
            if (weaponDoingDamage != null)
            {
                    CameraShakeScriptNoCoroutines camShakeScript = AssociatedActor.AssociatedPlayer.rrCamera.CameraShake;
                    camShakeScript.DoShakeSimple(5, Vector3.one, CamShakeStrengthWeaponHitOtherActor, 67.3f, 0.4f);
                    Manager<ImpactEffectsManager>.Instance.DoImpactPause(CamShakeStrengthWeaponHitOtherActor, 0.05f);
            }
            Manager<RRStats>.Instance.NumberOfEnemyHitsInCurrentMission += 1;
            return true;
        }
        return false;
    }
				
	/// <summary>
	/// Sets health directly with no clamp or alive check, then only refreshes the HUD. Death and
	/// low-health effects are not re-evaluated.
	/// </summary>
	public override void SetCurrentHealth(float newHP)
	{
		CurrentHealth = newHP;
		UpdateHPOnHUD();
	}

    public override void AddToCurrentHealth(float hpToAdd) {
        if (!isAlive) {
            return;
        }

        // Clamped to the range 0..currentMaxHealth. The revive paths depend on this to cap health
        // at full.
        CurrentHealth = Mathf.Clamp(CurrentHealth + hpToAdd, 0, Player.stats.currentMaxHealth);
		UpdateHPOnHUD();
		CheckForStopPlayerLowHealthEffects();
    }
    
	///<summary>
	///Decrease the player's max health by that percentage of the player's CURRENT max health.
	/// I.e. 0.75 would decrease the player's current max hp to 75% of its current value
	///</summary>
	public void DecreaseMaxPlayerHPByPercentage(float percentToDecreaseMaxHP) {
		
		// Subtracts a fraction of the current max, so 0.25 on 200 leaves 150. Abs keeps a negative
		// argument from raising the max.
		Player.stats.currentMaxHealth -= Mathf.Abs (percentToDecreaseMaxHP * Player.stats.currentMaxHealth);
		
        if(CurrentHealth > (Player.stats.currentMaxHealth) )
        {
            // Health is set directly to the new max, without any damage effects; a low new max
            // still starts the low-health effects.
            SetCurrentHealth(Player.stats.currentMaxHealth);
            CheckForStartPlayerLowHealthEffects();
        }
	}

	public void StartLowHealthEffects(){

		currentlyDoingPlayerLowHealthEffects = true;

		StartCoroutine (BeginDoingPlayerLowHealthEffects());
	}

	public void StopLowHealthEffects(){
		
		currentlyDoingPlayerLowHealthEffects = false;
		
		StartCoroutine (StopDoingPlayerLowHealthEffects());
		
	}

	public void CheckForStartPlayerLowHealthEffects(){

        // These profiles never trigger the low-health visuals.
        if (Player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.NO_HEALTH_GAIN || Player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.NO_HEALTH ||
            Player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.ONE_HEALTH_GROWING)
        {
            return;
        }

        if (!currentlyDoingPlayerLowHealthEffects && CurrentHealth <= PlayerHealthToDoLowHealthEffects) {
			StartLowHealthEffects();
		}
	}

	public void CheckForStopPlayerLowHealthEffects(){

		if (currentlyDoingPlayerLowHealthEffects && CurrentHealth > PlayerHealthToDoLowHealthEffects) {
			StopLowHealthEffects();
		}
	}

	public void MultiplayerSubtractHP(float hpToSubtract){
		SubtractFromCurrentHealth(hpToSubtract);
	}

	#endregion

	#region Private Members

	/// <summary>
	/// The argument is added to health, so damage must be passed as a negative number. The 1.4
	/// multiplier preserves the sign.
	/// </summary>
	protected override void SubtractFromCurrentHealth (float hpToSubtract) {
		if (!isAlive) { 
			return;
		}

        if (Player.stats.TakeIncreasedDamageForIncreasedCashAndExperienceGain) {
            hpToSubtract *= 1.4f;
        }
        
        // Clamp means damage never pushes health below 0 and healing never pushes it above the
        // max.
        CurrentHealth = Mathf.Clamp(CurrentHealth + hpToSubtract, 0, Player.stats.currentMaxHealth);

        if (AssociatedActor.AssociatedPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.SHOVEL_KNIGHT)
        {
            AssociatedActor.actorStats.shovelKnightAdditionalComboDamage = Mathf.Clamp(AssociatedActor.actorStats.shovelKnightAdditionalComboDamage - 6f, 0, 100);
        }

        UpdateHPOnHUD();        
        
        if (Player.rrCamera.BleedBehavior != null) {
            Player.rrCamera.BleedBehavior.DoFullScreenDamageEffect();
        }

        // The fall is started before the revive checks, so the rider falls off even when an extra
        // life or defy-death then revives them.
        if ( CurrentHealth <= 0 ) {
            StartCoroutine(AssociatedActor.RRBike.FallOffBikeFromBeatDown());
        }

        if ( CheckForDeath() ) { //Player health <= 0

            // Revive paths are tried in this order: the one-time extra-life ability, then counted
            // extra lives, then the 12% defy-death chance, then the debug setting. Each revive
            // returns before the low-health check at the end.
            if (Player.stats.hasExtraLifeAbility) { //The player has an extra life

                isAlive = true;
                Player.stats.hasExtraLifeAbility = false; //Remove the player's ability to have an extra life, since he just used it
                // Health must be zero and isAlive true first, because AddToCurrentHealth does
                // nothing while dead and clamps the result.
                CurrentHealth = 0; //Reset health before reviving
                AddToCurrentHealth(Player.stats.currentMaxHealth); //Revive the player by bringing him back to full health
                PopupNumberCanvas.CreateNewPopup(AssociatedActor.VehicleTransform.position, AssociatedActor, "ScriptLocalization.HUD._1UpUsed", Color.white, true, 0f); //Display that the player's extra life was used
                return;
            }
            else if (Player.stats.extraLifeCount > 0) { //Player has an extra life

                Player.stats.extraLifeCount--;
                isAlive = true;

                CurrentHealth = 0; //Reset health before reviving
                AddToCurrentHealth(Player.stats.currentMaxHealth); //Revive the player by bringing him back to full health
                StringBuilder sb = new StringBuilder();				
                // Shows the count from before the decrement, followed by the localization key.
                // With 2 lives left before death, the popup shows "2" and one life remains.
                sb.Append(Player.stats.extraLifeCount + 1);
                if (Player.stats.extraLifeCount > 0)
                {
                    sb.Append("ScriptLocalization.HUD.LivesRemaining"); //Display that the player's extra life was used
                }
                else
                {
                    sb.Append("ScriptLocalization.HUD.LifeRemaining"); //Display that the player's extra life was used
                }

                PopupNumberCanvas.CreateNewPopup(AssociatedActor.VehicleTransform.position, AssociatedActor, sb.ToString(), Color.white, true, 0f); //Display that the player's extra life was used
                return;
            }
            else if (Player.stats.defyDeathSkillTreeAbility && UnityEngine.Random.value <= 0.12f) {
                isAlive = true;
                CurrentHealth = 0; //Reset health before reviving
                AddToCurrentHealth(Player.stats.currentMaxHealth * 0.35f); //Revive the player by bringing him back to 35% health
                PopupNumberCanvas.CreateNewPopup(AssociatedActor.VehicleTransform.position, AssociatedActor, "ScriptLocalization.HUD.DefyDeathActiveMessage", Color.white, true, 0f); //Display that the player defied death
                return;
            }
            else if(RRDebug.NeverDie){
                Debug.Log("Debug-Keeping player alive because of debug setting");
                isAlive = true;
                CurrentHealth = 0; //Reset health before reviving
                AddToCurrentHealth(Player.stats.currentMaxHealth); //Revive the player by bringing him back to full health
                return;
            }

            else if (isAlive == false) { //The player is dead
                InformAndRewardActorThatKilledThisActor();

                Debug.Log("todo low health alert audio");
                GameMode.Current.PlayerDied(Player);
                
                if (AssociatedActor.helmet != null) {
                    AssociatedActor.helmet.currentArmorHp -= 9999;
                    AssociatedActor.helmet.ArmorDestroyed();
                }

                if (!GameMode.Current.Player.health.isAlive) {
				Manager<AudioManager>.Instance.GraduallyLowerCurrentSongPitch();
				}
                
                if (Manager<RRStats>.Instance != null)
                {
                    Manager<RRStats>.Instance.DeathCount += 1; //Add to the players total deaths record
                }
            }
        }
        CheckForStartPlayerLowHealthEffects();
    }	

	/// <summary>
	/// Tops health up only while it is below RechargeHPThreshold. At 1 HP per second, going from 0
	/// to 5 takes about 5 seconds.
	/// </summary>
	private void CheckForHPRecharge() {
		if (CurrentHealth < RechargeHPThreshold) {
			AddToCurrentHealth(HPRechargeSpeed * Time.deltaTime);
		}
	}

	/// <summary>
	/// Lowers saturation at 0.4 per second toward 0.2, stopping early if the effects are cancelled.
	/// For example, going from 1.0 to 0.2 takes about 2 seconds.
	/// </summary>
	private IEnumerator BeginDoingPlayerLowHealthEffects() {
        if (Player.rrCamera != null) {
            ColorCorrectionCurves colorCorrection = Player.rrCamera.ColorCorrection;

            if (colorCorrection != null) {
                if (!cameraSaturationBeforeLowHealth.HasValue) {
                    cameraSaturationBeforeLowHealth = colorCorrection.saturation;
                }
                while (currentlyDoingPlayerLowHealthEffects && 
                       colorCorrection.saturation > CameraGoalSaturationWhenPlayerIsLowHealth) {
                    colorCorrection.saturation -= CameraChangeSaturationPerSecond * Time.deltaTime;
                    yield return null;
                }
            }
        }
        yield return new WaitForSeconds(15);

        if (lowHealthAlertAudio != null) {
            lowHealthAlertAudio.Stop();
        }
    }

	/// <summary>
	/// Raises saturation back toward the value it had before the low-health effects began, or
	/// leaves it as it is if no such value was recorded.
	/// </summary>
	private IEnumerator StopDoingPlayerLowHealthEffects() {
        if (lowHealthAlertAudio != null) {
            lowHealthAlertAudio.Stop();
        }
        if (Player.rrCamera != null) {
            ColorCorrectionCurves colorCorrection = Player.rrCamera.ColorCorrection;

            if (colorCorrection != null) {

                Debug.Log("todo color correction may not be correct");
                float cameraInitSaturation = cameraSaturationBeforeLowHealth ?? colorCorrection.saturation;
                while (!currentlyDoingPlayerLowHealthEffects && 
                       colorCorrection.saturation < cameraInitSaturation) {
                    colorCorrection.saturation += CameraChangeSaturationPerSecond * Time.deltaTime;
                    yield return null;
                }
                if (!currentlyDoingPlayerLowHealthEffects) {
                    colorCorrection.saturation = cameraInitSaturation;
                    cameraSaturationBeforeLowHealth = null;
                }
            }
        }
		yield break;
	}
    
    private void UpdateHPOnHUD() {
        Player.rrHUD.UpdateHPDisplay(true);
    }
    
    #endregion
}
