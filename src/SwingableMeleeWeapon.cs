/*
 * Holds a swung melee weapon's damage values, attack sounds and player and AI speed settings. A
 * broken weapon deals a third of its player damage. Critical-attack particle effects are created
 * on first request, for one hand or for both hands.
 */
using UnityEngine;
using SGF;

public class SwingableMeleeWeapon : MeleeWeaponBase
{
    public float WeaponBaseAttackDamagePts;
    public float WeaponBaseAttackDamagePtsForAI;

    public AudioSource[] AttackAudioSources;

    public bool IsTwoHandedWeapon;

    /// <summary>
    /// Ordered from slowest to fastest.
    /// </summary>
    public enum MeleeWeaponAttackSpeed
    {
        SLOWEST,
        VERY_SLOW,
        SLOW,
        FAST
    }

    /// How fast is this weapon when used by a player?  This value will influence animation
    /// speed, and other parameters
    [Tooltip("How fast is this weapon when used by a player?  This value will influence animation speed, and other parameters")]
    public MeleeWeaponAttackSpeed playerWpnAttackSpeed;

    /// How fast is this weapon when used by an AI?  This value will influence animation
    /// speed, and other parameters
    [Tooltip("How fast is this weapon when used by an AI?  This value will influence animation speed, and other parameters")]
    public MeleeWeaponAttackSpeed AIWpnAttackSpeed;

    /// <summary>
    /// Settable only inside this class; GetPlayerWeaponDamagePoints reads it.
    /// </summary>
    public bool IsBroken { get; private set; }

	/// <summary>
	/// Example: base damage 30 gives 9.9 when broken. The AI damage field is not scaled here.
	/// </summary>
	public float GetPlayerWeaponDamagePoints(){
		if(IsBroken){
			return WeaponBaseAttackDamagePts * 0.33f;
		}
		return WeaponBaseAttackDamagePts;
	}

    // Re crit attack VFX


    [SerializeField]
    private Transform critAttackEffectPlacement;
    [SerializeField]
    private Transform otherHandCritAttackEffectPlacement;

    [SerializeField]
    private ParticleSystem critAttackPartEffectPrefab;


    private ParticleSystem critAttackParticleEffect;

    /// <summary>
    /// On first access, instantiates the prefab at critAttackEffectPlacement's position and
    /// rotation and parents it to that placement's parent. Later accesses return the same instance.
    /// Without a prefab it logs a warning and returns null on every access.
    /// </summary>
    public ParticleSystem CritAttackParticleEffect
    {
        get
        {
            if (critAttackParticleEffect == null)
            {
                if (critAttackPartEffectPrefab != null)
                {
                    critAttackParticleEffect = Instantiate(critAttackPartEffectPrefab);
                    Transform critAttackParticleEffectTfrm = critAttackParticleEffect.transform;
                    critAttackParticleEffectTfrm.position = critAttackEffectPlacement.position;
                    critAttackParticleEffectTfrm.rotation = critAttackEffectPlacement.rotation;
                    critAttackParticleEffectTfrm.SetParent(critAttackEffectPlacement.parent);
                }
                else
                {
                    Debuger.LogWarning("No critical attack particle effect prefab setup for this weapon.");
                }

            }
            return critAttackParticleEffect;
        }

    }
   
    private ParticleSystem otherHandCritAttackParticleEffect;

    /// <summary>
    /// Returns null for a one-handed weapon. Otherwise it creates a second instance of the same
    /// prefab at the other hand's placement, following the same caching rules.
    /// </summary>
    public ParticleSystem OtherHandCritAttackParticleEffect
    {
        get
        {
            if(!IsTwoHandedWeapon)
            {
                return null;
            }
            if (otherHandCritAttackParticleEffect == null)
            {
                if (critAttackPartEffectPrefab != null)
                {
                    otherHandCritAttackParticleEffect = Instantiate(critAttackPartEffectPrefab);
                    Transform critAttackParticleEffectTfrm = otherHandCritAttackParticleEffect.transform;
                    critAttackParticleEffectTfrm.position = otherHandCritAttackEffectPlacement.position;
                    critAttackParticleEffectTfrm.rotation = otherHandCritAttackEffectPlacement.rotation;
                    critAttackParticleEffectTfrm.SetParent(otherHandCritAttackEffectPlacement.parent);
                }
                else
                {
                    Debuger.LogWarning("No critical attack particle effect prefab setup for this weapon.");
                }

            }
            return otherHandCritAttackParticleEffect;
        }

    }
    
}
