using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using SGF;

/// <summary>
/// The brain of an AI rider, on the actor's unchanging elements. Every actor has one: for the player it
/// only keeps the road position up to date (summoners and the AI read it); for an AI rider it also
/// picks a lane and a target to magnet onto, chooses the driving algorithm that BikeScriptAI steers by,
/// and writes the gas and brake to the actor's ActorController through AIDrivingSpeedCalculator. Melee
/// attacks are rolled by the MeleeAndHeadturnRangeDetectionScript it actuates.
/// </summary>
public class AIBikeController : MonoBehaviour
{
	public enum AIType
	{
		Standard,
		DriveOnly
	}

	public enum CurrentAIDrivingAlgorithm
	{
		None,
		DriveOnPath,
		Combat,
		AvoidingObstacles
	}

	public enum AIMeleeDifficulty
	{
		Easy,
		Normal,
		Hard,
		VeryHard
	}

	public enum SearchRadius
	{
		Nearby,
		All
	}

	private const int NearbyRoadNodeSearchRange = 8;
	private const int MaxBikesMagnetingOneTarget = 2;

	#region Inspector

	[Tooltip("The AI's melee brain: it rolls attacks, kicks and deflects against whoever enters its trigger.")]
	public MeleeAndHeadturnRangeDetectionScript meleeRangeDetectionScript;
	[Tooltip("The trigger that lets the AI drop pipe bombs on riders near it.")]
	public BikeAIPipebombDetector pipeBombDetectorScript;
	[Tooltip("Shows the AI's state over its head when the AI debug states are on.")]
	public TextMesh textMeshToShowAIState;
	[Tooltip("Inside a float zone, an AI that has been in the air for a while falls no faster than this (a negative speed).")]
	public float AIFloatZoneMaxFallSpeed = -8f;

	[SerializeField]
	[Tooltip("Triggers with this tag are float zones.")]
	private string floatZoneTag = "AIFloatZone";
	[SerializeField]
	[Tooltip("A hostile rider at most this far away can become the target the AI magnets onto.")]
	private float magnetingDistance = 40f;
	[SerializeField]
	[Tooltip("The AI lets go of its target once it is further away than this.")]
	private float magnetReleaseDistance = 80f;
	[SerializeField]
	[Tooltip("How many road nodes ahead of the bike the AI aims.")]
	private int roadNodesToLookAhead = 3;
	[SerializeField]
	[Tooltip("Share of the road's width the AI drives within.")]
	[Range(0f, 1f)]
	private float driveableShareOfRoadWidth = 0.66f;
	[SerializeField]
	[Tooltip("While magneting, the AI rides this far beside its target (the nearest value from the range is chosen anew every spacing interval).")]
	private float minimumSpacingNextToTarget = 1.8f;
	[SerializeField]
	private float maximumSpacingNextToTarget = 3f;
	[SerializeField]
	[Tooltip("How often the AI chooses a new spacing next to its target.")]
	private float spacingInterval = 2f;
	[SerializeField]
	[Tooltip("The target is in the kicking zone while at most this far to the side...")]
	private float kickingZoneSideDistance = 4f;
	[SerializeField]
	[Tooltip("...and at most this far ahead or behind.")]
	private float kickingZoneLengthDistance = 3f;
	[SerializeField]
	[Tooltip("Anything in our path closer than this makes the AI swerve.")]
	private float obstacleAvoidDistance = 15f;
	[SerializeField]
	[Tooltip("Anything at most this far to the side of our heading is in our path.")]
	private float obstacleAvoidHalfWidth = 1.5f;
	[SerializeField]
	[Tooltip("How long a disarmed AI stays away from its targets.")]
	private float disarmedRegroupTime = 3f;
	[SerializeField]
	[Tooltip("Added to the speed this AI aims for when it is a mission participant.")]
	private float missionParticipantSpeedAdjustmentModifier = 0f;

	#endregion

	#region Runtime State

	[System.NonSerialized]
	public AIType aiMode = AIType.Standard;
	[System.NonSerialized]
	public float percentChanceToDeflectAttack;
	[System.NonSerialized]
	public float percentChanceToKick;
	[System.NonSerialized]
	public float percentChanceZoneKick;
	[System.NonSerialized]
	public bool NeverMagnet;
	[System.NonSerialized]
	public int numberOfRoadNodesToStayNearTarget;
	[System.NonSerialized]
	public Participant stayNearThisTarget;
	[System.NonSerialized]
	public BikeScriptAI bikeScriptAI;

