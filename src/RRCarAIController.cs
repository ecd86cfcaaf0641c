using System.Collections;
using System;
using UnityEngine;
using Pathfinding;

/// <summary>
/// In Road Rage we want to minimize the number of scripts AIControl uses so it doesn't run down the framerate. In order to avoid having to access many scripts, we will 
/// manage the driving logic of this car in this script. We can gather the data for our logic primarily from this
/// script, the traffic manager, and the road data.
/// </summary> 
[SelectionBase]                                                      //prevents us from selecting the children instead of the parent object
public class RRCarAIController : MonoBehaviour
{
    //**DEBUGGING*****************************************************DEBUGGING**//
    protected Vector3 DEBUG_pathfindingTargetPosition;              //DEBUGGING tool, visualizes the target we are driving towards if we are seeking a pathfinding point to drive towards 
    //*END DEBUG******************************************************END DEBUG***//

    public int whichLaneAmISupposedToBeIn;                          //the lane this car should drive in
    /// <summary>
    /// Signed so DriveOnPath can add it along the road's left vector to pick a side; the speed
    /// check compares it exactly between cars to decide they share a lane.
    /// </summary>
    public float laneDistanceFromRoadCenter;                        //signed value, our lane's distance from road center
    public Vector3 directionToRoadCenter;                              //direction from us to the road center
    /// <summary>
    /// Filled each frame from the segment between the car's previous and next road nodes, and
    /// compared against roadRadius plus 5 or 10 for the off-road stops.
    /// </summary>
    public float actualDistanceFromRoadCenter;                      //always positive, the variable I suggest you use when evaluating how far we are from the centerline

    public float maxPossibleSpeed = 50;                             //the highest speed this car is allowed to drive
    /// <summary>
    /// Zero means "not yet set": VehicleUpdate then seeds it from the lane offset, and DriveOnPath
    /// grows it by 10 units per second up to roadRadius + 15.
    /// </summary>
    private float pullOverDistance;                               //a car with personality will move the the side of the road to make room for the player, it will pull a varying amount off the road

    public bool shouldIPullOverIfIAmANonAdvancedCar;                //When shouldIPullOverIfIAmANonAdvancedCar is true, all the pull over logic is executed
    public float maxCurrentSpeed;                                   //our max allowable speed, taking in account cars in front of us, our path, etc
    public float forwardSpeed;                                      // our current velocity in the forward direction, linear speed
    public Vector3 targetPositionForDriveOnPath = Vector3.zero;// the target position in world space of the point we are currently driving towards

    public bool areWeDrivingOnPath;                                 //if we are in the state where we are driving on a path, set by VehicleUpdate
    public bool driveCourseBackwards;                               //Used to adjust logic for driving a path backwards
    public bool keepDrivingWhenWayOffRoad;							//used in VehicleUpdate to keep all of our AI cars on the road (no offroad driving)

    protected Vector3 forwardDirection;
    protected Vector3 currentPosition;

    protected float turnAmountDriveOnPath;                          //the amount we turn towards a target on our path
    public float turnAmountDriveTowardsABiker;                      //the amount we turn towards a biker when we are Drive() towards him

    protected int currentLookAheadIndex;							//our current lookahead into the road node array. The index is used to examine positions that the car 
                                                                    // heads towards when driving on the path

    //multiplayer cars
    public bool moveOnlineCar;                                      //true if this is an online car
    public LayerMask vehicleDetectionLayer;                         //collision layer used for sphere casting vehicles to see if we can drive at full speed
    public bool shouldDriveOnRightSideOfRoad;                       //cars that should pull over to the left should have this set to false
    public bool amIDrivingInMyLane;                                 //true when we are close enough to the lane we should be driving in
    public int speedOfMultiplayerCar;                               //the forward speed of the multiplayer car
    public float carSpeedAdditionToSyncPosition;                    //speed added to keep the car's position synced. This parameter is in world distance units (ft)

    //Simple car rain vehicle controls, to decide if it should be an advanced or simpleCarRain vehicle look at the carrain prefab.
    [NonSerialized]
    public bool isThisACarRainVehicle;								//if true, the car does not accelerate on its own

    protected RoadData roadData;                                    //pointer to our current road data we are driving on
    protected float roadRadius;                                     //cache loc for our road radius 

    protected Vector3 directionToNextRoadNode;                         //cache loc
    protected Vector3 leftVectorRelativeToNextRoadNode;                //cache loc

