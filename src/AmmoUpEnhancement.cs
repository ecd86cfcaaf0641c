/// <summary>
/// Store enhancement that, once bought, adds AmountToAddToStat to the ammo multiplier; its
/// description shows the amount as a whole percentage.
/// </summary>
public class AmmoUpEnhancement : EnhancementBase
{
    public override string Description => string.Format(base.Description, AmountToAddToStat.ToString("P0"));

    protected override void ApplyEnhancementToPlayer(RRPlayer player)
    {
        player.stats.AmmoMultiplier += AmountToAddToStat;
    }
}
