/*
 * Describes one achievement that completes when a watched RRStats stat reaches a threshold.
 * Initialize subscribes StatToWatchChanged to that stat. Each change then either reports
 * completion to RRStats, which must confirm it before the achievement marks itself achieved and
 * unsubscribes, or reports percentage progress. A game service can overwrite the name, description
 * and achieved flag, and the subscription is added or removed to match the new flag.
 */
using UnityEngine;

[System.Serializable]
public class RRAchievement
{
#region Nested
	public enum AchievementIDs
	{
		ACH_FINISH_GAME_1,
		ACH_FINISH_GAME_5,
		ACH_FINISH_GAME_10,
		ACH_FINISH_GAME_20,
		ACH_KILL_1000_ENEMIES,
		ACH_OBTAIN_1000000,
		ACH_DIE_30_TIMES,
		ACH_20_WARHAMMER_KILLS,
		ACH_ROAD_NINJA,
		ACH_BLOWUP_20_ENEMIES,
		ACH_DEFLECT_40_ENEMIES,
		ACH_100_SHOOTING_KILLS,
		ACH_50_BAT_KILLS,
		ACH_RAINBOW_ROAD,
		ACH_RIDGE_RAMPAGE,
		ACH_THUNDER_SNOW,
		ACH_ROOFTOP,
		ACH_DEVILS_BRIDGE,
		ACH_RAGING_PLATEAUS,	
		ACH_DEVILS_CAVE,
		ACH_AMERICAS_RUINS,
		ACH_GOLD_RAGING_PLATEAUS,
		ACH_GOLD_DESERT_DASH,
		ACH_GOLD_BOOM_TRUCKS,
		ACH_GOLD_WINTER_SUPPORT,
		ACH_GOLD_ROOFTOPS_RUN,
		ACH_GOLD_RIDGE_RAMPAGE,
		ACH_GOLD_DEVILSB_DERBY,
		ACH_GOLD_ICE_COPS,
		ACH_GOLD_DANGER_ZONE,
		ACH_GOLD_AMERICAS_RUIN,
		ACH_GOLD_PHANTOM_WHEELS,
		ACH_GOLD_IMMINENT_DEATH,
		ACH_GOLD_APOCALYPSE_NOW,
		ACH_GOLD_DESERT_ALLIANCE,
		ACH_GOLD_EXPLOSIVE_HEAT,
		ACH_CAMPAIGN_PLUS_1,
		ACH_CAMPAIGN_PLUS_5,
		ACH_CAMPAIGN_PLUS_10,
		ACH_WIN_DUTCH,
		ACH_WIN_MOTO,
		ACH_WIN_SHOVELKNIGHT,
		ACH_WIN_NITRO,
		ACH_WIN_ALGREN,
		ACH_WIN_SPARTAN,
		ACH_WIN_TRAVEN,
		ACH_WIN_SHELBY,
		ACH_WIN_FELICIA,
		ACH_WIN_DUNN,
		ACH_WIN_PRICE,
		ACH_WIN_GORDON,
		ACH_WIN_SANTA,
		ACH_WIN_HALLOWEEN,
		ACH_WIN_CRY_BABY_ONE_ARM,
		ACH_WIN_NO_DROPS
	};
#endregion Nested
#region Fields
	
	[SerializeField]
	private AchievementIDs achievementID;
	
	[SerializeField]
	private RRStats.Stats statToWatch;
	
	/// <summary>
	/// Value the watched stat must reach. At zero, any non-negative value completes the achievement
	/// and no progress is ever reported.
	/// </summary>
	[SerializeField]
	private int statThreshold;
	
	[SerializeField]
	private string displayName;
	
	[SerializeField]
	private string description;
#endregion Fields

#region Properties
	public AchievementIDs AchievementID
	{
		get
		{
			return achievementID;
		}
	}
	
	public RRStats.Stats StatToWatch
	{
		get
		{
			return statToWatch;
		}
	}
	
	public int StatThreshold
	{
		get
		{
			return statThreshold;
		}
	}
	
	public string DisplayName
	{
		get
		{
			return displayName;
		}
	}
	
	public string Description
	{
		get
		{
			return description;
		}
	}
	
	public bool IsAchieved
	{
		get;private set;
	}
#endregion Properties

	public void SetStatusFromGameService(string displayName, string description, bool isAchieved)
	{
		this.displayName = displayName;
		this.description = description;
		
		// Only a change of the flag touches the subscription. Losing the achievement starts
		// watching the stat again, and gaining it stops watching. An unchanged flag leaves the
		// subscription as it is.
		if(IsAchieved && !isAchieved)
		{
			Initialize();
		}
		else if(!IsAchieved && isAchieved)
		{
			Deinitialize();
		}
		
		IsAchieved = isAchieved;
	}
	
	public void SetStatusFromGameService(bool isAchieved)
	{
		// Keeps the current name and description and updates only the achieved flag.
		SetStatusFromGameService(displayName, description, isAchieved);
	}
	
	public void SetAsCompleted()
	{
		// The guard makes repeat calls do nothing, so the unsubscribe runs once per completion.
		if(!IsAchieved)
		{
			SGF.Debuger.Log("Completed Achievement " + displayName);
			
			IsAchieved = true;
			
			Deinitialize();
		}
	}
	
	public void Initialize()
	{
		Manager<RRStats>.Instance.RegisterCallback(statToWatch, StatToWatchChanged);
	}
	
	public void Deinitialize()
	{
		if(Manager<RRStats>.Instance != null)
		{
			SGF.Debuger.Log("Achievements de-initialized");
		}
		
		SGF.Debuger.Log(statToWatch);
		Manager<RRStats>.Instance.UnregisterCallback(statToWatch, StatToWatchChanged);
	}
	
	private void StatToWatchChanged(int currentValue)
	{	
		// The achievement is marked only if RRStats.AchievementCompleted returns true. Otherwise
		// it stays unachieved, and the next stat change tries again.
		if(!IsAchieved && currentValue >= statThreshold)
		{
			SGF.Debuger.Log("Achievement completed");
			
			if(Manager<RRStats>.Instance.AchievementCompleted(this))
			{
			
				SetAsCompleted();
			}
		}
		else if(!IsAchieved && statThreshold > 0)
		{
			// Percent complete, clamped to 0..100. For example, a threshold of 1000 and a value of
			// 250 give 25.
			float progress = 100f *  Mathf.Clamp((float)currentValue / (float)statThreshold, 0f, 1f);
			
			Manager<RRStats>.Instance.AchievementProgressing(this, progress);
		}
	}
}
