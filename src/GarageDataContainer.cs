/*
 * Asset listing the bikes, riders and weapons a player can pick in the garage, plus the layer
 * numbers for bikes and riders. OnEnable replaces missing lists with empty ones and publishes
 * read-only views of them; the lookup methods search those views by prefab name and return the
 * position, or -1 when nothing matches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class GarageDataContainer : ScriptableObject
{
    [SerializeField] int bikeLayer;
    [SerializeField] int riderLayer;
	[Tooltip("Bike that will be available for players to select")]
	[SerializeField] List<GarageBike> selectableBikes;
	[Tooltip("Rider (with optional helmets) that will be available for player to select")]
	[SerializeField] List<GarageRider> selectableRiders;
	[Tooltip("Weapons that will be available for player to select")]
	[SerializeField] List<GarageWeapon> selectableWeapons;

    public int BikeLayer => bikeLayer;

    public int RiderLayer => riderLayer;

    public ReadOnlyCollection<GarageBike> SelectableBikes { get; private set; }
    public ReadOnlyCollection<GarageRider> SelectableRiders { get; private set; }
    public ReadOnlyCollection<GarageWeapon> SelectableWeapons { get; private set; }

    /// <summary>
    /// Backing list for the bike view after ReconcileBikeList; it is created in OnEnable, so that
    /// method needs OnEnable to have run first.
    /// </summary>
    List<GarageBike> finalBikeList;

    void OnEnable()
    {
        if (selectableBikes == null)
        {
            selectableBikes = new List<GarageBike>();
        }
        SelectableBikes = selectableBikes.AsReadOnly();

        if (selectableRiders == null)
        {
            selectableRiders = new List<GarageRider>();
        }
        SelectableRiders = selectableRiders.AsReadOnly();

        if (selectableWeapons == null)
        {
            selectableWeapons = new List<GarageWeapon>();
        }
        SelectableWeapons = selectableWeapons.AsReadOnly();

        finalBikeList = new List<GarageBike>();
    }

    /// <summary>
    /// Copies the serialized bikes into finalBikeList and points SelectableBikes at it, so the view
    /// becomes a snapshot: later changes to selectableBikes stay hidden until this runs again.
    /// </summary>
    public void ReconcileBikeList()
    {
        finalBikeList.Clear();
        finalBikeList.AddRange(selectableBikes);
        SelectableBikes = finalBikeList.AsReadOnly();
    }

    /// <summary>
    /// Linear search that returns the first match, so with duplicate names the earlier index wins;
    /// an empty list or no match gives -1.
    /// </summary>
    public int GetBikeIndexByName(string name)
    {
        for (int i = 0; i < SelectableBikes.Count; ++i)
        {
            if (SelectableBikes[i].BikePrefab.Name == name)
            {
                return i;
            }
        }
        return -1;
    }
    public int GetRiderIndexByName(string name)
    {
        for (int i = 0; i < SelectableRiders.Count; ++i)
        {
            if (SelectableRiders[i].RiderPrefab.Name == name)
            {
                return i;
            }
        }
        return -1;
    }

    public int GetWeaponIndexByName(string name)
    {
        for (int i = 0; i < SelectableWeapons.Count; ++i)
        {
            if (SelectableWeapons[i].WeaponPrefab.WeaponName == name)
            {
                return i;
            }
        }
        return -1;
    }
}
