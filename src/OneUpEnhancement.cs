/// <summary>
/// Enhancement whose purchase turns on the player's extra-life ability flag.
/// </summary>
public class OneUpEnhancement : EnhancementBase
{
    protected override void ApplyEnhancementToPlayer(RRPlayer player)
    {
        player.stats.hasExtraLifeAbility = true;
    }
}
