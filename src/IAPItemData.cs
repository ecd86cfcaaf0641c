/*
 * Serializable description of one in-app coin pack entry.
 */
using UnityEngine;

[System.Serializable]
public class IAPItemData
{
    public string iapName;
    public int goldCount;
    public int adsFree;
    public string price;
    public SpriteReference goldIcon;

}
