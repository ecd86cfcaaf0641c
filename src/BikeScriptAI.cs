/*
 * Applies AI driving behaviour to a bike each time BikeBehaviorAISupplement is called, after
 * SetupReferences has linked the actor, bike, settings and AI controller. Each call resets a force
 * accumulator, damps sideways slide and yaw spin, and then acts on the actor's state. Only when
 * the actor is NORMAL or STUNNED_CANT_ATTACK_AND_AI_CANT_DEFLECT does it set wheel torques, steer
 * toward the target chosen by the controller and turn away from colliding players. The steering
 * helpers return a yaw torque and pass a strafe force out through an out parameter. The strafe
 * force is added to the accumulator and applied once near the end of the call, followed by a
 * fall-speed clamp for floating zones. GetNearestPlayerOrally runs separately and writes its
 * nearest-target results onto the Bike.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using Pathfinding;	// for Polygon, intersect(edgeA, edgeB)


public class BikeScriptAI : MonoBehaviour {
	private			AIBikeController                    aiBikeController;
	private			Actor                               associatedActor;
	private			Bike                                associatedBike;
	private			Transform                           associatedBikeTransform;
	private			ActorAISettings                     actorAISettingScript;
	
	/// <summary>
	/// Strafe force gathered during one BikeBehaviorAISupplement call; it is reset at the start of
	/// the call and applied with a single AddForce at its end, so it never carries over between
	/// calls.
	/// </summary>
	private			Vector3                             forceSumToBeAppliedEachUpdate = Vector3.zero;
					/// <summary>
					/// ApplyHorizontalLinearDragForce reassigns this to 0.90 on every call before
					/// using it.
					/// </summary>
					float                               AI_playerHorizontalDragMultiplierForCurrentBike = 0.96f;
					/// <summary>
					/// Scales the quadratic yaw drag in ApplyAngularDragAroundYAxis.
					/// </summary>
					float                               AIAngularYAxisDragMultiplier = 2.0f;
					float                               maxMotorTorqueForAI = 3000.0f;
					/// <summary>
					/// RPM above which ApplyForwardThrustToAI cuts front motor torque.
					/// </summary>
					float                               maxFrontWheelPRM = 8000;
					/// <summary>
					/// Shared gain that turns the -1..1 steer and strafe factors into yaw torque
					/// and strafe force.
					/// </summary>
					float                               AIStrafeMultiplierOfCurrentBike = 50.0f;
					/// <summary>
					/// Forward speed that maps to 1 on the horizontal axis of both curves.
					/// </summary>
					float							    MaxForwardSpeedForStrafeAndSteerCurves = 100;
	/// <summary>
	/// Both curves are sampled at forward speed divided by MaxForwardSpeedForStrafeAndSteerCurves,
	/// and the result is clamped to 0..1; they scale the steering yaw and the strafe force.
	/// </summary>
	[SerializeField]private		AnimationCurve                      playerSteerCurve;
	[SerializeField]private		AnimationCurve                      playerStrafeCurve;
	
	public			float                               MaxSpeed = 100.0f;
	private			float	                            thisBikeForwardSpeed = 0;
	private			string	                            debugTextOutput = "";
	
	private			Bike	                            nearestPlayerOrAllyBikeScript = null;
	/// <summary>
	/// Keeps its previous value when the dot product in GetNearestPlayerOrally is exactly zero.
	/// </summary>
	private			bool	                            isInFrontOfPlayerOrAlly = false;
	private			bool	                            isInFrontOfClosestAIBiker;
	/// <summary>
	/// Absolute distance along the nearest target's forward axis, not a height difference.
	/// </summary>
	public			float	                            nearestPlayerOrAllyVerticalDistance = 0;
	/// <summary>
	/// Both factors stay in -1..1; DriveOnPathSteerStrafe recomputes them, while
	/// AvoidObstaclesSteerStrafe reads whatever values they hold.
	/// </summary>
	public			float	                            strafingFactorOneToNegativeOne = 0;
	public			float	                            turningFactorOneToNegativeOne = 0;
	[System.NonSerialized]
	public			bool                                allowReverse = false;
	/// <summary>
	/// Reset to zero on entering combat and whenever it passes 1.55 while magneting;
	/// DriveOnPathSteerStrafe boosts hand-brake steering only while it is below 1.6.
	/// </summary>
	public			float	                            timeSinceLaneChange = 0;
	
	/// <summary>
	/// Flipped on each DriveOnPathSteerStrafe call, so the direction to the target is recomputed on
	/// alternate calls, or whenever the cached vector is zero.
	/// </summary>
	private			bool                                onlyUpdateUnitVecTowardTargetForDrivingOnPathEveryOtherFixedUpdate = true;
	private			Vector2                             unitVecTowardTargetForDrivingOnPath = Vector2.zero;

	/// <summary>
	/// Extra steering per unit of brake input: a full brake of 1 multiplies the yaw torque by 1 + 3
	/// = 4.
	/// </summary>
	private			float	                            HandBrakeSteeringMultiplier = 3.0f;

	
	/// <summary>
	/// Must run before the other methods, since they all dereference these references; it also
	/// registers this component with the actor's AI controller.
	/// </summary>
	public void  SetupReferences(Actor actor, Bike bikeScript)
    {
		associatedActor = actor;
		associatedBike = bikeScript;
		actorAISettingScript = associatedActor.GetComponent<ActorAISettings>();
		// The drag and steering code uses this vehicle transform to convert between local and
		// world space.
		associatedBikeTransform = associatedActor.VehicleTransform;
		aiBikeController = associatedActor.UnchangingElements.myAIBikeController;
		aiBikeController.bikeScriptAI = this;
	}
	
	/// <summary>
	/// For each touching bike whose actor is a player, flattens both headings onto the ground plane
	/// and checks whether 10-unit segments along them cross. If they do, the rigidbody is yawed
	/// about its up axis by 53% of the signed angle between the flattened headings.
	/// </summary>
	public void  AreWeCollidingWithAPlayer()
	{
		for(int i = 0 ; i < associatedBike.bikeTransformsWeAreCurrentlyCollidingWith.Count ; i++)
		{
			// Every collided transform is expected to carry a Bike.
			Bike otherBike = associatedBike.bikeTransformsWeAreCurrentlyCollidingWith[i].GetComponent< Bike >();
			if( otherBike.AssociatedActor.IsPlayer )
			{
				float angleBetweenTwoBikes = RRUtility.AngleSigned(	new Vector3(associatedBike.bikeTransformForward.x, 0.0f, associatedBike.bikeTransformForward.z), 
				                                                   	new Vector3(otherBike.bikeTransformForward.x, 0.0f, otherBike.bikeTransformForward.z), 
				                                                   	Vector3.up);
				// therefore create two lines - one from us, one from player.
				// if those two lines intersect - then we need to rotate out of this line of danger
				
				Vector3 heading = new Vector3(associatedBike.transform.position.x, 0f, associatedBike.transform.position.z);
				// y is zeroed after adding because bikeTransformForward can tilt, and the
				// intersection test needs both segments flat.
				Vector3 endOfHeadingLine = heading + (associatedBike.bikeTransformForward * 10.0f);
				endOfHeadingLine.y = 0f;
				
				Vector3 otherHeading = new Vector3(otherBike.transform.position.x, 0f, otherBike.transform.position.z);
				Vector3 otherEndOfHeadingLine = otherHeading + (otherBike.bikeTransformForward * 10.0f);
				otherEndOfHeadingLine.y = 0f;
				
				if(Polygon.Intersects(heading , endOfHeadingLine , otherHeading , otherEndOfHeadingLine))
				{
					// MoveRotation composes the extra yaw with the current rotation; e.g. a
					// 40-degree angle turns the bike 21.2 degrees in this call.
					associatedBike.BikeRigidbody.MoveRotation(associatedBike.BikeRigidbody.rotation * Quaternion.AngleAxis(angleBetweenTwoBikes * 0.53f, associatedBike.transform.up ));
				}
			}
		}
	}
	
	/// <summary>
	/// The order of steps matters: drag edits velocity first, steering then adds strafe force to
	/// the accumulator, and that force is applied before the floating-zone velocity fix.
	/// </summary>
	public void  BikeBehaviorAISupplement()
	{
		if( RRDebug.ShowAIStates )
		{
			debugTextOutput = "";
		}

		// Speed is cached here so every helper in this call sees the same ForwardSpeed.
		forceSumToBeAppliedEachUpdate = Vector3.zero;
		thisBikeForwardSpeed = associatedBike.ForwardSpeed;

		ApplyHorizontalLinearDragForce();
		ApplyAngularDragAroundYAxis();
		if(	associatedBike.AssociatedActor.currentCapabilityState == Actor.CapabilityState.NORMAL ||
			 associatedBike.AssociatedActor.currentCapabilityState == Actor.CapabilityState.STUNNED_CANT_ATTACK_AND_AI_CANT_DEFLECT )
		{

			AIActorDrivingTurningAndStrafing();	
			AreWeCollidingWithAPlayer();
		}else{
			// Outside the two drivable states no driving input is applied and all rigidbody
			// constraints are lifted.
			associatedBike.BikeRigidbody.constraints = RigidbodyConstraints.None; // allows the AI to go flying when stunned
		}
		if(forceSumToBeAppliedEachUpdate != Vector3.zero)
		{
			associatedBike.BikeRigidbody.AddForce(forceSumToBeAppliedEachUpdate);
		}
		ApplyAdditionalVelocityPhysics();
		if(RRDebug.ShowAIStates)
		{
			UpdateBikeAIDebugTextMesh();
		}
	}	
	
	/// <summary>
	/// Runs only while the bike has been airborne for a while inside a floating zone and is not
	/// fully stunned. It raises vertical velocity to AIFloatZoneMaxFallSpeed when it is lower, and
	/// below forward speed 70 adds 2 units of forward velocity per call.
	/// </summary>
	private void  ApplyAdditionalVelocityPhysics()
	{
		if(associatedBike.InAirForAwhile && aiBikeController.IsAIInFloatingZone && aiBikeController.RRActor.currentCapabilityState != Actor.CapabilityState.STUNNED_CANT_ATTACK_NOR_DEFLECT_NOR_DRIVE )
		{

			if(associatedBike.BikeRigidbody.velocity.y < aiBikeController.AIFloatZoneMaxFallSpeed)
			{
				Vector3 currentVelocity = associatedBike.BikeRigidbody.velocity;
				associatedBike.BikeRigidbody.velocity = new Vector3(currentVelocity.x, aiBikeController.AIFloatZoneMaxFallSpeed, currentVelocity.z);
			}
			if(associatedBike.ForwardSpeed < 70.0f)
			{
				associatedBike.BikeRigidbody.velocity += associatedBike.bikeTransformForward * 2.0f;
			}
		}
	}
	
	/// <summary>
	/// Keeps the living player or ally, other than this actor, with the smallest squared distance.
	/// With none found, the distance stays float.MaxValue, the target stays null and the 200-unit
	/// flag stays false.
	/// </summary>
	public void  GetNearestPlayerOrally()
    {
		nearestPlayerOrAllyVerticalDistance = 0.0f;
		associatedBike.nearestPlayerOrAllySqrDistance = float.MaxValue;
		nearestPlayerOrAllyBikeScript = null;
		ReadOnlyCollection< Actor > playersAndAllies = Actor.AllActuatedPlayersAndAllies;
		Actor currentActor;
		float currentSqrDistance;
		for(int i = 0 ; i < playersAndAllies.Count ; i++ )
        {
            currentActor = playersAndAllies[i];
			if( currentActor != associatedActor && currentActor.RRHealthTracker.isAlive )
            {
				currentSqrDistance = (currentActor.VehicleTransform.position - associatedBike.bikePosition).sqrMagnitude;
				
				if(associatedBike.nearestPlayerOrAllySqrDistance > currentSqrDistance)
                {
					associatedBike.nearestPlayerOrAllySqrDistance = currentSqrDistance;
					nearestPlayerOrAllyBikeScript = currentActor.RRBike;
				}
			}
		}
		
		associatedBike.isWithin200UnitsOfPlayerOrAlly = false;
		if(nearestPlayerOrAllyBikeScript == null) 
        {
			return;
		}
		
		// Positive means we lie behind the target along its own heading; e.g. offset (0,0,10) with
		// target forward (0,0,1) gives 10, so not in front, and a vertical distance of 10.
		float vectorDotProduct = Vector3.Dot(nearestPlayerOrAllyBikeScript.bikePosition - associatedBike.bikePosition, nearestPlayerOrAllyBikeScript.bikeTransformForward);
		if(vectorDotProduct > 0)
        {
			isInFrontOfPlayerOrAlly = false;
		}else if(vectorDotProduct < 0){
			isInFrontOfPlayerOrAlly = true;
		}
		nearestPlayerOrAllyVerticalDistance = Mathf.Abs(vectorDotProduct);
		
		//we're close - true "is within 200 units to player or ally"
		if(associatedBike.nearestPlayerOrAllySqrDistance >= 40000)
        {
			return;
		}
        else
        {
			associatedBike.isWithin200UnitsOfPlayerOrAlly = true;
		}
	}
	
	/// <summary>
	/// Scales only the local sideways velocity by 0.90 and writes it back as world velocity, so
	/// slide shrinks 10% per call while forward and vertical speed are untouched.
	/// </summary>
	private void  ApplyHorizontalLinearDragForce()
	{
		(AI_playerHorizontalDragMultiplierForCurrentBike) = 0.90f;
		associatedBike.localVelocity = new Vector3(associatedBike.localVelocity.x * AI_playerHorizontalDragMultiplierForCurrentBike, associatedBike.localVelocity.y, associatedBike.localVelocity.z);
		associatedBike.BikeRigidbody.velocity = associatedBikeTransform.TransformDirection(associatedBike.localVelocity);
	}
	
	private void  ApplyAngularDragAroundYAxis()
    {
		Vector3 playerLocalAngularVelocity = associatedBikeTransform.InverseTransformDirection(associatedBike.BikeRigidbody.angularVelocity);
		// Drag grows with the square of the local yaw rate; at 0.5 rad/s it is 0.25 * 0.5 * 2 =
		// 0.25, leaving a rate of 0.25.
		float additionalDragAroundYAxis = playerLocalAngularVelocity.y * playerLocalAngularVelocity.y * 0.5f * AIAngularYAxisDragMultiplier;
		float finalYAngularVelocity=0;
		// Clamping at zero keeps drag from reversing the spin; e.g. at 1.5 the drag of 2.25
		// exceeds the rate, so yaw stops instead of flipping to -0.75.
		if(playerLocalAngularVelocity.y > 0.0f)
        {
			finalYAngularVelocity = Mathf.Max(0.0f, playerLocalAngularVelocity.y - additionalDragAroundYAxis );
		}
        else
        {
			finalYAngularVelocity = Mathf.Min(0.0f, playerLocalAngularVelocity.y + additionalDragAroundYAxis );
		}
		associatedBike.BikeRigidbody.angularVelocity = associatedBikeTransform.TransformDirection(new Vector3(playerLocalAngularVelocity.x, finalYAngularVelocity, playerLocalAngularVelocity.z));
	}
	
	/// <summary>
	/// Thrust is set before brakes so ApplyBrakesToAI can override the wheel torques when it acts;
	/// steering uses the in-air variant once InAirForAwhile is true.
	/// </summary>
	private void  AIActorDrivingTurningAndStrafing()
    {
		ApplyForwardThrustToAI();
		ApplyBrakesToAI();
		
		if(!associatedBike.InAirForAwhile)
        {
			SteerStrafeForwardGear(false);
		}
        else
        {
			SteerStrafeForwardGear(true);
		}
	}
	
	/// <summary>
	/// Front torque is 3000 times the controller's Gas, or a fixed 3000 * 1.35 = 4050 with nitro
	/// regardless of Gas. Rear torque is zeroed, so only ApplyBrakesToAI drives it negative.
	/// </summary>
	private void  ApplyForwardThrustToAI()
	{
		float motorTorqueForAICapped = maxMotorTorqueForAI;
		float MotorTorqueOfFrontWheelsForAIThisUpdate = motorTorqueForAICapped * associatedActor.RRActorController.Gas;
		
		if(associatedBike.IsNitroOn)
        {
			MotorTorqueOfFrontWheelsForAIThisUpdate = motorTorqueForAICapped * 1.35f;
		}
		
		associatedBike.wheelColliderFront.motorTorque = MotorTorqueOfFrontWheelsForAIThisUpdate;
		associatedBike.wheelColliderRear.motorTorque = 0.0f;
		// Torque is cut once wheel RPM exceeds 8000.
		if(associatedBike.wheelColliderFront.rpm > maxFrontWheelPRM)
        {
			associatedBike.wheelColliderFront.motorTorque = 0.0f;
		}
		if(associatedBike.wheelColliderRear.rpm > maxFrontWheelPRM)
        {
			associatedBike.wheelColliderFront.motorTorque = 0.0f;
		}
	}
	
	/// <summary>
	/// Returns without touching torques whenever Gas is positive, so thrust wins over brake and
	/// reverse input.
	/// </summary>
	private void  ApplyBrakesToAI()
    {
		//prevent cars from reversing as well.
		if(associatedActor.RRActorController.Gas > 0.0f)
        {
			return;
		}
		
		float AIPlayerReverseAmount = associatedActor.RRActorController.Reverse;
		// Below forward speed 4, and without allowReverse, reverse input is ignored.
		if(AIPlayerReverseAmount > 0.0f && thisBikeForwardSpeed < 4 && !allowReverse)
        {
			return;
		}
		// Uses the stronger of brake and reverse; e.g. Brake 0.3 and Reverse 0.6 give a torque of
		// -3600.
		float botBrakesAppliedThisUpdate = Mathf.Max(associatedActor.RRActorController.Brake, AIPlayerReverseAmount);
		
		if(botBrakesAppliedThisUpdate <= 0.0f || ((Mathf.Abs(thisBikeForwardSpeed) < 4f) && !allowReverse))
		{
			return;
		}

		associatedBike.wheelColliderRear.motorTorque = botBrakesAppliedThisUpdate * (-6000.0f);
		// The front wheel brakes only while the rear wheel is grounded, unless reversing is
		// allowed.
		if(associatedBike.RearWheelState == Bike.WheelState.ON_GROUND || allowReverse)
        {
			associatedBike.wheelColliderFront.motorTorque = botBrakesAppliedThisUpdate * (-6000.0f);
		}
        else
        {
			associatedBike.wheelColliderFront.motorTorque = 0.0f;
		}
	}
	
	/// <summary>
	/// Picks the steering routine from the controller's active algorithm, then feeds the turning
	/// factor into the actor's Horizontal input. The strafe force is queued along the bike's right
	/// axis, and the returned value is applied as yaw acceleration. For any other algorithm, strafe
	/// and yaw both stay zero.
	/// </summary>
	private void  SteerStrafeForwardGear(bool areWeInTheAir = false)
	{
		float angularForceDampeningTosse = 0.0f;
		float strafeForce = 0.0f;
		Vector3 bikeStafeForceDirection = associatedBike.bikeTransformRight;// determines whether you strafe forward or backward

		switch( aiBikeController.activeDrivingAlgorithm)
		{
			case AIBikeController.CurrentAIDrivingAlgorithm.DriveOnPath:
				// Leaving combat clears the last-algorithm marker and the spacing timer.
				if(aiBikeController.lastActiveDrivingAlgorithm == AIBikeController.CurrentAIDrivingAlgorithm.Combat)
				{
					aiBikeController.lastActiveDrivingAlgorithm = AIBikeController.CurrentAIDrivingAlgorithm.None;
					aiBikeController.timeIntervalForChoosingSpacingNextToPlayer = 0.0f;
				}
				angularForceDampeningTosse = DriveOnPathSteerStrafe(areWeInTheAir, out strafeForce);
				break;
			case AIBikeController.CurrentAIDrivingAlgorithm.Combat:
				if(aiBikeController.lastActiveDrivingAlgorithm != AIBikeController.CurrentAIDrivingAlgorithm.Combat)
				{
					timeSinceLaneChange = 0.0f;
				}
				if(aiBikeController.targetBikeTransformWeAreMagneting != null)
				{
					// While magneting, lane indices are copied from the target bike's AI
					// controller before path steering runs.
					aiBikeController.SetExtendedLaneIndex( (aiBikeController.targetParticipantWeAreMagneting as Actor).RRBike.RRAIBikeController.GetLaneIndexNextToUsAssumingWeAreOnMainRoad(aiBikeController.bikeScript));
					aiBikeController.SetLaneIndex((aiBikeController.targetParticipantWeAreMagneting as Actor).RRBike.RRAIBikeController.GetLaneIndexAssumingWeAreOnMainRoad());
					if(timeSinceLaneChange > 1.55f)
					{
						timeSinceLaneChange = 0.0f;
					}
				}
				angularForceDampeningTosse = DriveOnPathSteerStrafe(areWeInTheAir, out strafeForce);	
				break;
			case AIBikeController.CurrentAIDrivingAlgorithm.AvoidingObstacles:
				if(aiBikeController.lastActiveDrivingAlgorithm == AIBikeController.CurrentAIDrivingAlgorithm.Combat){
					aiBikeController.lastActiveDrivingAlgorithm = AIBikeController.CurrentAIDrivingAlgorithm.None;
					aiBikeController.timeIntervalForChoosingSpacingNextToPlayer = 0.0f;
				}
				angularForceDampeningTosse = AvoidObstaclesSteerStrafe(areWeInTheAir, out strafeForce);	
				break;
		}

		associatedActor.RRActorController.inputAction.Horizontal = turningFactorOneToNegativeOne;

		// Forces below 0.001 are dropped.
		if(Mathf.Abs(strafeForce) > 0.001f)
        {
			forceSumToBeAppliedEachUpdate += (bikeStafeForceDirection * strafeForce);
		}

		associatedBike.BikeRigidbody.AddRelativeTorque(Vector3.up * angularForceDampeningTosse, ForceMode.Acceleration);
	}

    /// <summary>
    /// Does nothing without a text mesh; otherwise it passes this call's steering text to the
    /// controller and shows the controller's combined state text.
    /// </summary>
    private void  UpdateBikeAIDebugTextMesh()
    {
		if(aiBikeController.textMeshToShowAIState == null)
        {
			return;
		}
		aiBikeController.SetSteeringAlgorithmDebugText(debugTextOutput);
		aiBikeController.textMeshToShowAIState.text = aiBikeController.textToShowAIStateFromAIBikeController;
	}

	/// <summary>
	/// Strafe is the strafing factor times the gain, scaled by the strafe curve. Yaw is half the
	/// gain in the air; on the ground it is 1.5 times the gain scaled by the steer curve, then
	/// adjusted for kicks and hand brake.
	/// </summary>
	private float  AvoidObstaclesSteerStrafe(bool areWeInTheAir, out float strafeForce)
	{
		float angularForceDampening = 0.0f;
		strafeForce = 0.0f;

		strafeForce = (strafingFactorOneToNegativeOne * AIStrafeMultiplierOfCurrentBike) * Mathf.Clamp01(	playerStrafeCurve.Evaluate(thisBikeForwardSpeed / MaxForwardSpeedForStrafeAndSteerCurves));

		if(areWeInTheAir)
		{
			angularForceDampening = turningFactorOneToNegativeOne * AIStrafeMultiplierOfCurrentBike * 0.5f;
		}
		else
		{
			angularForceDampening = 1.5f * turningFactorOneToNegativeOne * AIStrafeMultiplierOfCurrentBike * Mathf.Clamp01(playerSteerCurve.Evaluate(thisBikeForwardSpeed / MaxForwardSpeedForStrafeAndSteerCurves));

			// A kick time of zero is treated as no kick; within 1.25 seconds of a kick, yaw drops
			// to 20%.
			if(associatedBike.momentWhenKickedLast != 0.0f && Time.time <= associatedBike.momentWhenKickedLast + 1.25f)
			{
				angularForceDampening *= 0.2f;
			}

			if (associatedActor.RRActorController.inputAction.Brake > 0.0f ) // if hand brake is being pulled
			{
				angularForceDampening = angularForceDampening + (angularForceDampening * HandBrakeSteeringMultiplier * associatedActor.RRActorController.inputAction.Brake);
			}
		}
		return angularForceDampening;
	}

	/// <summary>
	/// Steers toward targetPositionForDriveOnPath using the sideways part of the normalised local
	/// direction, multiplied by 3.2 and clamped; e.g. a target 45 degrees to the right gives x of
	/// about 0.707, factor 2.26, clamped to 1.
	/// </summary>
	private float  DriveOnPathSteerStrafe(bool areWeInTheAir, out float strafeForce)
	{
		float angularForceDampening = 0.0f;
		strafeForce = 0.00f;

		if(onlyUpdateUnitVecTowardTargetForDrivingOnPathEveryOtherFixedUpdate || unitVecTowardTargetForDrivingOnPath == Vector2.zero)
		{
			// InverseTransformDirection puts the target offset in bike space, where x is sideways
			// and z is forward; y is dropped before normalising.
			Vector3 localUnitVecTowardTargetForDrivingOnPath = associatedBikeTransform.InverseTransformDirection(aiBikeController.targetPositionForDriveOnPath - associatedBikeTransform.position);
			unitVecTowardTargetForDrivingOnPath = new Vector2(localUnitVecTowardTargetForDrivingOnPath.x, localUnitVecTowardTargetForDrivingOnPath.z);
			unitVecTowardTargetForDrivingOnPath = unitVecTowardTargetForDrivingOnPath.normalized;
		}
		onlyUpdateUnitVecTowardTargetForDrivingOnPathEveryOtherFixedUpdate = !onlyUpdateUnitVecTowardTargetForDrivingOnPathEveryOtherFixedUpdate;
		turningFactorOneToNegativeOne = (3.2f * unitVecTowardTargetForDrivingOnPath.x);
		turningFactorOneToNegativeOne = Mathf.Clamp(turningFactorOneToNegativeOne, -1.0f, 1.0f);
		strafingFactorOneToNegativeOne = turningFactorOneToNegativeOne;
		// Strafe is halved while the planned route stays within half the drivable road radius of
		// the centre.
		if(aiBikeController.maxDriveableRoadRadius * 0.5f > aiBikeController.distanceFromCenterOfRoadRouteRiderWillTake)
		{
			strafingFactorOneToNegativeOne = turningFactorOneToNegativeOne * 0.5f;
		}
		// A target dead ahead gives zero factors, leaving both strafe and yaw at zero.
		if(turningFactorOneToNegativeOne != 0.0f && strafingFactorOneToNegativeOne != 0.0f)
		{
			strafeForce = (strafingFactorOneToNegativeOne * AIStrafeMultiplierOfCurrentBike) * Mathf.Clamp01(playerStrafeCurve.Evaluate(thisBikeForwardSpeed / MaxForwardSpeedForStrafeAndSteerCurves));
			
			angularForceDampening = (turningFactorOneToNegativeOne * AIStrafeMultiplierOfCurrentBike);
			if(areWeInTheAir)
			{
				angularForceDampening *= (0.5f);
			}
			else
			{
				angularForceDampening *= (2.5f * Mathf.Clamp01(playerSteerCurve.Evaluate(thisBikeForwardSpeed / MaxForwardSpeedForStrafeAndSteerCurves)));

				// The hand-brake boost applies only while timeSinceLaneChange is below 1.6; e.g. a
				// brake of 0.5 scales yaw by 1 + 3 * 0.5 = 2.5.
				if (associatedActor.RRActorController.inputAction.Brake > 0.0f && timeSinceLaneChange < 1.6f) // if hand brake is being pulled
				{
					angularForceDampening = angularForceDampening + (angularForceDampening * HandBrakeSteeringMultiplier * associatedActor.RRActorController.inputAction.Brake);
				}

			}
		}
		
		aiBikeController.turnAmountDebug = angularForceDampening;
		return angularForceDampening;
	}


	
}