    /// <summary>
    /// Counts coroutine passes; the sphere cast runs only when it passes howOftenDoWeSphereCast, so
    /// once every sixth pass with the default of 4.
    /// </summary>
    private int howOftenDoWeSphereCastIterator;                     //keep track of this variable to balance the physics processing so frame rate does not drop
    private int howOftenDoWeSphereCast = 4;                         //set this variable to optimize how often we do a physics.spherecast to keep the framerate as good as possible


    /// <summary>
    /// Standard Tether-like setup/teardown methods.
    /// </summary>
    public bool IsCarAIRRInitialized { get; protected set; }
    /// <summary>
    /// Idempotent: a second call returns true without replacing AssociatedCar.
    /// </summary>
    public bool RRInitializeCarAI(RRCar car)
    {
        if (IsCarAIRRInitialized) return true;
        AttemptRRInitializeCarAI(car);
        IsCarAIRRInitialized = true;
        return true;
    }


    /// <summary>
    /// Starts the car at full throttle, handbrake off and wheels straight until the first update
    /// pass takes over.
    /// </summary>
    protected virtual void AttemptRRInitializeCarAI(RRCar car)
    {
        AssociatedCar = car;
        AssociatedCar.handbrake = false;
        AssociatedCar.throttle = 1;
        AssociatedCar.steer = 0;
    }


    /// <summary>
    /// Clears only the flag; AssociatedCar and the running coroutine are left as they are.
    /// </summary>
    public bool RRTeardownCarAI()
    {
        if (!IsCarAIRRInitialized) return true;

        IsCarAIRRInitialized = false;
        return !IsCarAIRRInitialized;
    }


    /// <summary>
    /// Second setup/teardown; for things that are required scene to scene (in case something changes)
    /// </summary>
    public bool IsCarAIRRInitializedForScene { get; protected set; }
    public bool RRInitializeCarAIForScene()
    {
        if (IsCarAIRRInitializedForScene) return true;
        AttemptRRInitializeAICarForScene();
        IsCarAIRRInitializedForScene = true;
        return IsCarAIRRInitializedForScene;
    }


    /// <summary>
    /// SetupCarPathing must run before the coroutine starts, because VehicleUpdate reads roadData
    /// and roadRadius on its first pass.
    /// </summary>
    protected virtual void AttemptRRInitializeAICarForScene()
    {
        // We want to always Update() our AI Controller.
        SetupCarPathing();
        // Every car started this way is capped at the traffic manager's reverse traffic speed, not
        // the inspector value.
        maxPossibleSpeed = Manager<RRTrafficManager>.Instance.reverseTrafficMaxSpeed;
        StartCoroutine(VehicleUpdate());
    }


    protected void SetupCarPathing()
    {
        //get the road data, used to see how far we are into the road
        roadData = Manager<SceneManager>.Instance.mainRoad;

        //get the road radius of the main road as distance from center of road in world units
        roadRadius = roadData.baseRoadWidth;

        // The first lookup scans the whole node array, since the car has no valid road position
        // yet.
        DetermineRoadNodesInFrontAndBehindCar(true);
    }

    public void RRTeardownCarAIForScene()
    {
        if (!IsCarAIRRInitializedForScene) return;
        IsCarAIRRInitializedForScene = false;
    }


    public bool IsCarAIRRActuated { get; private set; }
    /// <summary>
    /// Clears the pull over state so a reused car does not carry an offset over from a previous
    /// run.
    /// </summary>
    public void RRActuateCarAI()
    {
        if (IsCarAIRRActuated) return;
        IsCarAIRRActuated = true;

        //set our various states to false to make sure we always start w/ a fresh state when starting a scene, a course, or when just this script is spawned into a scene's game object        
        shouldIPullOverIfIAmANonAdvancedCar = false;
        pullOverDistance = 0;
        areWeDrivingOnPath = false;

        this.enabled = true;
    }


    public void RRDeactuateCarAI()
    {
        if (!IsCarAIRRActuated) return;
        pullOverDistance = 0;
        IsCarAIRRActuated = false;

        this.enabled = false;
    }




    // NOTE: The component stays disabled until it has been actuated.
    private void Awake()
    {
        // Stays disabled until RRActuateCarAI turns it on.
        this.enabled &= IsCarAIRRActuated;
    }


    //show how far off the car is, useful for debugging
    private void OnDrawGizmos()
    {
        if (RRDebug.ShowCarAIPathing)
        {
            Gizmos.DrawSphere(DEBUG_pathfindingTargetPosition, 1f);     //the target point we are going to drive towards, useful to see it in the editor
        }
    }


