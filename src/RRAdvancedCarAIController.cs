using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using BradaNo.Tools;
using SGF;

public class RRAdvancedCarAIController : RRCarAIController
{
	private const float minimumAllowedCarSpeed = 35f;

	public float maxDriveableRoadRadius;

	public AdjacentRRBikeDetector rightSideDetectionScript;
	public AdjacentRRBikeDetector leftSideDetectionScript;
	public bool isTankBoss, areWeHyperAggressive;

	[Tooltip("This bool shows if we engage our enemies")]
	public bool doesNotAttack;

	[Tooltip("This variable is set in the ActorAISetupScript on this actor.")]
	public Participant.Allegiance myAllegiance = Participant.Allegiance.AITeamOne;
    
    public float ControlUpdateFrequencyInSeconds;

    public Vector3 carVelocity;

    RRAdvancedCar DEBUGassociatedAdvancedCar;
    public bool toRightOfRoad;
    public bool DEBUG_ShowCollisions;

    public LayerMask ObstacleLayer;
    public float traceDistance = 90;

    public bool applyRubberbanding = true;

	Vector3 directionTo4thRoadNodeAhead;

	float carLength;

    public float MissionParticipantSpeedAdjustmentModifier = 0f;
	private float SpeedReductionAmount = 0f;

	protected float turnAmountDriveEnemyOffRoad;

    protected bool areWeDrivingAnEnemyOffTheRoad = false;

	bool stayOnTheRoadAlways = true;

	bool doesNotAvoidTraffic;

    RRAdvancedCar myAdvCarSetupScript;

    bool isThisVehicleALogTruck;

	AIDrivingSpeedCalculator aiDrivingSpeedCalculator;

	int targetLaneIndex = 0;
	float timeSinceLastAttack = 0f;
	float timeOfAttack = 0f;
	float timeSinceLastLaneSwitch = 0f;
	float timeBetweenLaneSwitches = 0f;

	float differenceOfHorizontalDirectionOfCarAndBiker;
	float distToCollider;
	ForwardRayCastResults forwardRayCastResults;
	float turnAmountDueToObstacles;
	float timeToCollide;
	Vector3 roadNormal;

	Vector3 leftVectorRelativeToBikeHeading;

	float carWidth;

    public RRAdvancedCarAIController() : base() { }

    void Update()
    {
        if(AssociatedCar.suspendUpdates)
        {
            areWeDrivingOnPath = false;
            return;
        }

        DetermineRoadNodesInFrontAndBehindCar(false);

		areWeDrivingOnPath = false;

		// All steer contributions are zeroed every frame so that values from a branch skipped this
		// frame never leak into the final steer.
		turnAmountDueToObstacles = 0f;
		turnAmountDriveOnPath = 0f;
		turnAmountDriveEnemyOffRoad = 0f;

		areWeDrivingAnEnemyOffTheRoad = false;

		actualDistanceFromRoadCenter = Mathfx.getDistanceFromRoadCenter(AssociatedCar.roadPosition.PrevNodePosition, AssociatedCar.roadPosition.NextNodePosition, currentPosition, out directionToRoadCenter);
		forwardSpeed = AssociatedCar.Transform.InverseTransformDirection(AssociatedCar.CarRigidbody.velocity).z;
		float reverseGas = aiDrivingSpeedCalculator.GetReverseGasPedalIfStuck(); //Also handles detecting a stuck car.

		AssociatedCar.throttle = reverseGas;
		if( reverseGas < 0f)
		{
			// When the car is stuck more than 20 nodes behind the player's previous node, it is
			// put back on the track and the stuck state is cleared instead of reversing; the car
			// still returns this frame without steering.
			if( GameMode.Current.Player.actor.RRRoadPosition.PrevNodeIndex - 20 > AssociatedCar.roadPosition.NextNodeIndex )
			{
				AssociatedCar.PutCarBackOnTrack(false);
				aiDrivingSpeedCalculator.ResetStuck();
			}
			else
			{
				AssociatedCar.throttle = reverseGas;
			}
			return;
		}

        AssociatedCar.throttle = 1f;	//Was left at 0 from the previous braking AI.

        AssociatedCar.applyNormalBrakeThisFixedUpdate = false;
        AssociatedCar.handbrake = false;

        float obstacleSteerStrength = 0f;
        if ( !doesNotAvoidTraffic )
        {
            AvoidObstacles(); //Avoid other participants in driving path.
            obstacleSteerStrength = Mathf.Abs( turnAmountDueToObstacles );
        }

        // Obstacle avoidance wins over path following and attacks once its steer magnitude passes
        // 0.05, so attacks are only checked when the way ahead is clear.
        if (obstacleSteerStrength > 0.05f) 
			AssociatedCar.steer = turnAmountDueToObstacles;
		else {
			CheckForAttack();
			DriveOnPath();

			if( areWeDrivingAnEnemyOffTheRoad )
			{
				AssociatedCar.steer = turnAmountDriveOnPath + turnAmountDriveEnemyOffRoad;
			}
			else 
			{
				AssociatedCar.steer = turnAmountDriveOnPath;	// We are driving along the road.
				areWeDrivingOnPath = true;
            }

		}
		
		if( !isTankBoss )
		{
			float targetMaxSpeed = GetMaxSpeedWhenTurning();

			// A positive reduction replaces the turn limit with the reduction amount itself; with
			// no turn limit (-1) it becomes 100 minus the reduction. For example, a reduction of
			// 30 on a straight gives 70. The result is never below 1.
			if (SpeedReductionAmount > 0f)
			{
				if (targetMaxSpeed > 0f)
				{
					targetMaxSpeed = SpeedReductionAmount;
				}
				else
				{
					targetMaxSpeed = 100f - SpeedReductionAmount;
				}
				if (targetMaxSpeed < 1f)
				{
					targetMaxSpeed = 1f;
				}
			}
			AssociatedCar.throttle = aiDrivingSpeedCalculator.CalculateGasPedal(applyRubberbanding, forwardSpeed, targetMaxSpeed);
		}
		else
		{
			AssociatedCar.throttle = aiDrivingSpeedCalculator.CalculateGasPedal(applyRubberbanding, forwardSpeed, 0f);
		}

		CheckForLaneSwitch();
    }

