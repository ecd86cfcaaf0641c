/*
 * Base for store items: it holds display data plus quality and drop settings, and charges the
 * player on purchase. The price is the base price scaled by the player's store cost multiplier and
 * rounded down. AddItemToPlayer returns false when current money falls short; otherwise it deducts
 * the price and returns true, so subclasses can then add their effect.
 */
using SGF;
using UnityEngine;
using UnityEngine.Serialization;

public class StoreItemBase : MonoBehaviour
{
    [SerializeField] [Tooltip("The name of the item")] string itemName;
    [SerializeField] [Tooltip("The description of the item for the store")] string description;
    [SerializeField] Texture texture;
    [SerializeField, Tooltip("Number between 1 and 10 for how good this item is. The store is more likely to spawn better items as you get further in the game. This value is compared to the howFarAreWeInTheCampaign value in the overseer when determining what is in the store."), Range(1, 10), FormerlySerializedAs("howGoodIsThisItem")]
    int qualityLevel = 1;
    [SerializeField, Tooltip("The price of this item in the store")]
    int basePrice = 1;
    [SerializeField, Tooltip("If this is set to a value between 0 and 1 it will override the howGoodIsThisItem system to choose a drop probability"), Range(0, 1)]
    float overrideDropProbability;

    public Texture ItemTexture => texture;

    public string ItemName => itemName;

    public virtual string Description => description;

    public int QualityLevel => qualityLevel;

    public float OverrideDropProbability => overrideDropProbability;

    public virtual bool AddItemToPlayer(RRPlayer player)
    {
        int playerCurrentMoney = player.stats.currentMoney;
        int storePrice = GetPriceForPlayer(player);
        // Equal money is enough: a price of 10 with 10 cash succeeds and leaves 0.
        if (storePrice > playerCurrentMoney)
        {
            Debuger.LogWarning(player.actor, "Not adding item to player because (s)he doesn't have enough cash.");
            return false;
        }

        player.stats.AddToCash(-storePrice, true);
        return true;
    }

    public virtual int GetPriceForPlayer(RRPlayer player)
    {
        float reductionFromSkillUpgrades = player.stats.StoreCostReductionMultiplier;
        // For example, a base price of 25 with a multiplier of 0.9 gives 22.5, which is floored to
        // 22.
        float modifiedPrice = basePrice * reductionFromSkillUpgrades;
        return Mathf.FloorToInt(modifiedPrice);
    }

    /// <summary>
    /// Compares against the saved MoneyAcquired total, not the current money that AddItemToPlayer
    /// checks.
    /// </summary>
    public bool CanPlayerAfford(RRPlayer player)
    {
        return SavedDataManager.playerSave.MoneyAcquired >= GetPriceForPlayer(player);
    }

    /// <summary>
    /// The base version allows every purchase.
    /// </summary>
    public virtual bool CanPlayerBuy(RRPlayer player)
    {
        return true;
    }
}
