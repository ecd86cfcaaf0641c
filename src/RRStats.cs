/*
 * Keeps one integer counter per Stats member and lets other code read, set or add to it either by
 * enum value or through named properties, all of which route through Get and Set. Every write goes
 * through a per-stat wrapper that passes the new value to any registered change callbacks, so
 * subscribers see each update as it happens. Achievement queries are forwarded to a platform
 * handler when one is present. Awake builds the counter table and subscribes to static mission and
 * game-mode events, and OnDestroy removes those subscriptions. In between, a mission start zeroes
 * the per-mission counters, and a quick-race mission end adds a gold count when the player
 * finished first.
 */
using UnityEngine;
using System;
using SGF;

public class RRStats : Manager<RRStats>
{
    [Tooltip("Set this to true in order to not use steam in editor, but use a debugging achievement handler instead.")]
    public bool debugAchievementUXHandling;

    /// <summary>
    /// Each member's underlying value is used directly as an index into the stats array, so the
    /// members must keep their implicit consecutive values starting at 0. An explicit value or a
    /// gap would make Get and Set reach the wrong slot or run past the end of the array.
    /// </summary>
    public enum Stats
    {
        TotalGamesPlayed,
        TotalNumWins,
        TotalCampaignPlusNumWins,
        TotalNumLosses,
        SwingCount,
        GameKillCount,
        TotalKillCount,
        CashAmount,
        DeathCount,
        SledgeKillCount,
        KatanaKillCount,
        C4KillCount,
        DeflectEnemyCount,
        ShootingKillCount,
        BatKillCount,
        RainbowRoadCount,
        RidgeRampage,
        ThunderSnow,
        RoofTops,
        DevilBridge,
        RagingPlateaus,
        DevilsCave,
        AmericasRuins,
        RagingPlateausQuickRaceGold,
        DesertDashQuickRaceGold,
        BoomTrucksQuickRaceGold,
        WinterSupportQuickRaceGold,
        RooftopsRunQuickRaceGold,
        RidgeRampageQuickRaceGold,
        DevilsBridgeDerbyQuickRaceGold,
        IceCopsQuickRaceGold,
        DangerZoneQuickRaceGold,
        AmericasRuinsQuickRaceGold,
        PhantomWheelsQuickRaceGold,
        ImminentDeathQuickRaceGold,
        ApocalypseNowQuickRaceGold,
        DesertAllianceQuickRaceGold,
        ExplosiveHeatQuickRaceGold,
        BeatCampaignWithVanilla0,
        BeatCampaignWithVanilla1,
        BeatCampaignWithVanilla2,
        BeatCampaignWithVanilla3,
        BeatCampaignWithNoGuns,
        BeatCampaignWithOnlyGuns,
        BeatCampaignWithInfiniteJumpAndNitro,
        BeatCampaignWithNoSkillTree,
        BeatCampaignWithStunMan,
        BeatCampaignWithOneHealthGrowing,
        BeatCampaignWithNoHealthGain,
        BeatCampaignWithHalloween,
        BeatCampaignWithSanta,
        BeatCampaignWithOneArm,
        BeatCampaignWithNoDrops,
        BeatCampaignWithShovelKnight,
        BeatCampaignWithNoHealth,
        XPAmount,
        NumberOfTrafficCrashesInCurrentMission,
        NumberOfEnvironmentCrashesInCurrentMission,
        NumberOfEnemyHitsInCurrentMission
    }
    

    /// <summary>
    /// Holds the current value of one stat and notifies listeners on every write. One instance per
    /// Stats member is created in Awake and never replaced afterwards, so callbacks registered on
    /// it stay attached for the lifetime of this manager.
    /// </summary>
    private class StatWrapper
    {
        /// <summary>
        /// A null event means no listeners, which the setter checks for before invoking it.
        /// </summary>
        event System.Action<int> changedCallback;

        Stats id;
        public Stats ID { get { return this.id; } }

