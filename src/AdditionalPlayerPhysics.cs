/*
 * Keeps the player's bike from spinning wildly in collisions. At start it removes itself unless
 * its Bike belongs to a player actor. After that, any contact with an object tagged "Wall" or with
 * a body carrying a TAGBike zeroes the bike rigidbody's angular velocity. For TAGBike contacts it
 * also freezes Y rotation on enter and clears every constraint on exit.
 */
using UnityEngine;

public class AdditionalPlayerPhysics : MonoBehaviour
{
	[SerializeField] Bike bike;
	[Tooltip("If true, we'll kill our bike's angular velocity when it collides with a car. This will hopefully deal with the issue of the plyaer bouncing wildly off of a car on collisions.")]
	[SerializeField] bool DBzeroAngularVelOnCarCollision = true;
	[Tooltip("If true, we'll constrain our bike's ability to rotate around its Y axis when it collides with a car. This will hopefully deal with the issue of the plyaer bouncing wildly off of a car on collisions.")]
	[SerializeField] bool DBfreezeYRotationOnCarCollision = true;

	private void Start()
	{
		// With no Bike or no actor there is nothing to damp, so the component destroys itself
		// rather than dereferencing null in the collision callbacks.
		if (bike == null || bike.AssociatedActor == null)
		{
			Destroy(this);
			return;
		}
		if (bike.AssociatedActor.IsPlayer)
		{
			return;
		}
		Destroy(this);
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Wall")
		{
			if (DBzeroAngularVelOnCarCollision)
			{
				bike.BikeRigidbody.angularVelocity = Vector3.zero;
			}
		}
		if (collision.rigidbody == null || collision.rigidbody.GetComponent<TAGBike>() == null)
		{
			return;
		}
		if (DBzeroAngularVelOnCarCollision)
		{
			bike.BikeRigidbody.angularVelocity = Vector3.zero;
		}
		if (!DBfreezeYRotationOnCarCollision)
		{
			return;
		}
		// This assignment replaces every existing constraint flag with FreezeRotationY alone.
		bike.BikeRigidbody.constraints = RigidbodyConstraints.FreezeRotationY;
	}

	private void OnCollisionStay(Collision collision)
	{
		if (collision.gameObject.tag == "Wall")
		{
			if (DBzeroAngularVelOnCarCollision)
			{
				bike.BikeRigidbody.angularVelocity = Vector3.zero;
			}
		}
		if (collision.gameObject.GetComponent<TAGBike>() == null)
		{
			return;
		}
		if (DBzeroAngularVelOnCarCollision)
		{
			bike.BikeRigidbody.angularVelocity = Vector3.zero;
		}
	}

	private void OnCollisionExit(Collision collision)
	{
		if (collision.rigidbody == null || collision.rigidbody.GetComponent<TAGBike>() == null)
		{
			return;
		}
		if (DBzeroAngularVelOnCarCollision)
		{
			bike.BikeRigidbody.angularVelocity = Vector3.zero;
		}
		if (!DBfreezeYRotationOnCarCollision)
		{
			return;
		}
		// Constraints are set to None, not restored to whatever they were before the matching
		// enter.
		bike.BikeRigidbody.constraints = RigidbodyConstraints.None;
	}
}
