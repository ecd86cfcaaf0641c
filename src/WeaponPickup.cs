/*
 * Gives the player a weapon when collected, filtered by the rider's profile. RRInitialize
 * deactivates the pickup for profiles that could not use its damage type and reports whether a
 * weaponBase is assigned. CheckIfPlayerIsEligibleForResource repeats the same profile rules at
 * collection time and also refuses SANTA riders. On collection the weapon is offered to the
 * player's WeaponSelector, optionally with a round count, and selected when it maps to HUD slot
 * zero or one, before the base cooldown runs.
 */
using UnityEngine;
using SGF;
using CodeControl;

public class WeaponPickup : PickupBase
{
    public enum WeaponPickupType
    {
        AK47,
        PIPEBOMB,
        GRAPPLE,
        GRENADE,
    }

    [HeaderAttribute("Weapon Pickup")]
    [SerializeField]
    private WeaponBase weaponBase;
    [SerializeField]
    private int rounds;
    public bool IsRRInitialized { get; private set; }

    // RR version of Awake;
    // Called by Pickups
    public bool RRInitialize()
    {
        // Profile filtering applies only when a current game mode and player exist; otherwise the
        // pickup stays active.
        if (GameMode.Current != null && GameMode.Current.Player != null)
        {
            RRPlayer player = GameMode.Current.Player;
            // if the player is profiled and cannot use the weapon, don't spawn it
            // ie, only guns gets all the bullets, and no guns gets none of the bullets
            if (player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.NO_GUNS || player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.SHOVEL_KNIGHT)
            {
                // NO_GUNS and SHOVEL_KNIGHT riders lose only Bullets pickups; other damage types
                // stay active.
                if (weaponBase.weaponDamageType == WeaponBase.WeaponDamageType.Bullets)
                {
                    gameObject.SetActive(false);
                }
                Debug.Log("todo skill tree");
            }
            else if (player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.ONLY_GUNS)
            {
                // ONLY_GUNS riders keep only Bullets, Explosive and Stun pickups; any other type
                // is deactivated.
                if (weaponBase.weaponDamageType != WeaponBase.WeaponDamageType.Bullets
                    && weaponBase.weaponDamageType != WeaponBase.WeaponDamageType.Explosive
                    && weaponBase.weaponDamageType != WeaponBase.WeaponDamageType.Stun)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        // The return value reflects only whether a weapon is assigned, so a pickup deactivated
        // above still returns true when weaponBase is set.
        if (weaponBase == null)
        {
            Debuger.LogWarning(string.Format("WeaponPickup is missing WeaponGroup\nPickup: '{0}', Mission: '{1}', Scene: '{2}'", 
                                           name, GameMode.Current != null && GameMode.Current.CurrentMission != null ? 
                                           GameMode.Current.CurrentMission.name : "null", SceneExtensions.GetCurrentName()));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Applies the same profile rules as RRInitialize at collection time, so ineligible riders are
    /// refused even if the pickup is active. SANTA riders are refused every weapon here, although
    /// RRInitialize does not deactivate pickups for them.
    /// </summary>
    protected override bool CheckIfPlayerIsEligibleForResource(RRPlayer player)
    {
        if (player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.NO_GUNS || player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.SHOVEL_KNIGHT)
        {
            if (weaponBase.weaponDamageType == WeaponBase.WeaponDamageType.Bullets)
            {
                return false;
            }
            UnityEngine.Debug.Log("todo skill tree");
        }
        else if (player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.ONLY_GUNS)
        {
            if (weaponBase.weaponDamageType != WeaponBase.WeaponDamageType.Bullets
                && weaponBase.weaponDamageType != WeaponBase.WeaponDamageType.Explosive
                && weaponBase.weaponDamageType != WeaponBase.WeaponDamageType.Stun)
            {
                return false;
            }
        }
        else if (player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.SANTA)
        {
            return false;
        }

        return true;
    }

    protected override void GiveResourceToPlayer(RRPlayer player)
    {
        // This guard returns before the base call, so a pickup with no weapon gives nothing and
        // never goes on cooldown.
        if (weaponBase == null)
        {
            Debuger.LogWarning(string.Format("WeaponPickup is missing WeaponGroup\nPickup: '{0}', Mission: '{1}', Scene: '{2}'", 
                                           name, GameMode.Current != null && GameMode.Current.CurrentMission != null ? 
                                           GameMode.Current.CurrentMission.name : "null", SceneExtensions.GetCurrentName()));
            return;
        }

        // A positive rounds value overrides StartingRounds on weaponBase's PlayerCombatController
        // before the weapon is handed over; zero or less keeps the weapon's own count.
        if (rounds > 0)
        {
            //add in weapon rounds
            weaponBase.GetComponent<PlayerCombatController>().StartingRounds = rounds;
        }

        WeaponSelector weaponSelector = player.actor.UnchangingElements.myWeaponSelectScript;
        
        weaponSelector.AttemptToAcquireNewWeapon(weaponBase, true);

        // Weapons mapped to HUD slot zero or one are switched to at once; other locations leave
        // the current selection unchanged.
        switch (weaponBase.hudInventoryLocation)
        {
            case WeaponBase.WeaponHUDInventoryLocation.SLOT_ZERO:
                weaponSelector.AttemptWeaponSelectionChange(0);
                break;
            case WeaponBase.WeaponHUDInventoryLocation.SLOT_ONE:
                weaponSelector.AttemptWeaponSelectionChange(1);
                break;
            default:
                break;
        }

        // The cooldown runs only after the weapon has been offered and selected.
        base.GiveResourceToPlayer(player);
    }
}
