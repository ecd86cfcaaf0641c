/*
 * Plain input state that writers such as mobile controls fill in and ActorController reads back
 * through matching properties.
 */
using UnityEngine;

/// <summary>
/// Auto-properties with no checks: axes default to 0 and buttons to false, and any value written,
/// including out-of-range axes, passes through unchanged.
/// </summary>
public class GameplayInputAction : InputAction {

    public float Vertical {
        get;
        set;
    }

    public float Horizontal {
        get;
        set;
    }

    public float Brake {
        get;
        set;
    }

    public float Gas {
        get;
        set;
    }

    public float Reverse {
        get;
        set;
    }

    public bool Attack {
        get;
        set;
    }

    public bool AttackLeft {
        get;
        set;
    }

    public bool AttackRight {
        get;
        set;
    }

    public bool PunchLeft {
        get;
        set;
    }

    public bool PunchRight {
        get;
        set;
    }

    public bool KickLeft {
        get;
        set;
    }

    public bool KickRight {
        get;
        set;
    }

    public bool Kick {
        get;
        set;
    }

    public bool Deflect {
        get;
        set;
    }

    public bool NitroDown {
        get;
        set;
    }

    public bool NitroPress {
        get;
        set;
    }

    public bool MeleeAttack
    {
        get;
        set;
    }

    public bool RangedAttack
    {
        get;
        set;
    }

    public bool SwitchMeleeWeapon
    {
        get;
        set;
    }

    public bool RangedAttackClick
    {
        get;
        set;
    }

    public bool MeleeAttackDown {
        get;
        set;
    }
}
