/*
 * Places rows of weapon pickups on the road ahead of the player. InitializeForGameplay builds a
 * pool of four instances per configured prefab, parked far below the road, and TeardownForGameplay
 * destroys them. While the component is enabled, Update moves one pool group into a four-lane row
 * 400 units ahead and parks it again once the player is more than 25 units past it. Initialization
 * must come before actuation, because spawning indexes into the pool; in endless missions,
 * actuation also subscribes to road recentering.
 */
using System;
using System.Collections.Generic;
using BradaNo.Tools;
using SGF;
using UnityEngine;

public class PickupSummoner : MonoBehaviour
{
    [SerializeField] GameObject[] pickupsPool;
    /// <summary>
    /// One group per non-null prefab in pickupsPool; each inner list holds four pickups, one per
    /// lane.
    /// </summary>
    [NonSerialized] public List<List<WeaponPickup>> pooledWeaponPickups = new List<List<WeaponPickup>>();
    [SerializeField] int pickupsPoolCount = 4;
    [SerializeField] float secondsBetweenSpawns;
    /// <summary>
    /// Both times are compared against Time.time: one gates the passed-row check, the other the
    /// next new row.
    /// </summary>
    float timeOfNextDespawn;
    float nextSpawn;
    RoadData roadData;
    List<WeaponPickup> currentWeaponPickups;
    Transform pickupContainer;

    /// <summary>
    /// Created on first use under the scene's dynamic object container, or under this object when
    /// no SceneManager instance exists.
    /// </summary>
    Transform PickupContainer
    {
        get
        {
            if (pickupContainer == null)
            {
                if (Manager<SceneManager>.Instance != null)
                {
                    pickupContainer = Manager<SceneManager>.Instance.DynamicObjectContainer.AddNewChild("Pickups").transform;
                }
                else
                {
                    Debuger.LogWarning($"Unable to find '{typeof(SceneManager)}'");
                    pickupContainer = transform.AddNewChild("Pickups");
                }
            }
            return pickupContainer;
        }
    }

    /// <summary>
    /// Turns the component off unless it is already actuated, so Update cannot spawn anything
    /// before ActuateForGameplay.
    /// </summary>
    protected bool Awake()
    {
        enabled &= IsActuatedForGameplay;

        return true;
    }

    public bool IsInitializeForGameplay { get; private set; }
    /// <summary>
    /// Repeated calls return at once, so the pool is built only once until TeardownForGameplay
    /// clears the flag.
    /// </summary>
    public bool InitializeForGameplay()
    {
        if (IsInitializeForGameplay)
        {
            return true;
        }

        roadData = Manager<SceneManager>.Instance.mainRoad;
        int offsetIndex = 0;

        for (int i = 0; i < pickupsPool.Length; i++)
        {
            GameObject currentPooledPickup = pickupsPool[i];
            if (currentPooledPickup == null)
            {
                continue;
            }
            List<WeaponPickup> currentList = new List<WeaponPickup>();
            for (int j = 0; j < 4; j++)
            {
                // Puts the pickup far below the road, spread by prefab index and random offsets;
                // for example, index 0 gives x and z between 200 and 1198.
                Vector3 spawnPoint = new Vector3((offsetIndex + 2) * UnityEngine.Random.Range(100, 600), -8000f, (offsetIndex + 2) * UnityEngine.Random.Range(100, 600));
                GameObject placedPickup = Instantiate(currentPooledPickup, spawnPoint, transform.rotation) as GameObject;
                placedPickup.transform.SetParent(PickupContainer);
                WeaponPickup itemHolder = placedPickup.GetComponent<WeaponPickup>();
                currentList.Add(itemHolder);
            }
            pooledWeaponPickups.Add(currentList);
            offsetIndex++;
        }

        IsInitializeForGameplay = true;

        return true;
    }

    public bool TeardownForGameplay()
    {
        if (!IsInitializeForGameplay)
        {
            return true;
        }

        for (int i = 0; i < pooledWeaponPickups.Count; i++)
        {
            for (int j = 0; j < pooledWeaponPickups[i].Count; j++)
            {
                if (pooledWeaponPickups[i][j] != null)
                {
                    Destroy(pooledWeaponPickups[i][j].gameObject);
                }
            }
        }
        pooledWeaponPickups.Clear();
        currentWeaponPickups = null;

        IsInitializeForGameplay = false;

        return true;
    }

