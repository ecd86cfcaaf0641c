/// <summary>
/// Store enhancement that adds AmountToAddToStat to the current attack damage multiplier and shows
/// the amount as a whole percentage.
/// </summary>
public class AttackDamageUpEnhancement : EnhancementBase
{
    public override string Description => string.Format(base.Description, AmountToAddToStat.ToString("P0"));

    protected override void ApplyEnhancementToPlayer(RRPlayer player)
    {
        player.stats.currentAttackDamageMultiplier += AmountToAddToStat;
    }
}
