/*
 * Holds the tuning values for AI drivers in one Unity asset: target and rubberbanding speeds,
 * magneting distances and speeds, gas pedal and braking thresholds, per-difficulty speed offsets,
 * melee check intervals, lane-switch timing, an enemy layer mask and physics defaults for traffic
 * cars. Each value is a private serialized field that Unity fills from the asset and shows in the
 * Inspector, and each is read back through a get-only property, so holders can read values but not
 * write them through this class. No logic runs here. No field has an initializer, so any value the
 * asset leaves unset reads as zero.
 */
using UnityEngine;

/// <summary>
/// Deriving from ScriptableObject makes each instance a standalone asset rather than a component on
/// a GameObject. The values belong to the asset, so every object that references the same asset
/// reads the same numbers, and an edit made in the Inspector is seen by all of them at once.
/// </summary>
public class AIDataContainer : ScriptableObject
{
    [Tooltip("Base target speed with no modifiers")]
    [SerializeField] private float baseSpeed;
    [Tooltip("Overall minimum speed AI can go")]
    [SerializeField] private float minimumSpeed;
    [Tooltip("Amount of gas pedal applied with no modifiers")]
    [SerializeField] private float baseGasPedal;
    [Tooltip("Stay In Front AI will try to stay in front the player by this many road nodes")]
    [SerializeField] private int numberOfRoadNodesAwayFromPlayerForStayInFrontAI;
    [Tooltip("For stay in front of player AI, reduce magneting by this amount")]
    [SerializeField] private float stayInFrontPlayerMagnetingModifier;
    [Tooltip("For stay in front of player AI, reduce magneting by this amount")]
    [SerializeField] private float stayInFrontPlayerMagnetingModifierAdvancedCars;
    [Tooltip("The catch up speed when stay near player  AI is rubberbanding")]
    [SerializeField] private float stayNearPlayerCatchUpSpeed;
    [Tooltip("The catch up speed when stay near player  AI is rubberbanding, only for rooftops")]
    [SerializeField] private float stayNearPlayerCatchUpSpeedRooftops;
    [Tooltip("The catch up speed when stay near player  AI is rubberbanding")]
    [SerializeField] private float stayNearPlayerCatchUpSpeedAdvancedCars;
    [Tooltip("The slow down speed when stay near player  AI is rubberbanding")]
    [SerializeField] private float stayNearPlayerSlowDownSpeed;
    [Tooltip("The max catch up speed when a stay-near-player AI is rubberbanding and behind the player AND the player is using nitro.")]
    [SerializeField] private float maxStayNearPlayerCatchupSpeedWhenPlayerUsingNitro;
    [Tooltip("The slow down speed when stay near player AI is rubberbanding and in front of the player AND the player is using nitro")]
    [SerializeField] private float stayNearPlayerSlowDownSpeedWhenPlayerUsingNitro;
    [Tooltip("Amount time the AI will keep racers (and takedown targets) separate in the beginning of a race in order to create some distance between them quickly despite the fact that they all start in a big group.")]
    [SerializeField] private float amountOfTimeForSeparatingRacers;
    [Tooltip("Amount of added speed for each racer (and takedown targets) to keep racers and takedown targets separate front one another in the beginning of a race")]
    [SerializeField] private float amountOfSpeedChangeForSeparatingRacers;
    [Tooltip("Minimum amount added to racer or takedown target speed (throughout the race, not just at the beginning) when giving them variable speeds (so that they spread out).")]
    [SerializeField] private float baseSpeedModifierMinimum;
    [Tooltip("Maximum amount added to racer or takedown target speed (throughout the race, not just at the beginning) when giving them variable speeds (so that they spread out).")]
    [SerializeField] private float baseSpeedModifierMaximum;
    [Tooltip("Within this distance from the player, our takedown targets will modulate their gas pedal to stay near the player, regardless of whether they're 'fully' magneted to the player or not.")]
    [SerializeField] private float distToPlayerToBehaveLikeStayNearPlayer;
    [Tooltip("ROOFTOPS ONLY: Amount of speed change for each distance player is away from furthest AI")]
    [SerializeField] private float rooftopsTakedownParticipantRubberbandingSpeedModifier;
    [Tooltip("Amount of speed change for each distance player is away from furthest AI")]
    [SerializeField] private float takedownParticipantRubberbandingSpeedModifier;
    [Tooltip("Minimum rubberbanding speed for takedown participant AI")]
    [SerializeField] private float minimumTakedownParticipantRubberbandingSpeed;
    [Tooltip("Maximum rubberbanding speed for takedown participant AI")]
    [SerializeField] private float maximumTakedownParticipantRubberbandingSpeed;
    [Tooltip("Takedown targets will have this ADDED to their max gas pedal value when trying to catch up with the player.")]
    [SerializeField] private float takedownTargetCatchupGasPedalModifier;
    [Tooltip("Amount of speed change for each distance player is away from furthest AI")]
    [SerializeField] private float raceParticipantRubberbandingSpeedModifier;
    [Tooltip("Minimum rubberbanding speed for get to end of track AI")]
    [SerializeField] private float minimumRaceMissionParticipantRubberbandingSpeed;
    [Tooltip("Maximum rubberbanding speed for get to end of track AI")]
    [SerializeField] private float maximumRaceMissionParticipantRubberbandingSpeed;
    [Tooltip("Distance away from player where fully magneting begins for any AI type.  Full magneting means that our AI actually chose a player (or ally) to swerve into and match speeds with.  Within this distance, the AI will try to align with their magneting target, if magneting is enabled (for combat) by matching their speed in a smooth acceleration/deceleration.")]
    [SerializeField] private float defaultFullyMagnetingDistance;
    [Tooltip("Within this distance from the player, 'stay near player AI' (non mission participants) will magnet to the player, regardless of whether our AI is 'fully' magneting the player.  These types of AI will use this or the 'default Magneting Distance' variable: whichever is larger.")]
    [SerializeField] private float stayNearPlayerMagnetingDistance;
    [Tooltip("When our AI is trying to magnet to his player-controlled target, if the player is using nitro, he can't go any faster than this amount.  This is so that the player doesn't feel like nitro is totally useless.")]
    [SerializeField] private float maxMagnetingSpeedWhenPlayerUsingNitro;
    [Tooltip("If our AI is magneting to a target (a player, ally, etc), he'll stop mangeting of the target's forward speed becomes larger than this value.")]
    [SerializeField] private float minimumSpeedOfTargetToMagnet;
    [Tooltip("Amount of speed to add for each distance unit when magneting")]
    [SerializeField] private float magnetingSpeedModifier;
    [Tooltip("Amount of speed modifier to add when magneting target is behind")]
    [SerializeField] private float magnetingBehindFactor;
    [Tooltip("Amount of speed modifier to add when magneting target is behind")]
    [SerializeField] private float magnetingBehindFactorAdvancedCars;
    [Tooltip("Amount of speed modifier to add when magneting target is in front")]
    [SerializeField] private float magnetingInFrontFactor;
    [Tooltip("Amount of speed modifier to add when magneting target is in front")]
    [SerializeField] private float magnetingInFrontFactorAdvanedCars;
    [Tooltip("Minimum magneting speed")]
    [SerializeField] private float minimumMagnetingSpeed;
    [Tooltip("Maximum magneting speed")]
    [SerializeField] private float maximumMagnetingSpeed;
    [Tooltip("Maximum magneting speed")]
    [SerializeField] private float maximumMagnetingSpeedAdvancedCars;
    [Tooltip("Amount added to target speed for very easy difficulty")]
    [SerializeField] private float speedDifficultyModifierVeryEasy;
    [Tooltip("Amount added to target speed for  easy difficulty")]
    [SerializeField] private float speedDifficultyModifierEasy;
    [Tooltip("Amount added to target speed for less easy difficulty")]
    [SerializeField] private float speedDifficultyModifierLessEasy;
    [Tooltip("Amount added to target speed for  Hard difficulty")]
    [SerializeField] private float speedDifficultyModifierNormal;
    [Tooltip("Amount added to target speed for more Hard difficulty")]
    [SerializeField] private float speedDifficultyModifierSuperNormal;
    [Tooltip("Amount added to target speed for  hard difficulty")]
    [SerializeField] private float speedDifficultyModifierHard;
    [Tooltip("Amount added to target speed for  very hard difficulty")]
    [SerializeField] private float speedDifficultyModifierVeryHard;
    [Tooltip("ROOFTOPS ONLY: Amount added to target speed for rooftops easy difficulty")]
    [SerializeField] private float rooftopsSpeedDifficultyModifierEasy;
    [Tooltip("ROOFTOPS ONLY: Amount added to target speed for rooftops normal difficulty")]
    [SerializeField] private float rooftopsSpeedDifficultyModifierNormal;
    [Tooltip("ROOFTOPS ONLY: Amount added to target speed for rooftops hard difficulty")]
    [SerializeField] private float rooftopsSpeedDifficultyModifierHard;
    [Tooltip("Amount added to target speed for very easy difficulty")]
    [SerializeField] private float takeDownSpeedDifficultyModifierVeryEasy;
    [Tooltip("Amount added to target speed for  easy difficulty")]
    [SerializeField] private float takeDownSpeedDifficultyModifierEasy;
    [Tooltip("Amount added to target speed for less easy difficulty")]
    [SerializeField] private float takeDownSpeedDifficultyModifierLessEasy;
    [Tooltip("Amount added to target speed for  Hard difficulty")]
    [SerializeField] private float takeDownSpeedDifficultyModifierNormal;
    [Tooltip("Amount added to target speed for more Hard difficulty")]
    [SerializeField] private float takeDownSpeedDifficultyModifierSuperNormal;
    [Tooltip("Amount added to target speed for  hard difficulty")]
    [SerializeField] private float takeDownSpeedDifficultyModifierHard;
    [Tooltip("Amount added to target speed for  very hard difficulty")]
    [SerializeField] private float takeDownSpeedDifficultyModifierVeryHard;
    [Tooltip("ROOFTOPS ONLY: Amount added to target speed for rooftops easy difficulty")]
    [SerializeField] private float takeDownRooftopsSpeedDifficultyModifierEasy;
    [Tooltip("ROOFTOPS ONLY: Amount added to target speed for rooftops normal difficulty")]
    [SerializeField] private float takeDownRooftopsSpeedDifficultyModifierNormal;
    [Tooltip("ROOFTOPS ONLY: Amount added to target speed for rooftops hard difficulty")]
    [SerializeField] private float takeDownRooftopsSpeedDifficultyModifierHard;
    [Tooltip("How soon the AI will begin to slow down to reach target speed")]
    [SerializeField] private float adjustGasPedalWhenThisCloseToDesiredSpeed;
    [Tooltip("How soon the AI will begin to brake to reach target speed")]
    [SerializeField] private float breakWhenOverTargetSpeedByThisAmountBikers;
    [Tooltip("How soon the AI will begin to brake to reach target speed")]
    [SerializeField] private float breakWhenOverTargetSpeedByThisAmountAdvCars;
    [Tooltip("Maximum gas pedal amount")]
    [SerializeField] private float maximumGasPedalAmount;
    [Tooltip("Minimum gas pedal amount")]
    [SerializeField] private float minimumGasPedalAmount;
    [Tooltip("How much gas pedal is needed to maintain speed without accelerating")]
    [SerializeField] private float minimumGasPedalForMaintainingSpeed;
    [Tooltip("If we are within this many units of target speed, maintain gas pedal")]
    [SerializeField] private float maintainGasPedalAtThisSpeed;
    [Tooltip("AI will choose a new lane to drive in at least this often - in seconds")]
    [SerializeField] private float minimumTimeBetweenLaneSwitches;
    [Tooltip("AI will choose a new lane to drive in at most this often - in seconds")]
    [SerializeField] private float maximumTimeBetweenLaneSwitches;
	[Tooltip("Speed modifier applied to advanced car participants - very easy difficulty")]
	[SerializeField] private float advancedCarParticiantSpeedModifierVeryEasy;
	[Tooltip("Speed modifier applied to advanced car participants - easy difficulty")]
	[SerializeField] private float advancedCarParticiantSpeedModifierEasy;
	[Tooltip("Speed modifier applied to advanced car participants - less easy difficulty")]
	[SerializeField] private float advancedCarParticiantSpeedModifierLessEasy;
	[Tooltip("Speed modifier applied to advanced car participants - normal difficulty")]
	[SerializeField] private float advancedCarParticiantSpeedModifierNormal;
	[Tooltip("Speed modifier applied to advanced car participants - super normal difficulty")]
	[SerializeField] private float advancedCarParticiantSpeedModifierSuperNormal;
	[Tooltip("Speed modifier applied to advanced car participants - hard difficulty")]
	[SerializeField] private float advancedCarParticiantSpeedModifierHard;
	[Tooltip("Speed modifier applied to advanced car participants - very hard difficulty")]
	[SerializeField] private float advancedCarParticiantSpeedModifierVeryHard;
	[Tooltip("Speed modifier applied to advanced car participants during takedown - very easy difficulty")]
	[SerializeField] private float takedownAdvancedCarParticiantSpeedModifierVeryEasy;
	[Tooltip("Speed modifier applied to advanced car participants during takedown- easy difficulty")]
	[SerializeField] private float takedownAdvancedCarParticiantSpeedModifierEasy;
	[Tooltip("Speed modifier applied to advanced car participants during takedown- less easy difficulty")]
	[SerializeField] private float takedownAdvancedCarParticiantSpeedModifierLessEasy;
	[Tooltip("Speed modifier applied to advanced car participants during takedown- normal difficulty")]
	[SerializeField] private float takedownAdvancedCarParticiantSpeedModifierNormal;
	[Tooltip("Speed modifier applied to advanced car participants during takedown- super normal difficulty")]
	[SerializeField] private float takedownAdvancedCarParticiantSpeedModifierSuperNormal;
	[Tooltip("Speed modifier applied to advanced car participants during takedown- hard difficulty")]
	[SerializeField] private float takedownAdvancedCarParticiantSpeedModifierHard;
	[Tooltip("Speed modifier applied to advanced car participants during takedown- very hard difficulty")]
	[SerializeField] private float takedownAdvancedCarParticiantSpeedModifierVeryHard;
	[Tooltip("How often our AI actor will check to see if there's someone next to him so that he should swing his weapon.")]
	[SerializeField] private float meleeDifficultyEasyFrequency;
	[Tooltip("How often our AI actor will check to see if there's someone next to him so that he should swing his weapon.")]
	[SerializeField] private float meleeDifficultyNormalFrequency;
	[Tooltip("How often our AI actor will check to see if there's someone next to him so that he should swing his weapon.")]
	[SerializeField] private float meleeDifficultyHardFrequency;
	[Tooltip("How often our AI actor will check to see if there's someone next to him so that he should swing his weapon.")]
	[SerializeField] private float meleeDifficultyVeryHardFrequency;
	[Tooltip("How often our AI actor will check to see if there's someone next to him so that he should swing his weapon.")]
	[SerializeField] private float meleeDifficultyOnlineSuperHardFrequency;
	[Tooltip("Amount of steering applied when attacking")]
	[SerializeField] private float advancedCarAttackSteeringAmount;
	[Tooltip("Layers to identify enemies")]
	[SerializeField] private LayerMask enemyLayerMask;