    protected override void AttemptRRInitializeCarAI(RRCar car) //Called the fixed update once we set it to RRUpdating state.
    {
		base.AttemptRRInitializeCarAI( car );

        amIDrivingInMyLane = false;

        turnAmountDriveTowardsABiker = 0f;

        forwardRayCastResults = new ForwardRayCastResults();

        car.isAnAdvancedCar = true;
		DEBUGassociatedAdvancedCar = car.GetComponent<RRAdvancedCar>();

		// Size is read from the collider's world bounds at initialization.
		carWidth = AssociatedCar.carOnBikeCollider.bounds.size.x;
		carLength = AssociatedCar.carOnBikeCollider.bounds.size.z;
	}

	protected override void AttemptRRInitializeAICarForScene() //Called when we successfully initialize the car after being at the ready when all advanced cars were turned on.
	{
        SetupCarPathing();

        // Cars aim to stay within two thirds of the road radius; for example, a radius of 12 gives
        // 8.
        maxDriveableRoadRadius = 2f / 3f * roadRadius;

		//We're just going to base our initial position on how close we are to the road center. Add some randomization when it's an Advanced Car type.

		if( actualDistanceFromRoadCenter <= roadData.baseRoadWidth )
		{
			targetLaneIndex = GetClosestLaneIndex();
		}
		else
		{
			int max = roadData.trafficLaneRangeOverride.max <= 0 ? roadData.NumberOfLanes : roadData.trafficLaneRangeOverride.max;
            int min = roadData.trafficLaneRangeOverride.min <= 0 ? 1 : roadData.trafficLaneRangeOverride.min;
            // Random.Range on ints excludes max, so this picks lanes from min to max - 1.
            targetLaneIndex = UnityEngine.Random.Range(min, max); //This is because the set path has us outside of the the road's traffic lanes.
		}
    }

	public void SetRRAdvancedCarScript(RRAdvancedCar advancedCar) //called from this objects advanced car script.
	{
		isTankBoss = advancedCar.isTankBoss;
		myAllegiance = advancedCar.allegiance;
		areWeHyperAggressive = false;
		doesNotAttack = advancedCar.doesNotAttack;
		doesNotAvoidTraffic = advancedCar.doesNotAvoidTraffic;
        applyRubberbanding = advancedCar.applyRubberbanding;
        myAdvCarSetupScript = advancedCar;
		
		isThisVehicleALogTruck = advancedCar.isALogTruck;

		aiDrivingSpeedCalculator = new AIDrivingSpeedCalculator(myAdvCarSetupScript, MissionParticipantSpeedAdjustmentModifier, null, isTankBoss, advancedCar.numberOfRoadNodesToStayInFrontOfTarget);
    }

    #region Minimal Driving Overrides

    public override void DetermineRoadNodesInFrontAndBehindCar(bool searchAllNodes)
    {
        base.DetermineRoadNodesInFrontAndBehindCar(searchAllNodes);

		Vector3 relativeUpVector = AssociatedCar.Transform.InverseTransformDirection(Vector3.up);
		// The car's up vector with its forward component removed, used as the road normal for the
		// casts and the left vector.
		roadNormal = AssociatedCar.Transform.TransformDirection(relativeUpVector.x, relativeUpVector.y, 0f).normalized;

		// Near the end of the road there are no nodes 3 past the next one, so the direction to the
		// next node is used instead.
		if( AssociatedCar.roadPosition.NextNodeIndex + 3 < roadData.nodes.Length )
		{
			directionTo4thRoadNodeAhead = ( roadData.nodes[AssociatedCar.roadPosition.NextNodeIndex + 3].position - AssociatedCar.roadPosition.PrevNodePosition ).normalized;
		}
		else
		{
			directionTo4thRoadNodeAhead = directionToNextRoadNode;
		}

        UpdateCarOnRoadLocation();
    }

    public void RecalculateRoadRadius(float newRadius)
    {
        roadRadius = newRadius;
        maxDriveableRoadRadius = 2f / 3f * roadRadius;
    }

    public bool IsSpeedReduced { get; set; }
    public void ReduceMaxSpeed(float amountToReduce)
    {
        // Reductions accumulate. A negative amount undoes an earlier one, and IsSpeedReduced turns
        // false only when the total is exactly 0.
        SpeedReductionAmount += amountToReduce;
        if(SpeedReductionAmount != 0)
        {
            IsSpeedReduced = true;
        }
        else
        {
            IsSpeedReduced = false;
        }
    }

