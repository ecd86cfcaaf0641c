/*
 * Turns game events into analytics records: every public method passes one fixed group title, one
 * fixed event name and a value string to Platform.FlurryLogEventMap, and does nothing else. The
 * value is the caller's string, a fixed label, or, for endless-mode distance and kills, a range
 * label computed from the number. The class keeps no state beyond constants and the tutorial step
 * table, so calls can come in any order.
 */
using UnityEngine;

public class FlurryAnalysis
{
    private const string Title_Charge = "Charge";
    private const string Title_Store = "Store";
    private const string Title_Level = "Level";
    private const string Title_PowerUps = "Powerups";
    private const string Title_Limitless = "Limitless";
    private const string Title_LTO = "LTO";
    private const string Title_View = "View";
    private const string Title_Tutorial = "Guide";

    /// <summary>
    /// The constructor is private, so code outside the class can only get an instance through
    /// reflection that allows non-public constructors, as MSingleton.Create does with
    /// Activator.CreateInstance.
    /// </summary>
    private FlurryAnalysis() { }

	/////////////////////////////////////////////////////////////////////////////////////////////////////////Charge
	private const string Name_Charge_Gold = "gold_buy";

	/// <summary>
	/// goldValue is forwarded unchanged under the Charge title, so any formatting of the amount is
	/// up to the caller.
	/// </summary>
	public void GoldChargeEvent(string goldValue)
	{
        Platform.FlurryLogEventMap(Title_Charge, Name_Charge_Gold, goldValue);
	}
	/////////////////////////////////////////////////////////////////////////////////////////////////////////Store
	private const string Name_Store_PurchaseBike  = "vehicle_buy";
	private const string Name_Store_PurchaseRider = "rider_buy";
	private const string Name_Store_PurchaseWeapon = "weapon_buy";
	private const string Name_Store_UpgradeBikeSpeed = "speed_upgrade";
	private const string Name_Store_UpgradeBikeAcceleration = "acc_upgrade";
	private const string Name_Store_UpgradeBikeNitro = "no2_upgrade";
	private const string Name_Store_UpgradeRiderHp = "hp_upgrade";
	private const string Name_Store_UpgradeRiderAttack = "attack_upgrade";
	
	/// <summary>
	/// The Store methods differ only in event name; each value is whatever identifier the caller
	/// passes, a plain name here and a combined name and level string for the upgrade methods.
	/// </summary>
	public void PurchaseBikeEvent(string bikeName)
	{
        Platform.FlurryLogEventMap(Title_Store, Name_Store_PurchaseBike, bikeName);
	}

	public void PurchaseRiderEvent(string riderName)
	{
        Platform.FlurryLogEventMap(Title_Store, Name_Store_PurchaseRider, riderName);
	}

	public void PurchaseWeaponEvent(string weaponName)
	{
        Platform.FlurryLogEventMap(Title_Store, Name_Store_PurchaseWeapon, weaponName);
	}

	public void UpgradeBikeSpeedEvent(string nameAndLevel)
	{
        Platform.FlurryLogEventMap(Title_Store, Name_Store_UpgradeBikeSpeed, nameAndLevel);
	}

	public void UpgradeBikeAccelerationEvent(string nameAndLevel)
	{
        Platform.FlurryLogEventMap(Title_Store, Name_Store_UpgradeBikeAcceleration, nameAndLevel);
	}

	public void UpgradeBikeNitroEvent(string nameAndLevel)
	{
        Platform.FlurryLogEventMap(Title_Store, Name_Store_UpgradeBikeNitro, nameAndLevel);
	}

	public void UpgradeRiderHpEvent(string nameAndLevel)
	{
        Platform.FlurryLogEventMap(Title_Store, Name_Store_UpgradeRiderHp, nameAndLevel);
	}

	public void UpgradeRiderAttackEvent(string nameAndLevel)
	{
        Platform.FlurryLogEventMap(Title_Store, Name_Store_UpgradeRiderAttack, nameAndLevel);
	}
    
