/*
 * Holds weapon prefabs ordered from weakest to strongest and returns one based on a player's level
 * for this group. OnValidate keeps each weapon's weaponLevelInGroup equal to its array index, so a
 * level and an index refer to the same weapon.
 */
using UnityEngine;
using SGF;

public class WeaponGroup : MonoBehaviour
{
    [Tooltip("The weapons in our group. The higher the array index, the better the weapon.")]
    public WeaponBase[] weaponsInGroup;

    [Tooltip("The name of this weapon group.")]
    public string groupName;

    void OnValidate()
    {
        for (int i = 0; i < weaponsInGroup.Length; i++)
        {
            weaponsInGroup[i].weaponLevelInGroup = i;
        }
    }

    /// <summary>
    /// Based on this player's level for this weapon group, 
    /// we return the prefab for the weapon associated with that level
    /// </summary>
    public WeaponBase GetWeaponPrefabBasedOnPlayerLevel(RRPlayer player)
    {
        // The player's level is used directly as the array index; for example, level 2 returns
        // weaponsInGroup[2], the third weapon. -1 means the player has no level for this group,
        // and any other value must be a valid index.
        int indexForWeaponLevel = player.stats.GetLevelValueForWeaponGroup(this);

        if (indexForWeaponLevel != -1)
        {
            return weaponsInGroup[indexForWeaponLevel];
        }
        else
        {
            Debuger.LogWarning(string.Format("Actor '{0}' is being assigned weapon group {1} that he does not have an assigned level for.", 
                player.actor.name, 
                this));
            return null;
        }
    }

    public bool IsWeaponInThisGroup(WeaponBase weaponToCheck)
    {
        for (int i = 0; i < weaponsInGroup.Length; i++)
        {
            // Weapons are matched by WeaponName rather than by reference, so a spawned instance
            // matches its prefab, and any two weapons with the same name match.
            if (weaponToCheck.WeaponName
                == weaponsInGroup[i].WeaponName)
                return true;
        }
        return false;
    }
}
