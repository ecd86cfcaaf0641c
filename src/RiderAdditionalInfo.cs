/*
 * Inspector data for a rider: an unlock cost and two arrays of upgrade entries.
 */
using UnityEngine;

public class RiderAdditionalInfo : MonoBehaviour {

    [Tooltip("How much this bike will cost to unlock")]
    public int moneyCostToUnlock;
    public AttributeUpgrade[] damageUpgradeInfos;
    public AttributeUpgrade[] healthUpgradeInfos;
}
