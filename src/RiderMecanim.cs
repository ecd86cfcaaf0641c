/*
 * Drives the rider's Animator from the ActorController on the bike it rides. Each Update turns
 * kick and punch flags into one-shot triggers on layer 1 and eases the "lean" and "moveAlong"
 * parameters toward the steering and throttle axes. It then blends layers 2 and 3 and the playback
 * speed by the bike's speed in km/h. OnAnimatorIK pins hands and feet to their targets except
 * while layer 1 plays that limb's strike. Animation events start weapon attacks and switch the
 * melee weapon's side colliders on and off.
 */
using UnityEngine;


public class RiderMecanim : MonoBehaviour
{
	public MeleeWeaponBase meleeWeapon;
	private Animator myAnimator;
	/// <summary>
	/// Current lean blend, stepped toward Horizontal at 8 per second within about -1..1, and eased
	/// back toward 0 at 6 per second by bikerComeback.
	/// </summary>
	private float bikerLeanAngle;
	/// <summary>
	/// Forward/back blend, stepped at 3 per second toward Vertical and eased toward 0 at 2 per
	/// second by bikerComeback whenever nitro is released.
	/// </summary>
	private float bikerMoveAlong;
	/// <summary>
	/// Bike speed divided by 3, written to the "reverseSpeed" parameter and, capped at 1, used as
	/// the Animator's playback speed below 15 km/h.
	/// </summary>
	private float reverseSpeed;
	public Transform IK_rightHandTarget;
	public Transform IK_leftHandTarget;
	public Transform IK_rightFootTarget;
	public Transform IK_leftFootTarget;
	public GameObject ragDoll;
	private bool ragdollLaunched;
	public GameObject bikeRideOn;
	/// <summary>
	/// The Bike on bikeRideOn; only its bikeSpeed is read here.
	/// </summary>
	private Bike bikeStatusCrashed;

	private ActorController actorController;
	/// <summary>
	/// Hand IK weights; the feet use a literal weight of 1 instead.
	/// </summary>
	int IK_rightWeight = 1;
	int IK_leftWeight = 1;

	/// <summary>
	/// bikeRideOn must be assigned and carry an ActorController, a Bike and a Rigidbody, because
	/// Update uses them without null checks. Layer 2 starts fully off until Update finds the bike
	/// below 15 km/h.
	/// </summary>
	void Start()
	{
		actorController = bikeRideOn.GetComponent<ActorController>();
		myAnimator = GetComponent<Animator>();
		bikeStatusCrashed = bikeRideOn.GetComponent<Bike>();
		myAnimator.SetLayerWeight(2, 0);
	}

	/// <summary>
	/// Runs on each Animator IK pass. For each limb it checks the current state of layer 1. When
	/// that state is the limb's own strike, no IK is set for the limb this pass, so the animation
	/// moves it freely. Otherwise the limb is pinned at full weight to its target's position and
	/// rotation. A null target simply skips its limb.
	/// </summary>
	void OnAnimatorIK(int layerIndex)
	{
		//LEFT HAND - LEFT PUNCH
		if (!myAnimator.GetCurrentAnimatorStateInfo(1).IsName("PunchLeft"))
		{
			if (!myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackLeft"))
			{
				//the left hand IK target
				if (IK_leftHandTarget != null)
				{ 

					myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, IK_leftWeight);
					myAnimator.SetIKRotationWeight(AvatarIKGoal.LeftHand, IK_leftWeight);

					myAnimator.SetIKPosition(AvatarIKGoal.LeftHand, IK_leftHandTarget.position);
					myAnimator.SetIKRotation(AvatarIKGoal.LeftHand, IK_leftHandTarget.rotation);
				}
			}
		}

		//RIGHT HAND - RIGHT PUNCH
		if (!myAnimator.GetCurrentAnimatorStateInfo(1).IsName("PunchRight"))
		{
			if (!myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackRight"))
			{
				//the right hand IK target
				if (IK_rightHandTarget != null)
				{ 

					myAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, IK_rightWeight);
					myAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, IK_rightWeight);

					myAnimator.SetIKPosition(AvatarIKGoal.RightHand, IK_rightHandTarget.position);
					myAnimator.SetIKRotation(AvatarIKGoal.RightHand, IK_rightHandTarget.rotation);
				}

			}
		}