    #endregion Minimal Driving Overrides

    #region Attack Logic
    void CheckForAttack()
	{
		if( !doesNotAttack )
		{
			// An attack may start only after timeBetweenAttacks has passed. It lasts at most
			// lengthOfAttack of time spent pushing, and the cooldown restarts when it ends or when
			// the target is lost mid-attack.
			if( timeSinceLastAttack > myAdvCarSetupScript.timeBetweenAttacks )
			{
				if( timeOfAttack < myAdvCarSetupScript.lengthOfAttack )
				{
					RunEnemiesOffTheRoad();
					
					if( areWeDrivingAnEnemyOffTheRoad )
					{
						timeOfAttack += Time.deltaTime;
					}
					else
					{
						if( timeOfAttack > 0f )
						{
							timeOfAttack = 0f;
							timeSinceLastAttack = 0f;
						}
					}
				}
				else
				{
					timeOfAttack = 0f;
					timeSinceLastAttack = 0f;
				}
			}
			else
			{
				timeSinceLastAttack += Time.deltaTime;
			}
		}
	}

	public int TargetLaneIndex
	{
		get {return targetLaneIndex;}
	}

	protected void RunEnemiesOffTheRoad()
    {
		float directionWeShouldRunThePlayerToFacilitateAttack = Manager<Overseer>.Instance.AIData.AdvancedCarAttackSteeringAmount;	//How aggressively the car should attempt to steer the player/opponents.

		// The left side is checked first and only the first hostile bike is used. Bikes on our own
		// team or marked DoNotAttackThisTeam are ignored.
		for( var i = 0; i < leftSideDetectionScript.listOfBikesInTriggerZone.Count; i++ )
		{
			Bike enemyBikeDetected = leftSideDetectionScript.listOfBikesInTriggerZone[i];
			if( enemyBikeDetected == null )	continue;

			Participant.Allegiance enemyBikeAllegiance = enemyBikeDetected.AssociatedActor.allegiance;

			if( enemyBikeAllegiance != myAllegiance && enemyBikeAllegiance != Participant.Allegiance.DoNotAttackThisTeam )
			{
				Vector3 directionOfEnemyBike = AssociatedCar.roadPosition.RoadDirection.normalized;
			
				if( transform.InverseTransformDirection( directionOfEnemyBike ).x < directionWeShouldRunThePlayerToFacilitateAttack )
				{
					// A bike on the left pushes the steer negative and one on the right pushes it
					// positive. This is added to the path steer in Update.
					turnAmountDriveEnemyOffRoad = -directionWeShouldRunThePlayerToFacilitateAttack;
				}
				areWeDrivingAnEnemyOffTheRoad = true;
				break;
			}
		}
		 
		if( !areWeDrivingAnEnemyOffTheRoad )
		{
			for( var i = 0; i < rightSideDetectionScript.listOfBikesInTriggerZone.Count; i++ )
			{
				Bike enemyBikeDetected = rightSideDetectionScript.listOfBikesInTriggerZone[i];
				if( enemyBikeDetected == null ) continue;

				Participant.Allegiance enemyBikeAllegiance = enemyBikeDetected.AssociatedActor.allegiance;

				if( enemyBikeAllegiance != myAllegiance && enemyBikeAllegiance != Participant.Allegiance.DoNotAttackThisTeam)
				{
					Vector3 directionOfEnemyBike = AssociatedCar.roadPosition.RoadDirection.normalized;
			
					if( transform.InverseTransformDirection( directionOfEnemyBike ).x > -directionWeShouldRunThePlayerToFacilitateAttack )
					{
						turnAmountDriveEnemyOffRoad = directionWeShouldRunThePlayerToFacilitateAttack;
					}
					areWeDrivingAnEnemyOffTheRoad = true;
					break;
				}
			}
		}

		if( areWeDrivingAnEnemyOffTheRoad )
		{
			Debuger.Log("todo: car attack audio");
		}
	}

	#endregion Attack Logic


	#region Driving On Road Path

	protected override bool DriveOnPath()
	{
        CalculateCurrentLookAheadIndexUsingRoadMarkers();
        Vector3 targetPosition = DetermineTargetPosition( currentLookAheadIndex );
		turnAmountDriveOnPath = DetermineSteerAmount( targetPosition );

		DEBUG_pathfindingTargetPosition = targetPosition;

		return true;
	}

	Vector3 DetermineTargetPosition( int lookAheadIndex ) //This variable can be constantly updated.
	{
		RoadNode[] nodes = roadData.nodes;
		lookAheadIndex = (lookAheadIndex < nodes.Length ) ? lookAheadIndex : nodes.Length - 1;

		RoadData mainRoad = Manager<SceneManager>.Instance.mainRoad;

		Vector3 targetPositionUsed;

		if( nodes.Length > lookAheadIndex ) 
		{
			targetPositionUsed = mainRoad.GetWorldPosition( lookAheadIndex, targetLaneIndex ); //Setup our target based on where we are now and where we should be going on our road path.
		}
		else
		{
			targetPositionUsed = mainRoad.GetWorldPosition(mainRoad.nodes.Last().index, targetLaneIndex);
		}

        //Clamping the car's positioning to be on their left side of the road.
        if (targetLaneIndex == 0)
        {
            // In lane 0 the target is offset by our own distance from the centre, capped at the
            // drivable radius.
            float distFromLeftSide = Mathf.Clamp(actualDistanceFromRoadCenter, 0, maxDriveableRoadRadius);
            if (toRightOfRoad)
            {
                targetPositionUsed += -directionToRoadCenter * distFromLeftSide;
            }
            else
            {
                targetPositionUsed -= directionToRoadCenter * distFromLeftSide;
            }
        }
			
		return targetPositionUsed;
	}