	[System.NonSerialized]
	public CurrentAIDrivingAlgorithm activeDrivingAlgorithm = CurrentAIDrivingAlgorithm.None;
	[System.NonSerialized]
	public CurrentAIDrivingAlgorithm lastActiveDrivingAlgorithm = CurrentAIDrivingAlgorithm.None;
	[System.NonSerialized]
	public float timeIntervalForChoosingSpacingNextToPlayer;

	[System.NonSerialized]
	public RoadData roadData;
	[System.NonSerialized]
	public float maxDriveableRoadRadius;
	[System.NonSerialized]
	public float distanceFromCenterOfRoad;
	[System.NonSerialized]
	public bool toRightOfRoad;
	[System.NonSerialized]
	public float distanceFromCenterOfRoadRouteRiderWillTake;
	[System.NonSerialized]
	public int roadNodeBehindBikeIndexRouteRiderWillTake;
	[System.NonSerialized]
	public Vector3 roadNodeBehindBikeRouteRiderWillTake;
	[System.NonSerialized]
	public int roadNodeInFrontOfBikeIndexRouteRiderWillTake;
	[System.NonSerialized]
	public Vector3 roadNodeInFrontOfBikeRouteRiderWillTake;
	[System.NonSerialized]
	public Vector3 targetPositionForDriveOnPath;
	[System.NonSerialized]
	public float currentForwardSpeed;

	[System.NonSerialized]
	public float turnAmountDebug;
	[System.NonSerialized]
	public string textToShowAIStateFromAIBikeController = string.Empty;

	private AIDrivingSpeedCalculator speedCalculator;
	private readonly List<AIBikeController> bikesMagnetingUs = new List<AIBikeController>();
	private int laneIndex;
	private int extendedLaneIndex;
	private bool driveInExtendedLane;
	private float spacingNextToTarget;
	private float nextLaneChangeTime;
	private int floatZonesWeAreIn;
	private bool defaultNeverMagnet;
	private int defaultNumberOfRoadNodesToStayNearTarget;

	#endregion

	#region Properties

	public Actor RRActor { get; private set; }
	public Bike bikeScript { get; private set; }
	/// <summary>
	/// The input the AI writes; the bike and combat scripts read it back through the ActorController.
	/// </summary>
	public GameplayInputAction InputWriter { get { return RRActor.RRActorController.inputAction; } }

	public Participant targetParticipantWeAreMagneting { get; private set; }
	public Transform targetBikeTransformWeAreMagneting { get; private set; }
	public bool isMagnetingATarget { get { return targetParticipantWeAreMagneting != null; } }
	public bool WeAreTheTargetOfAMagnet { get { return bikesMagnetingUs.Count > 0; } }

	public bool IsMeleeWeaponSelected
	{
		get
		{
			if (RRActor == null || RRActor.UnchangingElements == null || RRActor.UnchangingElements.myWeaponSelectScript == null) { return false; }
			return RRActor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected is MeleeWeaponBase;
		}
	}
	public bool IsDroppableExplosiveWeaponSelected { get; set; }
	public bool IsAIInFloatingZone { get { return floatZonesWeAreIn > 0; } }
	public bool IsAIInKickingZone { get; private set; }

	#endregion

	#region Initialization

	private void Awake()
	{
		// Stays disabled until ActuateBikeAI.
		enabled &= IsBikeAIActuated;
	}

	public bool IsBikeAIInitialized { get; private set; }

	public bool InitializeBikeAI(Actor actor)
	{
		if (IsBikeAIInitialized) { return true; }

		RRActor = actor;
		bikeScript = actor.RRBike;
		if (meleeRangeDetectionScript == null && actor.UnchangingElements.myMeleeCombatScript != null)
		{
			meleeRangeDetectionScript = actor.UnchangingElements.myMeleeCombatScript.meleeRangeDetectionScript;
		}
		if (pipeBombDetectorScript != null) { pipeBombDetectorScript.actor = actor; }

		ActorAISettings settings = actor.actorAISettings;
		if (settings != null)
		{
			aiMode = settings.debugAIMode;
			percentChanceToKick = settings.percentChanceToKick;
			percentChanceZoneKick = settings.percentChanceZoneKick;
			percentChanceToDeflectAttack = settings.chanceToDeflectAttackPerHitPercent.Length > 0 ? settings.chanceToDeflectAttackPerHitPercent[0] : 0f;
			stayNearThisTarget = settings.StayNearThisTarget;
			numberOfRoadNodesToStayNearTarget = settings.NumberOfRoadNodeToStayNearTarget;
		}

		if (!actor.IsPlayer)
		{
			// The AI writes its own input.
			actor.RRActorController.SetInputSource(InputSource.Writeable);
		}

		IsBikeAIInitialized = true;
		return true;
	}