		//KICK LEFT
		if (!myAnimator.GetCurrentAnimatorStateInfo(1).IsName("KickLeft"))
		{
			//the left foot IK target
			if (IK_leftFootTarget != null)
			{
				myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
				myAnimator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1);

				myAnimator.SetIKPosition(AvatarIKGoal.LeftFoot, IK_leftFootTarget.position);
				myAnimator.SetIKRotation(AvatarIKGoal.LeftFoot, IK_leftFootTarget.rotation);
			}
		} 
		//KICK RIGHT
		if (!myAnimator.GetCurrentAnimatorStateInfo(1).IsName("KickRight"))
		{ 
			//the right foot IK target
			if (IK_rightFootTarget != null)
			{
				myAnimator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
				myAnimator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1);

				myAnimator.SetIKPosition(AvatarIKGoal.RightFoot, IK_rightFootTarget.position);
				myAnimator.SetIKRotation(AvatarIKGoal.RightFoot, IK_rightFootTarget.rotation); 
			} 
		} 
	}

	void Update()
	{  
		// Each attack flag first clears every pending strike trigger, so only one strike can be
		// queued. The new trigger is set only if layer 1 is in, or moving to, "Empty"; otherwise
		// Update returns at once and skips all lean, moveAlong and speed work for the frame. The
		// flags are checked in the order kick right, kick left, punch left, punch right. If
		// several are true, each later one resets the trigger set before it, so the last true flag
		// wins.
		if (actorController.KickRight == true)
		{
			myAnimator.ResetTrigger("kickRight");
			myAnimator.ResetTrigger("kickLeft");
			myAnimator.ResetTrigger("punchLeft");
			myAnimator.ResetTrigger("punchRight");
			myAnimator.ResetTrigger("attackLeft");
			if (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("Empty") || myAnimator.GetNextAnimatorStateInfo(1).IsName("Empty"))
			{
				myAnimator.SetTrigger("kickRight");
			}
			else
			{
				return;
			}
		}
		if (actorController.KickLeft == true)
		{
			myAnimator.ResetTrigger("kickRight");
			myAnimator.ResetTrigger("kickLeft");
			myAnimator.ResetTrigger("punchLeft");
			myAnimator.ResetTrigger("punchRight");
			myAnimator.ResetTrigger("attackLeft");
			if (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("Empty") || myAnimator.GetNextAnimatorStateInfo(1).IsName("Empty"))
			{
				myAnimator.SetTrigger("kickLeft");
			}
			else
			{
				return;
			}
		}
		if (actorController.PunchLeft == true)
		{
			myAnimator.ResetTrigger("kickRight");
			myAnimator.ResetTrigger("kickLeft");
			myAnimator.ResetTrigger("punchLeft");
			myAnimator.ResetTrigger("punchRight");
			myAnimator.ResetTrigger("attackLeft");
			if (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("Empty") || myAnimator.GetNextAnimatorStateInfo(1).IsName("Empty"))
			{
				myAnimator.SetTrigger("punchLeft");
			}
			else
			{
				return;
			}
		}
		if (actorController.PunchRight == true)
		{
			myAnimator.ResetTrigger("kickRight");
			myAnimator.ResetTrigger("kickLeft");
			myAnimator.ResetTrigger("punchLeft");
			myAnimator.ResetTrigger("punchRight");
			myAnimator.ResetTrigger("attackLeft");
			if (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("Empty") || myAnimator.GetNextAnimatorStateInfo(1).IsName("Empty"))
			{
				myAnimator.SetTrigger("punchRight");
			}
			else
			{
				return;
			}
		} 

		// Lean steps toward a negative Horizontal and is clamped so it never passes the axis
		// value. At Horizontal -0.5 and 60 fps each frame subtracts about 0.133, giving -0.133,
		// -0.267, -0.4 and then -0.5 after the clamp.
		if (actorController.Horizontal < 0 && bikerLeanAngle > -1)
		{
			bikerLeanAngle -= 8 * Time.deltaTime; 
			if (bikerLeanAngle < actorController.Horizontal)
				bikerLeanAngle = actorController.Horizontal;
			myAnimator.SetFloat("lean", bikerLeanAngle);
		}
		if (actorController.Horizontal > 0 && bikerLeanAngle < 1)
		{
			bikerLeanAngle += 8 * Time.deltaTime;
			if (bikerLeanAngle > actorController.Horizontal)
				bikerLeanAngle = actorController.Horizontal;    
			myAnimator.SetFloat("lean", bikerLeanAngle);
		}
		// Forward moveAlong grows only with positive Vertical, nitro held and no Attack, and the
		// same clamp keeps it at or below Vertical.
		if (actorController.Vertical > 0 && bikerMoveAlong < 1 && !actorController.Attack && actorController.NitroDown)
		{
			bikerMoveAlong += 3 * Time.deltaTime;
			if (bikerMoveAlong > actorController.Vertical)
				bikerMoveAlong = actorController.Vertical;
			myAnimator.SetFloat("moveAlong", bikerMoveAlong);
		}
		// Backward movement has no nitro condition. When NitroDown is false, bikerComeback then
		// adds 2 per second back in the same frame, so the net drift is 1 per second.
		if (actorController.Vertical < 0 && bikerMoveAlong > -1)
		{
			bikerMoveAlong -= 3 * Time.deltaTime;
			if (bikerMoveAlong < actorController.Vertical)
				bikerMoveAlong = actorController.Vertical;
			myAnimator.SetFloat("moveAlong", bikerMoveAlong);
		}
		bikerComeback();

		float tempLayerWeight = 0f;

		// Speed in km/h is the velocity magnitude times 3.6, rounded to one decimal by the *10,
		// Round, *0.1 steps. For example, 3 m/s gives 10.8 km/h. The value 15 separates the
		// low-speed blend from the normal one.
		if (Mathf.Round(bikeRideOn.GetComponent<Rigidbody>().velocity.magnitude * 3.6f * 10f) * 0.1f <= 15)
		{
			reverseSpeed = 0;
			myAnimator.SetFloat("reverseSpeed", reverseSpeed);

			// Layer 3 is only weighted while the bike is within 10 degrees of level in both roll
			// (z) and pitch (x). Local Euler angles run from 0 to 360, so a slight tilt below zero
			// reads as 350 or above.
			if (bikeRideOn.transform.localEulerAngles.z <=  10 || bikeRideOn.transform.localEulerAngles.z >= 350)
			{
				if (bikeRideOn.transform.localEulerAngles.x <= 10 || bikeRideOn.transform.localEulerAngles.x >= 350)
				{
					// The weight falls linearly from 1 at standstill to 0 at 15 km/h; at 10.8 km/h
					// it is (15 - 10.8) / 15 = 0.28.
					tempLayerWeight = (15 - Mathf.Round (bikeRideOn.GetComponent <Rigidbody>().velocity.magnitude * 3.6f * 10f)*0.1f )/ 15 ; 
					myAnimator.SetLayerWeight (3, tempLayerWeight);
				} 
			}
		} 
		// This is the same test as above. Layer 3 gets tempLayerWeight again, which is 0 if the
		// bike is tilted, and layer 2 is turned fully on.
		if (Mathf.Round(bikeRideOn.GetComponent <Rigidbody>().velocity.magnitude * 3.6f * 10f) * 0.1f <= 15)
		{
			myAnimator.SetLayerWeight(3, tempLayerWeight);
			myAnimator.SetLayerWeight(2, 1); 
			// bikeSpeed / 3 reaches the parameter uncapped and is capped at 1 only for
			// Animator.speed. A bikeSpeed of 1.5 plays the rider at half speed, and 0 pauses the
			// animation.
			reverseSpeed = bikeStatusCrashed.bikeSpeed / 3;

			myAnimator.SetFloat("reverseSpeed", reverseSpeed);

			if (reverseSpeed >= 1)
				reverseSpeed = 1;

			myAnimator.speed = reverseSpeed;
		} 
		else if (Mathf.Round(bikeRideOn.GetComponent<Rigidbody>().velocity.magnitude * 3.6f * 10f) * 0.1f > 15)
		{
			// Above 15 km/h layer 2 is turned off and playback returns to normal speed. Layer 3
			// gets 0, because tempLayerWeight is never changed on this path.
			reverseSpeed = 0;
			myAnimator.SetFloat("reverseSpeed", reverseSpeed); 
			myAnimator.SetLayerWeight(3, tempLayerWeight);
			myAnimator.SetLayerWeight(2, 0);
			myAnimator.speed = 1;

		} 
	}

	/// <summary>
	/// Invoked by Event Animation Clips 
	/// </summary>
	public void AttackLeft()
	{  
		// Clears every strike trigger and zeroes the "moveAlong" parameter. Only when layer 1 is
		// in or entering "Empty" does it set "highAttack" together with the side trigger.
		// bikerMoveAlong is not reset, so the next Update that writes "moveAlong" restores the old
		// blend.
		myAnimator.ResetTrigger("kickRight");
		myAnimator.ResetTrigger("kickLeft");
		myAnimator.ResetTrigger("punchLeft");
		myAnimator.ResetTrigger("punchRight");
		myAnimator.ResetTrigger("attackLeft");
		myAnimator.ResetTrigger("attackRight");
		myAnimator.SetFloat ("moveAlong", 0); 
		if (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("Empty") || myAnimator.GetNextAnimatorStateInfo(1).IsName("Empty"))
		{ 
			myAnimator.SetTrigger ("highAttack");
			myAnimator.SetTrigger ("attackLeft"); 
		}  
	} 

	/// <summary>
	/// Invoked by Event Animation Clips 
	/// </summary>
	public void AttackRight()
	{
		// Mirror of AttackLeft for the right side, setting "attackRight" alongside "highAttack".
		myAnimator.ResetTrigger("kickRight");
		myAnimator.ResetTrigger("kickLeft");
		myAnimator.ResetTrigger("punchLeft");
		myAnimator.ResetTrigger("punchRight");
		myAnimator.ResetTrigger("attackLeft");
		myAnimator.ResetTrigger("attackRight");
		myAnimator.SetFloat ("moveAlong", 0);
		if (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("Empty") || myAnimator.GetNextAnimatorStateInfo(1).IsName("Empty"))
		{ 
			myAnimator.SetTrigger ("highAttack");
			myAnimator.SetTrigger ("attackRight"); 

		}
	}  

	/// <summary>
	/// Runs every Update that gets past the attack checks. It eases lean toward 0 at 6 per second
	/// when there is no steering, and moveAlong toward 0 at 2 per second when nitro is released.
	/// There is no clamp at zero, so the value keeps stepping across it: at 60 fps a lean of 0.05
	/// goes to -0.05, then back to 0.05.
	/// </summary>
	private void bikerComeback()
	{
		if (actorController.Horizontal == 0)
		{
			if (bikerLeanAngle > 0)
			{
				bikerLeanAngle -= 6 * Time.deltaTime;
				myAnimator.SetFloat("lean", bikerLeanAngle);
			}
			if (bikerLeanAngle < 0)
			{
				bikerLeanAngle += 6 * Time.deltaTime;
				myAnimator.SetFloat("lean", bikerLeanAngle);
			}
		}

		if (actorController.NitroDown == false)
		{
			if (bikerMoveAlong > 0)
			{
				bikerMoveAlong -= 2 * Time.deltaTime;
				myAnimator.SetFloat("moveAlong", bikerMoveAlong);
			}
			if (bikerMoveAlong < 0)
			{
				bikerMoveAlong += 2 * Time.deltaTime;
				myAnimator.SetFloat("moveAlong", bikerMoveAlong);
			}
		}
	}

	private void createRagDoll()
	{
		if (!ragdollLaunched)
		{
			Transform hips = transform.Find("root/Hips");
			Transform chest = transform.Find("root/Hips/Spine/Chest");
			Transform head = transform.Find("root/Hips/Spine/Chest/Neck/Head");
			Transform leftArm = transform.Find("root/Hips/Spine/Chest/lShoulder/lArm");
			Transform leftForearm = transform.Find("root/Hips/Spine/Chest/lShoulder/lArm/lForearm");
			Transform rightArm = transform.Find("root/Hips/Spine/Chest/rShoulder/rArm");
			Transform rightForearm = transform.Find("root/Hips/Spine/Chest/rShoulder/rArm/rForearm");
			Transform leftUpLeg = transform.Find("root/Hips/lUpperLeg");
			Transform leftLeg = transform.Find("root/Hips/lUpperLeg/lLeg");
			Transform rightUpLeg = transform.Find("root/Hips/rUpperLeg");
			Transform rightLeg = transform.Find("root/Hips/rUpperLeg/rLeg");
			Quaternion hq = hips.transform.localRotation;
			Quaternion cq = chest.transform.localRotation;
			Quaternion hdq = head.transform.localRotation;
			Quaternion laq = leftArm.transform.localRotation;
			Quaternion lfaq = leftForearm.transform.localRotation;
			Quaternion raq = rightArm.transform.localRotation;
			Quaternion rfaq = rightForearm.transform.localRotation;
			Quaternion luq = leftUpLeg.transform.localRotation;
			Quaternion llq = leftLeg.transform.localRotation;
			Quaternion ruq = rightUpLeg.transform.localRotation;
			Quaternion rlq = rightLeg.transform.localRotation;
			Transform hips2Destroy = transform.Find("root/Hips");
			hips2Destroy.gameObject.SetActive(false);
			GameObject ragdoll = Instantiate(ragDoll, transform.position, transform.rotation);
			Transform hips2 = ragdoll.transform.Find("root/Hips");
			Transform chest2 = ragdoll.transform.Find("root/Hips/Spine/Chest");
			Transform head2 = ragdoll.transform.Find("root/Hips/Spine/Chest/Neck/Head");
			Transform leftArm2 = ragdoll.transform.Find("root/Hips/Spine/Chest/lShoulder/lArm");
			Transform leftForearm2 = ragdoll.transform.Find("root/Hips/Spine/Chest/lShoulder/lArm/lForearm");
			Transform rightArm2 = ragdoll.transform.Find("root/Hips/Spine/Chest/rShoulder/rArm");
			Transform rightForearm2 = ragdoll.transform.Find("root/Hips/Spine/Chest/rShoulder/rArm/rForearm");
			Transform leftUpLeg2 = ragdoll.transform.Find("root/Hips/lUpperLeg");
			Transform leftLeg2 = ragdoll.transform.Find("root/Hips/lUpperLeg/lLeg");
			Transform rightUpLeg2 = ragdoll.transform.Find("root/Hips/rUpperLeg");
			Transform rightLeg2 = ragdoll.transform.Find("root/Hips/rUpperLeg/rLeg");
			hips2.localRotation = hq;
			chest2.localRotation = cq;
			head2.localRotation = hdq;
			leftArm2.localRotation = laq;
			leftForearm2.localRotation = lfaq;
			rightArm2.localRotation = raq;
			rightForearm2.localRotation = rfaq;
			leftUpLeg2.localRotation = luq;
			leftLeg2.localRotation = llq;
			rightUpLeg2.localRotation = ruq;
			rightLeg2.localRotation = rlq;
			ragdollLaunched = true;
		}
	}

	/// <summary>
	/// Invoked by Event Animation Clips
	/// </summary>
	public void OnWeaponSwingLeftColliderEnable()
	{
		// Turns the left melee collider on for the hitting part of a swing. It stays on until
		// OnEndSwingWeaponLeftAnim runs, and meleeWeapon must be assigned.
		meleeWeapon.leftSideMeleeCollider.enabled = true;
	}

	/// <summary>
	/// Invoked by Event Animation Clips
	/// </summary>
	public void OnWeaponSwingRightColliderEnable()
	{
		// Turns the right melee collider on; it stays on until OnEndSwingWeaponRightAnim runs.
		meleeWeapon.rightSideMeleeCollider.enabled = true;
	}

	/// <summary>
	/// Invoked by Event Animation Clips
	/// </summary>
	public void OnEndSwingWeaponRightAnim()
	{
		// Turns the right collider off again so the weapon stops registering hits between swings.
		meleeWeapon.rightSideMeleeCollider.enabled = false;
	}

	/// <summary>
	/// Invoked by Event Animation Clips
	/// </summary>
	public void OnEndSwingWeaponLeftAnim()
	{
		// Turns the left collider off at the end of the swing.
		meleeWeapon.leftSideMeleeCollider.enabled = false;
	}
}
