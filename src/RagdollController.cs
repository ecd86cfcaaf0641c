/*
 * Switches a rider between its animated skeleton and a physics ragdoll. RRInitialize detaches the
 * limb goal markers when goal animation is on and caches the local pose of each child transform.
 * It also makes the listed rigidbodies kinematic with colliders off and maps skinned-mesh bone
 * names to ragdoll bones; RRTeardown drops the cache and the map. ToggleRagdoll(true) restores
 * that pose, copies the rider's bones onto the ragdoll, hands the bodies to physics and rebinds
 * the rider's meshes to ragdoll bones by name; ToggleRagdoll(false) rebinds them to the rider.
 * While ragdolled and animating, FixedUpdate applies a decaying spin torque and pulls six limbs
 * toward goal points.
 */
using System.Collections;
using System.Collections.Generic;
using BradaNo.Tools;
using UnityEngine;

public class RagdollController : MonoBehaviour
{
    private const float RagdollAnimationForce = 10.0f;
    /// <summary>
    /// Starting torque for a forward spin; a backward spin starts at 2.5 times this, 7500.
    /// </summary>
    private const float RagdollInitSpinTorqueMagnitude = 3000.0f;
    /// <summary>
    /// Subtracted from the spin torque on each animated physics step, so a forward spin of 3000
    /// reaches zero after 150 steps and a backward one of 7500 after 375.
    /// </summary>
    private const float RagdollSpinTorqueSlowdownSpeed = 20.0f;

    /// <summary>
    /// When true, RRInitialize destroys the goal marker objects and each animated step pulls the
    /// six limbs; when false, each animated step only logs a warning.
    /// </summary>
    [UnityEngine.SerializeField]
    private bool DEBUG_OptimizeAnimGoals = false;
    /// <summary>
    /// Gates both the pose cache in RRInitialize and all of ToggleRagdoll, which returns early
    /// while this is false.
    /// </summary>
    public bool DEBUG_IsOptimized = false;
    
    /// <summary>
    /// The ragdoll's own named bones; the rider's matching bones are copied onto these when the
    /// ragdoll is enabled.
    /// </summary>
    public RagdollBones bones;
    /// <summary>
    /// Its bone list supplies the name-to-transform map; bone names must be unique, since
    /// Dictionary.Add throws on a duplicate key.
    /// </summary>
    public SkinnedMeshRenderer skinnedMeshRenderer;

    [Tooltip("All the parts of our ragdoll that have rigidbodies need to be dragged and dropped in here so they can be made " +
    "kinematic when we're not in ragdoll mode, and have their colliders disabled.")]
    public Rigidbody[] allRagDollRigidbodies;

    [Tooltip("The head rigidbody of our ragdoll. When our rider is knocked backward off his bike, we'll want to give this a push." +
    " Same for when he's knocked forward.")]
    public Rigidbody ragdollHead;
    
    [Tooltip("The root of our ragdoll. We'll apply torque to make it spin")]
    public Rigidbody ragdollRootBone;

    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its right knee trying to touch this ball")]
    public Transform RagdollAnimateKneeRGoal;
    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its right knee trying to touch the right knee ball.")]
    public Transform RagdollKneeRAnimObj;
    
    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its left knee trying to touch this ball")]
    public Transform RagdollAnimateKneeLGoal;
    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its left knee trying to touch the left knee ball.")]
    public Transform RagdollKneeLAnimObj;

    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its left hand trying to touch this ball")]
    public Transform RagdollAnimateHandLGoal;
    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its left hand trying to touch the left hand ball.")]
    public Transform RagdollHandLAnimObj;

    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its right hand trying to touch this ball")]
    public Transform RagdollAnimateHandRGoal;
    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its right hand trying to touch the right hand ball.")]
    public Transform RagdollHandRAnimObj;

    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its right foot trying to touch this ball")]
    public Transform RagdollAnimateFootRGoal;
    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its right foot trying to touch the right foot ball.")]
    public Transform RagdollFootRAnimObj;

    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its left foot trying to touch this ball")]
    public Transform RagdollAnimateFootLGoal;
    [Tooltip("Our ragdoll will 'animate' when it's in the air, with its  left foot trying to touch the left foot ball.")]
    public Transform RagdollFootLAnimObj;

