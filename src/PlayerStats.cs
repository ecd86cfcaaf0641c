using System;
using System.Collections.Generic;
using UnityEngine;
using SGF;

/// <summary>
/// The stats of a player-controlled actor: the player actor prefab carries this in place of a plain
/// ActorStats, so RRPlayer.stats and Actor.actorStats are the same object. On top of the actor stats
/// it keeps the player's run values (cash, nitro, extra lives, revive abilities, weapon group levels).
/// RRInitialize resets the run values from their start-of-run values; RRTeardown lets go of the player.
/// </summary>
public class PlayerStats : ActorStats
{
	[Serializable]
	public class WeaponGroupLevel
	{
		[Tooltip("The weapon group this level applies to.")]
		public WeaponGroup weaponGroup;
		[Tooltip("The player's level in this group: the index of the weapon in the group that the player gets. -1 means no level.")]
		public int level = -1;
	}

	[Header("Player-only Stats")]
	[SerializeField]
	[Tooltip("How many extra lives the player starts a run with.")]
	private int startOfRunExtraLifeCount = 0;
	[SerializeField]
	[Tooltip("How much HP the player loses when he crashes into a car or obstacle, or is put back on the track after falling off.")]
	private float playerHPLossOnCrash = 10f;
	[SerializeField]
	[Tooltip("How much HP the player loses when he falls into a death zone.")]
	private float playerHPLossOnDeathZone = 25f;
	[SerializeField]
	[Tooltip("Does the player start with a full nitro tank? If not, he starts with an empty one.")]
	private bool startWithFullNitro = true;
	[SerializeField]
	[Tooltip("The player's level in each weapon group. Groups not listed here have no level.")]
	private List<WeaponGroupLevel> weaponGroupLevels = new List<WeaponGroupLevel>();

	[NonSerialized]
	public int extraLifeCount;
	// The one-time extra life bought in the store (1-Up); used before any counted extra life.
	[NonSerialized]
	public bool hasExtraLifeAbility;
	[Tooltip("Attackers of the player take back part of the damage they deal.")]
	public bool hasCrownOfThorns;
	[NonSerialized]
	public bool defyDeathSkillTreeAbility;

	public RRPlayer AssociatedPlayer { get; private set; }
	public bool IsStatsRRInitialized { get; private set; }

	/// <summary>
	/// Sets every run value back to its start-of-run value, with the rider's saved upgrades added.
	/// The one-time extra life ability is left as it is: whoever resets a run clears it.
	/// </summary>
	public bool RRInitialize(RRPlayer player)
	{
		if (IsStatsRRInitialized) { return true; }
		AssociatedPlayer = player;

		currentMaxHealth = startOfRunMaxHealth + SumOfRiderUpgrades(false);
		currentAttackDamageMultiplier = startOfRunBaseAttackDamageMultiplier;
		float riderAttack = player != null && player.riderPrefab != null ? player.riderPrefab.PlayerAttackMultiple : 0f;
		if (riderAttack > 0f)
		{
			// Damage upgrades are bought in the rider's attack units, so they scale the multiplier by
			// the same share. For example, a rider attack of 1.4 with 0.7 of upgrades gives x1.5.
			currentAttackDamageMultiplier *= (riderAttack + SumOfRiderUpgrades(true)) / riderAttack;
		}

		actualMaxNitro = startOfRunMaxNitro;
		onlineMaxNitro = startOfRunMaxNitro;
		CurrentNitro = startWithFullNitro ? actualMaxNitro : 0f;

		baseDmgResistance = startOfRunBaseDmgResistance;
		combatDmgResistance = startOfRunCombatDmgResistance;
		crashDmgResistance = startOfRunCrashDmgResistance;
		alliesHaveIncreasedHealth = startOfRunAlliesHaveIncreasedHealth;
		currentCritPercentChance = startOfRunBaseCritPercentChance;
		currentChanceOfDisarmingEnemy = startOfRunChanceOfDisarmingEnemy;
		currentHitStunTimeLengthMultiplier = startOfRunBaseHitStunTimeLengthMultiplier;
		currentCritChargeRate = startOfRunBaseCritChargeRate;
		currentCritDamageMultiplier = startOfRunBaseCritDamageMultiplier;
		VampiricAttackMultiplier = StartOfRunVampiricAttackMultiplier;
		AmountOfXPToKeepWhenRestartingMultiplier = StartOfRunAmountOfXPToKeepWhenRestartingMultiplier;
		MoneyGainMultiplier = StartOfRunMoneyGainMultiplier;
		SuperMoneyGainMultiplier = StartOfRunSuperMoneyGainMultiplier;
		MissionCashRewardMultiplier = StartOfRunMissionCashRewardMultiplier;
		MrMoneyGainMultiplier = StartOfRunMrMoneyGainMultiplier;
		MrNitroGainMultiplier = StartOfRunMrNitroGainMultiplier;
		MrHealthGainMultiplier = StartOfRunMrHealthGainMultiplier;
		ExperienceMultiplier = StartOfRunExperienceMultiplier;
		HealthGainMultiplier = StartOfRunHealthGainMultiplier;
		WeaponDurabilityMultiplier = StartOfRunWeaponDurabilityMultiplier;
		AmmoMultiplier = StartOfRunAmmoMultiplier;
		StoreCostReductionMultiplier = StartOfRunStoreCostReductionMultiplier;
		NitroGainMultiplier = StartOfRunNitroGainMultiplier;
		AllyAttackMultiplier = StartOfRunAllyAttackMultiplier;
		StoreHealthMultiplier = StartOfRunStoreHealthMultiplier;

		// The run's cash starts as the saved coins: the pre-race store pays from both (StoreItemBase, GUIStoreItem).
		currentMoney = SavedDataManager.playerSave != null ? SavedDataManager.playerSave.MoneyAcquired : 0;
		totalMoneyOverEntireRun = 0;
		currentXP = 0;
		actorDamageTakenTrackerForPurposeOfFallingOff = 0f;
		shovelKnightAdditionalComboDamage = 0f;

		extraLifeCount = startOfRunExtraLifeCount;
		defyDeathSkillTreeAbility = SavedDataManager.playerSave != null && SavedDataManager.playerSave.hasDefyDeath;

		ActualHPLossOnCrash = playerHPLossOnCrash;
		actualHPLossOnDeathZone = playerHPLossOnDeathZone;

		StartupInitialPowerupsAndAddons();

		IsStatsRRInitialized = true;
		return true;
	}