    /// <summary>
    /// Getters sit in a block apart from the fields and only roughly follow their order. Each one
    /// names its field directly, so the order of either block has no effect on the values returned.
    /// </summary>
    public float BaseSpeed { get { return baseSpeed; } }
    public float MinimumSpeed { get { return minimumSpeed; } }
    public float BaseGasPedal { get { return baseGasPedal; } }
    /// <summary>
    /// This getter returns an int, matching its field, so readers get a whole node count with no
    /// rounding.
    /// </summary>
    public int NumberOfRoadNodesAwayFromPlayerForStayInFrontAI { get { return numberOfRoadNodesAwayFromPlayerForStayInFrontAI; } }
    public float StayInFrontPlayerMagnetingModifier { get { return stayInFrontPlayerMagnetingModifier; } }
    public float StayInFrontPlayerMagnetingModifierAdvancedCars { get { return stayInFrontPlayerMagnetingModifierAdvancedCars; } }
    public float StayNearPlayerCatchUpSpeed { get { return stayNearPlayerCatchUpSpeed; } }
    public float StayNearPlayerCatchUpSpeedRooftops { get { return stayNearPlayerCatchUpSpeedRooftops; } }
    public float StayNearPlayerCatchUpSpeedAdvancedCars { get { return stayNearPlayerCatchUpSpeedAdvancedCars; } }
    public float StayNearPlayerSlowDownSpeed { get { return stayNearPlayerSlowDownSpeed; } }
	public float MaxStayNearPlayerCatchupSpeedWhenPlayerUsingNitro { get { return maxStayNearPlayerCatchupSpeedWhenPlayerUsingNitro; } }
	public float StayNearPlayerSlowDownSpeedWhenPlayerUsingNitro { get { return stayNearPlayerSlowDownSpeedWhenPlayerUsingNitro; } }
	public float AmountOfTimeForSeparatingRacers { get { return amountOfTimeForSeparatingRacers; } }
	public float AmountOfSpeedChangeForSeparatingRacers { get { return amountOfSpeedChangeForSeparatingRacers; } }
    public float BaseSpeedModifierMinimum { get { return baseSpeedModifierMinimum; } }
    public float BaseSpeedModifierMaximum { get { return baseSpeedModifierMaximum; } }
    public float DistToPlayerToBehaveLikeStayNearPlayer { get { return distToPlayerToBehaveLikeStayNearPlayer; } }
    public float TakedownParticipantRubberbandingSpeedModifier { get { return takedownParticipantRubberbandingSpeedModifier; } }
    public float RooftopsTakedownParticipantRubberbandingSpeedModifier { get { return rooftopsTakedownParticipantRubberbandingSpeedModifier; } }
    public float MinimumTakedownParticipantRubberbandingSpeed { get { return minimumTakedownParticipantRubberbandingSpeed; } }
    public float MaximumTakedownParticipantRubberbandingSpeed { get { return maximumTakedownParticipantRubberbandingSpeed; } }
	public float TakedownTargetCatchupGasPedalModifier { get { return takedownTargetCatchupGasPedalModifier; } }
	public float RaceParticipantRubberbandingSpeedModifier { get { return raceParticipantRubberbandingSpeedModifier; } }
    public float MinimumRaceMissionParticipantRubberbandingSpeed { get { return minimumRaceMissionParticipantRubberbandingSpeed; } }
    public float MaximumRaceMissionParticipantRubberbandingSpeed { get { return maximumRaceMissionParticipantRubberbandingSpeed; } }
    public float DefaultFullyMagnetingDistance { get { return defaultFullyMagnetingDistance; } }
    public float StayNearPlayerMagnetingDistance { get { return stayNearPlayerMagnetingDistance; } }
    public float MaxMagnetingSpeedWhenPlayerUsingNitro { get { return maxMagnetingSpeedWhenPlayerUsingNitro; } }
    public float MinimumSpeedOfTargetToMagnet { get { return minimumSpeedOfTargetToMagnet; } }
    public float MagnetingSpeedModifier { get { return magnetingSpeedModifier; } }
    public float MagnetingBehindFactor { get { return magnetingBehindFactor; } }
    public float MagnetingBehindFactorAdvancedCars { get { return magnetingBehindFactorAdvancedCars; } }
    public float MagnetingInFrontFactor { get { return magnetingInFrontFactor; } }
    public float MagnetingInFrontFactorAdvanedCars { get { return magnetingInFrontFactorAdvanedCars; } }
    public float MinimumMagnetingSpeed { get { return minimumMagnetingSpeed; } }
    public float MaximumMagnetingSpeed { get { return maximumMagnetingSpeed; } }
    public float MaximumMagnetingSpeedAdvancedCars { get { return maximumMagnetingSpeedAdvancedCars; } }

