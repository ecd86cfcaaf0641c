/*
 * Pairs a bike prefab with its menu sprite and reports whether the player may use it: the bike is
 * locked unless a debug switch, the save's unlock-all flag, or a save entry keyed by the bike's
 * name unlocks it.
 */
using UnityEngine;
using System;

[Serializable]
public class GarageBike : IUnlockableNew
{
    [SerializeField] private BikeAttributes bikePrefab;
    [SerializeField] private SpriteReference sprite;
    
    public BikeAttributes BikePrefab{ get { return bikePrefab; } }
    
    public bool IsLocked
    {
        get 
        {
            return !RRDebug.UnlockAllRiders && !SavedDataManager.playerSave.unlockAllRidersAndBikes 
            && !SavedDataManager.playerSave.bikeDictionary.ContainsKey( bikePrefab.Name );
        } 
    }

    public SpriteReference Sprite
    {
        get { return sprite; }
    }

    public string ItemName{ get{ return bikePrefab.Name; } }
}
