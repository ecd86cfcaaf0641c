using UnityEngine;

/// <summary>
/// The collider that bikes bump each other with. Two bikes that touch are pushed apart sideways, and
/// a rider bumped by another one gives him the kill credit for a short while (he may crash because
/// of it).
/// </summary>
public class BikeOnBikeColliderScript : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The sideways speed a bump gives each bike, away from the other.")]
	private float bumpSideSpeed = 4f;
	[SerializeField]
	[Tooltip("How long the bumping rider keeps the kill credit for the bumped one.")]
	private float bumpKillCreditDuration = 3f;

	public Actor AssociatedActor { get; private set; }

	public void SetupBikeOnBikeCollider(Actor actor)
	{
		AssociatedActor = actor;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (AssociatedActor == null || collision.gameObject == null) { return; }

		BikeOnBikeColliderScript other = collision.gameObject.GetComponentInParent<BikeOnBikeColliderScript>();
		if (other == null || other == this || other.AssociatedActor == null || other.AssociatedActor == AssociatedActor) { return; }

		Bike ourBike = AssociatedActor.RRBike;
		if (ourBike == null || ourBike.IsKnockedOffBike) { return; }

		// Each bike handles its own side of the bump: it is pushed away from the other one.
		Vector3 away = ourBike.bikePosition - other.AssociatedActor.RRBike.bikePosition;
		float side = Vector3.Dot(away, ourBike.bikeTransformRight) >= 0f ? 1f : -1f;
		ourBike.BikeRigidbody.velocity += ourBike.bikeTransformRight * side * bumpSideSpeed;

		if (AssociatedActor.RRHealthTracker != null)
		{
			AssociatedActor.RRHealthTracker.ClaimCreditForKill(other.AssociatedActor, bumpKillCreditDuration, MeleeCombatScript.KillType.Bump);
		}
	}
}