	float DetermineSteerAmount(Vector3 targetPosition)
	{
		Vector3 carWheelDirection = AssociatedCar.Transform.InverseTransformDirection( targetPosition - currentPosition ).normalized; //Need to make sure velocity is always in relative to the car

		targetPositionForDriveOnPath = targetPosition;
		
		float adjustedX = carWheelDirection.x;// turnAmt is between -1 and 1

		// At low speed the steering is damped. Below 10 it is clamped to ±0.1. From 10 to 30
		// larger turns are scaled by speed / 30, so at 15 a value of 0.6 becomes 0.3.
		if( forwardSpeed < 30f )
		{
			if( forwardSpeed < 10f )
			{
				adjustedX = Mathf.Clamp( adjustedX, -0.1f, 0.1f );
			}
			else if( Mathf.Abs(adjustedX) > 0.1f )
			{
				adjustedX = ( forwardSpeed / 30f ) * adjustedX; 
			}
		}

		return adjustedX * myAdvCarSetupScript.additionalSteeringMultiplier;
	}
	#endregion Driving On Road Path



	#region Lane Visibility Logic
	private void CheckForLaneSwitch()
	{
		if( !myAdvCarSetupScript.stayInLane )
		{
			if( timeBetweenLaneSwitches == 0f )
			{
				timeBetweenLaneSwitches = UnityEngine.Random.Range( Manager<Overseer>.Instance.AIData.MinimumTimeBetweenLaneSwitches, Manager<Overseer>.Instance.AIData.MaximumTimeBetweenLaneSwitches );
			}
			
			timeSinceLastLaneSwitch += Time.deltaTime;

			if( timeSinceLastLaneSwitch > timeBetweenLaneSwitches )
			{
				FindNewLane();
				timeSinceLastLaneSwitch = 0f;
				timeBetweenLaneSwitches = UnityEngine.Random.Range( Manager<Overseer>.Instance.AIData.MinimumTimeBetweenLaneSwitches, Manager<Overseer>.Instance.AIData.MaximumTimeBetweenLaneSwitches );
			}
		}
	}

	public void FindNewLane()
	{
		if( isTankBoss )
		{
			//Want the tank boss to stay in the middle 2 lanes.
			targetLaneIndex = UnityEngine.Random.Range( 2, 4);	//Needed to overwrite this with specific lanes. Don't want the boss to ever stay in the turned-off lane.
		}
		else
		{
			RoadData roadData = Manager<SceneManager>.Instance.mainRoad;

			// NumberOfLanes + 1 is used because the int Random.Range excludes max, so lanes 1 to
			// NumberOfLanes can be picked.
			int max = roadData.trafficLaneRangeOverride.max <= 0 ? roadData.NumberOfLanes + 1 : roadData.trafficLaneRangeOverride.max;
            int min = roadData.trafficLaneRangeOverride.min <= 0 ? 1 : roadData.trafficLaneRangeOverride.min;

            // Target lanes of other living advanced cars, excluding this one, are avoided so that
            // cars spread across lanes.
            List<int> laneIndicesPossessedByTroublesomeParticipants = new List<int>();
			foreach( Participant participant in GameMode.Current.CurrentMission.AllParticipants )
			{
				RRAdvancedCar participantAdvCar = participant as RRAdvancedCar;

				if( participantAdvCar != null && participant.RRHealthTracker.isAlive && participantAdvCar != myAdvCarSetupScript )
				{
					RRAdvancedCarAIController participantAICar = participantAdvCar.thisCar.AIController as RRAdvancedCarAIController;
					if( participantAICar != null )
					{
						laneIndicesPossessedByTroublesomeParticipants.Add(participantAICar.TargetLaneIndex);
					}
				}
			}

			targetLaneIndex = UnityEngine.Random.Range( min, max);

			if( laneIndicesPossessedByTroublesomeParticipants.Contains(targetLaneIndex) )
			{
				//Time to forcefully switch the target lane index...
				int spanOfMaximumNumberOfTotalLanes = max - min + 1;	//Can only have cars in this number of total lanes
				int numberOfIterations = 0;
				while ( numberOfIterations < spanOfMaximumNumberOfTotalLanes && laneIndicesPossessedByTroublesomeParticipants.Contains(targetLaneIndex))
				{
					numberOfIterations++;
					targetLaneIndex++;
					if( targetLaneIndex >= max )
					{
						// Past the last allowed lane, the search wraps to min.
						targetLaneIndex = min; //Back to the beginning sealover. :)
					}
				}
			}
		}
	}

