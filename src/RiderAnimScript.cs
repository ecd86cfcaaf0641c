/*
 * Drives a rider's Animator while on a bike. It picks an animator controller for the menu or
 * gameplay scene, turns steering and throttle input into smoothed "lean" and "moveAlong" floats
 * each frame, and pins the player's hands and feet to the bike's IK targets. A limb is released
 * from its target while layer 1 or 2 plays an action that moves it, and combat requests become
 * Animator triggers. Setup has an order: InitializeRiderAnim caches the actor and bike targets,
 * then ActuateRiderAnim enables the component and assigns the controller; Update and OnAnimatorIK
 * read AssociatedActor, so initialization must come first. The public On... methods relay into the
 * actor's melee-combat and weapon-select scripts, setting and clearing their attack and kick
 * flags, while Update cancels those flags once layer 1 is no longer in a matching state.
 */
using DG.Tweening;
using SGF;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RiderAnimScript : MonoBehaviour
{

    /// <summary>
    /// Smoothed steering value written to the Animator "lean" float. Update moves it toward
    /// RRActorController.Horizontal and stops pushing it once it reaches -1 or 1, and bikerComeback
    /// eases it back while steering is zero.
    /// </summary>
    private float bikerLeanAngle;
    /// <summary>
    /// Smoothed throttle value written to "moveAlong". The Update checks keep it in the same -1 to
    /// 1 span, and bikerComeback eases it back while nitro is not held.
    /// </summary>
    private float bikerMoveAlong;

    private float reverseSpeed;

    /// <summary>
    /// IK goals copied from the actor's bike attributes in InitializeRiderAnim; OnAnimatorIK skips
    /// any goal whose target is null.
    /// </summary>
    private Transform IK_RightHandTarget;
    private Transform IK_RightFootTarget;
    private Transform IK_LeftHandTarget;
    private Transform IK_LeftFootTarget;

    private Bike bikeStatusCrashed;

    //01-22-18 added to use dual layer animation sys for gun aiming
    public RuntimeAnimatorController riderAC_gameplay;
    /// <summary>
    /// Controller used when the main menu scene is current. ActuateRiderAnim picks between this and
    /// riderAC_gameplay, and DrawWeaponFromBike and SetAimingGunToggle act only while the gameplay
    /// one is assigned.
    /// </summary>
    public RuntimeAnimatorController riderAC_mainmen;
    public Animator myAnimator;
    /// <summary>
    /// Replaced by the actor's bike GameObject in InitializeRiderAnim, so an Inspector value lasts
    /// only until then.
    /// </summary>
    public GameObject bikeRideOn;
    /// <summary>
    /// Full IK weights. As ints of 1 they pin the hands completely to their targets whenever
    /// OnAnimatorIK applies them.
    /// </summary>
    private int IK_rightWeight = 1;
    private int IK_leftWeight = 1;

    private bool useGunAimingAnimationSys = false;

    /// <summary>
    /// Gap between the current and requested "aimX" above which SetGunAimDirection eases toward the
    /// request instead of writing it directly.
    /// </summary>
    private float aimDeltaX = 0.1f;

    #region Properties

    /// <summary>
    /// Set by InitializeRiderAnim and not cleared by TeardownRiderAnim; most methods here
    /// dereference it without a null check.
    /// </summary>
    public Actor AssociatedActor { get; private set; }

    /// <summary>
    /// Read-only access to myAnimator.
    /// </summary>
    public Animator RRAnimator
    {
        get { return myAnimator; }
    }

    #endregion

    #region Startup

    private void Awake()
    {
        // The actuated flag is still false here unless ActuateRiderAnim already ran, so the
        // component normally starts disabled and Update does not run until actuation.
        enabled &= IsRiderAnimActuated;
    }

    public bool IsRiderAnimInitialized { get; private set; }

    /// <summary>
    /// Caches the actor and its bike's four IK targets. A second call while initialized is ignored,
    /// so switching actors needs TeardownRiderAnim first.
    /// </summary>
    public void InitializeRiderAnim(Actor actor)
    {
        if (IsRiderAnimInitialized == true)
        {
            return;
        }

        AssociatedActor = actor;

        IK_RightHandTarget = AssociatedActor.RRBikeAttributes.IK_TargetRightHand;
        IK_RightFootTarget = AssociatedActor.RRBikeAttributes.IK_TargetRightFoot;
        IK_LeftHandTarget = AssociatedActor.RRBikeAttributes.IK_TargetLeftHand;
        IK_LeftFootTarget = AssociatedActor.RRBikeAttributes.IK_TargetLeftFoot;

        bikeStatusCrashed = AssociatedActor.RRBike;

        bikeRideOn = AssociatedActor.RRBike.gameObject;

        IsRiderAnimInitialized = true;
    }

    #endregion

    #region Teardown

    /// <summary>
    /// Only clears the flag. The cached actor and targets stay in place until the next
    /// InitializeRiderAnim overwrites them.
    /// </summary>
    public void TeardownRiderAnim()
    {
        if (IsRiderAnimInitialized == false)
        {
            return;
        }

        IsRiderAnimInitialized = false;
    }

    #endregion

    #region Actuation

    public bool IsRiderAnimActuated { get; private set; }

    /// <summary>
    /// Enables the component and picks the controller by scene: the main menu turns root motion on
    /// so the animation moves the rider, and gameplay turns it off. Repeated calls are ignored
    /// until DeactuateRideAnim runs.
    /// </summary>
    public void ActuateRiderAnim()
    {
        if (IsRiderAnimActuated == true)
        {
            return;
        }
        enabled = true;

        // The scene is checked once per actuation. After a later scene change the controller stays
        // as it is until DeactuateRideAnim and ActuateRiderAnim run again.
        if (RRScene.MainMenu.IsCurrent())
        {
            myAnimator.runtimeAnimatorController = riderAC_mainmen;
            myAnimator.applyRootMotion = true;
        }
        else
        {
            myAnimator.runtimeAnimatorController = riderAC_gameplay;
            myAnimator.applyRootMotion = false;
        }

        IsRiderAnimActuated = true;
    }

    /// <summary>
    /// Disables the component so Update stops. The Animator and its assigned controller are left
    /// unchanged.
    /// </summary>
    public void DeactuateRideAnim()
    {
        if (IsRiderAnimActuated == false)
        {
            return;
        }

        enabled = false;

        IsRiderAnimActuated = false;
    }

    #endregion

    #region Animation

    /// <summary>
    /// Runs only for the player's actor. Each limb is pinned at full weight to its bike target
    /// unless a listed state is current on layer 1, or for the recoil states on layer 2. In that
    /// case no IK is set for that goal in this pass and the animation places the limb. The
    /// right-hand list also frees the hand while drawing a weapon or throwing forward.
    /// </summary>
    void OnAnimatorIK(int layerIndex)
    {
        if (AssociatedActor.IsPlayer == false)
        {
            return;
        }

        //01-22-18 added to use dual layer animation sys for gun aiming
        if (
                (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("PunchLeft")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackLeft_Fast_01")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackLeft_Fast_02")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackLeft_Slow_01")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackedBody")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("GunAimLeft")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("GunAimRight")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(2).IsName("GunKickBackLeft")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("ThrowBomb")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackBothSide")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("DeflectLeft")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackDeflectedLeft")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackDeflectedRight")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("DropLeft")) == false
                && IK_LeftHandTarget != null
            )
        {
            myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, IK_leftWeight);
            myAnimator.SetIKRotationWeight(AvatarIKGoal.LeftHand, IK_leftWeight);
            myAnimator.SetIKPosition(AvatarIKGoal.LeftHand, IK_LeftHandTarget.position);
            myAnimator.SetIKRotation(AvatarIKGoal.LeftHand, IK_LeftHandTarget.rotation);
        }

        //01-22-18 added to use dual layer animation sys for gun aiming
        if (
                (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("PunchRight")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackRight_Fast_01")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackRight_Fast_02")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackRight_Slow_01")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("DrawWeaponFromRiderBack")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("DrawWeaponFromBike")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackedBody")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("GunKickBack")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("GunAimLeft")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("GunAimRight")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(2).IsName("GunKickBackRight")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("ThrowBomb")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackBothSide")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("DeflectRight")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackDeflectedRight")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("AttackDeflectedLeft")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("DropRight")) == false
                && (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("ThrowForward")) == false
                && IK_RightHandTarget != null
            )
        {
            myAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, IK_rightWeight);
            myAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, IK_rightWeight);
            myAnimator.SetIKPosition(AvatarIKGoal.RightHand, IK_RightHandTarget.position);
            myAnimator.SetIKRotation(AvatarIKGoal.RightHand, IK_RightHandTarget.rotation);
        }

        //Left and right kick animations.
        if ((myAnimator.GetCurrentAnimatorStateInfo(1).IsName("KickLeft")) == false && IK_LeftFootTarget != null)
        {
            myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
            myAnimator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1);
            myAnimator.SetIKPosition(AvatarIKGoal.LeftFoot, IK_LeftFootTarget.position);
            myAnimator.SetIKRotation(AvatarIKGoal.LeftFoot, IK_LeftFootTarget.rotation);
        }

        if ((myAnimator.GetCurrentAnimatorStateInfo(1).IsName("KickRight")) == false && IK_RightFootTarget != null)
        {
            myAnimator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
            myAnimator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1);
            myAnimator.SetIKPosition(AvatarIKGoal.RightFoot, IK_RightFootTarget.position);
            myAnimator.SetIKRotation(AvatarIKGoal.RightFoot, IK_RightFootTarget.rotation);
        }
    }

    /// <summary>
    /// Skipped while the Animator is disabled. The order matters: the failsafe check runs first,
    /// then the lean and moveAlong steps, then bikerComeback, which may pull the same values back
    /// within the same frame.
    /// </summary>
    void Update()
    {
        if (myAnimator.enabled == false)
        {
            return;
        }

        CheckForAttackAndKickAnimationOverFailsafes();

        #region forLeanAnim

        // Steering left moves lean down at 8 per second but never below the input. At 60 fps
        // (deltaTime about 0.0167) each step is about 0.133, so from 0 toward -0.5 it goes -0.133,
        // -0.267, -0.4, and then -0.533 is clamped to -0.5. If the input shrinks while staying
        // negative, say from -0.8 to -0.3, the clamp snaps lean straight to -0.3.
        if (AssociatedActor.RRActorController.Horizontal < 0 && bikerLeanAngle > -1)
        {
            bikerLeanAngle -= 8 * Time.deltaTime;
            if (bikerLeanAngle < AssociatedActor.RRActorController.Horizontal)
            {
                bikerLeanAngle = AssociatedActor.RRActorController.Horizontal;
            }
            myAnimator.SetFloat("lean", bikerLeanAngle);
        }

        // Mirror of the left case for positive steering: capped at the input and no longer pushed
        // once lean reaches 1.
        if (AssociatedActor.RRActorController.Horizontal > 0 && bikerLeanAngle < 1)
        {
            bikerLeanAngle += 8 * Time.deltaTime;
            if (bikerLeanAngle > AssociatedActor.RRActorController.Horizontal)
            {
                bikerLeanAngle = AssociatedActor.RRActorController.Horizontal;
            }
            myAnimator.SetFloat("lean", bikerLeanAngle);
        }

        #endregion

        #region forMoveAlongAnim

        // Forward moveAlong builds only while throttle is positive, nitro is held and no attack is
        // in progress. It rises at 3 per second, capped at Vertical, and bikerComeback does not
        // pull it back while nitro is held.
        if (AssociatedActor.RRActorController.Vertical > 0
                && bikerMoveAlong < 1
                && AssociatedActor.RRActorController.Attack == false
                && AssociatedActor.RRActorController.NitroDown
            )
        {
            bikerMoveAlong += 3 * Time.deltaTime;
            if (bikerMoveAlong > AssociatedActor.RRActorController.Vertical)
            {
                bikerMoveAlong = AssociatedActor.RRActorController.Vertical;
            }
            myAnimator.SetFloat("moveAlong", bikerMoveAlong);
        }

        // Backward moveAlong needs only negative throttle. Without nitro, bikerComeback then adds
        // 2 per second, so the net fall is 1 per second: at deltaTime 0.02, -0.06 then +0.04 gives
        // -0.02 per frame, and the clamp to Vertical is applied before that addition.
        if (AssociatedActor.RRActorController.Vertical < 0 && bikerMoveAlong > -1)
        {
            bikerMoveAlong -= 3 * Time.deltaTime;
            if (bikerMoveAlong < AssociatedActor.RRActorController.Vertical)
            {
                bikerMoveAlong = AssociatedActor.RRActorController.Vertical;
            }
            myAnimator.SetFloat("moveAlong", bikerMoveAlong);
        }

        #endregion

        bikerComeback();
    }

    /// <summary>
    /// Backstop for the combat flags. If the melee script still reports a swing while layer 1's
    /// current state is not tagged "weaponSwing", and any transition under way does not lead into
    /// such a state, the swing is cancelled. Checking the next state during a transition keeps the
    /// flag while layer 1 is blending into a swing.
    /// </summary>
    private void CheckForAttackAndKickAnimationOverFailsafes()
    {
        if (AssociatedActor.UnchangingElements.myMeleeCombatScript.currentlyPerformingMeleeWeaponAttack == true)
        {
            if (myAnimator.GetCurrentAnimatorStateInfo(1).IsTag("weaponSwing") == false)
            {
                if (myAnimator.IsInTransition(1))
                {
                    if (myAnimator.GetNextAnimatorStateInfo(1).IsTag("weaponSwing") == false)
                    {
                        AssociatedActor.UnchangingElements.myMeleeCombatScript.CancelCurrentSwingingMeleeWeaponAttack();
                    }
                }
                else
                {
                    AssociatedActor.UnchangingElements.myMeleeCombatScript.CancelCurrentSwingingMeleeWeaponAttack();
                }
            }
        }

        // Kicks get the same check, matched by the KickLeft and KickRight state names rather than
        // by a tag.
        if (AssociatedActor.UnchangingElements.myMeleeCombatScript.currentlyKicking == true)
        {
            if (myAnimator.GetCurrentAnimatorStateInfo(1).IsName("KickLeft") == false && myAnimator.GetCurrentAnimatorStateInfo(1).IsName("KickRight") == false)
            {
                if (myAnimator.IsInTransition(1))
                {
                    if (myAnimator.GetNextAnimatorStateInfo(1).IsName("KickLeft") == false
                        && myAnimator.GetNextAnimatorStateInfo(1).IsName("KickRight") == false)
                    {
                        AssociatedActor.UnchangingElements.myMeleeCombatScript.CancelCurrentKick();
                    }
                }
                else
                {
                    AssociatedActor.UnchangingElements.myMeleeCombatScript.CancelCurrentKick();
                }
            }
        }
    }

    /// <summary>
    /// Sets one speed trigger alongside the side trigger the caller has already set. An enum value
    /// with no case here logs an error and sets no speed trigger, but the side trigger stays set.
    /// </summary>
    private void SetAppropriateSpeedTrigger(SwingableMeleeWeapon.MeleeWeaponAttackSpeed currentWeaponSpeedCategory)
    {
        switch (currentWeaponSpeedCategory)
        {
            case SwingableMeleeWeapon.MeleeWeaponAttackSpeed.SLOWEST:
                myAnimator.SetTrigger("SlowestWeaponTrigger");
                break;

            case SwingableMeleeWeapon.MeleeWeaponAttackSpeed.VERY_SLOW:
                myAnimator.SetTrigger("VerySlowWeaponTrigger");
                break;

            case SwingableMeleeWeapon.MeleeWeaponAttackSpeed.SLOW:
                myAnimator.SetTrigger("SlowWeaponTrigger");
                break;

            case SwingableMeleeWeapon.MeleeWeaponAttackSpeed.FAST:
                myAnimator.SetTrigger("FastWeaponTrigger");
                break;

            default:
                Debuger.LogError(string.Format("Unimplemented {0}: {1}", currentWeaponSpeedCategory.GetType(), currentWeaponSpeedCategory));
                break;
        }
    }

    /// <summary>
    /// Clears a still-pending right trigger, so an unconsumed request for the other side cannot
    /// fire after this one.
    /// </summary>
    public void MeleeAttackLeft(SwingableMeleeWeapon.MeleeWeaponAttackSpeed currentWeaponSpeedCategory)
    {
        myAnimator.ResetTrigger("attackRight");
        myAnimator.SetTrigger("attackLeft");
        SetAppropriateSpeedTrigger(currentWeaponSpeedCategory);
    }

    /// <summary>
    /// Mirror of MeleeAttackLeft: clears the pending left trigger first.
    /// </summary>
    public void MeleeAttackRight(SwingableMeleeWeapon.MeleeWeaponAttackSpeed currentWeaponSpeedCategory)
    {
        myAnimator.ResetTrigger("attackLeft");
        myAnimator.SetTrigger("attackRight");
        SetAppropriateSpeedTrigger(currentWeaponSpeedCategory);
    }

    public void MeleeAttackBothSide()
    {
        myAnimator.SetTrigger("attackBothSide");
    }

    public void AttackedBody()
    {
        myAnimator.SetTrigger("attackedBody");
    }

    public void DrawWeaponFromRiderBack()
    {
        myAnimator.SetTrigger("drawWeaponFromRiderBack");
    }

    /// <summary>
    /// Ignored while the main menu controller is assigned.
    /// </summary>
    public void DrawWeaponFromBike()
    {
        if (myAnimator.runtimeAnimatorController != riderAC_gameplay)
        {
            return;
        }

        myAnimator.SetTrigger("drawWeaponFromBike");
    }

    /// <summary>
    /// Acts only while the gameplay controller is assigned; passes the selection to the Animator's
    /// "aimingGun" bool.
    /// </summary>
    public void SetAimingGunToggle(bool isGunSelected)
    {
        if (myAnimator.runtimeAnimatorController != riderAC_gameplay)
        {
            return;
        }

        useGunAimingAnimationSys = isGunSelected;
        myAnimator.SetBool("aimingGun", isGunSelected);
    }

    /// <summary>
    /// When the gap from the current "aimX" exceeds aimDeltaX, each call moves 30% of the way. From
    /// 0 toward 1 this gives 0.3, 0.51, 0.657 and so on, and once within 0.1 the requested value is
    /// written as is. The hemisphere bool is set at once, and this method does not check which
    /// controller is assigned.
    /// </summary>
    public void SetGunAimDirection(bool aimOnRiderLeftHemisphere, float horizontalAimValue, float verticalAimValue = 0)
    {
        var currentAim = myAnimator.GetFloat("aimX");

        if (Mathf.Abs(currentAim - horizontalAimValue) > aimDeltaX)
        {
            horizontalAimValue = Mathf.Lerp(currentAim, horizontalAimValue, 0.3f);
        }

        myAnimator.SetBool("aimOnLeftHemi", aimOnRiderLeftHemisphere);
        myAnimator.SetFloat("aimX", horizontalAimValue);
    }

    /// <summary>
    /// Fires the side's kickback trigger and sets layer 2's weight to recoilLayerWeight, which no
    /// other method here changes. OnAnimatorIK frees the matching hand while layer 2 is in that
    /// side's kickback state.
    /// </summary>
    public void GunRecoil(float recoilLayerWeight, bool aimOnLeftHemi)
    {
        if (aimOnLeftHemi)
        {
            myAnimator.SetTrigger("gunKickBackLeft");
        }
        else
        {
            myAnimator.SetTrigger("gunKickBackRight");
        }

        myAnimator.SetLayerWeight(2, recoilLayerWeight);
    }


    public void ThrowGrenadeForBoss()
    {
        myAnimator.SetTrigger("throwBomb");
    }

    public void DeflectAttackLeft()
    {
        myAnimator.SetTrigger("deflectLeft");
    }

    public void DeflectAttackRight()
    {
        myAnimator.SetTrigger("deflectRight");
    }

    public void AttackDeflectedLeftSide()
    {
        myAnimator.SetTrigger("attackDeflectedLeft");
    }

    public void AttackDeflectedRightSide()
    {
        myAnimator.SetTrigger("attackDeflectedRight");
    }

    public void KickLeft()
    {
        myAnimator.SetTrigger("kickLeft");
    }

    public void KickRight()
    {
        myAnimator.SetTrigger("kickRight");
    }

    public void PunchLeft()
    {
        myAnimator.SetTrigger("punchLeft");
    }

    public void PunchRight()
    {
        myAnimator.SetTrigger("punchRight");
    }

    /// <summary>
    /// Uses the same "punchLeft" trigger as PunchLeft; AttachStickyBombRight likewise uses
    /// "punchRight".
    /// </summary>
    public void AttachStickyBombLeft()
    {
        myAnimator.SetTrigger("punchLeft");
    }

    public void AttachStickyBombRight()
    {
        myAnimator.SetTrigger("punchRight");
    }

    public void HoldDroppableWeaponRight()
    {
        Debug.Log("todo hold droppable weapon right");
    }

    public void HoldDroppableWeaponLeft()
    {
        Debug.Log("todo hold droppable weapon left");
    }

    public void LetGoOfDroppableWeapon()
    {
        Debug.Log("let go droppable weapon");
    }

    public void LetGoDroppableWeaponLeft()
    {
        myAnimator.SetTrigger("dropLeft");
    }

    public void LetGoDroppableWeaponRight()
    {
        myAnimator.SetTrigger("dropRight");
    }

    public void ThrowPipeBombForward()
    {
        myAnimator.SetTrigger("throwForward");
    }

    public void AttemptToPlayKickedAnimation(bool rightSide)
    {
        Debuger.Log("ToDo: kicked animation");
    }

    /// <summary>
    /// Eases the values back toward zero once their input is released: lean at 6 per second when
    /// Horizontal is exactly 0, and moveAlong at 2 per second when nitro is not held.
    /// </summary>
    private void bikerComeback()
    {
        if (AssociatedActor.RRActorController.Horizontal == 0)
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

        if (AssociatedActor.RRActorController.NitroDown == false)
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

    /// <summary>
    /// Sets the flag that CheckForAttackAndKickAnimationOverFailsafes watches; from then on the
    /// swing is cancelled once layer 1 leaves its weaponSwing states.
    /// </summary>
    public void OnWeaponSwingStart()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.currentlyPerformingMeleeWeaponAttack = true;
    }

    /// <summary>
    /// At end of warmup swing right anim, play sound and subEffects.
    /// </summary>
    public void OnEndWeaponSwingRightWarmupAnim()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.PlayMeleeAttackSoundAndShowWeaponEffects();
    }

    /// <summary>
    /// At end of warmup swing left anim, play sound and subEffects.
    /// </summary>
    public void OnEndWeaponSwingLeftWarmupAnim()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.PlayMeleeAttackSoundAndShowWeaponEffects();
    }

    /// <summary>
    /// At start of left swing anim, enable weapon's hitCollider.
    /// </summary>
    public void OnWeaponSwingLeftColliderEnable()
    {
        // Marks the swing as uninterruptable before enabling the left hit collider; the right and
        // both-side versions below do the same.
        AssociatedActor.UnchangingElements.myMeleeCombatScript.currentlyPerformingUninterruptableSwing = true;
        AssociatedActor.UnchangingElements.myMeleeCombatScript.EnableMeleeWeaponAttackCollider(MeleeCombatScript.AttackSide.LEFT);
    }

    /// <summary>
    /// At start of right swing anim, enable weapon's hitCollider.
    /// </summary>
    public void OnWeaponSwingRightColliderEnable()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.currentlyPerformingUninterruptableSwing = true;
        AssociatedActor.UnchangingElements.myMeleeCombatScript.EnableMeleeWeaponAttackCollider(MeleeCombatScript.AttackSide.RIGHT);
    }

    /// <summary>
    /// At start of "swing both side" anim, enable weapon's hitCollider.
    /// </summary>
    public void OnWeaponSwingBothSideColliderEnable()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.currentlyPerformingUninterruptableSwing = true;
        AssociatedActor.UnchangingElements.myMeleeCombatScript.EnableMeleeWeaponAttackCollider(MeleeCombatScript.AttackSide.BOTH);
    }

    /// <summary>
    /// Each end-of-swing method cancels through the melee script, the same call the failsafe in
    /// Update makes.
    /// </summary>
    public void OnEndSwingWeaponRightAnim()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.CancelCurrentSwingingMeleeWeaponAttack();
    }

    public void OnEndSwingWeaponLeftAnim()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.CancelCurrentSwingingMeleeWeaponAttack();
    }

    public void OnEndSwingWeaponBothSideAnim()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.CancelCurrentSwingingMeleeWeaponAttack();
    }

    /// <summary>
    /// Relays to the melee script, which notifies AI enemies that it is time to deflect.
    /// </summary>
    public void OnEnemiesShouldStartDeflectWeaponSwing()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.NotifyAIEnemiesItsTimeToDeflect();
    }

    public void OnEndKickLeftWarmupAnim()
    {
        Debug.Log("ToDo: kick sound");
    }

    public void OnEndKickRightWarmupAnim()
    {
        Debug.Log("ToDo: kick sound");
    }

    /// <summary>
    /// Sets the kicking flag that the failsafe checks against the KickLeft and KickRight states.
    /// </summary>
    public void OnKickingStart()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.currentlyKicking = true;
    }

    public void OnKickColliderLeftEnable()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.EnableKickingCollider(MeleeCombatScript.AttackSide.LEFT);
    }

    public void OnKickColliderRightEnable()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.EnableKickingCollider(MeleeCombatScript.AttackSide.RIGHT);
    }

    /// <summary>
    /// Cancels only when the melee script's current side is LEFT, so the end of a left kick leaves
    /// a kick on the other side running.
    /// </summary>
    public void OnEndKickLeftAnim()
    {
        if (AssociatedActor.UnchangingElements.myMeleeCombatScript.currentAttackSide != MeleeCombatScript.AttackSide.LEFT)
        {
            return;
        }

        AssociatedActor.UnchangingElements.myMeleeCombatScript.CancelCurrentKick();
    }

    public void OnEndKickRightAnim()
    {
        if (AssociatedActor.UnchangingElements.myMeleeCombatScript.currentAttackSide != MeleeCombatScript.AttackSide.RIGHT)
        {
            return;
        }

        AssociatedActor.UnchangingElements.myMeleeCombatScript.CancelCurrentKick();
    }

    /// <summary>
    /// Switches the melee weapon's critical-attack effects on; OnCriticalAttackEffectEnd switches
    /// them off.
    /// </summary>
    public void OnCriticalAttackEffectStart()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.Temp_ToggleCriticalAttackEffectsOnMeleeWeapon(true);
    }

    public void OnCriticalAttackEffectEnd()
    {
        AssociatedActor.UnchangingElements.myMeleeCombatScript.Temp_ToggleCriticalAttackEffectsOnMeleeWeapon(false);
    }

    /// <summary>
    /// Sends the drop to the pipe bomb controller on the selected weapon: the AI one for non-player
    /// actors, the player one otherwise. Nothing happens with no weapon selected or no matching
    /// component on it.
    /// </summary>
    public void OnDropBombAnim()
    {
        WeaponBase currentWeapon = AssociatedActor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;
        if (currentWeapon != null)
        {
            if (AssociatedActor.IsPlayer == false)
            {
                AIPipeBombCombatController currentWeaponAsAIPipeBomb = currentWeapon.GetComponent<AIPipeBombCombatController>();
                if (currentWeaponAsAIPipeBomb != null)
                {
                    currentWeaponAsAIPipeBomb.DropBombAnimationPlayed();
                }
            }
            else
            {
                PlayerPipeBombCombatController currentWeaponAsPlayerPipeBomb = currentWeapon.GetComponent<PlayerPipeBombCombatController>();
                if (currentWeaponAsPlayerPipeBomb != null)
                {
                    currentWeaponAsPlayerPipeBomb.DropBombAnimationPlayed();
                }
            }
        }
    }

    public void OnAttachStickyStart()
    {
        // As in OnDropBombAnim, a missing selected weapon or missing C4 component is ignored.
        PlayerC4CombatController playerC4bomb = SelectedC4Bomb();
        if (playerC4bomb == null)
        {
            return;
        }

        playerC4bomb.EnableStickyBombCollider();
    }

    public void OnAttachStickyEnd()
    {
        PlayerC4CombatController playerC4bomb = SelectedC4Bomb();
        if (playerC4bomb == null)
        {
            return;
        }

        playerC4bomb.DisableStickyBombCollider();
    }

    /// <summary>The selected weapon's C4 controller, or null with no weapon selected or no C4 on it.</summary>
    private PlayerC4CombatController SelectedC4Bomb()
    {
        WeaponBase currentWeapon = AssociatedActor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;
        return currentWeapon == null ? null : currentWeapon.GetComponent<PlayerC4CombatController>();
    }

    /// <summary>
    /// Plays the selected weapon's sound through the weapon-select script.
    /// </summary>
    public void OnHandMadeContactWithStowedPhysicalWeapon()
    {
        AssociatedActor.UnchangingElements.myWeaponSelectScript.PlayCurrentWeaponSelectedSound();
    }

    /// <summary>
    /// Walk and Idle set and clear the same "walk" bool.
    /// </summary>
    public void Walk()
    {
        myAnimator.SetBool("walk", true);
    }

    public void Idle()
    {
        myAnimator.SetBool("walk", false);
    }

    #endregion
}