    /// <summary>
    /// Reference to the car this AIController is hooked up to.
    /// </summary>
    public RRCar AssociatedCar { get; protected set; }


    /// <summary>
    /// Coroutine that is the backbone/meat of this script in normal gameplay.
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator VehicleUpdate()
    {
        // Waits at the end of each frame so the car has moved before it is read; the same exit
        // conditions are checked again after the wait because they can change during it.
        while (!AssociatedCar.suspendUpdates && Manager<Overseer>.Instance.IsInitializedForScene && !Overseer.IsSceneEnding)
        {
            //wait for physics to be applied to the car in motion, let the car move in a new position
            yield return new WaitForEndOfFrame();

            //if the scene or this object should end, leave immediately
            if (AssociatedCar.suspendUpdates || !Manager<Overseer>.Instance.IsInitializedForScene || Overseer.IsSceneEnding)
            {
                yield break;
            }

            //get our road position every Update(). Ideally this can/should only be updated if the car controller changes, but this works for now
            DetermineRoadNodesInFrontAndBehindCar(false);

            //we want to move to the side of the road if we are the overtaking car and the player is speeding, and if we are the AIPlayer, driving a path. This variable makes that change gradual instead of literal
            if (pullOverDistance == 0)
            {
                // Makes the pull over begin at the car's current lane offset, so it drifts outward
                // from there.
                pullOverDistance = Math.Abs(laneDistanceFromRoadCenter);
            }

            //reset our state every frame
            areWeDrivingOnPath = false;
            forwardSpeed = AssociatedCar.ForwardSpeed;
            maxCurrentSpeed = maxPossibleSpeed;

            // currentPosition was refreshed by the lookup just above, so the distance matches this
            // frame's nodes.
            actualDistanceFromRoadCenter = Mathfx.getDistanceFromRoadCenter 
                (AssociatedCar.roadPosition.PrevNodePosition, 
                AssociatedCar.roadPosition.NextNodePosition, 
                currentPosition, out directionToRoadCenter);

            //calculate to see how far away the CURRENT DISTANCE is from the LANE DISTANCE
            float centerDistanceDifference = actualDistanceFromRoadCenter - Mathf.Abs(laneDistanceFromRoadCenter);

            //calculate to see if we are driving in the proper lane
            amIDrivingInMyLane = (Mathf.Abs(centerDistanceDifference) < 2);

            // Throttle and brake are set again every pass, so any stop below lasts one pass unless
            // it is repeated or the loop exits.
            AssociatedCar.throttle = 1;                                 //reset our throttle to 1 every frame
            AssociatedCar.applyNormalBrakeThisFixedUpdate = false;

            turnAmountDriveTowardsABiker = 0;               //reset turning towards biker to 0

            //if this is a simple car rain vehicle, don't accel on our own, just forcefully move the car
            if (isThisACarRainVehicle)
            {
                AssociatedCar.throttle = 0;
            }

            // Always false here because the value was zeroed a few lines up; path steering runs
            // unless a subclass changes this.
            if (Mathf.Abs(turnAmountDriveTowardsABiker) != 0)
            {
                AssociatedCar.steer = turnAmountDriveTowardsABiker;
            }

            //we want to drive in the middle of our lane, but pull over if the player bears down on us. The next block of control/logic handles that
            else if (shouldIPullOverIfIAmANonAdvancedCar && actualDistanceFromRoadCenter > roadRadius + 5)
            {
                //This car has pulled far enough over, so stop it at the side of the road
                AssociatedCar.throttle = 0;
                maxCurrentSpeed = 0;
                AssociatedCar.fullBrake = true;
                AssociatedCar.steer = 0;
            }

                //Our logic where we can drive a path
            else
            {
                areWeDrivingOnPath = true;

                // A false result ends the coroutine, so the car is never driven by this loop again
                // until a new VehicleUpdate is started.
                if (DriveOnPath() == false)
                {
                    AssociatedCar.throttle = 0;
                    maxCurrentSpeed = 0;
                    AssociatedCar.carAtEndOfPath = true;
                    AssociatedCar.applyNormalBrakeThisFixedUpdate = true;
                    areWeDrivingOnPath = false;

                    //the car can't drive its path anymore, stop updating it
                    yield break;
                }

                AssociatedCar.steer = turnAmountDriveOnPath;
            }


            //sanity check, if we are speeding from our road cruse speed, apply brake
            //the max I want to hit my braks is 60% of our top speed, then I don't want to slow down so fast it puts wheelie or waveing on the hardware
            if (forwardSpeed > maxCurrentSpeed)
            {
                AssociatedCar.throttle = 0;

                // Above 60% of top speed it brakes; below that it only lifts the throttle.
                // Example: with maxPossibleSpeed 50 the brake starts above 30.
                if (forwardSpeed > maxPossibleSpeed * .6f)
                {
                    AssociatedCar.applyNormalBrakeThisFixedUpdate = true;
                }
            }


            //turn off driving when our turn value is high, we should stop driving when we are offroad and turning to get back on, when this is true
            //it should not matter how far we are offroad, as soon as we are turning more than a certain value, we should stop driving
            if (!keepDrivingWhenWayOffRoad
                && Mathf.Abs(turnAmountDriveOnPath) > .50f
                && actualDistanceFromRoadCenter > roadRadius + 10f)
            {
                AssociatedCar.applyNormalBrakeThisFixedUpdate = true;
                AssociatedCar.throttle = 0;

                // Ends the coroutine for good once the car is more than 10 units past the road
                // edge and steering harder than 0.5.
                yield break;
            }


            //close to us, do a sphereCast wider then our collider to see if there is a car in front of us, if there is we want to brake
            if (howOftenDoWeSphereCastIterator > howOftenDoWeSphereCast)
            {
                AssociatedCar.handbrake = false;

                //casting distance is to close to minimise expensive times
                float raycastDistance = 20;

                // Radius 2 reaches wider than the collider, and 20 units ahead catches only close
                // cars, keeping the cast cheap.
                RaycastHit[] hits = Physics.SphereCastAll(currentPosition, 2.0f, forwardDirection, raycastDistance, vehicleDetectionLayer);

                for (int i = 0; i < hits.Length; i++)
                {
                    Transform hitTransform = hits[i].transform;
                    // Colliders may sit on child objects, so the search walks up to the root
                    // looking for the RRCar.
                    RRCar otherCar = RecursivelySearchForCarScript(hitTransform, hitTransform.root);

                    //if the car isn't null 
                    if (!(otherCar == null))
                    {
                        RRCarAIController otherAIController = otherCar.AIController;

                        if (!(otherAIController == null))
                        {
                            //if the object we are trying to drive towards is in our lane (not perpendicular) and slower than us and we are fast, slam on brakes
                            if ((AssociatedCar != otherCar) && (otherAIController.laneDistanceFromRoadCenter == laneDistanceFromRoadCenter) &&
                                (otherCar.ForwardSpeed < forwardSpeed) && (forwardSpeed > 10))
                            {
                                AssociatedCar.throttle = 0;
                                AssociatedCar.handbrake = true;
                            }
                        }

                    }
                } //end for loop to see if a RRCarController is in a spherecast

                //reset our loop iterator so we keep the latency handling
                howOftenDoWeSphereCastIterator = 0;
            } //end sphere cast

            //move our iterator up a bit to count our frames for cutting back on physics and spherecast calculations
            howOftenDoWeSphereCastIterator++;
        }//end wait while loop

        yield break;
    }