	int GetClosestLaneIndex()
	{
		RoadData roadData = Manager<SceneManager>.Instance.mainRoad;

        int lane = 1;
		float offsettedDist;
		// The lane spacing is taken from the two outermost right offsets, or twice the only offset
		// when there is just one.
		if ( roadData.rightLaneOffsets.Length > 1 ) offsettedDist = roadData.rightLaneOffsets[ roadData.rightLaneOffsets.Length -1 ] - roadData.rightLaneOffsets[ roadData.rightLaneOffsets.Length -2 ];
		else offsettedDist = roadData.rightLaneOffsets[ 0 ] * 2;

		if( toRightOfRoad )
		{
			for( int i = roadData.rightLaneOffsets.Length -1; i >= 0; i-- )
			{
				if( actualDistanceFromRoadCenter  > roadData.rightLaneOffsets[ i ] - offsettedDist )
				{
					// Right-side lanes are numbered after all left-side lanes, and the result is
					// 1-based.
					lane = roadData.leftLaneOffsets.Length + i;

					return lane + 1;
				}
			}
		}
		else
		{
			for( int i = roadData.leftLaneOffsets.Length -1; i >= 0; i-- )
			{
				if( actualDistanceFromRoadCenter  > roadData.leftLaneOffsets[ i ] - offsettedDist )
				{
					lane = 0 + ( roadData.leftLaneOffsets.Length - ( i + 1 ) );
					return lane + 1;
				}
			}
		}

        // Here min holds the upper bound and max the lower bound, so the clamp is from lower to
        // upper.
        int min = roadData.trafficLaneRangeOverride.max <= 0 ? roadData.NumberOfLanes : roadData.trafficLaneRangeOverride.max;
        int max = roadData.trafficLaneRangeOverride.min <= 0 ? 1 : roadData.trafficLaneRangeOverride.min;
        return Mathf.Clamp(lane, max, min); //else defaults to the rightmost lane. That's if our right lane offset is 0.
    }

	#endregion Lane Visibility Logic

	#region Forward Rays Collider Under Threat Logic
	void UpdateCarOnRoadLocation()
	{
		actualDistanceFromRoadCenter = Pathfinding.Mathfx.getDistanceFromRoadCenter(AssociatedCar.roadPosition.PrevNodePosition, AssociatedCar.roadPosition.NextNodePosition, currentPosition, out directionToRoadCenter);

		Vector3 leftVector = leftVectorRelativeToNextRoadNode;	//Lazy naming.
		
		Vector3 dirToCenterHorizontalized = new Vector3( leftVector.x, directionToRoadCenter.y, leftVector.z );


		// A positive dot product of the flattened left vector with the direction to the centre
		// means the centre is to our left, so we are right of it.
		toRightOfRoad = Vector3.Dot( dirToCenterHorizontalized, directionToRoadCenter ) > 0f;

	}

