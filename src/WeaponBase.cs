/*
 * Abstract base for a weapon component, holding data set in the inspector (name, stow spot, HUD
 * slot and icons, type, damage type, physical objects, deflect colliders, group level, unlock
 * cost) plus an actuation state. ActuateWeapon and DeactuateWeapon switch this script on and off
 * together with a PlayerCombatController on the same GameObject, if there is one. IsWeaponActuated
 * guards both calls, so a repeated call does nothing. Start only logs warnings about missing data.
 * Hits on the deflect colliders are passed on to the associated actor's melee combat script, so
 * associatedActor must be assigned at runtime before any hit arrives.
 */
using UnityEngine;
using System;
using SGF;

public abstract class WeaponBase : MonoBehaviour
{
    /// <summary>
    /// Only ActuateWeapon and DeactuateWeapon change this flag, and each of them returns early when
    /// the flag already matches its target state.
    /// </summary>
    public bool IsWeaponActuated { get; private set; }

    [SerializeField]
    private string weaponName;
    public string WeaponName
    {
        get { return weaponName; }
    }

    public enum WeaponStowSpot
    {
        None,
        Back,
        Right_Hip,
        Left_Hip,
        On_Bike
    }
    public WeaponStowSpot weaponStowSpot;

    public enum WeaponHUDInventoryLocation
    {
        SLOT_ZERO,
        SLOT_ONE,
        SLOT_TWO,
        SLOT_THREE
    }
    public WeaponHUDInventoryLocation hudInventoryLocation;

    public Sprite HUDIconSelected;
    public Sprite HUDIconUnselected;

    public enum WeaponType
    {
        Other,
        Sledge,
        Katana,
        C4Explosive,
        Bat,
        Axe,
        Wrench,
    }
    public WeaponType typeOfWeapon;
    public WeaponType TypeOfWeapon
    {
        get { return typeOfWeapon; }
    }

    public enum WeaponDamageType
    {
        None,
        Stun,
        Sharp,
        Blunt,
        Bullets,
        Explosive,
        Axe
    }
    public WeaponDamageType weaponDamageType;
    /// <summary>
    /// Not serialized, so it is never stored in the prefab and stays unset until code assigns it;
    /// OurDeflectColliderWasHit reads it without a null check.
    /// </summary>
    [System.NonSerialized]
    public Actor associatedActor;

    [SerializeField]
    private GameObject PhysicalWeaponObject;
    public GameObject PhysicalWeapon
    {
        get { return PhysicalWeaponObject; }
    }
    [SerializeField]
    private GameObject PhysicalWeaponObjectAnotherHand;
    public GameObject PhysicalWeaponAnotherrHand
    {
        get { return PhysicalWeaponObjectAnotherHand; }
    }
    [SerializeField]
    private Collider PhysicalWeaponDroppedCollider;
    public Collider PhysicalWeaponDroppedOnGroundCollider
    {
        get { return PhysicalWeaponDroppedCollider; }
    }
    public Rigidbody PhysicalWeaponDroppedRigidbody;

    public Collider leftSideDeflectCollider;
    public Collider rightSideDeflectCollider;

    /// <summary>
    /// WeaponGroup.OnValidate overwrites this with the weapon's index in the group's array, so a
    /// hand-edited value is lost whenever that group is validated.
    /// </summary>
    public int weaponLevelInGroup;

    /// <summary>
    /// Turns off the attack and deflect colliders
    /// </summary>
    public virtual void DisableAttackAndDeflectWeaponColliders()
    {
        // Both deflect colliders are optional, and an unassigned one is skipped.
        if (leftSideDeflectCollider != null)
        {
            leftSideDeflectCollider.enabled = false;
        }
        if (rightSideDeflectCollider != null)
        {
            rightSideDeflectCollider.enabled = false;
        }
    }

    private Transform leftSideDeflectColliderTransform;
    private Transform rightSideDeflectColliderTransform;
    /// <summary>
    /// Transforms are cached only for colliders that are assigned; a missing collider leaves its
    /// cached transform unchanged.
    /// </summary>
    protected void SetupReferencesForDeflectCollidersGizmoDraw()
    {
        if (leftSideDeflectCollider != null)
        {
            leftSideDeflectColliderTransform = leftSideDeflectCollider.transform;
        }
        if (rightSideDeflectCollider != null)
        {
            rightSideDeflectColliderTransform = rightSideDeflectCollider.transform;
        }
    }

    public void OutDeflectColliderWasHit(Collider otherCollidrThatWasHit)
    {
        Debug.Log("TODO");
    }

    /// <summary>
    /// An override that does not call base.Start skips these checks.
    /// </summary>
    protected virtual void Start()
    {
        // These checks only log; the weapon keeps running with the missing data.
        if (string.IsNullOrEmpty(weaponName))
        {
            Debuger.LogWarning("Asset-Weapon does not have a weaponName assigned.\n" +
                "Weapon: '" + name + "'");
        }

        if (PhysicalWeaponObject == null)
        {
            Debuger.LogWarning("Asset-Weapon is missing physical object.\n" +
                "Weapon: '" + weaponName + "'");
        }

        if (weaponDamageType == WeaponDamageType.None)
        {
            Debuger.LogWarning("Asset-Weapon does not have a weapon damage type assigned.\n" +
                "Weapon: '" + weaponName + "'");
        }
    }

    /// <summary>
    /// Enables this script and our attack colliders
    /// </summary>
    public virtual void ActuateWeapon()
    {
        // This early return makes a second call while already actuated a no-op, so the controller
        // is not actuated twice.
        if (IsWeaponActuated)
        {
            return;
        }

        // The deflect colliders are turned off on every actuation, so the weapon starts with them
        // inactive.
        DisableAttackAndDeflectWeaponColliders();
        SetupReferencesForDeflectCollidersGizmoDraw();//for debug

        // The controller is looked up on this same GameObject and is actuated only when it is
        // present.
        PlayerCombatController playerCombatController 
            = GetComponent<PlayerCombatController>();
        if (playerCombatController != null)
        {
            playerCombatController.ActuatePlayerCombatController();
        }

        AICombatControllerBase aiCombatController
           = GetComponent<AICombatControllerBase>();
        if (aiCombatController != null)
        {
            Debuger.Log("todo");
        }

        // The script is enabled and the flag set last, after the colliders and controller are
        // prepared.
        enabled = true;
        IsWeaponActuated = true;
    }

    /// <summary>
    /// Disables this script and our attack colliders
    /// </summary>
    public void DeactuateWeapon()
    {
        if (!IsWeaponActuated)
        {
            return;
        }

        // In Unity, disabling a MonoBehaviour does not stop its running coroutines, so they are
        // stopped here explicitly before the script is disabled.
        StopAllCoroutines();
        enabled = false;

        PlayerCombatController playerCombatController
            = GetComponent<PlayerCombatController>();
        if (playerCombatController != null)
        {
            playerCombatController.DeactuatePlayerCombatController();
        }

        AICombatControllerBase aiCombatController
          = GetComponent<AICombatControllerBase>();
        if (aiCombatController != null)
        {
            Debuger.Log("todo");
        }

        IsWeaponActuated = false;
    }

    //called from our weapon object when its deflect colliders are hit
    public void OurDeflectColliderWasHit(Collider otherColliderThatWasHit)
    {
        // Forwards the hit collider to the actor's melee combat script, which handles the
        // collision.
        associatedActor.UnchangingElements.myMeleeCombatScript.CollisionOnOurDeflectCollider(otherColliderThatWasHit);
    }

    public int moneyCostToUnlock;
}