    /// <summary>
    /// Race difficulty getters are grouped by level here, with the three rooftops getters after the
    /// seven general ones, matching how the fields are declared.
    /// </summary>
    public float SpeedDifficultyModifierVeryEasy { get { return speedDifficultyModifierVeryEasy; } }
    public float SpeedDifficultyModifierEasy { get { return speedDifficultyModifierEasy; } }
    public float SpeedDifficultyModifierLessEasy { get { return speedDifficultyModifierLessEasy; } }
    public float SpeedDifficultyModifierNormal { get { return speedDifficultyModifierNormal; } }
    public float SpeedDifficultyModifierSuperNormal { get { return speedDifficultyModifierSuperNormal; } }
    public float SpeedDifficultyModifierHard { get { return speedDifficultyModifierHard; } }
    public float SpeedDifficultyModifierVeryHard { get { return speedDifficultyModifierVeryHard; } }
    public float RooftopsSpeedDifficultyModifierEasy { get { return rooftopsSpeedDifficultyModifierEasy; } }
    public float RooftopsSpeedDifficultyModifierNormal { get { return rooftopsSpeedDifficultyModifierNormal; } }
    public float RooftopsSpeedDifficultyModifierHard { get { return rooftopsSpeedDifficultyModifierHard; } }

    public float TakeDownSpeedDifficultyModifierVeryEasy { get { return takeDownSpeedDifficultyModifierVeryEasy; } }
    public float TakeDownSpeedDifficultyModifierEasy { get { return takeDownSpeedDifficultyModifierEasy; } }
    public float TakeDownSpeedDifficultyModifierLessEasy { get { return takeDownSpeedDifficultyModifierLessEasy; } }
    public float TakeDownSpeedDifficultyModifierNormal { get { return takeDownSpeedDifficultyModifierNormal; } }
    public float TakeDownSpeedDifficultyModifierSuperNormal { get { return takeDownSpeedDifficultyModifierSuperNormal; } }
    public float TakeDownSpeedDifficultyModifierHard { get { return takeDownSpeedDifficultyModifierHard; } }
    public float TakeDownSpeedDifficultyModifierVeryHard { get { return takeDownSpeedDifficultyModifierVeryHard; } }
    public float TakeDownRooftopsSpeedDifficultyModifierEasy { get { return takeDownRooftopsSpeedDifficultyModifierEasy; } }
    public float TakeDownRooftopsSpeedDifficultyModifierNormal { get { return takeDownRooftopsSpeedDifficultyModifierNormal; } }
    public float TakeDownRooftopsSpeedDifficultyModifierHard { get { return takeDownRooftopsSpeedDifficultyModifierHard; } }