        int currentValue;
        public int CurrentValue
        {
            get { return this.currentValue; }
            // Listeners run on every assignment, even when the new value equals the old one. They
            // receive the value just stored, not the previous one.
            set
            {
                this.currentValue = value;
                if (this.changedCallback != null)
                {
                    this.changedCallback(this.currentValue);
                }
            }
        }

        /// <summary>
        /// Every stat starts at 0; nothing in this class loads earlier values.
        /// </summary>
        public StatWrapper(Stats id)
        {
            this.id = id;
            this.currentValue = 0;
        }

        /// <summary>
        /// Registering the same delegate twice makes it run twice per change. Each Unregister call
        /// removes only one of those registrations.
        /// </summary>
        public void RegisterCallback(System.Action<int> changedCallback)
        {
            this.changedCallback += changedCallback;
        }

        public void UnregisterCallback(System.Action<int> changedCallback)
        {
            this.changedCallback -= changedCallback;
        }
    }

    /// <summary>
    /// Null until Awake runs. Slot i belongs to the Stats member whose value is i.
    /// </summary>
    private StatWrapper[] stats;
    
    /// <summary>
    /// When this is null, AchievementCompleted reports false and AchievementProgressing does
    /// nothing.
    /// </summary>
    private IAchievementUXHandler currentPlatformInterface;
    
    /// <summary>
    /// Calling this before Awake throws a NullReferenceException because the array does not exist
    /// yet. Casting an int that is not a declared member to Stats throws an
    /// IndexOutOfRangeException.
    /// </summary>
    public int Get(Stats stat)
    {
        return this.stats[(int)stat].CurrentValue;
    }

    public void Set(Stats stat, int val)
    {
        this.stats[(int)stat].CurrentValue = val;
    }

    /// <summary>
    /// The compound assignment reads the value and then writes through the setter, so listeners
    /// fire once with the sum. For example, a stored 3 with val 2 notifies listeners with 5. A
    /// negative val lowers the count.
    /// </summary>
    public void Increment(Stats stat, int val)
    {
        this.stats[(int)stat].CurrentValue += val;
    }

    /// <summary>
    /// Callers should pair this with UnregisterCallback. The wrapper keeps a reference to the
    /// delegate, and through it to the delegate's target object, for as long as the manager lives.
    /// </summary>
    public void RegisterCallback(Stats stat, System.Action<int> changedCallback)
    {
        this.stats[(int)stat].RegisterCallback(changedCallback);
    }
    public void UnregisterCallback(Stats stat, System.Action<int> changedCallback)
    {
        this.stats[(int)stat].UnregisterCallback(changedCallback);
    }

    /// <summary>
    /// False covers both a missing platform handler and a handler that reports the achievement as
    /// not completed, so callers cannot tell these cases apart.
    /// </summary>
    public bool AchievementCompleted(RRAchievement achievement)
    {
        if (this.currentPlatformInterface == null)
        {
            return false;
        }
        return this.currentPlatformInterface.AchievementCompleted(achievement) ;
    }

    /// <summary>
    /// Without a platform handler the progress value is dropped, not queued for later.
    /// </summary>
    public void AchievementProgressing(RRAchievement achievement, float progress)
    {
        if (this.currentPlatformInterface != null)
        {
            this.currentPlatformInterface.AchievementProgressing(achievement, progress);
        }
    }

    /// <summary>
    /// Each property below is a thin wrapper over Get and Set for one enum member. Writing a
    /// property therefore fires that stat's callbacks, and ++ on a property reads and then sets,
    /// firing them once.
    /// </summary>
    public int TotalGamesPlayed
    {
        get { return Get(Stats.TotalGamesPlayed); }
        set { Set(Stats.TotalGamesPlayed, value); }
    }

    public int TotalNumWins
    {
        get { return Get(Stats.TotalNumWins); }
        set { Set(Stats.TotalNumWins, value); }
    }

    public int TotalCampaignPlusNumWins
    {
        get { return Get(Stats.TotalCampaignPlusNumWins); }
        set { Set(Stats.TotalCampaignPlusNumWins, value); }
    }

