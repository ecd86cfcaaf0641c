/// <summary>
/// Enhancement that raises max nitro, current nitro, max health and current health, each by
/// AmountToAddToStat.
/// </summary>
public class MaxNitroAndHealthUpEnhancement : EnhancementBase
{
    public float HealthAmountToAdd = 1;

    /// <summary>
    /// Rounds to a whole number, so 12.6 shows as 13.
    /// </summary>
    public override string Description => string.Format(base.Description, AmountToAddToStat.ToString("0."));

    protected override void ApplyEnhancementToPlayer(RRPlayer player)
    {
        player.stats.actualMaxNitro += AmountToAddToStat;
        player.stats.CurrentNitro += AmountToAddToStat;
        player.stats.currentMaxHealth += AmountToAddToStat;
        player.health.AddToCurrentHealth(AmountToAddToStat);
    }
}