	public bool TeardownBikeAI()
	{
		if (!IsBikeAIInitialized) { return true; }

		if (IsBikeAIActuated) { DeactuateBikeAI(); }
		if (IsBikeAIInitializedForGameplay) { TeardownBikeAIForGameplay(); }
		RRActor = null;
		bikeScript = null;

		IsBikeAIInitialized = false;
		return true;
	}

	public bool IsBikeAIInitializedForGameplay { get; private set; }

	/// <summary>
	/// Takes the scene's main road; the actor's road position must exist by now.
	/// </summary>
	public bool InitialzeBikeAIForGameplay()
	{
		if (IsBikeAIInitializedForGameplay) { return true; }
		if (!IsBikeAIInitialized)
		{
			Debuger.LogError(string.Format("Init-AIBikeController '{0}' must be initialized before gameplay.", name));
			return false;
		}

		SceneManager sceneManager = Manager<SceneManager>.Instance;
		roadData = sceneManager != null ? sceneManager.mainRoad : null;
		if (roadData == null)
		{
			Debuger.LogWarning(string.Format("Init-AIBikeController '{0}' found no main road; it will not follow the road.", name));
		}
		else
		{
			maxDriveableRoadRadius = roadData.baseRoadWidth * driveableShareOfRoadWidth;
		}

		// These are what ChangeToMeleeCombat goes back to.
		defaultNeverMagnet = NeverMagnet;
		defaultNumberOfRoadNodesToStayNearTarget = numberOfRoadNodesToStayNearTarget;

		if (!RRActor.IsPlayer) { RandomizeLaneIndex(); }
		DetermineRoadNodesInFrontAndBehindActor(SearchRadius.All);

		IsBikeAIInitializedForGameplay = true;
		return true;
	}

	public bool TeardownBikeAIForGameplay()
	{
		if (!IsBikeAIInitializedForGameplay) { return true; }

		BreakAllMagnetLinks();
		roadData = null;

		IsBikeAIInitializedForGameplay = false;
		return true;
	}

	#endregion

	#region Actuation

	public bool IsBikeAIActuated { get; private set; }

	public bool ActuateBikeAI()
	{
		if (IsBikeAIActuated) { return true; }
		if (!IsBikeAIInitialized)
		{
			Debuger.LogError(string.Format("Init-AIBikeController '{0}' cannot actuate before it is initialized.", name));
			return false;
		}

		if (!RRActor.IsPlayer)
		{
			// The speed calculator judges rubberbanding by the mission; outside one the AI just
			// drives at full throttle.
			if (GameMode.Current != null && GameMode.Current.CurrentMission != null && GameMode.Current.Player != null)
			{
				speedCalculator = new AIDrivingSpeedCalculator(RRActor, missionParticipantSpeedAdjustmentModifier, this);
			}
			if (meleeRangeDetectionScript != null) { meleeRangeDetectionScript.Actuate(); }
			ScheduleNextLaneChange();
			activeDrivingAlgorithm = CurrentAIDrivingAlgorithm.DriveOnPath;
			lastActiveDrivingAlgorithm = CurrentAIDrivingAlgorithm.None;
		}

		enabled = true;
		IsBikeAIActuated = true;
		return true;
	}

	public bool DeactuateBikeAI()
	{
		if (!IsBikeAIActuated) { return true; }

		StopAllCoroutines();
		BreakAllMagnetLinks();
		if (speedCalculator != null)
		{
			speedCalculator.Deactuate();
			speedCalculator = null;
		}
		if (!RRActor.IsPlayer)
		{
			if (meleeRangeDetectionScript != null) { meleeRangeDetectionScript.Deactuate(); }
			GameplayInputAction writer = InputWriter;
			writer.Gas = 0f;
			writer.Vertical = 0f;
			writer.Brake = 0f;
			writer.Reverse = 0f;
		}
		activeDrivingAlgorithm = CurrentAIDrivingAlgorithm.None;
		IsAIInKickingZone = false;

		enabled = false;
		IsBikeAIActuated = false;
		return true;
	}