    public int TotalNumLosses
    {
        get { return Get(Stats.TotalNumLosses); }
        set { Set(Stats.TotalNumLosses, value); }
    }

    public int SwingCount
    {
        get { return Get(Stats.SwingCount); }
        set { Set(Stats.SwingCount, value); }
    }

    public int GameKillCount
    {
        get { return Get(Stats.GameKillCount); }
        set { Set(Stats.GameKillCount, value); }
    }

    public int TotalKillCount
    {
        get { return Get(Stats.TotalKillCount); }
        set { Set(Stats.TotalKillCount, value); }
    }

    public int CashAmount
    {
        get { return Get(Stats.CashAmount); }
        set { Set(Stats.CashAmount, value); }
    }

    public int DeathCount
    {
        get { return Get(Stats.DeathCount); }
        set { Set(Stats.DeathCount, value); }
    }

    public int SledgeKillCount
    {
        get { return Get(Stats.SledgeKillCount); }
        set { Set(Stats.SledgeKillCount, value); }
    }

    public int KatanaKillCount
    {
        get { return Get(Stats.KatanaKillCount); }
        set { Set(Stats.KatanaKillCount, value); }
    }

    public int C4KillCount
    {
        get { return Get(Stats.C4KillCount); }
        set { Set(Stats.C4KillCount, value); }
    }

    public int DeflectEnemyCount
    {
        get { return Get(Stats.DeflectEnemyCount); }
        set { Set(Stats.DeflectEnemyCount, value); }
    }

    public int ShootingKillCount
    {
        get { return Get(Stats.ShootingKillCount); }
        set { Set(Stats.ShootingKillCount, value); }
    }

    public int BatKillCount
    {
        get { return Get(Stats.BatKillCount); }
        set { Set(Stats.BatKillCount, value); }
    }

    public int RainbowRoadCount
    {
        get { return Get(Stats.RainbowRoadCount); }
        set { Set(Stats.RainbowRoadCount, value); }
    }

    public int RidgeRampageCount
    {
        get { return Get(Stats.RidgeRampage); }
        set { Set(Stats.RidgeRampage, value); }
    }

    public int ThunderSnowCount
    {
        get { return Get(Stats.ThunderSnow); }
        set { Set(Stats.ThunderSnow, value); }
    }

    public int ImminentDeathCount
    {
        get { return Get(Stats.RoofTops); }
        set { Set(Stats.RoofTops, value); }
    }

    public int DevilBridgeCount
    {
        get { return Get(Stats.DevilBridge); }
        set { Set(Stats.DevilBridge, value); }
    }

    public int RagingPlateauCount
    {
        get { return Get(Stats.RagingPlateaus); }
        set { Set(Stats.RagingPlateaus, value); }
    }

    public int DevilsCaveCount
    {
        get { return Get(Stats.DevilsCave); }
        set { Set(Stats.DevilsCave, value); }
    }

    public int AmericasRuinsCount
    {
        get { return Get(Stats.AmericasRuins); }
        set { Set(Stats.AmericasRuins, value); }
    }

    public int RagingPlateauQRGoldCount
    {
        get { return Get(Stats.RagingPlateausQuickRaceGold); }
        set { Set(Stats.RagingPlateausQuickRaceGold, value); }
    }

    public int DesertDashQRGoldCount
    {
        get { return Get(Stats.DesertDashQuickRaceGold); }
        set { Set(Stats.DesertDashQuickRaceGold, value); }
    }

    public int BoomTrucksQRGoldCount
    {
        get { return Get(Stats.BoomTrucksQuickRaceGold); }
        set { Set(Stats.BoomTrucksQuickRaceGold, value); }
    }

    public int WinterSupportQRGoldCount
    {
        get { return Get(Stats.WinterSupportQuickRaceGold); }
        set { Set(Stats.WinterSupportQuickRaceGold, value); }
    }

    public int RooftopsRunQRGoldCount
    {
        get { return Get(Stats.RooftopsRunQuickRaceGold); }
        set { Set(Stats.RooftopsRunQuickRaceGold, value); }
    }