    /// <summary>
    /// Code used to figure out where we are on the road, how far away from the center, etc., done before going into other core behaviors
    /// </summary>
    public virtual void DetermineRoadNodesInFrontAndBehindCar(bool searchAllNodes)
    {
        currentPosition = AssociatedCar.CarRigidbody.position;
		forwardDirection = AssociatedCar.Transform.forward;
		
		int minSearchIndex = 0;
		int maxSearchIndex = roadData.nodes.Length - 1;

        if (!searchAllNodes)
		{
            // The incremental search looks 8 nodes either side of the last known position, clamped
            // to the ends of the array.
            minSearchIndex = Mathf.Clamp(AssociatedCar.roadPosition.PrevNodeIndex - 8, 0, roadData.nodes.Length - 1);
            maxSearchIndex = Mathf.Clamp(AssociatedCar.roadPosition.NextNodeIndex + 8, 0, roadData.nodes.Length - 1);
        }
					
		// With one node there is no segment to match, so the road position keeps its previous
		// value.
		if (minSearchIndex == maxSearchIndex)
		{
			return;
		}
		
		// The indices can cross when the car faces backwards along the road, so they are swapped
		// to keep the range ascending.
		if (minSearchIndex > maxSearchIndex)
		{
			int tmp = minSearchIndex;
			minSearchIndex = maxSearchIndex;
			maxSearchIndex = tmp;
		}

        int nextIndex = RRUtility.FindClosestRoadNode(currentPosition, roadData.nodes, minSearchIndex, maxSearchIndex);
        AssociatedCar.roadPosition.UpdatePosition(currentPosition, forwardDirection, nextIndex, false);

        //get the direction of the NEXT ROAD NODE UNIT VECTOR FROM US
        directionToNextRoadNode = AssociatedCar.roadPosition.RoadDirection.normalized;

        //determine the left vector of this road node as the cross product
        leftVectorRelativeToNextRoadNode = (Vector3.Cross(directionToNextRoadNode, AssociatedCar.Transform.up)).normalized;
    }