	void AvoidObstacles()
	{
		DetectObstacleCollisions();

		// Skips steering when the forward cast reports our own rigidbody.
		if( forwardRayCastResults.forwardHitInfo.hitInfo.rigidbody == AssociatedCar.CarRigidbody )
		{
			return; //Our car is detected.
		}

		differenceOfHorizontalDirectionOfCarAndBiker = 0f;
		if (forwardRayCastResults.forwardHitInfo.hit)
		{
			RRCar carHit = forwardRayCastResults.forwardHitInfo.hitInfo.transform.GetComponent<RRCar>();
			bool isHorizontalDifferenceComparisonCarToCar = false;
			
			carVelocity = AssociatedCar.CarRigidbody.velocity;
			
			if( carHit != null )
			{
                RRCarAIController carHitAIController = carHit.AIController;
                // A car holding its own lane is ignored unless we are within its lane band.
                if ( carHitAIController.amIDrivingInMyLane && !CheckIfWeAreCloseToTheLaneOfObstructingVehicle(carHitAIController) )  return;

				differenceOfHorizontalDirectionOfCarAndBiker = -transform.InverseTransformDirection( carHitAIController.AssociatedCar.CarRigidbody.velocity ).x;
				isHorizontalDifferenceComparisonCarToCar = true;
			}
			else
			{
				differenceOfHorizontalDirectionOfCarAndBiker = transform.InverseTransformDirection( carVelocity ).x;
			}

			//See which direction we should turn for finding the first clear way.
			distToCollider = 0f;

			distToCollider = forwardRayCastResults.forwardHitInfo.hitInfo.distance;
			
			int index = 8; //Between 0 and 8
			float turnStr = 0.2f; //The reason we're Doing this incrementing math for additional recursive foreward casts is to try and model an optimal turn in the event that we want to go to the right or left to clear the path and remain somewhat on target.
			bool foundAClearance = false;

			bool isOverrideHard = false;
			while ( !foundAClearance && index != -1 )
			{
				if( !forwardRayCastResults.leftHitInfoArray[index].hit ) 
				{
					// The 1.2 margin keeps a turn from being accepted when it would push the car
					// past the drivable radius while it is held on the road.
					if( !stayOnTheRoadAlways || toRightOfRoad || maxDriveableRoadRadius >= actualDistanceFromRoadCenter + 1.2f )
					{
						// 7.25 is a lateral speed threshold in local x. Above it, a plain left
						// nudge is not taken and only the hard-turn cases below apply.
						if( differenceOfHorizontalDirectionOfCarAndBiker < 7.25f )
						{
							// The base turn is tiny (-0.33 * 0.2 / 3 ≈ -0.022 on the first step);
							// it is scaled later by time to collide and then clamped.
							turnAmountDueToObstacles = -0.33f * turnStr * (1f/3f);
							foundAClearance = true;
						}
						else if( index > 0 ) 
						{
							
							// Both neighbouring right rays being blocked, or being pinned at the
							// right edge, means a plain nudge cannot clear, so a hard -0.9 turn is
							// forced and the scan stops.
							if( ( forwardRayCastResults.rightHitInfoArray[index - 1].hit && forwardRayCastResults.rightHitInfoArray[index].hit )
								 || ( stayOnTheRoadAlways && toRightOfRoad && maxDriveableRoadRadius < actualDistanceFromRoadCenter + 1.2f ) ) //Ok, we're most likely in a wall here... Turn hard right, which should generally get us on track for the rest of the turn.
							{
								turnAmountDueToObstacles = -0.9f;
								isOverrideHard = true;
								foundAClearance = true;
								break;
							}
							else if( !stayOnTheRoadAlways && toRightOfRoad && maxDriveableRoadRadius < actualDistanceFromRoadCenter + 1.2f )
							{
								//If we can go offroad, then head the opposite direction of a right turn.
								turnAmountDueToObstacles = 0.9f;
								foundAClearance = true;
								break;
							}
						}
					}
				}
				
				if( !forwardRayCastResults.rightHitInfoArray[index].hit ) 
				{
					// After a left clearance, a clear right ray only takes over when the lateral
					// difference is positive.
					if( foundAClearance ) //Confirm the right of the current left turn.
					{
						if( differenceOfHorizontalDirectionOfCarAndBiker > 0f ) 
						{
							if( !stayOnTheRoadAlways || !toRightOfRoad || maxDriveableRoadRadius >= actualDistanceFromRoadCenter + 1.2f )
							{
								foundAClearance = true;
								turnAmountDueToObstacles = 0.33f * turnStr * (1f/3f);
							}
							
						}
					}
					else
					{
						if( !stayOnTheRoadAlways || !toRightOfRoad || maxDriveableRoadRadius >= actualDistanceFromRoadCenter + 1.2f )
						{
							if( differenceOfHorizontalDirectionOfCarAndBiker > -7.25f ) 
							{
								foundAClearance = true;
								turnAmountDueToObstacles = 0.33f * turnStr * (1f/3f);
							}
							else  if( index > 0 )
							{
								//backup
								if( ( forwardRayCastResults.leftHitInfoArray[index - 1].hit && forwardRayCastResults.leftHitInfoArray[index].hit )
									 || ( stayOnTheRoadAlways && !toRightOfRoad && maxDriveableRoadRadius < actualDistanceFromRoadCenter + 1.2f ) )
								{
									turnAmountDueToObstacles = 0.9f;
							
									isOverrideHard = true;
									foundAClearance = true;
									break;
								}
								else if( !stayOnTheRoadAlways && !toRightOfRoad && maxDriveableRoadRadius < actualDistanceFromRoadCenter + 1.2f )
								{
									turnAmountDueToObstacles = -0.9f;
							
									foundAClearance = true;
								}
							}
						}
					}
				}

				index--;
				turnStr++;
			}

			bool multipleTurns = false;

			if( foundAClearance ) 
			{
				// turnStr stays at 0.2 when the loop breaks on its first step and is 1.2 after one
				// full step, so values above 2 mean the clearance was only found on the third step
				// or later.
				if( turnStr > 2f )
				{
					multipleTurns = true;
				}

				bool isAfterCarTurn = false;
				if( isHorizontalDifferenceComparisonCarToCar ) 
				{
					Transform carTrans = carHit.Transform;
					// Less than 70° between the hit car's forward direction and the direction to
					// us means we are ahead of it, so closing speed is the sum of both speeds.
					if( Vector3.Angle( carTrans.forward, currentPosition - carTrans.position ) < 70f )
					{
						isAfterCarTurn = true;
					}
				}

				//This is the main section of mostly cases. Is also throttled to allow the side attack tactics to work incredibly well.
				float multiplier = 1f;
				if( AssociatedCar.throttle > 1.05f )
				{
					multiplier = 1.3f; //Turn even harder into an obstacle as we have more time to react when driving faster, since our other positioning code will also affect our headading.
				}

				if( isAfterCarTurn )
				{
					// Example: 20 units to the hit, with speeds of 30 and 10, gives 0.5 s, so the
					// turn is multiplied by 4 before clamping.
					timeToCollide = distToCollider / (forwardSpeed + carHit.CarRigidbody.velocity.magnitude );
					turnAmountDueToObstacles *= 2f/timeToCollide;
					if( isOverrideHard || multipleTurns )
						turnAmountDueToObstacles = Mathf.Clamp( turnAmountDueToObstacles, -0.6f * multiplier, 0.6f * multiplier );
					else turnAmountDueToObstacles = Mathf.Clamp( turnAmountDueToObstacles, -0.4f * multiplier, 0.4f * multiplier );
				}
				else
				{
					// Example: 20 units at 40 gives 0.5 s, which doubles the turn. With the 0.25
					// clamp the result stays within ±0.25, or ±0.325 when the throttle is above
					// 1.05.
					timeToCollide = distToCollider / forwardSpeed;
					turnAmountDueToObstacles /= timeToCollide;
                    if( multipleTurns )
						turnAmountDueToObstacles = Mathf.Clamp( turnAmountDueToObstacles, -0.4f * multiplier, 0.4f * multiplier );
					else turnAmountDueToObstacles = Mathf.Clamp( turnAmountDueToObstacles, -0.25f * multiplier, 0.25f * multiplier ); //This allows the cars to react more quickly when the player tries to block then or run into the background and track generation collider instead of the collider which is on the front/back wall tiles.
				}
			}
		}
	}

