using System.Collections.ObjectModel;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The garage's display of the player's choice. The garage bikes stand around a wheel that turns
/// the selected one to the front; the selected rider stands beside it. One of bike, rider or weapon
/// is being chosen at a time, and the Select calls move that choice.
/// </summary>
public class RRBikeSelectionWheel : MonoBehaviour
{
	private enum Selection
	{
		Bike,
		Rider,
		Weapon
	}

	[SerializeField]
	[Tooltip("Turns about its up axis to bring the selected bike to the front (local forward); this object when empty")]
	private Transform bikeWheel;

	[SerializeField]
	[Tooltip("Distance of each bike from the wheel's centre")]
	private float wheelRadius = 3f;

	[SerializeField]
	[Tooltip("Seconds the wheel takes to turn to the next bike")]
	private float turnDuration = 0.5f;

	[SerializeField]
	[Tooltip("Where the selected rider stands; this object when empty")]
	private Transform riderStand;

	private GameObject[] bikeInstances = new GameObject[0];
	private GameObject[] riderInstances = new GameObject[0];
	private Selection selection;

	public int SelectedBikeIndex { get; private set; }
	public int SelectedRiderIndex { get; private set; }
	public int SelectedWeaponIndex { get; private set; }

	public ReadOnlyCollection<GarageBike> AvailableBikes
	{
		get { return Garage.SelectableBikes; }
	}

	public ReadOnlyCollection<GarageRider> AvailableRiders
	{
		get { return Garage.SelectableRiders; }
	}

	public ReadOnlyCollection<GarageWeapon> AvailableWeapons
	{
		get { return Garage.SelectableWeapons; }
	}

	public GameObject SelectedBikeInstance
	{
		get { return SelectedBikeIndex < bikeInstances.Length ? bikeInstances[SelectedBikeIndex] : null; }
	}

	public GameObject SelectedRiderInstance
	{
		get { return SelectedRiderIndex < riderInstances.Length ? riderInstances[SelectedRiderIndex] : null; }
	}

	private static GarageDataContainer Garage
	{
		get { return Manager<Overseer>.Instance.GarageData; }
	}

	private void Awake()
	{
		if (bikeWheel == null)
		{
			bikeWheel = transform;
		}
		if (riderStand == null)
		{
			riderStand = transform;
		}
	}

	/// <summary>
	/// Builds the display the first time and starts from the bike, rider and weapon in use.
	/// </summary>
	public void RRActuate()
	{
		if (bikeInstances.Length == 0 && riderInstances.Length == 0)
		{
			BuildInstances();
		}

		SavedDataManager.PlayerSave save = SavedDataManager.playerSave;
		SelectedBikeIndex = Mathf.Max(0, Garage.GetBikeIndexByName(save.usedBike));
		SelectedRiderIndex = Mathf.Max(0, Garage.GetRiderIndexByName(save.usedRider));
		SelectedWeaponIndex = Mathf.Max(0, Garage.GetWeaponIndexByName(save.usedWeapon));
		selection = Selection.Bike;

		ShowSelection(true);
	}

	public void SwitchToBikeSelection()
	{
		selection = Selection.Bike;
	}

	public void SwitchToRiderSelection()
	{
		selection = Selection.Rider;
	}

	public void SwitchToWeaponSelection()
	{
		selection = Selection.Weapon;
	}

	public void SelectBikeOrRiderOrWeapon(int index)
	{
		switch (selection)
		{
			case Selection.Bike:
				SelectedBikeIndex = Mathf.Clamp(index, 0, Mathf.Max(0, AvailableBikes.Count - 1));
				break;
			case Selection.Rider:
				SelectedRiderIndex = Mathf.Clamp(index, 0, Mathf.Max(0, AvailableRiders.Count - 1));
				break;
			case Selection.Weapon:
				SelectedWeaponIndex = Mathf.Clamp(index, 0, Mathf.Max(0, AvailableWeapons.Count - 1));
				break;
		}
		ShowSelection(false);
	}

	/// <summary>
	/// Next and previous go round: after the last comes the first.
	/// </summary>
	public void SelectNextBikeOrRiderOrWeapon()
	{
		Step(1);
	}

	public void SelectPreviousBikeOrRiderOrWeapon()
	{
		Step(-1);
	}

