/*
 * Creates a cosmetic impact effect when this object's collider meets another, using substance tags
 * on both objects. The effect's position and rotation come from an optional override transform, or
 * from this object's own transform, which is also passed to the effects manager.
 */
using SGF;
using UnityEngine;

public class CosmeticOnlyColliderScript : ColliderScript {
	public Transform defaultImpactEffectsTransform;
	public bool useDefaultTransformX = true;
	public bool useDefaultTransformY = true;
	public bool useDefaultTransformZ = true;
	public bool useDefaultTransformRotation = true;

	protected void CheckForOnTriggerEnterCosmeticImpactEffect(Collider other) {
		TAGSubstance me = GetComponent<TAGSubstance>();
		// Both objects need a TAGSubstance; if either lacks one, no effect is made.
		if (me == null)
			return;

		TAGSubstance mate = other.GetComponent<TAGSubstance>();
		if (mate == null)
			return;

		Transform tran;
		if (defaultImpactEffectsTransform != null) {
			tran = defaultImpactEffectsTransform;
		} else {
			tran = transform;
		}

		// Create the effect. Positional and rotational transforms are somewhat specific, and can be modified in the prefab itself.
		Manager<ImpactEffectsManager>.Instance.CreateImpactEffect(me, mate, transform, tran.position, tran.rotation);
	}

	protected void CheckForOnCollisionEnterCosmeticImpactEffect(Collision collision) {
	}
}
