/*
 * Grants a recipient actor the health, nitro, money and possibly a weapon carried by a dying
 * entity, then shows timed popups and removes its own object. TransferDropsToRecipient is a
 * coroutine: it scales the amounts by kill method, drop-type flags, rider profile and player
 * stats, applies them immediately, then waits before showing one popup per positive amount.
 * ChooseWeaponToDrop picks a weapon group from per-level chance tiers and filters it by the
 * rider's profile. A scene-teardown event stops the coroutine wherever it is waiting.
 */
using System.Collections;
using RUL;
using SGF;
using UnityEngine;

public class ItemDropScript : MonoBehaviour {
    /// <summary>
    /// Pause after the health and nitro popups before the next one is shown; no pause follows the
    /// money popup.
    /// </summary>
    private const float TimeBetweenEachAdditionalPopup = 0.9f;

    /// <summary>
    /// Only the first flag that is set, checked in the order health, money, nitro, scales its one
    /// amount by the recipient's matching stat.
    /// </summary>
    public bool isMrMoneyMan;
    public bool isMrHealthMan;
    public bool IsMrNitroMan;

    [Tooltip("The amount of health that this entity will drop when he dies")]
    [SerializeField] private float healthToDrop = 1f;
    [Tooltip("The amount of nitro that this entity will drop when he dies")]
    [SerializeField] private float nitroToDrop = 1f;
    [Tooltip("The amount of money that this entity will drop when he dies")]
    [SerializeField] private int moneyToDrop = 1;

    /// <summary>
    /// Local offset from the recipient's vehicle where every popup spawns; TransformPoint turns it
    /// into a world position at the moment each popup is created.
    /// </summary>
    private Vector3 popupIndicatorInitialPositionOffset = new Vector3(0.2f, 1.125f, 0f);

    /// <summary>
    /// Subscribing here and unsubscribing in OnDestroy keeps the event from calling into a
    /// destroyed object.
    /// </summary>
    private void Awake() {
        Overseer.TearingDownScene += SceneTeardownHandler;
    }

    private void OnDestroy() {
        Overseer.TearingDownScene -= SceneTeardownHandler;
    }

