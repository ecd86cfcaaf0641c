using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BradaNo.Tools;
using Debug = SGF.Debuger;
using System;

/// <summary>
/// Per-rider setup read by the game. InitializeRider wires the colliders to one Actor and runs only
/// once until Teardown clears the flag.
/// </summary>
public class RiderAttributes : MonoBehaviour
{

    #region Public Variables

    public bool DEBUG_IsOptimized = false;

    [Header("Player-Specific"), Tooltip("When this rider is used by a player, the value here will dictate the player's special characteristics.")]
    public PlayerProfile playerProfile;

    [Tooltip("When this rider is selected by a player, these weapon icons will appear in the garage.  This should probably be a list of weapon prefabs themselves, but robin refuses to make use of these to assign the actual weapons that the player actor will actually use, so might as well keep them as sprites to avoid confusion.")]
    public Sprite[] playerProfileWeaponIcons;

    public enum PlayerProfile
    {
        VANILLA_0, VANILLA_1, VANILLA_2, VANILLA_3,
        NO_GUNS, SHOVEL_KNIGHT, HALLOWEEN, NO_SKILL_TREE,
        ONLY_GUNS, STUN_MAN, ONE_HEALTH_GROWING, NO_HEALTH_GAIN,
        NO_HEALTH, INFINITE_NITRO_AND_JUMP, SANTA, CRY_BABY_ONE_ARM,
        NO_DROPS_MAN
    }


    [Header("Settings")]
    // For now, its a string. In the future, we could replace it with a HashID to improve performance.

    [SerializeField]
    private string riderGUID;

    // The name of this rider when it is available as a rider in the character select menu.
    [SerializeField, Tooltip("If this rider becomes selectable, this name will appear in the GUI.")]
    private string riderName;
    public string Name { get { return riderName; } }

    // A description of this rider for the character select menu.
    [SerializeField, Tooltip("A description of this rider. Will be used for rider selection.")]
    private string description;
    public string Description { get { return description; } }

    // The base health multiplier of this rider.
    public float PlayerMaxHP;

    // The base attack multiplier of this rider.
    public float PlayerAttackMultiple;

    // Same as weapon attach location, but for the helmet, since players can now die.
    public Transform HelmetAttach;

    public Collider mainBodyCollider;
    public Collider mainHeadCollider;

    // Used to determine the attach location for weapons.
    public Transform LeftHandWeaponAttach;
    public Transform RightHandWeaponAttach;
    public Transform SpineWeaponAttach;

    [Tooltip(
        "A reference to the main mesh renderer of our rider")]
    public SkinnedMeshRenderer bodyMeshRenderer;

    // The configurable joints and bones in the entire rider's body.
    public RagdollBones bones;

    #region Public Struct
    [System.Serializable]
    public struct Location
    {
        public Vector3 position;
        public Quaternion rotation;
        public Transform locationParent;
        public Transform locationTransform;

        /// <summary>
        /// Position is stored relative to the given parent, or as localPosition when none is given.
        /// Rotation is always local to the transform's own parent, so the two can use different
        /// spaces.
        /// </summary>
        public void OnValidate(Transform locationTransform, Transform parent = null)
        {
            position = parent != null ? parent.InverseTransformPoint(locationTransform.position) : locationTransform.localPosition;   // Save it as a point local to given parent to account for any scaling issues.
            rotation = locationTransform.localRotation;
            // A null parent falls back to the transform's own parent, which is also the space
            // localPosition was read in.
            locationParent = parent ?? locationTransform.parent;
            this.locationTransform = locationTransform;
        }

        public void OnDrawGizmos()
        {
            // Needs locationParent set by OnValidate. It still works after Initialize, because
            // only the parent and the stored offset are used.
            Vector3 pos = locationParent.TransformPoint(position);

            Gizmos.color = new Color(1f, 0f, 1f, 0.8f);
            Gizmos.DrawSphere(pos, 0.03f);
        }

        /// <summary>
        /// Destroys the marker object. The saved position and rotation stay, so the marker is not
        /// needed at runtime.
        /// </summary>
        public void Initialize()
        {
            UnityEngine.Object.Destroy(locationTransform.gameObject);
            locationTransform = null;
        }
    }
    #endregion

    public Location WeaponAttachSpine;

    public Transform headObject;

    // Handy dictionary for finding bones
    public Dictionary<string, Transform> initBones;

    public RiderAdditionalInfo riderAdditionalInfo;

    public Transform unlockEffectPoint;

    #endregion

    #region Properties
    public Actor AssociatedActor { get; private set; }

    public bool IsRiderInitialized { get; private set; }
    #endregion

    #region Interface