	#endregion

	#region Update

	private void Update()
	{
		if (RRActor == null) { return; }

		DetermineRoadNodesInFrontAndBehindActor(SearchRadius.Nearby);
		currentForwardSpeed = bikeScript.ForwardSpeed;

		if (RRActor.IsPlayer) { return; }

		if (bikeScript.IsKnockedOffBike || RRActor.RRHealthTracker == null || !RRActor.RRHealthTracker.isAlive)
		{
			BreakAllMagnetLinks();
			InputWriter.Gas = 0f;
			InputWriter.Vertical = 0f;
			return;
		}

		UpdateMagnetTarget();
		UpdateKickingZone();
		ChooseDrivingAlgorithm();
		UpdateLane();
		UpdateTargetPositionForDriveOnPath();
		UpdateGasPedal();
	}

	/// <summary>
	/// Locates the actor along the road and stores the nodes behind and in front of it. Nearby only
	/// searches around the last known nodes; All searches the whole road (after being placed somewhere
	/// new).
	/// </summary>
	public void DetermineRoadNodesInFrontAndBehindActor(SearchRadius searchRadius)
	{
		if (RRActor == null || RRActor.RRRoadPosition == null || roadData == null) { return; }
		RoadNode[] nodes = roadData.nodes;
		if (nodes == null || nodes.Length < 2) { return; }

		int minSearchIndex = 0;
		int maxSearchIndex = nodes.Length - 1;
		if (searchRadius == SearchRadius.Nearby)
		{
			minSearchIndex = Mathf.Clamp(RRActor.RRRoadPosition.PrevNodeIndex - NearbyRoadNodeSearchRange, 0, nodes.Length - 1);
			maxSearchIndex = Mathf.Clamp(RRActor.RRRoadPosition.NextNodeIndex + NearbyRoadNodeSearchRange, 0, nodes.Length - 1);
		}

		Vector3 position = bikeScript.bikePosition;
		int closestNodeIndex = RRUtility.FindClosestRoadNode(position, nodes, minSearchIndex, maxSearchIndex);
		RRActor.RRRoadPosition.UpdatePosition(position, bikeScript.bikeTransformForward, closestNodeIndex, true, this);

		// The road position only writes these for AI riders; summoners read them for the player too.
		roadNodeBehindBikeIndexRouteRiderWillTake = RRActor.RRRoadPosition.PrevNodeIndex;
		roadNodeBehindBikeRouteRiderWillTake = RRActor.RRRoadPosition.PrevNodePosition;
		roadNodeInFrontOfBikeIndexRouteRiderWillTake = RRActor.RRRoadPosition.NextNodeIndex;
		roadNodeInFrontOfBikeRouteRiderWillTake = RRActor.RRRoadPosition.NextNodePosition;

		float signedOffset = SignedOffsetFromRoadCenter(position, RRActor.RRRoadPosition.PrevNodeIndex);
		distanceFromCenterOfRoad = Mathf.Abs(signedOffset);
		toRightOfRoad = signedOffset > 0f;
	}

	#endregion

	#region Magneting

	/// <summary>
	/// A melee AI magnets onto the nearest hostile rider within range (as long as that rider doesn't
	/// already have too many bikes on him) and lets go once he is dead, off his bike or too far.
	/// </summary>
	private void UpdateMagnetTarget()
	{
		bool mayMagnet = !NeverMagnet && aiMode == AIType.Standard && IsMeleeWeaponSelected;

		if (isMagnetingATarget)
		{
			Actor target = targetParticipantWeAreMagneting as Actor;
			bool keep = mayMagnet && target != null && IsValidTarget(target) &&
				(target.VehicleTransform.position - bikeScript.bikePosition).sqrMagnitude <= magnetReleaseDistance * magnetReleaseDistance;
			if (!keep) { BreakMagnet(); }
			return;
		}
		if (!mayMagnet) { return; }

		Actor closestTarget = null;
		float closestSqrDistance = magnetingDistance * magnetingDistance;
		for (int i = 0; i < Actor.AllActuated.Count; i++)
		{
			Actor candidate = Actor.AllActuated[i];
			if (!IsValidTarget(candidate)) { continue; }
			if (candidate.RRAIBikeController != null && candidate.RRAIBikeController.bikesMagnetingUs.Count >= MaxBikesMagnetingOneTarget) { continue; }

			float sqrDistance = (candidate.VehicleTransform.position - bikeScript.bikePosition).sqrMagnitude;
			if (sqrDistance <= closestSqrDistance)
			{
				closestSqrDistance = sqrDistance;
				closestTarget = candidate;
			}
		}

		if (closestTarget != null) { MagnetOnto(closestTarget); }
	}

