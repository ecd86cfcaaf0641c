/*
 * Serializable data holder with four arrays of weapon groups, one for each drop-chance tier from
 * high to very low. It contains no logic. Per its tooltips, an actor picks one group at random
 * when it dies, and the player's level in that group picks the specific weapon.
 */
using UnityEngine;

[System.Serializable]
public class WeaponGroupData
{
    /// <summary>
    /// Any tier may be left empty; this class does not weight the tiers or choose between them.
    /// </summary>
    [Tooltip("If you put weapon groups in this array, the actor will randomly pick one to give to the player when he dies. What specific weapon the player gets depends on his level for that weapon group.")]
    public WeaponGroup[] weaponGroupsToDropHighChance;

    [Tooltip("If you put weapon groups in this array, the actor will randomly pick one to give to the player when he dies. What specific weapon the player gets depends on his level for that weapon group.")]
    public WeaponGroup[] weaponGroupsToDropMediumChance;

    [Tooltip("If you put weapon groups in this array, the actor will randomly pick one to give to the player when he dies. What specific weapon the player gets depends on his level for that weapon group.")]
    public WeaponGroup[] weaponGroupsToDropLowChance;

    [Tooltip("If you put weapon groups in this array, the actor will randomly pick one to give to the player when he dies. What specific weapon the player gets depends on his level for that weapon group.")]
    public WeaponGroup[] weaponGroupsToDropVeryLowChance;
}