	RRAdvancedCarAIController GetClosestAdvancedCar()
	{
		RRAdvancedCarAIController closestAdvCar = null;
		float closestCarDist = float.MaxValue, distanceBetweenCarAndBike;

		for( var i = 0; i < RRAdvancedCar.AllActive.Count; i++ )
		{
			RRAdvancedCar carLoop = RRAdvancedCar.AllActive[i];
			RRAdvancedCarAIController advCarLoopScript = carLoop.thisCar.AIController as RRAdvancedCarAIController;
			
			if( advCarLoopScript == null || advCarLoopScript == this || !advCarLoopScript.isActiveAndEnabled || advCarLoopScript.isThisVehicleALogTruck ) continue;
			
			// Squared distance is enough for comparison. Log trucks, inactive cars and this car
			// are skipped, and the result is null when no other car qualifies.
			distanceBetweenCarAndBike = ( AssociatedCar.Transform.position - advCarLoopScript.AssociatedCar.Transform.position ).sqrMagnitude;
			if( closestCarDist > distanceBetweenCarAndBike )
			{
				closestCarDist = distanceBetweenCarAndBike;
				closestAdvCar = advCarLoopScript;
			}	
		}

		return closestAdvCar;
	}

	bool CheckIfWeAreCloseToTheLaneOfObstructingVehicle(RRCarAIController carAIScript)
	{
		//Check if the team we found is on the correct side of the road. 
		float obstructingVehicleLaneDistanceFromRoadCenter = Mathf.Abs( carAIScript.laneDistanceFromRoadCenter );//Will always be positive, so we can properly add it to our adjusted distance.

		float ourAdjustedDistanceFromRoadCenterAccountingForLane;
		if (toRightOfRoad ) 
		{
			if( carAIScript.shouldDriveOnRightSideOfRoad )
			{
				//Both on the right side of center.
				ourAdjustedDistanceFromRoadCenterAccountingForLane = actualDistanceFromRoadCenter - obstructingVehicleLaneDistanceFromRoadCenter;
			}
			else
			{
				//On opposite sides of center.
				ourAdjustedDistanceFromRoadCenterAccountingForLane = actualDistanceFromRoadCenter + obstructingVehicleLaneDistanceFromRoadCenter;
			}
		} 
		else 
		{
			if( !carAIScript.shouldDriveOnRightSideOfRoad ) //Both on the left side of center.
			{
				//Both on the left side of center.
				ourAdjustedDistanceFromRoadCenterAccountingForLane = actualDistanceFromRoadCenter - obstructingVehicleLaneDistanceFromRoadCenter;
			}
			else
			{
				//On opposite sides of center.
				ourAdjustedDistanceFromRoadCenterAccountingForLane = actualDistanceFromRoadCenter + obstructingVehicleLaneDistanceFromRoadCenter;
			}
		}

		// The obstacle only counts when our lane-adjusted offset lies strictly within ±5.825 units
		// of its lane.
		return ourAdjustedDistanceFromRoadCenterAccountingForLane < 5.825f && ourAdjustedDistanceFromRoadCenterAccountingForLane > -5.825f;
	}

