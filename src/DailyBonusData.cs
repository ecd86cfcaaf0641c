/// <summary>
/// One row of the daily bonus table: the gold given on a day of the login streak.
/// </summary>
public class DailyBonusData
{
	public int day;
	public int goldCount;
}
