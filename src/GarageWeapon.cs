/*
 * Holds a weapon prefab and its garage sprite; a weapon counts as unlocked when the saved weapon
 * list contains its WeaponName or either unlock-all switch is on.
 */
using UnityEngine;
using System;

[Serializable]
public class GarageWeapon : IUnlockableNew
{
    [SerializeField] private WeaponBase weaponPrefab;
    [SerializeField] private SpriteReference sprite;
    
    public WeaponBase WeaponPrefab{ get { return weaponPrefab; } }
    
    public bool IsLocked
    {
        get 
        {
            // The debug switch named for riders unlocks weapons as well.
            return !RRDebug.UnlockAllRiders && !SavedDataManager.playerSave.unlockAllRidersAndBikes 
            && !SavedDataManager.playerSave.weaponList.Contains( weaponPrefab.WeaponName );
        } 
    }

    public SpriteReference Sprite
    {
        get { return sprite; }
    }

    public string ItemName{ get{ return weaponPrefab.WeaponName; } }
}
