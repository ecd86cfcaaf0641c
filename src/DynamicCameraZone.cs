using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger box around the player's bike that keeps the other living riders inside it, so the
/// player's camera pivot can pull back when enemies come near.
/// </summary>
public class DynamicCameraZone : MonoBehaviour
{
	private readonly List<Actor> ridersInZone = new List<Actor>();

	/// <summary>
	/// True while another living rider is inside the zone.
	/// </summary>
	public bool AreRidersNear
	{
		get
		{
			ridersInZone.RemoveAll(rider => rider == null || !rider.gameObject.activeInHierarchy || (rider.RRHealthTracker != null && !rider.RRHealthTracker.isAlive));
			return ridersInZone.Count > 0;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		Actor rider = RiderOf(other);
		if (rider != null && !ridersInZone.Contains(rider))
		{
			ridersInZone.Add(rider);
		}
	}

	void OnTriggerExit(Collider other)
	{
		Actor rider = RiderOf(other);
		if (rider != null)
		{
			ridersInZone.Remove(rider);
		}
	}

	void OnDisable()
	{
		ridersInZone.Clear();
	}

	/// <summary>
	/// The rider, other than the player, whose bike the collider belongs to.
	/// </summary>
	private static Actor RiderOf(Collider other)
	{
		ActorUnchangingElements elements = other.GetComponent<ActorUnchangingElements>();
		if (elements == null || elements.actor == null || elements.actor.IsPlayer)
		{
			return null;
		}
		return elements.actor;
	}
}
