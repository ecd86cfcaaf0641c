/*
 * Forwards each physics collision this object receives to the inherited collision impact-effect
 * check.
 */
using UnityEngine;

public class CosmeticRigidbodyColliderScript : CosmeticOnlyColliderScript {
	static bool didNoImpactEffectWarning;

	protected virtual void OnCollisionEnter(Collision collision) {
		CheckForOnCollisionEnterCosmeticImpactEffect(collision);
	}
}
