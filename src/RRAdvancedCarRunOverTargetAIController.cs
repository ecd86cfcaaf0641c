using DG.Tweening;
using UnityEngine;

public class RRAdvancedCarRunOverTargetAIController : RRCarAIController
{
	/// <summary>
	/// Static, so the warp cooldown is shared by every car using this controller; starting at
	/// float.MinValue lets the first warp happen at once.
	/// </summary>
	private static float momentOfMostRecentWarpBack = float.MinValue;
	private const float DistanceBehindPlayersToWarpBackInFront = 300f;
	private const float MinTimeBetweenWarpBacks = 6f;
	private const int RoadNodesAheadOfFarthestPlayerToWarpCar = 62;
	private const float SteeringAbilityMultiplier = 0.65f;
	private Transform targetToRunOverTransform;
	private Bike targetToRunOverBike;
	/// <summary>
	/// Copied from RRRunOverPlayerCar.maxSpeedPercentage during scene setup; it stays 0 if that
	/// component is missing.
	/// </summary>
	private float throttle;
	[Tooltip("This variable is set in the ActorAISetupScript on this actor.")]
	public Participant.Allegiance myAllegiance = Participant.Allegiance.AITeamOne;

	public Transform TargetToRunOverTransform
	{
		get
		{
			return this.targetToRunOverTransform;
		}
	}

	private void FixedUpdate()
	{
		if (this.AssociatedCar.suspendUpdates)
		{
			return;
		}
		this.RunOverPlayerCarBehavior();
	}

	protected override void AttemptRRInitializeCarAI(RRCar car)
	{
		base.AttemptRRInitializeCarAI(car);
		car.isAnAdvancedCar = true;
	}

	protected override void AttemptRRInitializeAICarForScene()
	{
		this.roadData = Manager<SceneManager>.Instance.mainRoad;
		this.AssociatedCar.isAnAdvancedCar = true;
		RRRunOverPlayerCar runOverPlayerCar = this.AssociatedCar.GetComponent<RRRunOverPlayerCar>();
		if (runOverPlayerCar)
		{
			this.throttle = this.AssociatedCar.GetComponent<RRRunOverPlayerCar>().maxSpeedPercentage;
		}
		else
		{
			Debug.LogError("!!!!RRAdvancedRunOverTarget AI controller given to a car that doesn't have the RRRunOverPlayerCar component!", this.AssociatedCar.gameObject);
		}
		this.targetToRunOverBike = GameMode.Current.Player.actor.RRBike;
		this.targetToRunOverTransform = this.targetToRunOverBike.AssociatedActor.VehicleTransform;
	}

	/// <summary>
	/// Overrides the base method with an empty body, so this controller does no road-node lookup
	/// here; steering comes from the target's position instead.
	/// </summary>
	public override void DetermineRoadNodesInFrontAndBehindCar(bool whatever = false)
	{
	}

	private void RunOverPlayerCarBehavior()
	{
		Vector3 carPositionRelativeToBike = this.targetToRunOverTransform.InverseTransformPoint(this.AssociatedCar.Transform.position);
		// A warp needs three things: the shared cooldown has elapsed, the car is more than 300
		// units from the bike (90000 is 300 squared), and the car is off camera.
		if (Time.time > RRAdvancedCarRunOverTargetAIController.momentOfMostRecentWarpBack + MinTimeBetweenWarpBacks && carPositionRelativeToBike.sqrMagnitude > 90000f && RRUtility.IsPointNotOnCamera_Simple(this.AssociatedCar.Transform.position))
		{
			RRAdvancedCarRunOverTargetAIController.momentOfMostRecentWarpBack = Time.time;
			this.WarpCarInFrontOfAllPlayers();
		}
		// If the rider has been knocked off, the car straightens out but keeps whatever throttle
		// it last had.
		if (this.targetToRunOverBike.IsKnockedOffBike)
		{
			this.AssociatedCar.steer = 0f;
			return;
		}
		// A negative z in the bike's local space means the car is behind the bike, so it stops
		// steering and cuts the throttle.
		if (carPositionRelativeToBike.z < 0f)
		{
			this.AssociatedCar.steer = 0f;
			this.AssociatedCar.throttle = 0f;
			return;
		}
		this.AssociatedCar.throttle = this.throttle;
		Vector3 targetPositionRelativeToCar = this.AssociatedCar.Transform.InverseTransformPoint(this.targetToRunOverTransform.position);
		// When the target is level with or behind the car's front, it turns at the full scaled
		// amount instead of following the lateral offset.
		if (targetPositionRelativeToCar.z < 1f)
		{
			this.AssociatedCar.steer = SteeringAbilityMultiplier;
		}
		else
		{
			// The lateral offset is clamped to [-1, 1], then scaled; x = 3 gives 0.65, and x =
			// -0.4 gives -0.26.
			this.AssociatedCar.steer = Mathf.Min(Mathf.Max(targetPositionRelativeToCar.x, -1f), 1f) * SteeringAbilityMultiplier;
		}
	}

	private void WarpCarInFrontOfAllPlayers()
	{
		int playerNextNodeIndex = 0;
		float playerSpeed = 0f;
		RRPlayer player = GameMode.Current.Player;
		playerNextNodeIndex = player.actor.RRRoadPosition.NextNodeIndex;
		playerSpeed = Mathf.Clamp(player.actor.RRBike.ForwardSpeed, 1f, 100f);
		Debug.Log(" advance car run over: here may be wrong");
		RoadNode[] nodes = Manager<SceneManager>.Instance.mainRoad.nodes;
		// Example: with next node 10 and speed 50, ceil(20 * 50 * 0.01) = 10, so the index is 10 +
		// 62 + 10 = 82. It is then clamped to [6, nodes.Length - 2].
		int index = Mathf.Clamp(playerNextNodeIndex + RoadNodesAheadOfFarthestPlayerToWarpCar + Mathf.CeilToInt((float)20 * playerSpeed * 0.01f), 6, nodes.Length - 2);
		Vector3 position = nodes[index].position;
		Vector3 directionToTarget = this.TargetToRunOverTransform.position - position;
		this.AssociatedCar.Transform.position = position;
		// The car is turned to face the bike, with the node's normal used as up.
		this.AssociatedCar.Transform.rotation = Quaternion.LookRotation(directionToTarget, nodes[index].normal);
	}
}