	private bool IsValidTarget(Actor candidate)
	{
		if (candidate == null || candidate == RRActor || !candidate.IsParticipantActuated) { return false; }
		if (candidate.RRHealthTracker == null || !candidate.RRHealthTracker.isAlive || candidate.RRBike.IsKnockedOffBike) { return false; }
		return AreHostile(RRActor.allegiance, candidate.allegiance);
	}

	/// <summary>
	/// Riders on different teams fight, except that the player's two teams are one side and nobody
	/// fights DoNotAttackThisTeam.
	/// </summary>
	private static bool AreHostile(Participant.Allegiance ours, Participant.Allegiance theirs)
	{
		if (ours == Participant.Allegiance.DoNotAttackThisTeam || theirs == Participant.Allegiance.DoNotAttackThisTeam) { return false; }
		bool oursIsPlayerTeam = ours == Participant.Allegiance.PlayerTeamPrimary || ours == Participant.Allegiance.PlayerTeamSecondary;
		bool theirsIsPlayerTeam = theirs == Participant.Allegiance.PlayerTeamPrimary || theirs == Participant.Allegiance.PlayerTeamSecondary;
		if (oursIsPlayerTeam && theirsIsPlayerTeam) { return false; }
		return ours != theirs;
	}

	private void MagnetOnto(Actor target)
	{
		targetParticipantWeAreMagneting = target;
		targetBikeTransformWeAreMagneting = target.RRBike.transform;
		if (target.RRAIBikeController != null) { target.RRAIBikeController.bikesMagnetingUs.Add(this); }
		spacingNextToTarget = Random.Range(minimumSpacingNextToTarget, maximumSpacingNextToTarget);
	}

	private void BreakMagnet()
	{
		Actor target = targetParticipantWeAreMagneting as Actor;
		if (target != null && target.RRAIBikeController != null) { target.RRAIBikeController.bikesMagnetingUs.Remove(this); }
		targetParticipantWeAreMagneting = null;
		targetBikeTransformWeAreMagneting = null;
		driveInExtendedLane = false;
		IsAIInKickingZone = false;
	}

	/// <summary>
	/// Lets go of our target and makes every bike magneting onto us let go of us.
	/// </summary>
	public void BreakAllMagnetLinks()
	{
		BreakMagnet();
		for (int i = bikesMagnetingUs.Count - 1; i >= 0; i--)
		{
			if (i < bikesMagnetingUs.Count) { bikesMagnetingUs[i].BreakMagnet(); }
		}
		bikesMagnetingUs.Clear();
	}

	private void UpdateKickingZone()
	{
		if (!isMagnetingATarget || targetBikeTransformWeAreMagneting == null)
		{
			IsAIInKickingZone = false;
			return;
		}
		Vector3 local = bikeScript.transform.InverseTransformPoint(targetBikeTransformWeAreMagneting.position);
		IsAIInKickingZone = Mathf.Abs(local.x) <= kickingZoneSideDistance && Mathf.Abs(local.z) <= kickingZoneLengthDistance;
	}

	#endregion

	#region Combat Modes

	/// <summary>
	/// A ranged AI keeps its distance: it stops magneting and stays the given number of road nodes
	/// from its target.
	/// </summary>
	public void ChangeToRangedCombat(int numberOfRoadNodesToStayAway)
	{
		NeverMagnet = true;
		BreakAllMagnetLinks();
		numberOfRoadNodesToStayNearTarget = numberOfRoadNodesToStayAway;
		if (speedCalculator != null) { speedCalculator.SetRubberbandingMode(numberOfRoadNodesToStayAway); }
	}