    /// <summary>
    /// Seeks nearby allied bikes within proximities for driving
    /// </summary>
    protected Actor CheckAlliedAIBikeProximityIfCarAndAlliedBikeAreFacingEachOther(out float closestAlliedDistanceSqr)
    {
        Actor closestTargetedAlliedBike = null;
        closestAlliedDistanceSqr = float.MaxValue;

        for (int i = 0; i < Actor.AllActuated.Count; i++)
        {
            Actor alliedBike = Actor.AllActuated[i];

            //this call to IsActiveAndEnabled *should* be nct nessesary but better safe than sorry for now, need to change if we notice the framerate drop
            if (alliedBike.isActiveAndEnabled
                && alliedBike.RRHealthTracker.isAlive
                && !alliedBike.RRBike.IsKnockedOffBike
                //make sure we are on the correct team
                && (alliedBike.allegiance == Participant.Allegiance.PlayerTeamPrimary || alliedBike.allegiance == Participant.Allegiance.PlayerTeamSecondary))
            {
                // Ignore players for now
                if (alliedBike.IsPlayer) continue;

                Vector3 alliedBikePosition = alliedBike.RRBike.bikePosition;

                //start qualifying our allied biker as a potential target. If under a certain distance
                if ((alliedBikePosition - currentPosition).sqrMagnitude < 28900)//170
                {
                    //if our angle is low enough to the biker, this is a acceptable target
                    if (Vector3.Angle(forwardDirection, (alliedBikePosition - currentPosition)) < 70)
                    {

                        //if the biker is facing our direction
                        if (Vector3.Angle(alliedBike.RRBike.bikeTransformForward, (currentPosition - alliedBikePosition)) < 70)
                        {

                            float bikeToCarDistance = (alliedBike.RRBike.bikePosition - currentPosition).sqrMagnitude;

                            //closestAlliedDistanceSqr starts super high, so we will always get the closest allied biker
                            if (bikeToCarDistance < closestAlliedDistanceSqr)
                            {
                                //acknowledge this is the closest rider we are driving towards
                                closestAlliedDistanceSqr = bikeToCarDistance;
                                closestTargetedAlliedBike = alliedBike;
                            } //end if less distance
                        } // end if angle away from allied biker is less than a certain value
                    } //end if angle to allied biker is less than a certain parameter
                }//end if distance criteria to allied bike is met
            }// end if allied biker is alive, and it is the allied team
        }//end foreach for loop

        return closestTargetedAlliedBike;
    }


