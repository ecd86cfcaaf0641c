/*
 * Bundles a rider prefab with its helmet, melee weapon and menu sprite, and works out the rider's
 * lock state from save data keyed by the rider's name.
 */
using UnityEngine;
using System;

[Serializable]
public class GarageRider : IUnlockableNew
{
    [SerializeField] private RiderAttributes riderPrefab;
    [SerializeField] private Helmet helmetPrefab;
    [SerializeField] private SwingableMeleeWeapon weaponPrefab;
    [SerializeField] private SpriteReference sprite;
    
    public RiderAttributes RiderPrefab{ get { return riderPrefab; } }
    public Helmet HelmetPrefab{ get { return helmetPrefab; } }
    public SwingableMeleeWeapon WeaponPrefab{ get { return weaponPrefab; } }

    public bool IsLocked
    {
        get 
        {
            // The checks run left to right, so either unlock switch short-circuits before the
            // dictionary lookup, and a null riderPrefab is only read when both switches are off.
            return !RRDebug.UnlockAllRiders && !SavedDataManager.playerSave.unlockAllRidersAndBikes 
            && !SavedDataManager.playerSave.riderDictionary.ContainsKey( riderPrefab.Name );
        } 
    }

    public SpriteReference Sprite
    {
        get { return sprite; }
    }

    public string ItemName{ get{ return riderPrefab.Name; } }
}