	/// <summary>
	/// Back to the rider's usual melee behaviour: magneting as set up, at the usual distance.
	/// </summary>
	public void ChangeToMeleeCombat()
	{
		NeverMagnet = defaultNeverMagnet;
		numberOfRoadNodesToStayNearTarget = defaultNumberOfRoadNodesToStayNearTarget;
		if (speedCalculator != null) { speedCalculator.SetRubberbandingMode(numberOfRoadNodesToStayNearTarget); }
	}

	/// <summary>
	/// A disarmed AI backs off from its targets for a while before it magnets again.
	/// </summary>
	public IEnumerator WeWereJustDisarmed()
	{
		BreakAllMagnetLinks();
		bool neverMagnetBeforeDisarm = NeverMagnet;
		NeverMagnet = true;
		yield return new WaitForSeconds(disarmedRegroupTime);
		NeverMagnet = neverMagnetBeforeDisarm;
	}

	#endregion

	#region Driving

	/// <summary>
	/// Something in our path comes first, then a magnet target, otherwise the road.
	/// </summary>
	private void ChooseDrivingAlgorithm()
	{
		CurrentAIDrivingAlgorithm newAlgorithm;
		float obstacleSide;
		if (IsObstacleInOurPath(out obstacleSide))
		{
			newAlgorithm = CurrentAIDrivingAlgorithm.AvoidingObstacles;
			if (bikeScriptAI != null)
			{
				// Swerve away from the side the obstacle is on.
				float swerve = obstacleSide >= 0f ? -1f : 1f;
				bikeScriptAI.turningFactorOneToNegativeOne = swerve;
				bikeScriptAI.strafingFactorOneToNegativeOne = swerve;
			}
		}
		else if (isMagnetingATarget)
		{
			newAlgorithm = CurrentAIDrivingAlgorithm.Combat;
		}
		else
		{
			newAlgorithm = CurrentAIDrivingAlgorithm.DriveOnPath;
		}

		if (newAlgorithm != activeDrivingAlgorithm)
		{
			lastActiveDrivingAlgorithm = activeDrivingAlgorithm;
			activeDrivingAlgorithm = newAlgorithm;
		}
	}

	/// <summary>
	/// Other riders and the advanced cars directly ahead of us, slower than us, are in our path.
	/// The magnet target never is.
	/// </summary>
	private bool IsObstacleInOurPath(out float obstacleSide)
	{
		obstacleSide = 0f;
		Transform ourTransform = bikeScript.transform;
		for (int i = 0; i < Actor.AllActuated.Count; i++)
		{
			Actor other = Actor.AllActuated[i];
			if (other == RRActor || other == targetParticipantWeAreMagneting || other.RRBike == null) { continue; }
			if (IsInOurPath(ourTransform, other.RRBike.bikePosition, other.RRBike.ForwardSpeed, out obstacleSide)) { return true; }
		}
		for (int i = 0; i < RRAdvancedCar.AllActive.Count; i++)
		{
			RRAdvancedCar car = RRAdvancedCar.AllActive[i];
			if (car == null || car == targetParticipantWeAreMagneting || car.thisCar == null) { continue; }
			if (IsInOurPath(ourTransform, car.VehicleTransform.position, car.thisCar.ForwardSpeed, out obstacleSide)) { return true; }
		}
		return false;
	}

	private bool IsInOurPath(Transform ourTransform, Vector3 otherPosition, float otherForwardSpeed, out float side)
	{
		Vector3 local = ourTransform.InverseTransformPoint(otherPosition);
		side = local.x;
		return local.z > 0f && local.z < obstacleAvoidDistance && Mathf.Abs(local.x) < obstacleAvoidHalfWidth && otherForwardSpeed < currentForwardSpeed;
	}

	/// <summary>
	/// On the road the AI changes lanes from time to time; while magneting, the lanes come from the
	/// target (BikeScriptAI sets them) and the spacing beside it is chosen anew every interval.
	/// </summary>
	private void UpdateLane()
	{
		if (activeDrivingAlgorithm == CurrentAIDrivingAlgorithm.Combat)
		{
			timeIntervalForChoosingSpacingNextToPlayer += Time.deltaTime;
			if (timeIntervalForChoosingSpacingNextToPlayer > spacingInterval)
			{
				timeIntervalForChoosingSpacingNextToPlayer = 0f;
				spacingNextToTarget = Random.Range(minimumSpacingNextToTarget, maximumSpacingNextToTarget);
			}
			return;
		}

		driveInExtendedLane = false;
		if (activeDrivingAlgorithm == CurrentAIDrivingAlgorithm.DriveOnPath && Time.time >= nextLaneChangeTime)
		{
			RandomizeLaneIndex();
			ScheduleNextLaneChange();
		}
	}