	/////////////////////////////////////////////////////////////////////////////////////////////////////////Level
	private const string Name_Level_Start = "level_start";
	private const string Name_Level_Win = "level_win";
	private const string Name_Level_Lose = "level_lose";
	private const string Name_Level_Retrty = "level_retry";
	private const string Name_Level_GiveUp = "level_giveup";
	private const string Name_Level_Replay = "level_replay";
	
	/// <summary>
	/// All six level events share the Level title and forward the caller's level id unchanged, so
	/// events for the same level can be matched by that value.
	/// </summary>
	public void LevelStartEvent(string levelid)
	{
        Platform.FlurryLogEventMap(Title_Level, Name_Level_Start, levelid);
	}

	public void LevelWinEvent(string levelid)
	{
        Platform.FlurryLogEventMap(Title_Level, Name_Level_Win, levelid);
	}

	public void LevelLoseEvent(string levelid)
	{
        Platform.FlurryLogEventMap(Title_Level, Name_Level_Lose, levelid);
	}

	public void LevelRetryEvent(string levelid)
	{
        Platform.FlurryLogEventMap(Title_Level, Name_Level_Retrty, levelid);
	}

	public void LevelGiveUpEvent(string levelid)
	{
        Platform.FlurryLogEventMap(Title_Level, Name_Level_GiveUp, levelid);
	}

	public void LevelReplayEvent(string levelid)
	{
        Platform.FlurryLogEventMap(Title_Level, Name_Level_Replay, levelid);
	}
    
	/////////////////////////////////////////////////////////////////////////////////////////////////////////PowerUps
	private const string Name_PowerUps_Revive = "revive";
	private const string Name_PowerUps_Damageup = "damageup";
	private const string Name_PowerUps_MoreHpAndNitro = "morehpno2";
	private const string Name_PowerUps_MoreAmmo = "moreammo";

	/// <summary>
	/// Power-up events take no caller data; the value is always the fixed text "purchased", so only
	/// the event name tells them apart.
	/// </summary>
	public void PowerUpReviveEvent()
	{
        Platform.FlurryLogEventMap(Title_PowerUps, Name_PowerUps_Revive, "purchased");
	}

	public void PowerUpDamageEvent()
	{
        Platform.FlurryLogEventMap(Title_PowerUps, Name_PowerUps_Damageup, "purchased");
	}

	public void PowerUpHpAndNitroEvent()
	{
        Platform.FlurryLogEventMap(Title_PowerUps, Name_PowerUps_MoreHpAndNitro, "purchased");
	}

	public void PowerUpAmmoEvent()
	{
        Platform.FlurryLogEventMap(Title_PowerUps, Name_PowerUps_MoreAmmo, "purchased");
	}
    
	/////////////////////////////////////////////////////////////////////////////////////////////////////////Limitless
	private const string Name_Limitless_Distance = "distance";
	private const string Name_Limitless_Kills = "kills";

	/// <summary>
	/// Reports distance in ranges 1000 wide, found by integer division: 3450 gives multi 3,
	/// intervalLow 3000 and intervalHigh 4000, so the label is "3000-4000", and an exact multiple
	/// such as 5000 lands in "5000-6000". Values of 200000 and above skip this arithmetic and send
	/// one fixed label.
	/// </summary>
	public void EndlessModeDistanceEvent(int distance)
	{
		if (distance >= 200000)
		{
            Platform.FlurryLogEventMap(Title_Limitless, Name_Limitless_Distance, ">=20000");
		}
		else
		{
			int multi = distance / 1000;
			int remain = distance % 1000;
			int intervalLow = multi * 1000;
			int intervalHigh = intervalLow + 1000;
            int intervalLowLast = Mathf.Max(intervalLow - 1000, 0);
			// A C# remainder takes the sign of the dividend, so remain is negative only for a
			// negative distance, and that is the only way into the else branch.
			if (remain >= 0)
			{
                Platform.FlurryLogEventMap(Title_Limitless, Name_Limitless_Distance, string.Format("{0}-{1}", intervalLow, intervalHigh));
			}
			else
			{
                Platform.FlurryLogEventMap(Title_Limitless, Name_Limitless_Distance, string.Format("{0}-{1}", intervalLowLast, intervalLow));
			}
		}
	}
	