    /// <summary>
    /// Seeks nearby enemy bikes within proximities for chasing code
    /// </summary>
    /// <param name="closestEnemyDistanceSqr"></param>
    /// <returns></returns>
    protected Actor CheckEnemyAIBikeProximityIfCarAndEnemyAreFacingEachOther(out float closestEnemyDistanceSqr)
    {
        Actor closestTargetedEnemyBike = null;
        closestEnemyDistanceSqr = float.MaxValue;

        for (int i = 0; i < Actor.AllActuated.Count; i++)
        {
            Actor enemyBike = Actor.AllActuated[i];

            //this call to IsActiveAndEnabled *should* be nct nessesary but better safe than sorry for now, need to change if we notice the framerate drop
            if (enemyBike.isActiveAndEnabled
                && enemyBike.RRHealthTracker.isAlive
                && !enemyBike.RRBike.IsKnockedOffBike
                //don't terminate the missile seekers that are not controllable
                && enemyBike.allegiance != Participant.Allegiance.DoNotAttackThisTeam
                //make sure we are not on the player's team
                && enemyBike.allegiance != Participant.Allegiance.PlayerTeamPrimary && enemyBike.allegiance != Participant.Allegiance.PlayerTeamSecondary)
            {
                Vector3 enemyBikePosition = enemyBike.RRBike.bikePosition;

                //start qualifying our enemy as a potential target. If under a certain distance
                if ((enemyBikePosition - currentPosition).sqrMagnitude < 28900)
                {
                    //if our angle is low enough to the biker, this is a potential head on collision
                    if (Vector3.Angle(forwardDirection, (enemyBikePosition - currentPosition)) < 70)
                    {

                        //if the biker is facing our direction
                        if (Vector3.Angle(enemyBike.RRBike.bikeTransformForward, (currentPosition - enemyBikePosition)) < 70)
                        {

                            float bikeToCarDistance = (enemyBike.RRBike.bikePosition - currentPosition).sqrMagnitude;

                            //closestEnemyDistanceSqr starts super high, so we will always get the closest enemy biker
                            if (bikeToCarDistance < closestEnemyDistanceSqr)
                            {
                                //acknowledge this is the closest rider we are driving towards
                                closestEnemyDistanceSqr = bikeToCarDistance;
                                closestTargetedEnemyBike = enemyBike;
                            } //end if less distance
                        } // end if angle away from enemy biker is less than a certain value
                    } //end if angle to enemy is less than 70
                }//end if distance criteria to enemy bike is met
            }// end if enemy biker is alive, and it is not on the player's team
        }//end foreach for loop


        return closestTargetedEnemyBike;
    }


    /// <summary>
    /// Seeks the player for driving, works under the premise we are driving towards the player at first, course design will ensure other AIs/remotes are in front at the time of meeting the player/
    /// </summary>
    /// <param name="closestPlayerDistanceSqr"></param>
    /// <returns></returns>
    protected Actor CheckPlayerProximityIfCarAndPlayerAreFacingEachOther(out float closestPlayerDistanceSqr)
    {
        Actor closestTargetedPlayerBike = null;
        closestPlayerDistanceSqr = float.MaxValue;


        //get our player
		RRPlayer playerObj = GameMode.Current.Player;
		// Assumes the game mode always has a player with an actor; a null there would throw.
		Actor playerComponent = playerObj.actor;

        //use to start overtake when distance to the player is close enough
        if (AssociatedCar.IsCloseToPlayer && Vector3.Angle(forwardDirection, (playerComponent.RRBike.bikePosition - currentPosition)) < 75)
        {

            //if the biker is facing our direction
            if (Vector3.Angle(playerComponent.RRBike.bikeTransformForward, (currentPosition - playerComponent.RRBike.bikePosition)) < 75)
            {

                float bikeToCarDistance = (playerComponent.RRBike.bikePosition - currentPosition).sqrMagnitude;

                //closestPlayerDistanceSqr starts super high, so we will always get the player
                if (bikeToCarDistance < closestPlayerDistanceSqr)
                {
                    //acknowledge this is the closest rider we are driving towards
                    closestPlayerDistanceSqr = bikeToCarDistance;
                    closestTargetedPlayerBike = playerComponent;
                }
            } // end if angle away from player is less than a certain value
        } //end if angle to player is less than 75


        return closestTargetedPlayerBike;
    }


    /// <summary>
    /// Turning functions towards a biker
    /// </summary>
    /// <param name="biker"></param>
    protected void TurnTowardsBiker(Actor biker)
    {
        //take the IverseTranformPoint of the car into the global coordinate system so we know what x value is + (go right) or - (go left)
        //Proximity missiles have a lot of impact, use * 1.7 to push our x value towards extremes and make the car turn faster
        turnAmountDriveTowardsABiker = -AssociatedCar.Transform.InverseTransformDirection(
            AssociatedCar.Transform.position -
            (biker.RRBike.bikePosition + biker.RRBike.bikeTransformForward * 14)
            ).normalized.x * 1.7f;

        //clamp our turn amount
        turnAmountDriveTowardsABiker = Mathf.Clamp(turnAmountDriveTowardsABiker, -0.6f, 0.6f);

        //damp very small turn amounts
        if (Mathf.Abs(turnAmountDriveTowardsABiker) < 0.05f)
        {
            // Halves steering under 0.05 so the car does not twitch around straight ahead.
            turnAmountDriveTowardsABiker *= 0.5f;
        }
    }