	void DetectObstacleCollisions()
	{
		timeToCollide = 0f;
		forwardRayCastResults.NullifyHitInfos();

		leftVectorRelativeToBikeHeading = Vector3.Cross( forwardDirection, roadNormal).normalized;

		// Casts start one car length ahead of the car's position.
		Vector3 forwardCarMove = AssociatedCar.Transform.forward * carLength;  //Moves the detectors up a little, as there's a wider area to more accuractely see a short distance ahead. This is when the cars are applying to turn hard around relatively near curves.
		
		// Each cast is a capsule stretched 100 units along the road normal, so the sweep covers
		// obstacles at any height above the car.
		Vector3 finalOrigin = currentPosition + roadNormal * 100f + forwardCarMove;
				
		Vector3 effectorVectorSummed = currentPosition + forwardCarMove;
		
		forwardRayCastResults.forwardHitInfo.hit = Physics.CapsuleCast( effectorVectorSummed, finalOrigin, carWidth * 0.5f, directionTo4thRoadNodeAhead, out forwardRayCastResults.forwardHitInfo.hitInfo, traceDistance, ObstacleLayer );

		// When the centre cast hits nothing, the side arrays keep the empty results from
		// NullifyHitInfos, and AvoidObstacles reads no side rays.
		if( !forwardRayCastResults.forwardHitInfo.hit )
		{
			return;
		}
		else if( forwardRayCastResults.forwardHitInfo.hitInfo.rigidbody == AssociatedCar.CarRigidbody )
		{
			return; //Our car is detected.
		}

		// Left slot 0 sits furthest out, at 18 car widths. Slots 1–8 step inward from 16 to 2
		// widths.
		Vector3 leftTemporaryVectorOrigin = effectorVectorSummed + leftVectorRelativeToBikeHeading * carWidth * 18;
		finalOrigin = leftTemporaryVectorOrigin + roadNormal * 100f;
		forwardRayCastResults.leftHitInfoArray[0].hit = Physics.CapsuleCast( leftTemporaryVectorOrigin, finalOrigin, carWidth, directionTo4thRoadNodeAhead, out forwardRayCastResults.leftHitInfoArray[0].hitInfo, traceDistance, ObstacleLayer );

		int index = 1; //0 is out cal location
		int factor = 8;
		Vector3 parallelism = leftVectorRelativeToBikeHeading * carWidth * 2;	//At least some parallelism from left to right.
		for( ; index != 9 ; index++) //skip the original
		{
			leftTemporaryVectorOrigin = effectorVectorSummed + parallelism * factor;
			finalOrigin = leftTemporaryVectorOrigin + roadNormal * 100f;

			if( DEBUG_ShowCollisions )
			{
				Debug.DrawRay( leftTemporaryVectorOrigin, directionTo4thRoadNodeAhead * traceDistance, Color.cyan, 0.05f ); //Left Rays.
			}
			forwardRayCastResults.leftHitInfoArray[ index ].hit = Physics.CapsuleCast( leftTemporaryVectorOrigin, finalOrigin, carWidth, directionTo4thRoadNodeAhead, out forwardRayCastResults.leftHitInfoArray[ index ].hitInfo, traceDistance, ObstacleLayer );
			factor--;
		}


		Vector3 rightTemporaryVectorOrigin;
		index = 0;
		// Right slots 0–8 start at factor 9 (18 widths) and step inward to 2 widths, so index 8 on
		// either side is the pair nearest the car.
		factor = 9;
		for( ; index != 9 ; index++)
		{
			rightTemporaryVectorOrigin = effectorVectorSummed + -parallelism * factor;
			finalOrigin = rightTemporaryVectorOrigin + roadNormal * 100f;

			if( DEBUG_ShowCollisions )
			{
				Debug.DrawRay( rightTemporaryVectorOrigin, directionTo4thRoadNodeAhead * traceDistance, Color.yellow, 0.05f ); //Right Rays.
			}
			forwardRayCastResults.rightHitInfoArray[ index ].hit = Physics.CapsuleCast( rightTemporaryVectorOrigin, finalOrigin, carWidth, directionTo4thRoadNodeAhead, out forwardRayCastResults.rightHitInfoArray[ index ].hitInfo, traceDistance, ObstacleLayer );
			factor--;
		}
	}

	float GetMaxSpeedWhenTurning()
    {
		int numberOfRoadNodesToLookAheadForTurn = myAdvCarSetupScript.numberOfRoadNodesToLookAheadForSlowingOnTurns;

		// Below a speed of 50 the lookahead drops to 10 nodes.
		if( forwardSpeed < 50f )
		{
			numberOfRoadNodesToLookAheadForTurn = 10;	//Lower the lookahead when we're stuck, so that the car picks a better turn amount to just get the hell out.
		}

		int adjustedLookAhead = currentLookAheadIndex + (driveCourseBackwards ?  - numberOfRoadNodesToLookAheadForTurn : numberOfRoadNodesToLookAheadForTurn);

		Vector3 targetPosition = DetermineTargetPosition( adjustedLookAhead );

		// This reuses the live steer calculation on a point further ahead, so it shares its
		// low-speed damping and also overwrites targetPositionForDriveOnPath.
		float predictedSteering = Mathf.Clamp( Math.Abs(DetermineSteerAmount( targetPosition )), 0, 0.5f);

		// -1 means no turn limit. Otherwise the limit is, for example, maxSpeedOnTurns 60 - (0.4 /
		// 0.2) * 10 = 40. Steering is capped at 0.5 before this.
		float maxSpeed = -1;
		if( predictedSteering >=  myAdvCarSetupScript.maxPredictedSteeringBeforeBraking)
		{
			maxSpeed = myAdvCarSetupScript.maxSpeedOnTurns - (predictedSteering / myAdvCarSetupScript.maxPredictedSteeringBeforeBraking) * myAdvCarSetupScript.speedReductionPerSteeringAmount;
		}

		myAdvCarSetupScript.debugPredictedSteering = predictedSteering;
		myAdvCarSetupScript.debugSlowdownLookAheadIndex = adjustedLookAhead;

		return maxSpeed;
	}

	public void ChangeToMissileMode()
	{
		aiDrivingSpeedCalculator.SetRubberbandingMode( 15 ); //15 is the missile indexed value in the RR Advanced AI Settings scriptable.
	}

	public void ChangeToGunMode()
	{
		aiDrivingSpeedCalculator.SetRubberbandingMode( 6 ); //6 is the tank gun indexed value in the RR Advanced AI Settings scriptable.
	}

	#endregion Forward Rays Collider Under Threat Logic


}

// ForwardRayCastResults is built from ForwardRayCastResults.cs, whose constructor fills the hit
// arrays; this second copy stays out of the build.
#if SECOND_FORWARD_RAYCAST_RESULTS
struct ForwardRayCastResults
{
	public HitInfoBoolean forwardHitInfo;
	public HitInfoBoolean[] leftHitInfoArray, rightHitInfoArray;

	/// <summary>
	/// Fresh arrays are allocated every call so hits from the previous frame never persist. The
	/// arrays must hold 9 entries, since the scans use indices 0–8.
	/// </summary>
	public void NullifyHitInfos()
	{
		forwardHitInfo = new HitInfoBoolean();

		leftHitInfoArray = new HitInfoBoolean[9];
		rightHitInfoArray = new HitInfoBoolean[9];
	}
}
#endif
