/*
 * Base component whose SetEffectStrength ignores its argument unless a subclass overrides it.
 */
using UnityEngine;

public class EffectModulator : MonoBehaviour {

	public virtual void SetEffectStrength(float EffectStrength) {
	}
}