    private bool inRagdollMode = false;
    /// <summary>
    /// Chosen by either animate method and read each step to pick the sign of the torque.
    /// </summary>
    private SpinDirection currentRagdollSpinDirection;
    /// <summary>
    /// Decays by RagdollSpinTorqueSlowdownSpeed per animated step and is never pushed below zero.
    /// </summary>
    private float currentRagdollSpinTorqueMagnitude = 0.0f;
    /// <summary>
    /// Compared with the root bone's speed; below it an until-settled animation ends.
    /// </summary>
    private float MinRagdollVelocityToAnimate = 7.0f;
    /// <summary>
    /// True for AnimateRagdollUntilSettled, false for AnimateUntilToldToStop.
    /// </summary>
    private bool stopAnimatingRagdollWhenVelocityLow;
    private bool animateRagdoll = false;

    [System.NonSerialized]
    public Actor associatedActor;
    /// <summary>
    /// Applied as an instant velocity change to the head, forward or backward along this object's
    /// forward axis.
    /// </summary>
    private float HeadJoltForce = 55.0f;

    /// <summary>
    /// Built by RRInitialize and set to null by RRTeardown; ToggleRagdoll(true) looks up every
    /// rider mesh bone name here, so a missing name throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, Transform> boneDictionary;



    /// <summary>
    /// Filled by OnValidate from the matching bone and goal transform fields below.
    /// </summary>
    public Anim KneeL;
    public Anim KneeR;
    public Anim HandL;
    public Anim HandR;
    public Anim FootL;
    public Anim FootR;

    /// <summary>
    /// Local poses of all child transforms in GetComponentsInChildren order; ToggleRagdoll pairs
    /// them with the current children purely by index, so the hierarchy's order and count must
    /// match the one cached.
    /// </summary>
    private List<TransformCache> initialTransforms = new List<TransformCache>(20);
    void FixedUpdate()
    {
        // Nothing runs unless the ragdoll is active and one of the animate methods has switched
        // animation on.
        if(inRagdollMode == false || animateRagdoll == false)
        {
            return;
        }
        // Devices graded Low skip limb and spin animation entirely, leaving the ragdoll to plain
        // physics.
        if (DeviceInfo.PerformanceGrade != DeviceInfo.Performance.Low)
        {
            UpdateRagdollAnimation();
        }
    }

    /// <summary>
    /// Editor callback that rebuilds each limb entry from its bone and goal pair; every pair must
    /// be assigned, because Anim.OnValidate reads a component and a local position from both.
    /// </summary>
    void OnValidate()
    {
        KneeL.OnValidate(RagdollKneeLAnimObj, RagdollAnimateKneeLGoal);
        KneeR.OnValidate(RagdollKneeRAnimObj, RagdollAnimateKneeRGoal);
        HandL.OnValidate(RagdollHandLAnimObj, RagdollAnimateHandLGoal);
        HandR.OnValidate(RagdollHandRAnimObj, RagdollAnimateHandRGoal);
        FootL.OnValidate(RagdollFootLAnimObj, RagdollAnimateFootLGoal);
        FootR.OnValidate(RagdollFootRAnimObj, RagdollAnimateFootRGoal);
    }

