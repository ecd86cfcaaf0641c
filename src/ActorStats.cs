/*
 * A Unity component that holds one actor's tuning numbers. It stores how the actor reacts to
 * kicks, grabs and stuns, its damage resistances and its economy multipliers, mostly as pairs: a
 * StartOfRun/startOfRun field keeps the unmodified baseline and a matching field holds the value
 * in play. The class itself never copies a baseline into its partner. Its only behaviour is
 * filling the crash and death-zone HP losses for AI actors, plus an empty virtual hook that
 * subclasses can override.
 */
using System;
using UnityEngine;

public class ActorStats : MonoBehaviour {
	
	[Tooltip("What happens when this actor is kicked by another actor? How much should he be pushed?")]
	public KickVulnerability kickVulnerability;
	/// <summary>
	/// Three possible reactions to being kicked. The chosen value is stored in kickVulnerability
	/// above and set per actor in the Inspector.
	/// </summary>
	public enum KickVulnerability
	{
		PUSHED_FAR,
		BARELY_PUSHED,
		NO_REACTION
	}
	
	[Tooltip("How vulnerable is this actor to being grabbed? How long does it take until he breaks free from the grab?")]
	public GrabSusceptibility grabSusceptibility;
	/// <summary>
	/// Values range from slow breaking free to never being grabbed at all. NEVER_BREAKS_GRABS
	/// differs from UNGRABBABLE because the grab does happen and then simply never ends.
	/// </summary>
	public enum GrabSusceptibility
	{
		BREAKS_GRABS_SLOWLY,
		BREAKS_GRABS_QUICKLY,
		UNGRABBABLE, //use this for blues, since we want to create scenarios that make the player feel stupid for being caught by a blue dumbass
		NEVER_BREAKS_GRABS //used for for fat guys at beginning of huge mission-this is different than ungrabbable because this fat guy will never leave your back.
	}
	
	
	[Tooltip("How vulnerable is this actor to being stunned by a stun gun")]
	public StunVulnerability stunVulnerability;
	public enum StunVulnerability
	{
		CAN_BE_STUNNED,
		CANNOT_BE_STUNNED
	}

	 
	/// <summary>
	/// The Range attribute below only limits the Inspector slider to 0 through 1. Code can still
	/// assign any float.
	/// </summary>
	[Tooltip("Explosive damage resistance, 0 is no resistance")]
	[Range(0f,1.0f)]
	public float explosiveDmgResistance;

	/// <summary>
	/// NonSerialized fields are not shown in the Inspector or saved with the prefab, so this one
	/// starts at its initializer (0) on every load.
	/// </summary>
	[System.NonSerialized]
	public float shovelKnightAdditionalComboDamage = 0.0f;
	/// <summary>
	/// Plain pass-through to currentNitro. It does no clamping, so values above actualMaxNitro or
	/// below zero are stored as given.
	/// </summary>
	public float CurrentNitro {
		get {
			return currentNitro;
		}
		set {
			currentNitro = value;
		}
	}

	public float currentChanceOfDisarmingEnemy;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunBaseDmgResistance;
	public float baseDmgResistance;
	[System.NonSerialized]
	public float bluntWeaponDmgResistance;
	[System.NonSerialized]
	public float swordWeaponDmgResistance;
	/// <summary>
	/// The slider allows values down to -6, far below the 0 to 1 span used by
	/// explosiveDmgResistance. Like any Range attribute, it binds only the Inspector.
	/// </summary>
	[Range(-6.0f,1.0f)]
	public float bulletDmgResistance;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunCombatDmgResistance;
	public float combatDmgResistance;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunCrashDmgResistance;
	public float crashDmgResistance;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunAlliesHaveIncreasedHealth; //store research item, all of our allies health
	public float alliesHaveIncreasedHealth;