	private void ScheduleNextLaneChange()
	{
		float minimum = 3f;
		float maximum = 8f;
		if (Manager<Overseer>.Instance != null && Manager<Overseer>.Instance.AIData != null)
		{
			minimum = Manager<Overseer>.Instance.AIData.MinimumTimeBetweenLaneSwitches;
			maximum = Mathf.Max(minimum, Manager<Overseer>.Instance.AIData.MaximumTimeBetweenLaneSwitches);
		}
		nextLaneChangeTime = Time.time + Random.Range(minimum, maximum);
	}

	/// <summary>
	/// Picks one of the road's traffic lanes at random (the centre when the road has no lanes).
	/// </summary>
	public void RandomizeLaneIndex()
	{
		int numberOfLanes = roadData != null ? roadData.NumberOfLanes : 0;
		laneIndex = numberOfLanes > 0 ? Random.Range(1, numberOfLanes + 1) : 0;
		driveInExtendedLane = false;
		if (bikeScriptAI != null) { bikeScriptAI.timeSinceLaneChange = 0f; }
	}

	public void SetLaneIndex(int newLaneIndex)
	{
		int numberOfLanes = roadData != null ? roadData.NumberOfLanes : 0;
		laneIndex = Mathf.Clamp(newLaneIndex, 0, numberOfLanes);
	}

	/// <summary>
	/// An extended (combat) lane, from the finer set of lanes the road gives for riding beside
	/// someone. Used while in combat.
	/// </summary>
	public void SetExtendedLaneIndex(int newExtendedLaneIndex)
	{
		extendedLaneIndex = Mathf.Max(0, newExtendedLaneIndex);
		driveInExtendedLane = true;
	}

	/// <summary>
	/// The main road lane we are closest to.
	/// </summary>
	public int GetLaneIndexAssumingWeAreOnMainRoad()
	{
		if (roadData == null || RRActor == null || RRActor.RRRoadPosition == null) { return 0; }

		float signedOffset = SignedOffsetFromRoadCenter(bikeScript.bikePosition, RRActor.RRRoadPosition.PrevNodeIndex);
		int closestLane = 0;
		float closestDifference = float.MaxValue;
		for (int lane = 0; lane <= roadData.NumberOfLanes; lane++)
		{
			float difference = Mathf.Abs(roadData.GetLaneOffsetSigned(lane, this) - signedOffset);
			if (difference < closestDifference)
			{
				closestDifference = difference;
				closestLane = lane;
			}
		}
		return closestLane;
	}

	/// <summary>
	/// The extended lane right beside us, on the side the other bike is coming from, at the spacing
	/// that bike's AI has chosen.
	/// </summary>
	public int GetLaneIndexNextToUsAssumingWeAreOnMainRoad(Bike bikeComingNextToUs)
	{
		if (roadData == null || RRActor == null || RRActor.RRRoadPosition == null || bikeComingNextToUs == null) { return 0; }

		int nodeIndex = RRActor.RRRoadPosition.PrevNodeIndex;
		float ourOffset = SignedOffsetFromRoadCenter(bikeScript.bikePosition, nodeIndex);
		float theirOffset = SignedOffsetFromRoadCenter(bikeComingNextToUs.bikePosition, nodeIndex);
		AIBikeController theirAI = bikeComingNextToUs.RRAIBikeController;
		float spacing = theirAI != null && theirAI.spacingNextToTarget > 0f ? theirAI.spacingNextToTarget : minimumSpacingNextToTarget;
		float desiredOffset = ourOffset + (theirOffset >= ourOffset ? spacing : -spacing);

		SceneManager sceneManager = Manager<SceneManager>.Instance;
		RoadData mainRoad = sceneManager != null ? sceneManager.mainRoad : roadData;
		int numberOfExtendedLanes = 4 * (mainRoad.leftLaneOffsets.Length + mainRoad.rightLaneOffsets.Length);
		Vector3 nodePosition = roadData.nodes[nodeIndex].position;
		Vector3 across = RoadAcross(nodeIndex);

		int closestLane = 0;
		float closestDifference = float.MaxValue;
		for (int lane = 0; lane <= numberOfExtendedLanes; lane++)
		{
			float laneOffset = Vector3.Dot(roadData.GetWorldPosition(nodeIndex, lane, null, true) - nodePosition, across);
			float difference = Mathf.Abs(laneOffset - desiredOffset);
			if (difference < closestDifference)
			{
				closestDifference = difference;
				closestLane = lane;
			}
		}
		return closestLane;
	}