    void OnDrawGizmos()
    {
        KneeL.OnDrawGizmos();
        KneeR.OnDrawGizmos();
        HandL.OnDrawGizmos();
        HandR.OnDrawGizmos();
        FootL.OnDrawGizmos();
        FootR.OnDrawGizmos();
    }
    public bool IsRRInitialized { get; private set; }
    /// <summary>
    /// Runs once; later calls return true until RRTeardown clears the flag.
    /// </summary>
    public bool RRInitialize()
    {
        if (IsRRInitialized)
        {
            return true;
        }
        // Goal markers are unparented here, before the children are gathered, so they stay out of
        // the pose cache and do not shift its indices.
        DEBUG_DoOptimizeAnimGoals();

        if (DEBUG_IsOptimized)
        {
            // Inactive children are included so the cache lines up with the same call made in
            // ToggleRagdoll.
            var transforms = GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < transforms.Length; i++)
            {
                if (transforms[i] != null)
                {
                    initialTransforms.Add(new TransformCache(transforms[i]));
                }
            }
        }
        else
        {
            Debug.LogWarning("RAGDOLL ISN'T OPTIMIZED FOR SOME REASON! Object: " + gameObject.name, gameObject);
        }
        // The ragdoll starts frozen and non-colliding until ToggleRagdoll enables it.
        ToggleKinematic(true);
        ToggleColliders(false);
        IsRRInitialized = true;
        boneDictionary = new Dictionary<string, Transform>();
        for (int i = 0; i < skinnedMeshRenderer.bones.Length; i++)
        {
            boneDictionary.Add(skinnedMeshRenderer.bones[i].name, skinnedMeshRenderer.bones[i]);
        }
        return true;
    }
    /// <summary>
    /// Only forgets the cached pose and bone map; rigidbody and collider settings are left as they
    /// are.
    /// </summary>
    public bool RRTeardown()
    {
        if (!IsRRInitialized)
        {
            return true;
        }
        this.animateRagdoll = false;
        IsRRInitialized = false;
        this.boneDictionary = null;
        initialTransforms.Clear();
        return true;
    }

    /// <summary>
    /// Also stops pending collider activation and weapon-drop coroutines, since ToggleRagdoll
    /// starts those on this component.
    /// </summary>
    public void RRDeactuateRagdollController()
    {
        this.animateRagdoll = false;
        this.StopAllCoroutines();
    }

    /// <summary>
    /// The source position is expressed in srcParent's space and rebuilt in dstParent's space, so
    /// the destination keeps the same pose relative to its parent; the rotation's Euler angles pass
    /// through the same pair of direction transforms.
    /// </summary>
    private static void CopyBoneTransform(Transform srcParent, Transform src, Transform dstParent, Transform dst)
    {
        var dstPos = srcParent.InverseTransformPoint(src.position);
        var dstRot = srcParent.InverseTransformDirection(src.rotation.eulerAngles);
        dst.position = dstParent.TransformPoint(dstPos);
        dst.rotation = Quaternion.Euler(dstParent.TransformDirection(dstRot));
    }

    /// <summary>
    /// One limb's pull target: the goal is stored as a local offset under goalParent, so it moves
    /// with that parent after the marker object is gone.
    /// </summary>
    [System.Serializable]
    public struct Anim
    {
        public Transform bone;
        public Rigidbody boneRigidbody;
        public Vector3 goal;
        public Transform goalParent;
        public Transform goalTransform;


        public void OnValidate(Transform bone, Transform goal)
        {
            this.bone = bone;
            this.boneRigidbody = bone.GetComponent<Rigidbody>();
            this.goal = goal.localPosition;
            this.goalParent = goal.parent;
            goalTransform = goal;
        }

        public void OnDrawGizmos()
        {
            Vector3 pos = goalParent.TransformPoint(goal);
            Gizmos.color = new Color(1, 0, 0, .8f);
            Gizmos.DrawSphere(pos, 0.03f);
        }

        /// <summary>
        /// Detaches and destroys the marker object while goal and goalParent stay set; a second
        /// call finds goalTransform null and does nothing.
        /// </summary>
        public void Initialize()
        {
            if (goalTransform == null)
            {
                return;
            }
            goalTransform.parent = null;
            Destroy(goalTransform.gameObject);
            goalTransform = null;
        }

        /// <summary>
        /// Each call adds a fixed 4 units of velocity toward the goal, whatever the distance, so a
        /// limb 0.1 or 2 metres away gets the same pull.
        /// </summary>
        public void UpdatePhysicsAnimation()
        {
            if (bone != null && boneRigidbody != null && goalParent != null)
            {
                var pos = goalParent.TransformPoint(goal);
                Vector3 cacheForce = (pos - bone.position).normalized;
                boneRigidbody.AddForce(cacheForce * 4.0f, ForceMode.VelocityChange);
            }
        }
    }
    
    public void ToggleRagdoll(bool enableRagdoll, float timeToWaitBeforeActivatingColliders = 0.0f)
    {
        // Only logs; the method carries on without a bike.
        if(associatedActor.RRBike.rrBikeAttributes == null)
        {
            SGF.Debuger.LogError("Our rider has no motorcycle associated with him.");
        }

        WeaponSelector riderWeaponSelectScript = associatedActor.UnchangingElements.myWeaponSelectScript;

        if(this.DEBUG_IsOptimized == false)
        {
            return;
        }

        if (enableRagdoll)
        {
            this.inRagdollMode = true;
            // Cached local poses are written back by index without touching parents, undoing any
            // pose left from an earlier ragdoll.
            Transform[] ragdollBones = GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < initialTransforms.Count; i++)
            {
                initialTransforms[i].Apply(ragdollBones[i], false);
            }
            transform.position = associatedActor.RRRiderAttributes.transform.position;
            transform.rotation = associatedActor.RRRiderAttributes.transform.rotation;
            RagdollBones riderBones = associatedActor.RRRiderAttributes.bones;
            // Eleven rider bones are mirrored so the ragdoll starts in the rider's crash pose.
            CopyBoneTransform(riderBones.parent, riderBones.hips, bones.parent, bones.hips);
            CopyBoneTransform(riderBones.parent, riderBones.spine1, bones.parent, bones.spine1);
            CopyBoneTransform(riderBones.parent, riderBones.head, bones.parent, bones.head);
            CopyBoneTransform(riderBones.parent, riderBones.leftArm, bones.parent, bones.leftArm);
            CopyBoneTransform(riderBones.parent, riderBones.leftForeArm, bones.parent, bones.leftForeArm);
            CopyBoneTransform(riderBones.parent, riderBones.rightArm, bones.parent, bones.rightArm);
            CopyBoneTransform(riderBones.parent, riderBones.rightForeArm, bones.parent, bones.rightForeArm);
            CopyBoneTransform(riderBones.parent, riderBones.leftUpLeg, bones.parent, bones.leftUpLeg);
            CopyBoneTransform(riderBones.parent, riderBones.leftLeg, bones.parent, bones.leftLeg);
            CopyBoneTransform(riderBones.parent, riderBones.rightUpLeg, bones.parent, bones.rightUpLeg);
            CopyBoneTransform(riderBones.parent, riderBones.rightLeg, bones.parent, bones.rightLeg);

            // Physics takes over only after the pose is copied, so bodies start from the rider's
            // posture.
            ToggleKinematic(false);
            // Every non-null inventory weapon is dropped through its own coroutine with no delay.
            for (int i = 0; i < associatedActor.UnchangingElements.myWeaponSelectScript.allWeaponsInInventory.Length; i++)
            {
                if(associatedActor.UnchangingElements.myWeaponSelectScript.allWeaponsInInventory[i] != null)
                {
                    StartCoroutine(riderWeaponSelectScript.DropPhysicalWeaponObjectFromRidersBody(associatedActor.UnchangingElements.myWeaponSelectScript.allWeaponsInInventory[i], 0.0f));
                }
            }
            
            
            if (this.associatedActor.RRRiderAttributes.headObject != null)
            {
                this.associatedActor.RRRiderAttributes.headObject.SetParent(this.bones.head.parent);
            }
            

            // All bodies inherit the crashed bike's velocity with no spin, so the ragdoll
            // continues the bike's motion.
            var cacheSpeed = associatedActor.RRBike.crashedBikePhysicsModel.velocity;
            for(int i = 0; i < allRagDollRigidbodies.Length; i++)
            {
                this.allRagDollRigidbodies[i].velocity = cacheSpeed;
                this.allRagDollRigidbodies[i].angularVelocity = Vector3.zero;
            }

            // A positive delay lets the bodies separate before colliders switch on; zero or less
            // enables them at once.
            if (timeToWaitBeforeActivatingColliders > 0)
            {
                StartCoroutine(WaitThenActivateColliders(timeToWaitBeforeActivatingColliders));
            }
            else
            {
                ToggleColliders(true);
            }
            // The animator is disabled so it no longer poses the rider's bones.
            this.associatedActor.RiderAnim.myAnimator.enabled = false;

            // Each rider mesh is re-skinned onto the ragdoll bone with the same name; bounds are
            // then updated every frame so the mesh is not culled as the ragdoll moves.
            var array = this.associatedActor.RRRiderAttributes.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < array.Length; i++)
            {
                var bones = new Transform[array[i].bones.Length];
                for (int j = 0; j < array[i].bones.Length; j++)
                {
                    bones[j] = boneDictionary[array[i].bones[j].name];
                }
                array[i].bones = bones;
                array[i].updateWhenOffscreen = true;
            }
        }
        else
        {
            this.inRagdollMode = false;
            this.animateRagdoll = false;
            ToggleKinematic(true);
            ToggleColliders(false);

            // Moves the ragdoll far below the scene while it is not in use.
            this.transform.SetGlobalY(-500);
            if (this.associatedActor.RRRiderAttributes.headObject != null)
            {
                // The head object goes back under the rider's own head parent at that bone's local
                // position with no rotation.
                this.associatedActor.RRRiderAttributes.headObject.SetParent(this.associatedActor.RRRiderAttributes.bones.head.parent);
                this.associatedActor.RRRiderAttributes.headObject.localPosition = this.associatedActor.RRRiderAttributes.bones.head.localPosition;
                this.associatedActor.RRRiderAttributes.headObject.localRotation = Quaternion.identity;
            }

            // Name-to-bone map of the rider's original skeleton, used to undo the rebinding done
            // on enable.
            var initBones = this.associatedActor.RRRiderAttributes.initBones;

            var array = this.associatedActor.RRRiderAttributes.GetComponentsInChildren<SkinnedMeshRenderer>();
            
            for (int i = 0; i < array.Length; i++)
            {
                var bones = new Transform[array[i].bones.Length];
                for (int j = 0; j < array[i].bones.Length; j++)
                {
                    bones[j] = initBones[array[i].bones[j].name];
                }
                array[i].bones = bones;
                // Only non-player riders switch offscreen updates off again; the player's meshes
                // keep them on.
                if(!associatedActor.IsPlayer)
                {
                    array[i].updateWhenOffscreen = false;
                }
            }
            this.associatedActor.RiderAnim.myAnimator.enabled = true;
        }
    }


    IEnumerator WaitThenActivateColliders(float timeBeforeActivating)
    {
        yield return new WaitForSeconds(timeBeforeActivating);
        ToggleColliders(true);
    }

    public enum SpinDirection
    {
        None,
        Forward,
        Backward
    }

    /// <summary>
    /// Forward spin starts at 3000 torque with the head pushed forward; Backward starts at 7500
    /// with the head pushed back; None sets zero torque and pushes nothing. Animation ends once the
    /// root slows below the minimum speed.
    /// </summary>
    public void AnimateRagdollUntilSettled(SpinDirection ragdollSpin)
    {
        this.animateRagdoll = true;
        this.stopAnimatingRagdollWhenVelocityLow = true;
        currentRagdollSpinDirection = ragdollSpin;
        if(ragdollSpin == SpinDirection.Forward)
        {
            currentRagdollSpinTorqueMagnitude = RagdollInitSpinTorqueMagnitude;
            this.ragdollHead.AddForce(transform.forward * HeadJoltForce, ForceMode.VelocityChange);
        }
        else if (ragdollSpin == SpinDirection.Backward)
        {
            currentRagdollSpinTorqueMagnitude = RagdollInitSpinTorqueMagnitude * 2.5f;
            this.ragdollHead.AddForce(-transform.forward * HeadJoltForce, ForceMode.VelocityChange);
        }
        else
        {
            currentRagdollSpinTorqueMagnitude = 0;
        }
    }

    /// <summary>
    /// Leaves the torque magnitude as it was, so any spin still decaying continues and no new spin
    /// starts.
    /// </summary>
    public void AnimateUntilToldToStop(SpinDirection ragdollSpin)
    {
        this.animateRagdoll = true;
        this.currentRagdollSpinDirection = ragdollSpin;
        this.stopAnimatingRagdollWhenVelocityLow = false;
    }
    
    public void StopAnimatingRagdoll()
    {
        animateRagdoll = false;
    }

    /// <summary>
    /// Instant velocity change on the root bone pointing away from the attacker's position and
    /// scaled by killShotForce.
    /// </summary>
    public void ApplyGettingShotForceToBody(Vector3 positionOfOurAttacker, float killShotForce)
    {
        this.ragdollRootBone.AddForce((ragdollRootBone.transform.position - positionOfOurAttacker).normalized * killShotForce, ForceMode.VelocityChange);
    }
    private void ToggleKinematic(bool enableKinematic)
    {
        // Interpolation is on only while physics drives the bodies, and off while kinematic.
        RigidbodyInterpolation RigidInterp = enableKinematic ? RigidbodyInterpolation.None : RigidbodyInterpolation.Interpolate;
        for(int i = 0; i < this.allRagDollRigidbodies.Length; i++)
        {
            this.allRagDollRigidbodies[i].isKinematic = enableKinematic;
            this.allRagDollRigidbodies[i].interpolation = RigidInterp;
        }
    }

    /// <summary>
    /// Only a collider on each rigidbody's own GameObject is toggled; null entries and bodies
    /// without one are skipped.
    /// </summary>
    private void ToggleColliders(bool enableColliders)
    {
        for (int i = 0; i < allRagDollRigidbodies.Length; i++)
        {
            if (allRagDollRigidbodies[i] != null)
            {
                var col = allRagDollRigidbodies[i].GetComponent<Collider>();
                if (col != null)
                {
                    col.enabled = enableColliders;
                }
            }
        }
    }

    private void UpdateRagdollAnimation()
    {
        // Decays first, so with a fresh 3000 the first torque applied is 2980.
        this.currentRagdollSpinTorqueMagnitude = Mathf.Max(0, currentRagdollSpinTorqueMagnitude - RagdollSpinTorqueSlowdownSpeed);

        // Horizontal axis perpendicular to the direction of travel; when the root moves straight
        // up or down, or not at all, the axis is zero and no torque is added.
        Vector3 torqueAxis = Vector3.Cross(ragdollRootBone.velocity.normalized, Vector3.up);
        if (this.currentRagdollSpinTorqueMagnitude > 0)
        {
            if(this.currentRagdollSpinDirection == SpinDirection.Forward)
            {
                // Forward and Backward use opposite signs on the same axis, so they spin the body
                // in opposite directions.
                ragdollRootBone.AddTorque(torqueAxis * (-currentRagdollSpinTorqueMagnitude), ForceMode.VelocityChange);
            }
            else if(this.currentRagdollSpinDirection == SpinDirection.Backward)
            {
                ragdollRootBone.AddTorque(torqueAxis * (currentRagdollSpinTorqueMagnitude), ForceMode.VelocityChange);
            }
        }

        if (stopAnimatingRagdollWhenVelocityLow)
        {
            // Checked after the torque, so the step that ends animation still applies its spin and
            // limb pulls.
            if (ragdollRootBone.velocity.magnitude < MinRagdollVelocityToAnimate)
            {
                this.animateRagdoll = false;
            }
        }

        if (DEBUG_OptimizeAnimGoals)
        {
            KneeL.UpdatePhysicsAnimation();
            KneeR.UpdatePhysicsAnimation();
            HandL.UpdatePhysicsAnimation();
            HandR.UpdatePhysicsAnimation();
            FootL.UpdatePhysicsAnimation();
            FootR.UpdatePhysicsAnimation();
        }
        else
        {
            Debug.LogWarning("For some reason our ragdoll is set to use the old system!!!!!!!!!!!", gameObject);
        }
    }

    /// <summary>
    /// Does nothing unless goal animation is enabled; otherwise detaches and destroys each limb's
    /// goal marker.
    /// </summary>
    private void DEBUG_DoOptimizeAnimGoals()
    {
        if (!DEBUG_OptimizeAnimGoals)
        {
            return;
        }

        KneeL.Initialize();
        KneeR.Initialize();
        HandL.Initialize();
        HandR.Initialize();
        FootL.Initialize();
        FootR.Initialize();
    }
}
