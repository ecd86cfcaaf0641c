/*
 * Serializable pair of a weapon group and a level number. Code can only read the group, while
 * groupLevel can be changed.
 */
using UnityEngine;

[System.Serializable]
public struct WeaponGroupLevel
{
    [Tooltip("Each weapon group has a number of levels. Here we're deciding this actor's level within this weapon group.")]
    [SerializeField]
    private WeaponGroup weaponGroup;
    public WeaponGroup WeaponGroup { get { return weaponGroup; } }

    [Tooltip("This level in the associated weapon group")]
    public int groupLevel;
}