    public int RidgeRampageQRGoldCount
    {
        get { return Get(Stats.RidgeRampageQuickRaceGold); }
        set { Set(Stats.RidgeRampageQuickRaceGold, value); }
    }

    public int DevilsBridgeDerbyQRGoldCount
    {
        get { return Get(Stats.DevilsBridgeDerbyQuickRaceGold); }
        set { Set(Stats.DevilsBridgeDerbyQuickRaceGold, value); }
    }

    public int IceCopsQRGoldCount
    {
        get { return Get(Stats.IceCopsQuickRaceGold); }
        set { Set(Stats.IceCopsQuickRaceGold, value); }
    }

    public int DangerZoneQRGoldCount
    {
        get { return Get(Stats.DangerZoneQuickRaceGold); }
        set { Set(Stats.DangerZoneQuickRaceGold, value); }
    }

    public int AmericasRuinsQRGoldCount
    {
        get { return Get(Stats.AmericasRuinsQuickRaceGold); }
        set { Set(Stats.AmericasRuinsQuickRaceGold, value); }
    }

    public int PhantomWheelsQRGoldCount
    {
        get { return Get(Stats.PhantomWheelsQuickRaceGold); }
        set { Set(Stats.PhantomWheelsQuickRaceGold, value); }
    }

    public int ImminentDeathQRGoldCount
    {
        get { return Get(Stats.ImminentDeathQuickRaceGold); }
        set { Set(Stats.ImminentDeathQuickRaceGold, value); }
    }

    public int ApocalypseNowQRGoldCount
    {
        get { return Get(Stats.ApocalypseNowQuickRaceGold); }
        set { Set(Stats.ApocalypseNowQuickRaceGold, value); }
    }

    public int DesertAllianceQRGoldCount
    {
        get { return Get(Stats.DesertAllianceQuickRaceGold); }
        set { Set(Stats.DesertAllianceQuickRaceGold, value); }
    }

    public int ExplosiveHeatQRGoldCount
    {
        get { return Get(Stats.ExplosiveHeatQuickRaceGold); }
        set { Set(Stats.ExplosiveHeatQuickRaceGold, value); }
    }

    public int BeatCampaignWithVanilla0Count
    {
        get { return Get(Stats.BeatCampaignWithVanilla0); }
        set { Set(Stats.BeatCampaignWithVanilla0, value); }
    }

    public int BeatCampaignWithVanilla1Count
    {
        get { return Get(Stats.BeatCampaignWithVanilla1); }
        set { Set(Stats.BeatCampaignWithVanilla1, value); }
    }

    public int BeatCampaignWithVanilla2Count
    {
        get { return Get(Stats.BeatCampaignWithVanilla2); }
        set { Set(Stats.BeatCampaignWithVanilla2, value); }
    }

    public int BeatCampaignWithVanilla3Count
    {
        get { return Get(Stats.BeatCampaignWithVanilla3); }
        set { Set(Stats.BeatCampaignWithVanilla3, value); }
    }

    public int BeatCampaignWithNoGunsCount
    {
        get { return Get(Stats.BeatCampaignWithNoGuns); }
        set { Set(Stats.BeatCampaignWithNoGuns, value); }
    }

    public int BeatCampaignWithOnlyGunsCount
    {
        get { return Get(Stats.BeatCampaignWithOnlyGuns); }
        set { Set(Stats.BeatCampaignWithOnlyGuns, value); }
    }

    public int BeatCampaignWithInfiniteJumpAndNitroCount
    {
        get { return Get(Stats.BeatCampaignWithInfiniteJumpAndNitro); }
        set { Set(Stats.BeatCampaignWithInfiniteJumpAndNitro, value); }
    }

    public int BeatCampaignWithNoSkillTreeCount
    {
        get { return Get(Stats.BeatCampaignWithNoSkillTree); }
        set { Set(Stats.BeatCampaignWithNoSkillTree, value); }
    }