	/// <summary>
	/// Uses the same bucketing as distance with a width of 10: 37 kills gives multi 3 and the label
	/// "30-40", and 200 or more sends the fixed "&gt;=200" label.
	/// </summary>
	public void EndlessModeKillsEvent(int kills)
	{
		if (kills >= 200)
		{
            Platform.FlurryLogEventMap(Title_Limitless, Name_Limitless_Kills, ">=200");
		}
		else
		{
			int multi = kills / 10;
			int remain = kills % 10;
			int intervalLow = multi * 10;
			int intervalHigh = intervalLow + 10;
            int intervalLowLast = Mathf.Max(intervalLow - 10, 0);
			if (remain >= 0)
			{
                Platform.FlurryLogEventMap(Title_Limitless, Name_Limitless_Kills, string.Format("{0}-{1}", intervalLow, intervalHigh));
			}
			else
			{
                Platform.FlurryLogEventMap(Title_Limitless, Name_Limitless_Kills, string.Format("{0}-{1}", intervalLowLast, intervalLow));
			}
		}
	}
    
	/////////////////////////////////////////////////////////////////////////////////////////////////////////LTO
	private const string Name_LTO_Show = "LT_show";
	private const string Name_LTO_Buy = "LT_buy";
	private const string Name_LTO_Success = "LT_success";
    
	/// <summary>
	/// Each LTO event sends a fixed value, so only its event name separates a show from a buy
	/// attempt and a completed buy.
	/// </summary>
	public void ShowLTOEvent()
	{
        Platform.FlurryLogEventMap(Title_LTO, Name_LTO_Show, "show");
	}
	
	public void BuyLTOEvent()
	{
        Platform.FlurryLogEventMap(Title_LTO, Name_LTO_Buy, "buy");
	}
	
	public void SuccessLTOEvent()
	{
        Platform.FlurryLogEventMap(Title_LTO, Name_LTO_Success, "buy success");
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////View
	private const string Name_View_MoreGameClick = "more_game_click";
	private const string Name_View_DailyBonus = "daily_bonus";
	private const string Name_View_AdsShow = "ads_show";

	public void MoreGameClickEvent()
	{
        Platform.FlurryLogEventMap(Title_View, Name_View_MoreGameClick, "more game");
	}
	
	/// <summary>
	/// dayNum is forwarded as given, while the other View events send fixed text.
	/// </summary>
	public void DailyBonusClickEvent(string dayNum)
	{
        Platform.FlurryLogEventMap(Title_View, Name_View_DailyBonus, dayNum );
	}

	public void AdsShowEvent()
	{
        Platform.FlurryLogEventMap(Title_View, Name_View_AdsShow, "Ads");
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////Tutorial
	private const string Name_Guide_Show = "newbie";

	/// <summary>
	/// Indexed directly by TutorialShowEvent's step; the labels are numbered from 1, so index 0
	/// sends "1_enter game".
	/// </summary>
	private readonly string[] Value_Guide_Steps =
	{
		"1_enter game", "2_enter scene", "3_pick_pistol", "4_shoot_pistol", "5_level_win", "6_back_menu1",
		"7_tap_shop", "8_tap_weapon", "9_tap_pipe", "10_tap_buy", "11_back_menu2", "12_tap_level"
	};
	
	/// <summary>
	/// step must be 0 to 11; any other value throws IndexOutOfRangeException at the array access,
	/// before any event is sent.
	/// </summary>
	public void TutorialShowEvent(int step)
	{
        Platform.FlurryLogEventMap(Title_Tutorial, Name_Guide_Show, Value_Guide_Steps[step]);
	}
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
}