    /// <summary>
    /// The melee getters sit here, ahead of the gas pedal getters, although their fields are
    /// declared after the advanced-car offsets.
    /// </summary>
    public float MeleeDifficultyEasyFrequency { get { return meleeDifficultyEasyFrequency; } }
    public float MeleeDifficultyNormalFrequency { get { return meleeDifficultyNormalFrequency; } }
    public float MeleeDifficultyHardFrequency { get { return meleeDifficultyHardFrequency; } }
    public float MeleeDifficultyVeryHardFrequency { get { return meleeDifficultyVeryHardFrequency; } }
    public float MeleeDifficultyOnlineSuperHardFrequency { get { return meleeDifficultyOnlineSuperHardFrequency; } }

    /// <summary>
    /// Pedal and brake getters are listed in a different order from their fields. Since each getter
    /// reads its field by name, the order does not matter.
    /// </summary>
    public float MaximumGasPedalAmount { get { return maximumGasPedalAmount; } }
    public float MinimumGasPedalAmount { get { return minimumGasPedalAmount; } }
    public float AdjustGasPedalWhenThisCloseToDesiredSpeed { get { return adjustGasPedalWhenThisCloseToDesiredSpeed; } }
    public float BreakWhenOverTargetSpeedByThisAmountBikers { get { return breakWhenOverTargetSpeedByThisAmountBikers; } }
    public float BreakWhenOverTargetSpeedByThisAmountAdvCars { get { return breakWhenOverTargetSpeedByThisAmountAdvCars; } }
    public float MinimumGasPedalForMaintainingSpeed { get { return minimumGasPedalForMaintainingSpeed; } }
    public float MaintainGasPedalAtThisSpeed { get { return maintainGasPedalAtThisSpeed; } }
	public float AdvancedCarParticiantSpeedModifierVeryEasy { get { return advancedCarParticiantSpeedModifierVeryEasy; } }
	public float AdvancedCarParticiantSpeedModifierEasy { get { return advancedCarParticiantSpeedModifierEasy; } }
	public float AdvancedCarParticiantSpeedModifierLessEasy { get { return advancedCarParticiantSpeedModifierLessEasy; } }
	public float AdvancedCarParticiantSpeedModifierNormal { get { return advancedCarParticiantSpeedModifierNormal; } }
	public float AdvancedCarParticiantSpeedModifierSuperNormal { get { return advancedCarParticiantSpeedModifierSuperNormal; } }
	public float AdvancedCarParticiantSpeedModifierHard { get { return advancedCarParticiantSpeedModifierHard; } }
	public float AdvancedCarParticiantSpeedModifierVeryHard { get { return advancedCarParticiantSpeedModifierVeryHard; } }
	public float TakedownAdvancedCarParticiantSpeedModifierVeryEasy { get { return takedownAdvancedCarParticiantSpeedModifierVeryEasy; } }
	public float TakedownAdvancedCarParticiantSpeedModifierEasy { get { return takedownAdvancedCarParticiantSpeedModifierEasy; } }
	public float TakedownAdvancedCarParticiantSpeedModifierLessEasy { get { return takedownAdvancedCarParticiantSpeedModifierLessEasy; } }
	public float TakedownAdvancedCarParticiantSpeedModifierNormal { get { return takedownAdvancedCarParticiantSpeedModifierNormal; } }
	public float TakedownAdvancedCarParticiantSpeedModifierSuperNormal { get { return takedownAdvancedCarParticiantSpeedModifierSuperNormal; } }
	public float TakedownAdvancedCarParticiantSpeedModifierHard { get { return takedownAdvancedCarParticiantSpeedModifierHard; } }
	public float TakedownAdvancedCarParticiantSpeedModifierVeryHard { get { return takedownAdvancedCarParticiantSpeedModifierVeryHard; } }
	public float MinimumTimeBetweenLaneSwitches { get { return minimumTimeBetweenLaneSwitches; } }
	public float MaximumTimeBetweenLaneSwitches { get { return maximumTimeBetweenLaneSwitches; } }
	/// <summary>
	/// LayerMask is a struct, so this getter hands out a copy. Changing the returned mask does not
	/// alter the asset.
	/// </summary>
	public LayerMask EnemyLayerMask { get { return enemyLayerMask; } }
	public float AdvancedCarAttackSteeringAmount { get { return advancedCarAttackSteeringAmount; } }
	/// <summary>
	/// Because this is a const, it is not serialized and cannot be tuned per asset. At 0.05 seconds
	/// it gives 20 updates per second (1 / 0.05). C# copies a const into each place that reads it
	/// at compile time, so code in another assembly keeps the old number until it is rebuilt.
	/// </summary>
	public const float ControlUpdateFrequencyInSeconds = 0.05f;//this is how often the AI will update its path and evaluate the control inputs for the car to head in that direction
 

	[Tooltip("Standard center of mass for all traffic cars")]
	[SerializeField] private Vector3 trafficCarCenterOfMass;

    public Vector3 TrafficCarCenterOfMass { get { return trafficCarCenterOfMass; } }

	[Tooltip("Standard inertia tensor for all traffic cars")]
	[SerializeField] private Vector3 trafficCarInertiaTensor;

    public Vector3 TrafficCarInertiaTensor { get { return trafficCarInertiaTensor; } }
	[Tooltip("Standard inertia tensor rotation for all traffic cars")]
	[SerializeField] private Quaternion trafficCarInertiaTensorRotation;

    public Quaternion TrafficCarInertiaTensorRotation { get { return trafficCarInertiaTensorRotation; } }
	[Tooltip("Standard motor torque for all traffic cars")]
	[SerializeField] private float trafficCarMaxMotorTorque;

    public float TrafficCarMaxMotorTorque { get { return trafficCarMaxMotorTorque; } }

	[Tooltip("Standard steering multiplier for all traffic cars")]
	[SerializeField] private float trafficCarSteeringMultiplier;

    public float TrafficCarSteeringMultiplier { get { return trafficCarSteeringMultiplier; } }
}