	public bool RRTeardown()
	{
		if (!IsStatsRRInitialized) { return true; }

		AssociatedPlayer = null;
		IsStatsRRInitialized = false;
		return true;
	}

	/// <summary>
	/// Adds nitro (a negative amount takes it away), kept between empty and the current max tank.
	/// </summary>
	public void AddToNitro(float nitroToAdd)
	{
		CurrentNitro = Mathf.Clamp(CurrentNitro + nitroToAdd, 0f, actualMaxNitro);
		if (AssociatedPlayer != null && AssociatedPlayer.rrHUD != null)
		{
			AssociatedPlayer.rrHUD.UpdateNitroDisplay();
		}
	}

	/// <summary>
	/// Adds in-run cash (a negative amount is a payment). The amount is taken as given: callers apply
	/// their own multipliers. Only earnings count toward the run's total.
	/// </summary>
	public void AddToCash(int cashToAdd, bool updateHUD)
	{
		currentMoney += cashToAdd;
		if (cashToAdd > 0)
		{
			totalMoneyOverEntireRun += cashToAdd;
		}

		if (updateHUD && AssociatedPlayer != null && AssociatedPlayer.rrHUD != null)
		{
			AssociatedPlayer.rrHUD.UpdateCashDisplay();
		}
	}

	/// <summary>
	/// The player's level in the group, clamped to the weapons the group has, or -1 when the group
	/// has no level.
	/// </summary>
	public int GetLevelValueForWeaponGroup(WeaponGroup weaponGroup)
	{
		for (int i = 0; i < weaponGroupLevels.Count; i++)
		{
			WeaponGroupLevel entry = weaponGroupLevels[i];
			if (entry.weaponGroup != weaponGroup || entry.level < 0) { continue; }

			if (weaponGroup.weaponsInGroup == null || weaponGroup.weaponsInGroup.Length == 0)
			{
				Debuger.LogWarning(string.Format("Weapon group '{0}' has no weapons.", weaponGroup.groupName));
				return -1;
			}
			return Mathf.Min(entry.level, weaponGroup.weaponsInGroup.Length - 1);
		}
		return -1;
	}

	/// <summary>
	/// The sum of the rider's bought upgrades (damage or health) from the save.
	/// </summary>
	private float SumOfRiderUpgrades(bool damage)
	{
		if (AssociatedPlayer == null || AssociatedPlayer.riderPrefab == null || AssociatedPlayer.riderPrefab.riderAdditionalInfo == null) { return 0f; }
		if (SavedDataManager.playerSave == null || SavedDataManager.playerSave.riderDictionary == null) { return 0f; }

		SavedDataManager.RiderUpgrade upgrade;
		if (!SavedDataManager.playerSave.riderDictionary.TryGetValue(AssociatedPlayer.riderPrefab.Name, out upgrade)) { return 0f; }

		AttributeUpgrade[] upgrades = damage ? AssociatedPlayer.riderPrefab.riderAdditionalInfo.damageUpgradeInfos : AssociatedPlayer.riderPrefab.riderAdditionalInfo.healthUpgradeInfos;
		int rank = damage ? upgrade.damageRank : upgrade.healthRank;
		float total = 0f;
		for (int i = 0; upgrades != null && i < rank && i < upgrades.Length; i++)
		{
			total += upgrades[i].amount;
		}
		return total;
	}
}
