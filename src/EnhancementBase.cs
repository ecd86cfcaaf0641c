/*
 * Base for store enhancements: StoreItemBase charges the purchase first, then a copy of this
 * component is attached under the player's actor, recorded in the actor's enhancement list and
 * told to apply its stat change.
 */
using UnityEngine;

public class EnhancementBase : StoreItemBase
{
    [Tooltip("We can have more than one of some enhancements. This is the max limit of how many of this enhancement we can have")]
    public int MaxAllowedAmountOfEnhancement = 1;
    [Tooltip("If this enhancement improves a base stat then this is the amount to improve it by")]
    public float AmountToAddToStat = 1f;

    public override bool AddItemToPlayer(RRPlayer player)
    {
        if (!base.AddItemToPlayer(player))
        {
            return false;
        }

        // Each purchase gets its own clone, so this source object is left untouched and repeated
        // purchases show up as separate list entries.
        EnhancementBase instance = Instantiate(this);
        instance.transform.parent = player.actor.transform;
        player.actor.currentPlayerEnhancementList.Add(instance);
        // Runs only after the charge succeeded, so a purchase the player cannot afford changes no
        // stats.
        instance.ApplyEnhancementToPlayer(player);
        return true;
    }

    public virtual void Initialize()
    {

    }

    protected virtual void ApplyEnhancementToPlayer(RRPlayer player)
    {
    }
}