    /// <summary>
    /// Main function to drive between points
    /// </summary>
    /// <returns></returns>
    //method to drive towards all of our road positions we determined in Update()
    protected virtual bool DriveOnPath()
    {
        //cache loc data
        RoadNode[] nodes = roadData.nodes;

        //reset our turn amount
        turnAmountDriveOnPath = 0;


        ////////////////////////////////////////

        //make sure we don't get too far away from our path
        CalculateCurrentLookAheadIndexUsingRoadMarkers();


        //stop a car that is far offroad and out of view of the camera
        if(actualDistanceFromRoadCenter > (roadRadius + 10f) && !AssociatedCar.IsInViewOfCamera)
        {
            // Returning false makes VehicleUpdate mark the car at end of path and stop updating
            // it.
            AssociatedCar.steer = 0;
            AssociatedCar.handbrake = true;
            return false;
        }
        //can't drive anymore on this road, we have reached the end of the traffic path

        if ((driveCourseBackwards && currentLookAheadIndex <= 0) ||
            (!driveCourseBackwards && (currentLookAheadIndex - 20 >= RRTrafficManager.despawnInFrontNodeIndex)))
            {
            return false;
        }




        ///////////////////////


        //here is where we evaluate where to drive
        Vector3 roadVector = nodes[currentLookAheadIndex].position;
        Vector3 tmpLeftVectorRelativeToNextRoadNode;


        //If we are the last index of our current array, don't set an out of bounds error,
        //instead, go one index back and grab our direction vector to get our talent direction
        if (currentLookAheadIndex == (nodes.Length - 1))
        {
            // At the last node there is no next node, so the segment from the previous node gives
            // the direction instead.
            tmpLeftVectorRelativeToNextRoadNode = Vector3.Cross((nodes[currentLookAheadIndex - 1].position - nodes[currentLookAheadIndex].position), AssociatedCar.Transform.up).normalized;
        }
        else
        {
            tmpLeftVectorRelativeToNextRoadNode = Vector3.Cross((nodes[currentLookAheadIndex].position - nodes[currentLookAheadIndex + 1].position), AssociatedCar.Transform.up).normalized;
        }


        //if we are a rubberbanding car
        if (shouldIPullOverIfIAmANonAdvancedCar)
        {
            //calculate how far to the side we should be when we are driving
            if (shouldDriveOnRightSideOfRoad == false)
            {
                // Left traffic subtracts the left vector and right traffic adds it; the offset
                // grows each frame as pullOverDistance grows.
                roadVector -= (tmpLeftVectorRelativeToNextRoadNode * pullOverDistance);
            }
            else
            {
                roadVector += (tmpLeftVectorRelativeToNextRoadNode * pullOverDistance);
            }

            //we want to move to the side of the road if we are the overtaking car and the player is speeding, and if we are the AIPlayer, driving a path. This variable makes that change gradual instead of literal
            if (pullOverDistance < roadRadius + 15)
            {
                pullOverDistance += 10 * Time.deltaTime;
            }
        }
        else
        {
            // Normal cars aim at their lane, offset along the left vector by the signed lane
            // distance.
            roadVector += (tmpLeftVectorRelativeToNextRoadNode * laneDistanceFromRoadCenter);
        }



        targetPositionForDriveOnPath = roadVector;

        //get turning amouns for our car           
        //use car position so turning is style isn't affected by distance in front of us, which is the case if we use the road data to predict where we are going
        turnAmountDriveOnPath = Mathf.Clamp((AssociatedCar.Transform.InverseTransformDirection(roadVector - currentPosition)).normalized.x, -0.5f, 0.5f);

        //CHECK OUT OUR TURNING AND CLAMP THE MAXIMUM SPEED WE CAN GO IN TURNS
        float possibleMaxSpeedWhileTurning = GetMaxSpeedWhenTurning();

        if (maxCurrentSpeed > possibleMaxSpeedWhileTurning)
        {
            maxCurrentSpeed = possibleMaxSpeedWhileTurning;
        }

        //the rubberbanding AI cars should stay slow to remind the player that the race is on
        if (shouldIPullOverIfIAmANonAdvancedCar)
        {
            // Applied after the turn limit, so a pulled over car is always held at 6 whatever the
            // road shape.
            maxCurrentSpeed = 6f;
        }


        //Debug tools
        //show us where the car's targets are, 
        DEBUG_pathfindingTargetPosition = roadVector;
        //finish out routine, tell our drive routine it needs to let this driving routine apply control to the steering and move on
        return true;
    }


