using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger zone along one side of an advanced car that keeps the bikes riding beside the car on that
/// side, so the car can run them off the road.
/// </summary>
public class AdjacentRRBikeDetector : MonoBehaviour
{
	[System.NonSerialized]
	public List<Bike> listOfBikesInTriggerZone = new List<Bike>();

	private void OnTriggerEnter(Collider other)
	{
		Bike bike = BikeOf(other);
		if (bike != null && !listOfBikesInTriggerZone.Contains(bike)) { listOfBikesInTriggerZone.Add(bike); }
	}

	private void OnTriggerExit(Collider other)
	{
		Bike bike = BikeOf(other);
		if (bike != null) { listOfBikesInTriggerZone.Remove(bike); }
	}

	private void OnDisable()
	{
		listOfBikesInTriggerZone.Clear();
	}

	private static Bike BikeOf(Collider other)
	{
		Bike bike = other.GetComponent<Bike>();
		return bike != null ? bike : other.GetComponentInParent<Bike>();
	}
}