    public int BeatCampaignWithStunManCount
    {
        get { return Get(Stats.BeatCampaignWithStunMan); }
        set { Set(Stats.BeatCampaignWithStunMan, value); }
    }

    public int BeatCampaignWithOneHealthGrowing
    {
        get { return Get(Stats.BeatCampaignWithOneHealthGrowing); }
        set { Set(Stats.BeatCampaignWithOneHealthGrowing, value); }
    }

    public int BeatCampaignWithNoHealthGainCount
    {
        get { return Get(Stats.BeatCampaignWithNoHealthGain); }
        set { Set(Stats.BeatCampaignWithNoHealthGain, value); }
    }

    public int BeatCampaignWithShovelKnight
    {
        get { return Get(Stats.BeatCampaignWithShovelKnight); }
        set { Set(Stats.BeatCampaignWithShovelKnight, value); }
    }

    public int BeatCampaignWithOneArm
    {
        get { return Get(Stats.BeatCampaignWithOneArm); }
        set { Set(Stats.BeatCampaignWithOneArm, value); }
    }

    public int BeatCampaignWithNoDrops
    {
        get { return Get(Stats.BeatCampaignWithNoDrops); }
        set { Set(Stats.BeatCampaignWithNoDrops, value); }
    }

    public int BeatCampaignWithSanta
    {
        get { return Get(Stats.BeatCampaignWithSanta); }
        set { Set(Stats.BeatCampaignWithSanta, value); }
    }

    public int BeatCampaignWithHalloween
    {
        get { return Get(Stats.BeatCampaignWithHalloween); }
        set { Set(Stats.BeatCampaignWithHalloween, value); }
    }

    public int BeatCampaignWithNoHealthCount
    {
        get { return Get(Stats.BeatCampaignWithNoHealth); }
        set { Set(Stats.BeatCampaignWithNoHealth, value); }
    }

    public int XPAmount
    {
        get { return Get(Stats.XPAmount); }
        set { Set(Stats.XPAmount, value); }
    }

    public int NumberOfTrafficCrashesInCurrentMission
    {
        get { return Get(Stats.NumberOfTrafficCrashesInCurrentMission); }
        set { Set(Stats.NumberOfTrafficCrashesInCurrentMission, value); }
    }

    public int NumberOfEnvironmentCrashesInCurrentMission
    {
        get { return Get(Stats.NumberOfEnvironmentCrashesInCurrentMission); }
        set { Set(Stats.NumberOfEnvironmentCrashesInCurrentMission, value); }
    }

    public int NumberOfEnemyHitsInCurrentMission
    {
        get { return Get(Stats.NumberOfEnemyHitsInCurrentMission); }
        set { Set(Stats.NumberOfEnemyHitsInCurrentMission, value); }
    }

	protected override bool Awake()
	{
		// If the base manager rejects this instance, for example because another instance already
		// exists, no table is built and no events are subscribed.
		if (!base.Awake())
        {
            return false;
        }

        // Enum.GetValues returns members sorted by value. With consecutive values from 0,
        // allStats[i] therefore has value i, and the wrapper stored at index i matches the
        // (int)stat lookups used everywhere else.
        Stats[] allStats = (Stats[])Enum.GetValues(typeof(Stats));
        this.stats = new StatWrapper[allStats.Length];
        for (int i = 0; i < allStats.Length; i++ )
        {
            this.stats[i] = new StatWrapper(allStats[i]);
        }

        // These events are reached through their types, so they are static and outlive this
        // object. OnDestroy must remove every handler added here.
        Mission.MissionStartingAction += OnMissionStarting;
        Mission.MissionEndingAction += OnMissionEnding;
        GameMode.GameModeWonAction += GameModeWonHandler;
        GameMode.GameModeFailedAction += GameModeFailedHandler;
        return true;
	}