    /// <summary>
    /// Initializes the references and colliders required for this rider to function.
    /// </summary>
    /// <param name="actor">Actor whose rider instance this belongs to.</param>
    public void InitializeRider(Actor actor)
    {
        // Repeated calls are no-ops. After Teardown, a new call redoes everything, including
        // rebuilding initBones.
        if (IsRiderInitialized)
        {
            return;
        }

        AssociatedActor = actor;

        if (mainBodyCollider != null)
        {
            // The body collider must carry a TAGRiderBodyArea; GetComponent returns null otherwise
            // and this assignment throws.
            mainBodyCollider.GetComponent<TAGRiderBodyArea>().associatedActor = actor;
            var hpCollider = mainBodyCollider.GetComponent<HPColliderScript>();
            if (hpCollider != null)
            {
                hpCollider.InitializeHpCollider(actor.RRHealthTracker);
            }
            else
            {
                Debug.LogWarning("The main body collider on rider " + name + " is missing its AttackableColliderScript!");
            }
        }
        else
        {
            Debug.LogWarning("Can't find the main body collider on rider " + name);
        }


        if (mainHeadCollider != null)
        {
            var hpOfMainHeadCollider = mainHeadCollider.GetComponent<HPColliderScript>();
            if (hpOfMainHeadCollider != null)
            {
                hpOfMainHeadCollider.InitializeHpCollider(actor.RRHealthTracker);
            }
            else
            {
                Debug.LogWarning("The main head collider on rider " + name + " is missing its AttackableColliderScript!");
            }
        }
        else
        {
            Debug.LogWarning("Can't find the main head collider on rider " + name);
        }

        // This call also reads HPColliderScript from both colliders, so each non-null collider
        // must have one, whatever the warnings above report.
        SetBikeRigidbodyForBodyColliderImpactEffects(actor.RRBike.BikeRigidbody);
        IsRiderInitialized = true;

        // Initialize initBones dictionary for current rider
        initBones = new Dictionary<string, Transform>();
        for (var b = 0; b < bodyMeshRenderer.bones.Length; ++b)
        {
            // Dictionary.Add throws on a repeated key, so bone names on the skinned mesh must be
            // unique.
            initBones.Add(bodyMeshRenderer.bones[b].name, bodyMeshRenderer.bones[b]);
        }
    }

    /// <summary>
    /// Tears down this rider instance and breaks the associate object references.
    /// </summary>
    /// <returns>true if the teardown was successful.</returns>
    public bool Teardown()
    {
        // Always returns true, whether or not the rider was initialized.
        if (!IsRiderInitialized)
        {
            return true;
        }

        IsRiderInitialized = false;
        return true;
    }

    /// <summary>
    /// Automatically keeps the transforms in sync with the values in the struct when a value is changed in the inspector.
    /// </summary>
    private void OnValidate()
    {
        // Uses a direct child named "Chest" as the space. If none is found, the parent is null and
        // the spine transform's own parent is used.
        WeaponAttachSpine.OnValidate(SpineWeaponAttach, transform.FindChild("Chest"));
    }

    public void DeactivateHeadCollider()
    {
        // No null check here, unlike the reactivation below; the head collider must still exist.
        mainHeadCollider.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the bike that this rider's rigidbody is a part of (these are duplicated rigidbody references they exist so that we don't apply that rigidbody's collision forces to unaffected rigidbodies in the 
    /// world (again, THIS IS DONE BECAUSE RIGIDBODY COLLISION IS RECURSIVE).  Also makes sure we get collision from any object our main bike isn't currently colliding with while we're colliding with said object.
    /// a propped up part can never push you, but this ensures you'll get a push off of it if you're already in contact)
    /// </summary>
    /// <param name="referenceRigidbody">The bike body rigidbody on the bike the rider/rider body belongs to.</param>
    public void SetBikeRigidbodyForBodyColliderImpactEffects(Rigidbody referenceRigidbody)
    {
        if (mainBodyCollider != null)
        {
            mainBodyCollider.GetComponent<HPColliderScript>().associatedRigidbody = referenceRigidbody;
        }

        if (mainHeadCollider != null)
        {
            mainHeadCollider.GetComponent<HPColliderScript>().associatedRigidbody = referenceRigidbody;
        }
    }

    // Waits a short moment, then reactivates the head collider.
    public IEnumerator WaitThenReactivateHeadCollider()
    {
        // The head collider stays off for 0.3 s of scaled time.
        yield return new WaitForSeconds(.3f);

        // some mechanics obliterate the stunman head, so we should allow for there to be not one to reactivate
        if (mainHeadCollider != null)
        {
            mainHeadCollider.gameObject.SetActive(true);
        }

        yield break;
    }

    #endregion
}