	/// <summary>
	/// The point a few road nodes ahead in our lane that BikeScriptAI steers toward.
	/// </summary>
	private void UpdateTargetPositionForDriveOnPath()
	{
		if (roadData == null || roadData.nodes.Length == 0) { return; }

		int nodeIndex = Mathf.Clamp(roadNodeInFrontOfBikeIndexRouteRiderWillTake + roadNodesToLookAhead, 0, roadData.nodes.Length - 1);
		bool extended = driveInExtendedLane && activeDrivingAlgorithm == CurrentAIDrivingAlgorithm.Combat;
		targetPositionForDriveOnPath = roadData.GetWorldPosition(nodeIndex, extended ? extendedLaneIndex : laneIndex, null, extended);
		distanceFromCenterOfRoadRouteRiderWillTake = Mathf.Abs(Vector3.Dot(targetPositionForDriveOnPath - roadData.nodes[nodeIndex].position, RoadAcross(nodeIndex)));
	}

	/// <summary>
	/// Writes the gas (or brake, or reverse when stuck) that the speed calculator asks for.
	/// </summary>
	private void UpdateGasPedal()
	{
		GameplayInputAction writer = InputWriter;
		writer.Brake = 0f;
		writer.Reverse = 0f;

		if (speedCalculator == null)
		{
			writer.Gas = 1f;
			writer.Vertical = 1f;
			return;
		}

		float reverseGas = speedCalculator.GetReverseGasPedalIfStuck();
		if (bikeScriptAI != null) { bikeScriptAI.allowReverse = reverseGas < 0f; }
		if (reverseGas < 0f)
		{
			writer.Gas = 0f;
			writer.Reverse = -reverseGas;
			writer.Vertical = reverseGas;
			return;
		}

		// The calculator may pull the brake itself when far over the speed it wants.
		float gasPedal = speedCalculator.CalculateGasPedal(true, currentForwardSpeed);
		if (gasPedal >= 0f)
		{
			writer.Gas = gasPedal;
		}
		else
		{
			writer.Gas = 0f;
			writer.Brake = Mathf.Max(writer.Brake, Mathf.Clamp01(-gasPedal));
		}
		writer.Vertical = writer.Gas - writer.Brake;
	}

	/// <summary>
	/// How far the point is from the road's centre line at the node, positive toward the road's
	/// right lanes.
	/// </summary>
	private float SignedOffsetFromRoadCenter(Vector3 point, int nodeIndex)
	{
		RoadNode[] nodes = roadData.nodes;
		nodeIndex = Mathf.Clamp(nodeIndex, 0, nodes.Length - 1);
		Vector3 nextNodePosition = nodes[Mathf.Min(nodeIndex + 1, nodes.Length - 1)].position;
		Vector3 directionToCenter;
		float distance = Mathfx.getDistanceFromRoadCenter(nodes[nodeIndex].position, nextNodePosition, point, out directionToCenter);
		// The direction points from us to the centre, so we are on the side opposite to it.
		return Vector3.Dot(directionToCenter, RoadAcross(nodeIndex)) > 0f ? -distance : distance;
	}

	/// <summary>
	/// The unit vector across the road at the node, pointing toward its right lanes (as the road
	/// data lays its lanes out).
	/// </summary>
	private Vector3 RoadAcross(int nodeIndex)
	{
		RoadNode node = roadData.nodes[nodeIndex];
		return Vector3.Cross(node.normal, node.direction).normalized;
	}

	#endregion

	#region Float Zones

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag(floatZoneTag)) { floatZonesWeAreIn++; }
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag(floatZoneTag)) { floatZonesWeAreIn = Mathf.Max(0, floatZonesWeAreIn - 1); }
	}

	#endregion

	#region Debug

	public void SetSteeringAlgorithmDebugText(string steeringDebugText)
	{
		textToShowAIStateFromAIBikeController = string.Format("{0} | {1}\n{2}\nturn {3:0.00}", aiMode, activeDrivingAlgorithm, steeringDebugText, turnAmountDebug);
	}

	#endregion
}