	/// <summary>
	/// Makes the selection the player's choice in the save: a bike, rider or weapon the player owns
	/// becomes the one in use; one still locked is dropped for the one in use.
	/// </summary>
	public void SetValidateSelection()
	{
		SavedDataManager.PlayerSave save = SavedDataManager.playerSave;

		if (SelectedBikeIndex < AvailableBikes.Count)
		{
			GarageBike bike = AvailableBikes[SelectedBikeIndex];
			if (bike.IsLocked)
			{
				SelectedBikeIndex = Mathf.Max(0, Garage.GetBikeIndexByName(save.usedBike));
			}
			else
			{
				save.usedBike = bike.BikePrefab.Name;
			}
		}
		if (SelectedRiderIndex < AvailableRiders.Count)
		{
			GarageRider rider = AvailableRiders[SelectedRiderIndex];
			if (rider.IsLocked)
			{
				SelectedRiderIndex = Mathf.Max(0, Garage.GetRiderIndexByName(save.usedRider));
			}
			else
			{
				save.usedRider = rider.RiderPrefab.Name;
			}
		}
		if (SelectedWeaponIndex < AvailableWeapons.Count)
		{
			GarageWeapon weapon = AvailableWeapons[SelectedWeaponIndex];
			if (weapon.IsLocked)
			{
				SelectedWeaponIndex = Mathf.Max(0, Garage.GetWeaponIndexByName(save.usedWeapon));
			}
			else
			{
				save.usedWeapon = weapon.WeaponPrefab.WeaponName;
			}
		}

		SavedDataManager.SavePlayerDataAsync();
		ShowSelection(false);
	}

	private void Step(int direction)
	{
		int count;
		int current;
		switch (selection)
		{
			case Selection.Bike:
				count = AvailableBikes.Count;
				current = SelectedBikeIndex;
				break;
			case Selection.Rider:
				count = AvailableRiders.Count;
				current = SelectedRiderIndex;
				break;
			default:
				count = AvailableWeapons.Count;
				current = SelectedWeaponIndex;
				break;
		}
		if (count == 0)
		{
			return;
		}
		SelectBikeOrRiderOrWeapon((current + direction + count) % count);
	}

	/// <summary>
	/// Each bike sits on its own spoke of the wheel; only the selected rider is shown.
	/// </summary>
	private void BuildInstances()
	{
		ReadOnlyCollection<GarageBike> bikes = AvailableBikes;
		bikeInstances = new GameObject[bikes.Count];
		for (int i = 0; i < bikes.Count; i++)
		{
			Transform spoke = new GameObject("Spoke " + i).transform;
			spoke.SetParent(bikeWheel);
			spoke.localPosition = Vector3.zero;
			spoke.localRotation = Quaternion.Euler(0f, i * SpokeAngle, 0f);

			BikeAttributes bike = Instantiate(bikes[i].BikePrefab);
			bike.transform.SetParent(spoke);
			bike.transform.localPosition = Vector3.forward * wheelRadius;
			bike.transform.localRotation = Quaternion.identity;
			bikeInstances[i] = bike.gameObject;
		}

		ReadOnlyCollection<GarageRider> riders = AvailableRiders;
		riderInstances = new GameObject[riders.Count];
		for (int i = 0; i < riders.Count; i++)
		{
			RiderAttributes rider = Instantiate(riders[i].RiderPrefab);
			rider.transform.SetParent(riderStand);
			rider.transform.localPosition = Vector3.zero;
			rider.transform.localRotation = Quaternion.identity;
			rider.gameObject.SetActive(false);
			riderInstances[i] = rider.gameObject;
		}
	}

	private float SpokeAngle
	{
		get { return 360f / Mathf.Max(1, bikeInstances.Length); }
	}

	private void ShowSelection(bool immediate)
	{
		Vector3 wheelAngles = new Vector3(0f, -SelectedBikeIndex * SpokeAngle, 0f);
		bikeWheel.DOKill(false);
		if (immediate)
		{
			bikeWheel.localRotation = Quaternion.Euler(wheelAngles);
		}
		else
		{
			bikeWheel.DOLocalRotate(wheelAngles, turnDuration);
		}

		for (int i = 0; i < riderInstances.Length; i++)
		{
			riderInstances[i].SetActive(i == SelectedRiderIndex);
		}
	}
}