    protected override void OnDestroy()
    {
        // Removing handlers stops static events from keeping this destroyed object alive and
        // calling into it. When Awake returned early and never subscribed, these removals have no
        // effect.
        base.OnDestroy();
        Mission.MissionStartingAction -= OnMissionStarting;
        Mission.MissionEndingAction -= OnMissionEnding;
        GameMode.GameModeWonAction -= GameModeWonHandler;
        GameMode.GameModeFailedAction -= GameModeFailedHandler;
    }
	
    void Start()
    {
    }

    void OnMissionStarting()
    {
        Debuger.Log("todo mission starting");
        // Zeroing these counters at each mission start means they only count events from the
        // current mission. Each of the three assignments fires that stat's callbacks with 0.
        this.NumberOfEnvironmentCrashesInCurrentMission = 0;
        this.NumberOfTrafficCrashesInCurrentMission = 0;
        this.NumberOfEnemyHitsInCurrentMission = 0;
    }

    void OnMissionEnding(bool didWin)
    {

        // Race results are only tallied in the quick race game type. Every other mode returns before
        // any counter changes.
        if (GameMode.Current.GameType != GameMode.Type.QuickRace)
        {
            return;
        }
        // The CurrentMission is RaceMission test comes before the cast below, so the cast cannot
        // produce null here.
        if (!(GameMode.Current.CurrentMission is RaceMission)) // nothing to do here
        {
            return;
        }
        Debuger.Log("on mission ending in rrstats called");

        RaceMission currentRaceMission = GameMode.Current.CurrentMission as RaceMission;

        // A value of -1 marks a player who is not found in Results. Because it never equals 1, no
        // gold counter changes when the player is missing or the results list is empty.
        int position = -1;
        // The loop stops at the first participant flagged as the player, so any later player
        // entries are ignored.
        for (int i = 0; i < currentRaceMission.Results.Count; i++)
        {
            if (currentRaceMission.Results[i].participant.IsPlayer)
            {
                // finishPosition is zero-based, so adding 1 gives a one-based place. For example,
                // a finishPosition of 0 becomes position 1, which counts as a first place below.
                position = currentRaceMission.Results[i].finishPosition + 1;
                break;
            }
        }
        Debuger.Log(currentRaceMission.Name);
        Debuger.Log(currentRaceMission.ID);
        Debuger.Log(position);
        // Only a first place is tallied. Second place or worse leaves every counter unchanged.
        if (position == 1)
        {
            // Maps each listed mission ID to its own gold counter. An ID missing from this list
            // falls through with no change, so a new quick race needs both a case here and a Stats
            // member to be counted.
            switch (currentRaceMission.ID)
            {
                case 229:
                    // Each ++ adds exactly one gold finish for that race per mission end and fires
                    // that stat's callbacks with the new total.
                    ImminentDeathQRGoldCount++;
                    break;
                case 5:
                    DevilsBridgeDerbyQRGoldCount++;

                    break;
                case 60:
                    DesertAllianceQRGoldCount++;
                    break;
                case 215:
                    RooftopsRunQRGoldCount++;
                    break;
                case 221:
                    DangerZoneQRGoldCount++;
                    break;
                case 240:
                    ApocalypseNowQRGoldCount++;
                    break;
                case 245:
                    RagingPlateauQRGoldCount++;
                    break;
                case 249:
                    PhantomWheelsQRGoldCount++;
                    break;
                case 223:
                    IceCopsQRGoldCount++;
                    break;
                case 217:
                    BoomTrucksQRGoldCount++;
                    break;
                case 266:
                    WinterSupportQRGoldCount++;
                    break;
                case 62:
                    RidgeRampageQRGoldCount++;
                    break;
                case 7:
                    DesertDashQRGoldCount++;
                    break;
                case 231:
                    AmericasRuinsQRGoldCount++;
                    break;
                case 234:
                    ExplosiveHeatQRGoldCount++;
                    break;
            }
        }

    }

    void GameModeWonHandler()
    {
        Debuger.Log("todo game mode who handler");
    }

    void GameModeFailedHandler()
    {
    }
    
    public void AddMeleeWeaponKill(WeaponBase.WeaponType type)
    {
    }
}