	/// <summary>
	/// Unity does not serialize auto-properties, so this stays 0 until code sets it. For AI actors,
	/// SetupActualCrashAndDeathZoneValuesForAIActors does that.
	/// </summary>
	public float ActualHPLossOnCrash {
		get;
		set;
	}
	[System.NonSerialized]
	[Tooltip("Do we start with a powershield? Receiving damage will also not interrupt an attack.")]
	public bool hasPowerShield; //1 player only
	[Tooltip("If this is true, our bike will have a powershield on it. This will make it push things out of the way that are in front of it, rather than crash.")]
	public bool powerShieldOnBike; //1 player only
	
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunBaseCritPercentChance;
	public float currentCritPercentChance;
	[Tooltip("This is whether you can get knocked off your bike from taking damage.")]
	public bool ActorCanGetKnockedOffBikeFromDamage;
	/// <summary>
	/// Running total of damage taken, kept separately from HP so it can be compared against
	/// ActorPercentageDamageToFallOffBike.
	/// </summary>
	public float actorDamageTakenTrackerForPurposeOfFallingOff;
	[System.NonSerialized]
	public float actualHPLossOnDeathZone;
	[Tooltip("This is what percentage of damage you must receive to get knocked off your bike.")]
	public float ActorPercentageDamageToFallOffBike=0.5f;
	[Tooltip("DO NOT USE THIS IT ISN'T READY FOR EARLY ACCESS. This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunVampiricAttackMultiplier;

	public float VampiricAttackMultiplier; //0 means no additional healing is occuring
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunAmountOfXPToKeepWhenRestartingMultiplier;
	
	public float AmountOfXPToKeepWhenRestartingMultiplier;
	[System.NonSerialized]
	public int currentMoney;
	[System.NonSerialized]
	public int totalMoneyOverEntireRun;
	[System.NonSerialized]
	public int currentXP;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunBaseAttackDamageMultiplier=1.0f;
	public float currentAttackDamageMultiplier=1.0f;
	public float attackDamageMultiplierAgainstAI=1.0f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunChanceOfDisarmingEnemy=0.2f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications. Only applies to player-controlled actors.")]
	public float startOfRunMaxHealth=150;
	[Tooltip("The max health for AI actors. Player actors will have this set at runtime, based on the startOfRunMaxHealth.")]
	public float currentMaxHealth=150;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunBaseHitStunTimeLengthMultiplier=1.0f;
	public float currentHitStunTimeLengthMultiplier=1.0f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunBaseCritChargeRate=1.0f;
	public float currentCritChargeRate=1.0f;
	
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunBaseCritDamageMultiplier=1.75f;
	public float currentCritDamageMultiplier=1.75f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float startOfRunMaxNitro=80f;
	/// <summary>
	/// actualMaxNitro, onlineMaxNitro and currentNitro all start at 80, so a fresh actor begins
	/// with a full tank.
	/// </summary>
	public float actualMaxNitro=80f;
	[System.NonSerialized]
	public float onlineMaxNitro=80f;
	public float currentNitro=80f;
	[Tooltip("If our actor is NOT player-controlled, this is how much HP he'll lose when he crashes into a car or obstacle.")]
	public float aiActorHPLossOnCrash = 9999;
	[Tooltip("If this actor is not player-controlled, this is how much hp he'll lose when he falls off a cliff.")]
	public float aiActorHPLossOnDeathZone = 99999;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunMoneyGainMultiplier = 1f;

	public float MoneyGainMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunSuperMoneyGainMultiplier=1.0f;

	public float SuperMoneyGainMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunMissionCashRewardMultiplier=1.0f;

	public float MissionCashRewardMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunMrMoneyGainMultiplier=1.0f;

	public float MrMoneyGainMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunMrNitroGainMultiplier=1.0f;

	public float MrNitroGainMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunMrHealthGainMultiplier=1.0f;

	public float MrHealthGainMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunExperienceMultiplier=1.0f;

	public float ExperienceMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunHealthGainMultiplier=1.0f;

	public float HealthGainMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunWeaponDurabilityMultiplier=1.0f;

	public float WeaponDurabilityMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunAmmoMultiplier=1.0f;

	public float AmmoMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunStoreCostReductionMultiplier=1.0f;

	public float StoreCostReductionMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunNitroGainMultiplier=1.0f;

	public float NitroGainMultiplier = 1f;
	[Tooltip("This is the vanilla value without any skill tree or store modifications")]
	public float StartOfRunAllyAttackMultiplier=1.0f;

	public float AllyAttackMultiplier = 1f;
	public float StartOfRunStoreHealthMultiplier=1.0f;
	public float StoreHealthMultiplier = 1f;
	public bool hasTrafficIsOnYourTeamThisMission;
	public bool hasDoubleDamageThisMission;
	public bool hasDoubleCashThisMission; //double money over the entire run
	/// <summary>
	/// Unity does not serialize readonly fields, so this stays 1.25 on every instance and cannot be
	/// tuned in the Inspector.
	/// </summary>
	public readonly float selfInflictDamageAmountWhenUsingRazorBlade = 1.25f; //doesn't go through shock prevention

	public bool HurtSelfAndDo110PercentDmgToEnemy;

	public bool TakeIncreasedDamageForIncreasedCashAndExperienceGain;
	
	/// <summary>
	/// Copies the AI-only loss values into the fields that are actually used. If it is never
	/// called, both ActualHPLossOnCrash and actualHPLossOnDeathZone stay at 0.
	/// </summary>
	public void SetupActualCrashAndDeathZoneValuesForAIActors ()
	{
		ActualHPLossOnCrash = aiActorHPLossOnCrash;
		actualHPLossOnDeathZone = aiActorHPLossOnDeathZone;
	} 
	
	/// <summary>
	/// Empty in this class and does nothing unless a subclass overrides it.
	/// </summary>
	public virtual void StartupInitialPowerupsAndAddons(){}
	
	
} //################# END ACTORSTATS