    /// <summary>
    /// Runs as a coroutine. Every path that reaches an exit destroys this object, so each script is
    /// used once, and the serialized amount fields are overwritten along the way.
    /// </summary>
    public IEnumerator TransferDropsToRecipient(GameObject itemDropRecipientActorObj, 
            ActorHealthTracker.MethodOfActorDeath methodOfDeath = ActorHealthTracker.MethodOfActorDeath.UNDEFINED) {

        Actor recipientActor = itemDropRecipientActorObj.GetComponent<Actor>();
        // Without an Actor there is no player to credit, so the drop is discarded.
        if (recipientActor == null) {
            Destroy(gameObject);
            yield break;
        }

        RRPlayer recipientPlayer = recipientActor.AssociatedPlayer;

        float specialKillBonusMultiplier_health = 1f;
        float specialKillBonusMultiplier_nitro = 1f;
        float specialKillBonusMultiplier_money = 1f;

        // Crash and death-zone kills double health and money but not nitro. Decapitation applies
        // the shared DecapMultiplier to all three, except for Halloween riders, who keep 1. Any
        // other method leaves all three at 1.
        switch (methodOfDeath) {
            case ActorHealthTracker.MethodOfActorDeath.KILLED_BY_CRASH_INTO_SOMETHING:
            case ActorHealthTracker.MethodOfActorDeath.KILLED_BY_DEATHZONE:
                specialKillBonusMultiplier_health = 2f;
                specialKillBonusMultiplier_money = 2f;
                break;
            case ActorHealthTracker.MethodOfActorDeath.KILLED_BY_ACTOR_DECAPITATION:
                if (recipientPlayer.riderPrefab.playerProfile != RiderAttributes.PlayerProfile.HALLOWEEN) {
                    specialKillBonusMultiplier_health = Manager<Overseer>.Instance.GeneralData.DecapMultiplier;
                    specialKillBonusMultiplier_money = Manager<Overseer>.Instance.GeneralData.DecapMultiplier;
                    specialKillBonusMultiplier_nitro = Manager<Overseer>.Instance.GeneralData.DecapMultiplier;
                }
                break;
            default:
                break;
        }

        // The weapon is granted before the profile-based exits below, so a Halloween rider can
        // still receive one on a non-decapitation kill. Trailer builds skip the weapon.
        WeaponBase weaponPrefabToDrop = ChooseWeaponToDrop(recipientPlayer);
        if (weaponPrefabToDrop != null && !Manager<Overseer>.Instance.isTrailerBuild)
        {
            recipientActor.UnchangingElements.myWeaponSelectScript.AttemptToAcquireNewWeapon(weaponPrefabToDrop, true);
        }

        if (isMrHealthMan) {
            // Rounded up: a healthToDrop of 1 with a multiplier of 1.5 becomes 2.
            healthToDrop = Mathf.CeilToInt(healthToDrop * recipientActor.AssociatedPlayer.stats.MrHealthGainMultiplier);
        } else if (isMrMoneyMan) {
            moneyToDrop = Mathf.CeilToInt(moneyToDrop * recipientActor.AssociatedPlayer.stats.MrMoneyGainMultiplier);
        } else if (IsMrNitroMan) {
            nitroToDrop = Mathf.CeilToInt(nitroToDrop * recipientActor.AssociatedPlayer.stats.MrNitroGainMultiplier);
        }

        // specific extra gains
        if (recipientPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.SHOVEL_KNIGHT &&
            recipientActor.actorStats.shovelKnightAdditionalComboDamage < 80f) {
            // Grows by 1 per kill while below 80, so a value of 79.5 ends at 80.5 and then stops
            // growing.
            recipientActor.actorStats.shovelKnightAdditionalComboDamage += 1;
        }
        if (recipientPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.ONE_HEALTH_GROWING &&
            recipientActor.actorStats.currentMaxHealth < 250f) {
            // Same growth rule with a cap check at 250.
            recipientActor.actorStats.currentMaxHealth += 1;
        }
        // Outside boss missions a Santa rider gets no drops. Instead it shows an enlarged red
        // popup, takes 3 damage through NonInterruptingDamageAttempt, and the object is removed.
        if (recipientPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.SANTA && !GameMode.Current.CurrentMission.isThisABossMission) {
            PopupNumberCanvas.CreateNewPopup(recipientActor.VehicleTransform.TransformPoint(popupIndicatorInitialPositionOffset),
                    recipientActor, "Naughty!!!", Color.red, false, Manager<Overseer>.Instance.GeneralData.CritHitPopUpSize + 1f);

            (recipientActor.RRHealthTracker as PlayerHealthTracker).NonInterruptingDamageAttempt(3f);

            Destroy(gameObject);
            yield break;
        }
        // Halloween riders get drops only from decapitation kills, and for them the bonus
        // multiplier above was left at 1.
        if (recipientPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.HALLOWEEN &&
            methodOfDeath != ActorHealthTracker.MethodOfActorDeath.KILLED_BY_ACTOR_DECAPITATION) {
            Destroy(gameObject);
            yield break;
        }

        // These profiles zero the amount, which also suppresses the health popup later.
        if (healthToDrop > 0f) {
            if (recipientPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.NO_HEALTH_GAIN || 
                recipientPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.NO_DROPS_MAN) {
                healthToDrop = 0f;
            }
            else {
                healthToDrop *= recipientPlayer.stats.HealthGainMultiplier;
                // Example: healthToDrop 3, HealthGainMultiplier 1, crash kill: 6 health is added.
                // healthToDrop stays 3, so the popup reads +3 x2.
                recipientPlayer.health.AddToCurrentHealth(healthToDrop * specialKillBonusMultiplier_health);
            }
        }
        if (nitroToDrop > 0f) {
            nitroToDrop *= recipientPlayer.stats.NitroGainMultiplier;
            recipientPlayer.stats.AddToNitro(nitroToDrop * specialKillBonusMultiplier_nitro);
        }
        if (moneyToDrop > 0f && recipientPlayer.riderPrefab.playerProfile != RiderAttributes.PlayerProfile.NO_DROPS_MAN) {
            // The credited cash is rounded up, so 3 on a x2 kill adds 6.
            recipientPlayer.stats.AddToCash(Mathf.CeilToInt(moneyToDrop * specialKillBonusMultiplier_money), true);
            moneyToDrop = Mathf.CeilToInt(moneyToDrop * recipientPlayer.stats.MoneyGainMultiplier *
                                                        recipientPlayer.stats.MoneyGainMultiplier);
        } else {
            // Zero here also suppresses the money popup, including for NO_DROPS_MAN riders.
            moneyToDrop = 0;
        }

        // All gains are already applied at this point. The waits only stage the popups, so a
        // teardown stop during them loses no rewards.
        yield return new WaitForSeconds(0.45f);

        if (healthToDrop > 0f) {
            string healthString = "+" + Mathf.Ceil(healthToDrop);
            float textSizeBonusMultiplier = 0f;
            // A kill bonus appends its factor to the text and passes 7 as the size bonus to
            // CreateNewPopup.
            if (specialKillBonusMultiplier_health != 1f) {
                healthString += " x" + specialKillBonusMultiplier_health;
                textSizeBonusMultiplier = 7f;
            }

            PopupNumberCanvas.CreateNewPopup(recipientActor.VehicleTransform.TransformPoint(popupIndicatorInitialPositionOffset), 
                        recipientActor, healthString, Color.red, false, textSizeBonusMultiplier);

            Manager<Overseer>.Instance.healthPickupAudio.Play();
            yield return new WaitForSeconds(TimeBetweenEachAdditionalPopup);
        }
        if (nitroToDrop > 0f) {
            string nitroString = "+" + Mathf.Ceil(nitroToDrop);
            float textSizeBonusMultiplier = 0f;
            if (specialKillBonusMultiplier_nitro != 1f) {
                nitroString += " x" + specialKillBonusMultiplier_nitro;
                textSizeBonusMultiplier = 7f;
            }

            PopupNumberCanvas.CreateNewPopup(recipientActor.VehicleTransform.TransformPoint(popupIndicatorInitialPositionOffset), 
                        recipientActor, nitroString, PopupNumberCanvas.nitroPopupColor, false, textSizeBonusMultiplier);

            Manager<Overseer>.Instance.nitroPickupAudio.Play();
            yield return new WaitForSeconds(TimeBetweenEachAdditionalPopup);
        }
        // Last popup, so the object is destroyed immediately after it without a pause.
        if (moneyToDrop > 0f) {
            string moneyString = "$" + Mathf.Ceil(moneyToDrop);
            float textSizeBonusMultiplier = 0f;
            if (specialKillBonusMultiplier_money != 1f) {
                moneyString += " x" + specialKillBonusMultiplier_money;
                textSizeBonusMultiplier = 7f;
            }

            PopupNumberCanvas.CreateNewPopup(recipientActor.VehicleTransform.TransformPoint(popupIndicatorInitialPositionOffset), 
                        recipientActor, moneyString, Color.green, false, textSizeBonusMultiplier);

            Manager<Overseer>.Instance.moneyPickupAudio.Play();
        }

        Destroy(gameObject);
        yield break;
    }

