using UnityEngine;

/// <summary>
/// Base for melee weapons, with one collider per side that is switched off together with the base
/// attack and deflect colliders.
/// </summary>
public abstract class MeleeWeaponBase : WeaponBase
{
    /// The range for this melee weapon.  We use this value to calculate where the AI will attack, among other things
    public float weaponRange;

    /// This collider (which is a child transform of this object in the hierarchy, must have a collider child object
    /// that will be tripped whenever our Weapon Attack collider does.  It will activate as soon as we start our
    /// weapon attack animation, and deactivate when we release our trigger.
    public Collider leftSideMeleeCollider;
    public Collider rightSideMeleeCollider;


    private Mesh leftSideMeleeColliderMesh;
    private Transform leftSideMeleeColliderTransform;
    private Mesh rightSideMeleeColliderMesh;
    private Transform rightSideMeleeColliderTransform;

    // Use this for initialization
    protected override void Start ()
    {
        // call down the chain
        base.Start();

	}

    // When our target (player or AI's) melee collider is triggered, MeleeCombatScript, who some player created,
    // will call this function, reporting back about the trigger.  In other words, we triggered somebody ELSE's MeleeCombatScript,
    // and now we're telling OUR MeleeCombatScript about it to squelch it.

    public void OurMeleeWeaponAttackColliderHitSomething(Collider otherColliderThatWasHit)
    {
        // A hit is only passed on while our melee combat is actuated, so contacts outside an
        // attack are ignored.
        if (!associatedActor.UnchangingElements.myMeleeCombatScript.IsMeleeCombatActuated) return;
        associatedActor.UnchangingElements.myMeleeCombatScript.OurMeleeWeaponAttackCollision(otherColliderThatWasHit);
    }

    // wen we're executing a melee action, we must watch out for a collision because we
    // stop colliding with ourselves.
    public override void DisableAttackAndDeflectWeaponColliders()
    {
        base.DisableAttackAndDeflectWeaponColliders();
        leftSideMeleeCollider.enabled = false;
        rightSideMeleeCollider.enabled = false;



    }

    /// <summary>
    /// A weapon in the middle of an active critical attack can't be deflected; in every other crit
    /// state it can.
    /// </summary>
    public virtual bool CanBeDeflected()
    {
        if (associatedActor.UnchangingElements.myMeleeCombatScript.CurrentMeleeWeaponCritAttackState == MeleeCombatScript.CriticalAttackState.CRIT_ATTACK_ACTIVE) return false;
        return true;
    }

}
