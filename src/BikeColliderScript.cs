using UnityEngine;

/// <summary>
/// On the bike's body collider: links the collider back to the Actor riding the bike, and makes the
/// impact sparks when the bike scrapes along something that has a substance.
/// </summary>
public class BikeColliderScript : CosmeticOnlyColliderScript
{
	[System.NonSerialized]
	public Actor associatedActor;

	private void OnTriggerEnter(Collider other)
	{
		if (associatedActor == null) { return; }
		CheckForOnTriggerEnterCosmeticImpactEffect(other);
	}
}