    /// <summary>
    /// Stops TransferDropsToRecipient wherever it is waiting; this handler does not destroy the
    /// object.
    /// </summary>
    private void SceneTeardownHandler() {
        StopAllCoroutines();
    }

    /// <summary>
    /// Returns the level-appropriate prefab of a randomly chosen weapon group, or null when nothing
    /// applies. A profile rejection returns null instead of drawing again.
    /// </summary>
    private WeaponBase ChooseWeaponToDrop(RRPlayer weaponRecipient) {
        // Per-level data is indexed by CurrentLevelIndex; Campaign Plus replaces it with one
        // shared set.
        WeaponGroupData weaponDropDataToUse = Manager<Overseer>.Instance.WeaponDropData.WeaponGroupData[GameMode.Current.CurrentLevelIndex];
        if (GameMode.Current.GameType == GameMode.Type.Campaign_Plus) {
            Debuger.Log("todo imminent death");
            weaponDropDataToUse = Manager<Overseer>.Instance.WeaponDropData.CampaignPlusWeaponDropsNotRooftops;
        }

        
        if (weaponDropDataToUse != null) {
            if ((weaponDropDataToUse.weaponGroupsToDropHighChance != null && weaponDropDataToUse.weaponGroupsToDropHighChance.Length > 0) ||
                (weaponDropDataToUse.weaponGroupsToDropMediumChance != null && weaponDropDataToUse.weaponGroupsToDropMediumChance.Length > 0) ||
                (weaponDropDataToUse.weaponGroupsToDropLowChance != null && weaponDropDataToUse.weaponGroupsToDropLowChance.Length > 0) ||
                (weaponDropDataToUse.weaponGroupsToDropVeryLowChance != null && weaponDropDataToUse.weaponGroupsToDropVeryLowChance.Length > 0)) {
                // choose which drop to select from; higher perc = decreasing in frequency
                float randomVal = Rul.RandFloat();
                WeaponGroup chosenWeapon;
                // Tiers are checked from rarest to most common, and each falls through when its
                // array is empty. With randomVal 0.05 the very-low tier is skipped and the low
                // tier is used if it is non-empty. Otherwise medium is used, since 0.05 is under
                // 0.4, and high is the last option.
                if (randomVal < 0.025f && weaponDropDataToUse.weaponGroupsToDropVeryLowChance.Length > 0) {
                    chosenWeapon = Rul.RandElement(weaponDropDataToUse.weaponGroupsToDropVeryLowChance);
                } else if (randomVal < 0.1f && weaponDropDataToUse.weaponGroupsToDropLowChance.Length > 0) {
                    chosenWeapon = Rul.RandElement(weaponDropDataToUse.weaponGroupsToDropLowChance);
                } else if (randomVal < 0.4f && weaponDropDataToUse.weaponGroupsToDropMediumChance.Length > 0) {
                    chosenWeapon = Rul.RandElement(weaponDropDataToUse.weaponGroupsToDropMediumChance);
                } else if (weaponDropDataToUse.weaponGroupsToDropHighChance.Length > 0) {
                    chosenWeapon = Rul.RandElement(weaponDropDataToUse.weaponGroupsToDropHighChance);
                } else {
                    return null;
                }

                // NO_GUNS and SHOVEL_KNIGHT reject bullet weapons. ONLY_GUNS keeps only bullet,
                // explosive or stun weapons. SANTA and NO_DROPS_MAN never receive a weapon, and
                // HALLOWEEN rejects sharp weapons.
                if (weaponRecipient.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.NO_GUNS ||
                         weaponRecipient.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.SHOVEL_KNIGHT) {
                    if (chosenWeapon.GetWeaponPrefabBasedOnPlayerLevel(weaponRecipient).weaponDamageType == WeaponBase.WeaponDamageType.Bullets) {
                        return null;
                    }
                    Debuger.Log("todo skill tree data");
                } else if (weaponRecipient.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.ONLY_GUNS) {
                    if (chosenWeapon.GetWeaponPrefabBasedOnPlayerLevel(weaponRecipient).weaponDamageType != WeaponBase.WeaponDamageType.Bullets &&
                        chosenWeapon.GetWeaponPrefabBasedOnPlayerLevel(weaponRecipient).weaponDamageType != WeaponBase.WeaponDamageType.Explosive &&
                        chosenWeapon.GetWeaponPrefabBasedOnPlayerLevel(weaponRecipient).weaponDamageType != WeaponBase.WeaponDamageType.Stun) {
                        return null;
                    }
                } else if (weaponRecipient.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.SANTA ||
                         weaponRecipient.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.NO_DROPS_MAN) {
                    return null;
                } else if (weaponRecipient.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.HALLOWEEN) {
                    if (chosenWeapon.GetWeaponPrefabBasedOnPlayerLevel(weaponRecipient).weaponDamageType == WeaponBase.WeaponDamageType.Sharp) {
                        return null;
                    }
                }

                return chosenWeapon.GetWeaponPrefabBasedOnPlayerLevel(weaponRecipient);
            }
        }

        // Reached only when the drop data is null or all four tier arrays are null or empty.
        Debuger.LogWarning("Setup-Item drop arrays for level " + GameMode.Current.CurrentLevelIndex + " are either null or empty.");
        return null;
    }
}