    public bool IsActuatedForGameplay { get; private set; }
    public bool ActuateForGameplay()
    {
        // Returns early when already enabled, so the recenter handler is never subscribed twice.
        if (isActiveAndEnabled)
        {
            return true;
        }

        enabled = true;

        if (GameMode.Current.CurrentMission is EndlessMission)
        {
            Manager<SceneManager>.Instance.roadManager.onRecenterEvent += OnRecenter;
        }

        IsActuatedForGameplay = true;

        return true;
    }

    public bool DeactuateForGameplay()
    {
        if (!isActiveAndEnabled)
        {
            return true;
        }

        if (GameMode.Current.CurrentMission is EndlessMission)
        {
            Manager<SceneManager>.Instance.roadManager.onRecenterEvent -= OnRecenter;
        }

        IsActuatedForGameplay = false;
        StopAllCoroutines();
        enabled = false;

        return true;
    }

    public void RemovePickupFromTrack(List<WeaponPickup> pickups)
    {
        for (int i = 0; i < pickups.Count; i++)
        {
            pickups[i].transform.position = new Vector3(0, -8000, 0);
        }
    }

    void Update()
    {
        SpawnPickups();
    }

    void SpawnPickups()
    {
        // Kept between calls, so a new row waits until the delay set at the last spawn has passed.

        if (Time.time >= timeOfNextDespawn && currentWeaponPickups != null)
        {
            // The check runs at most once per secondsBetweenSpawns; a row the player has not yet
            // passed by 25 units stays and is checked again on the next window.
            timeOfNextDespawn = Time.time + secondsBetweenSpawns;
            // Measured from lane 0 only; all four lanes share one z.
            if (GameMode.Current.Player.actor.VehicleTransform.position.z - currentWeaponPickups[0].transform.position.z > 25)
            {
                RemovePickupFromTrack(currentWeaponPickups);
                currentWeaponPickups = null;
            }
        }


        if (Time.time >= nextSpawn && currentWeaponPickups == null)
        {
            float randomFactor = 0;
            Actor playerActor = GameMode.Current.Player.actor;
            float currentForwardSpeed = playerActor.RRBike.ForwardSpeed;
            // Slower riding lengthens the wait: below 20 it adds 2 seconds, below 40 it adds 1,
            // below 60 it adds 0.5, otherwise nothing, and being knocked off overrides this with
            // 3.
            if (currentForwardSpeed < 20f)
            {
                randomFactor = 2f;
            }
            else if (currentForwardSpeed < 40f)
            {
                randomFactor = 1f;
            }
            else if (currentForwardSpeed < 60)
            {
                randomFactor = 0.5f;
            }
            else
            {
                randomFactor = 0f;
            }

            if (playerActor.RRBike.IsKnockedOffBike)
            {
                randomFactor = 3f;
            }

            // For example, secondsBetweenSpawns of 5 at speed 30 sets the next spawn 6 seconds
            // from now.
            nextSpawn = (Time.time + secondsBetweenSpawns) + randomFactor;

            int placePickupOnThisLane = UnityEngine.Random.Range(0, pooledWeaponPickups.Count);

            currentWeaponPickups = pooledWeaponPickups[placePickupOnThisLane];

            float spawnDistanceInFront = playerActor.VehicleTransform.position.z + 400;
            float placePickupHeight = 0.8f;

            // Casts down 20 units from height 10 at the spawn z, against the road layer only; on a
            // miss, the row sits at height 0.8.
            if (Physics.Raycast(new Ray(new Vector3(0, 10, spawnDistanceInFront), Vector3.down), out RaycastHit hit, 20, 1 << Manager<Overseer>.Instance.GeneralData.RoadLayer))
            {
                placePickupHeight = hit.point.y;
            }

            // Lanes sit at x -8.5, -3, 3 and 8.5, and these fixed indexes need four pickups in
            // every group.
            currentWeaponPickups[0].transform.position = new Vector3(-8.5f, placePickupHeight, spawnDistanceInFront);
            currentWeaponPickups[1].transform.position = new Vector3(-3f, placePickupHeight, spawnDistanceInFront);
            currentWeaponPickups[2].transform.position = new Vector3(3f, placePickupHeight, spawnDistanceInFront);
            currentWeaponPickups[3].transform.position = new Vector3(8.5f, placePickupHeight, spawnDistanceInFront);
        }
    }

    /// <summary>
    /// Shifts the live row by the recenter offset so it keeps its place on the moved road; parked
    /// pickups are left where they are.
    /// </summary>
    void OnRecenter(Vector3 offset)
    {
        if (currentWeaponPickups != null)
        {
            for (int i = 0; i < currentWeaponPickups.Count; i++)
            {
                currentWeaponPickups[i].transform.position -= offset;
            }
        }
    }
}