    /// <summary>
    /// Helper method for how fast we should drive in turns
    /// </summary>
    /// <returns></returns>
    private float GetMaxSpeedWhenTurning()
    {
        //constants used for math
        float turnAngleClamp = 0.05f;
        float decreaseMaxSpeedAmount = 10f;
        float absoluteMaxSpeedWhenTurningLargeAmount = 70f;


        //limit our turning speeds, this is accomplished by studying whether we want to clamp our absolute speed down when turning by a certain amount
        float turnAngleAbsoluteClamp = Mathf.Clamp(Math.Abs(turnAmountDriveOnPath), 0, 0.5f);

        float possibleMaxSpeedWhileTurning = absoluteMaxSpeedWhenTurningLargeAmount;

        if (turnAngleAbsoluteClamp >= turnAngleClamp)
        {
            // Example: a turn of 0.25 gives 70 - (0.25 / 0.05) * 10 = 20. The full turn of 0.5
            // gives -30, so forwardSpeed is always above it and the car brakes.
            possibleMaxSpeedWhileTurning = (absoluteMaxSpeedWhenTurningLargeAmount - (turnAngleAbsoluteClamp / turnAngleClamp) * decreaseMaxSpeedAmount);
        }


        return possibleMaxSpeedWhileTurning;
    }


    /// <summary>
    /// Helper method for how we identify what part of the road we are on in order to move forward or backward on it
    /// </summary>
    protected virtual void CalculateCurrentLookAheadIndexUsingRoadMarkers()
    {
        float minDistance;

        if (driveCourseBackwards)
        {
            currentLookAheadIndex = AssociatedCar.roadPosition.PrevNodeIndex;
            minDistance = (currentPosition - AssociatedCar.roadPosition.PrevNodePosition).sqrMagnitude;
        }
        else //drive forwards (drive over current prev index, incrementing towards the end of the array
        {
            currentLookAheadIndex = AssociatedCar.roadPosition.NextNodeIndex;
            minDistance = (currentPosition - AssociatedCar.roadPosition.NextNodePosition).sqrMagnitude;
        }

        float roadMarkerDistanceThreshold;

        // Advanced cars look further ahead before moving to the next node.
        if (this is RRAdvancedCarAIController)
        {
            roadMarkerDistanceThreshold = 7000f;
        }
        else
        {
            roadMarkerDistanceThreshold = 1500f;
        }


        //increment the distance our road marker is away from us if it is small (distance = sqrd) so we are looking along x (facing 0 to 360 degrees)
        //when it is larger, we know we are on a curve so we are driving towards a specific area of the road, increment the index at a pace we can turn with
        //higher speeds and the car is more out of control, so they require higher road markers continue incrementing towards the end of the array
        RoadNode[] nodes = roadData.nodes;
        // The distance threshold grows with speed. Example: an ordinary car at speed 50 advances
        // while the squared distance is under 750, about 27 units. At zero or negative speed it
        // never advances.
        while (minDistance < (roadMarkerDistanceThreshold * (forwardSpeed / 100)))
        {
            //incrementing through the array and can't go out of range, cap the minDistance at max array and exit while
            if (driveCourseBackwards)
            {
                currentLookAheadIndex = Mathf.Clamp(currentLookAheadIndex - 1, 0, nodes.Length - 1);

                // Stops at either end of the array so the index never leaves its bounds.
                if (currentLookAheadIndex == 0)
                {
                    return;
                }
            }
            else
            {
                currentLookAheadIndex = Mathf.Clamp(currentLookAheadIndex + 1, 0, nodes.Length - 1);

                if (currentLookAheadIndex == (nodes.Length - 1))
                {
                    return;
                }
            }

            minDistance = (currentPosition - nodes[currentLookAheadIndex].position).sqrMagnitude;
        }
    }

    private RRCar RecursivelySearchForCarScript(Transform currentTransform, Transform root)
    {
        //does this transform have a car script on it?
        RRCar theirScript = currentTransform.GetComponent<RRCar>();

        //if it does, we have found our return
        if (theirScript != null)
        {
            return theirScript;
        }
            //otherwise, we have reached the end of the hierarchy and need to stop looking for a script
        else if (currentTransform == root)
        {
            return null;
        }

        else
        {
            // Walks up one parent per call; the recursion ends at root, which must be an ancestor
            // of the starting transform.
            return RecursivelySearchForCarScript(currentTransform.parent, root);
        }
    }
}//end RRCarAIController class
