/*
 * Passes anything that enters this weapon trigger to the parent melee weapon, if one is assigned.
 */
using UnityEngine;

public class MeleeColliderScript : MonoBehaviour
{
    public MeleeWeaponBase myParentWeaponScript;

    void OnTriggerEnter(Collider other)
    {
        if (myParentWeaponScript != null)
        {
            myParentWeaponScript.OurMeleeWeaponAttackColliderHitSomething(other);
        }
    }
}
