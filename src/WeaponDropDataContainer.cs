/*
 * Asset holding weapon drop groups: a general list plus separate groups for rooftop and other
 * missions in campaign+.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponDropDataContainer : ScriptableObject
{
    [SerializeField]
    List<WeaponGroupData> weaponGroupData;
    [Tooltip("Weapon drops on rooftops mission in campaign+")]
    public WeaponGroupData CampaignPlusWeaponDropsRooftops;
    [Tooltip("Weapon drops on non-rooftops mission in campaign+")]
    public WeaponGroupData CampaignPlusWeaponDropsNotRooftops;

    /// <summary>
    /// Returns the serialized list itself, not a copy.
    /// </summary>
    public List<WeaponGroupData> WeaponGroupData => weaponGroupData;
}
