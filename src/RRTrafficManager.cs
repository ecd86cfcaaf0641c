using System;
using System.Collections;
using System.Collections.Generic;
using BradaNo.Tools;
using SGF;
using UnityEngine;

/// <summary>
/// Scene-level traffic controller: it fills a pool of cars once at gameplay initialization, then on
/// a timer despawns cars outside a node window around the lead actor and spawns a free pooled car
/// ahead of or behind it.
/// </summary>
public class RRTrafficManager : SceneManagerBase<RRTrafficManager> {
    
    #region Nested type: TrafficDensity

    public enum TrafficDensity {
        None,
        VeryLow,
        Low,
        Medium,
        High,
        VeryHigh,
        VeryVeryHigh,
        Highest
    }

    #endregion

    #region Nested type: TrafficDirection

    public enum TrafficDirection {
        None,
        Forward,
        Reverse
    }

    #endregion

    #region Debugging stuff

    /// <summary>
    /// Shadows UnityEngine.Debug inside this class so the Debug.Log calls here get a UTC timestamp
    /// prefix.
    /// </summary>
    public class Debug {
        #region Extra debug features

        static string getTimestamp() {
            return DateTime.UtcNow.ToString("HH:mm:ss.fff: ");
        }

        public static void Log(object /*!*/ obj, UnityEngine.Object context = null) {
            if (context == null)
                SGF.Debuger.Log(getTimestamp() + obj);
            else
                SGF.Debuger.Log(getTimestamp() + obj, context);
        }

        public static void LogError(object /*!*/ obj, UnityEngine.Object context = null) {
            if (context == null)
                SGF.Debuger.LogError(getTimestamp() + obj);
            else
                SGF.Debuger.LogError(getTimestamp() + obj, context);
        }

        public static void LogWarning(object /*!*/ obj, UnityEngine.Object context = null) {
            if (context == null)
                UnityEngine.Debug.LogWarning(getTimestamp() + obj);
            else
                UnityEngine.Debug.LogWarning(getTimestamp() + obj, context);
        }

        public static void LogException(Exception exception, UnityEngine.Object context = null) {
            UnityEngine.Debug.LogException(exception, context);
        }

        #endregion

        #region Mimicing (non-conditional) UnityEngine.Debug

        public static bool developerConsoleVisible {
            get { return UnityEngine.Debug.developerConsoleVisible; }
            set { UnityEngine.Debug.developerConsoleVisible = value; }
        }

        public static bool isDebugBuild {
            get { return UnityEngine.Debug.isDebugBuild; }
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color? color = null, float duration = 0f,
            bool depthTest = true) {
            Color c = color != null ? color.Value : Color.white;
            UnityEngine.Debug.DrawLine(start, end, c, duration, depthTest);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color? color = null, float duration = 0f,
            bool depthTest = true) {
            Color c = color != null ? color.Value : Color.white;
            UnityEngine.Debug.DrawRay(start, dir, c, duration, depthTest);
        }

        public static void Break() {
            UnityEngine.Debug.Break();
        }

        public static void DebugBreak() {
            UnityEngine.Debug.DebugBreak();
        }

        public static void ClearDeveloperConsole() {
            UnityEngine.Debug.ClearDeveloperConsole();
        }

        #endregion
    }

    #endregion
    
    #region Public fields

    /// <summary>
    /// Warning popup that happens if the current level has car rain switched on.
    /// </summary>
    [Tooltip("Warning popup that happens if the current level has car rain switched on.")]
    public Sprite carRainWarningHUDImage;
    /// <summary>
    /// Warning popup that happens if the current level has crazy mode traffic switched on.
    /// </summary>
    [Tooltip("Warning popup that happens if the current level has crazy mode traffic switched on.")]
    public Sprite crazyModeWarningHUDImage;

    [NonSerialized] public List<RRCar> pooledCars = new List<RRCar>();
    
    [NonSerialized] public List<GameObject> activeCarMeshList = new List<GameObject>();
    
    /// <summary>
    /// Set these enums with whatever traffic level settings you'd like.
    /// </summary>
    [NonSerialized] public TrafficDensity trafficDensity;
    [NonSerialized] public TrafficDirection rightLanesTrafficDirection;
    [NonSerialized] public TrafficDirection leftLanesTrafficDirection;
    [NonSerialized] public float forwardTrafficMaxSpeed;
    [NonSerialized] public float reverseTrafficMaxSpeed;
    [NonSerialized] public bool isTrafficCrazy;
    [NonSerialized] public bool enableCarRain;

    #endregion
    #region Editor Fields
    
    /// <summary>
    /// What vehicles will be spawnable in the scene.
    /// </summary>
    [SerializeField, Tooltip("What vehicles will be spawnable in the scene.")]
    private GameObject[] vehiclesPool;

    /// <summary>
    /// each index of this connects to the corresponding index in the vehiclesPool, to tell how many vehicles of that type to put in the pool.
    /// </summary>
    [SerializeField, Tooltip("each index of this connects to the corresponding index in the vehiclesPool, to tell how many vehicles of that type to put in the pool.")]
    private int[] vehiclesPoolCount;
    
    [SerializeField]
    private GameObject carRainCloud;

    [SerializeField] private bool DEBUG_TrafficFollowsAI;
    #endregion
    #region Private fields

    public static int despawnInFrontNodeIndex;
    /// <summary>
    /// Static so any code can read the current despawn window; the rear bound starts at node 6
    /// until the first window calculation runs.
    /// </summary>
    public static int despawnInRearNodeIndex = 6;

    private Actor furthestPlayer;
    private int numberOfCarsOnTrack;
    private bool spawnTraffic;
    private float timeOfNextDespawn;
    private float secondsBetweenSpawns;
    private float nextSpawnTime;

    public LayerMask DamageLayer;
    public LayerMask NoMotionBlurLayer;

    private RoadData roadData;
    private int laneIndexOfLastSpawn;

    [SerializeField]
    LayerMask VehicleLayers;

    int spawnInFrontNodeIndex;
    int spawnInRearNodeIndex;

    bool delayComplete;

    private Transform vehicleContainer;
    /// <summary>
    /// Created lazily on first access: under the scene's dynamic object container when a
    /// SceneManager exists, otherwise under this object.
    /// </summary>
    private Transform VehicleContainer {
        get {
            if (vehicleContainer == null) {
                if (Manager<SceneManager>.Instance != null) {
                    vehicleContainer = Manager<SceneManager>.Instance.DynamicObjectContainer.AddNewChild("Vehicles").transform;
                } else {
                    Debuger.LogWarning($"Unable to find '{typeof(SceneManager)}'");
                    vehicleContainer = transform.AddNewChild("Vehicles");
                }
            }
            return vehicleContainer;
        }
    }

    #endregion
    protected override bool Awake() {
        if(!base.Awake())
            return false;

        // The manager stays disabled, so Update never spawns, unless the base class reports it
        // actuated for gameplay.
        enabled &= IsActuatedForGameplay;

        return true;
    }

    #region Initialization

    // Called by the RRMission to give this object all of the references it'll need to do it's work.
    protected override bool AttemptToInitializeForGameplay() {
        if (GameMode.Current == null)
            throw new ActivationException($"{nameof(RRTrafficManager)}.{nameof(InitializeForGameplay)} relies on the existence of an {nameof(GameMode)}");
        if (GameMode.Current.CurrentMission == null)
            throw new ActivationException($"{nameof(RRTrafficManager)}.{nameof(InitializeForGameplay)} relies on the existence of an {nameof(GameMode)}.{nameof(GameMode.CurrentMission)}");
        if (!GameMode.Current.CurrentMission.IsMissionInitialized)
            throw new ActivationException($"{nameof(RRTrafficManager)}.{nameof(InitializeForGameplay)} relies on {nameof(GameMode)}.{nameof(GameMode.CurrentMission)}.{nameof(Mission.IsMissionInitialized)}");

        roadData                        =   Manager<SceneManager>.Instance.mainRoad;

        // gets all the vehicles ready so that we don't have to waste time making new vehicles every time a player completes a mission. We will still instantiate more if we need it.
        if (vehiclesPoolCount.Length < vehiclesPool.Length) {
            throw new ActivationException($"{nameof(RRTrafficManager)}.InitializeVehiclePool - Vehicle Pool length is not as long as the {nameof(vehiclesPool)} car array.");
        }

        // instantiate the array of prefabs the number of times provided by VehiclePoolCount array.
        int vehiclesPoolCountIndex = 0;
        for (int vehiclesPoolIndex = 0; vehiclesPoolIndex < vehiclesPool.Length; vehiclesPoolIndex++) {
            GameObject go = vehiclesPool[vehiclesPoolIndex];    
            if(go==null) continue;
            // The count index only advances for non-null prefabs, so a null prefab slot shifts
            // every later count one entry earlier.
            int carsOfThisTypeToInstantiate = vehiclesPoolCount[vehiclesPoolCountIndex];
            for (int i = 0; i < carsOfThisTypeToInstantiate; i++) {
                // Parks the car far below the map at a scattered position, e.g. index 0 with a
                // roll of 300 gives (600, -8000, ...), so pooled cars never show or overlap each
                // other.
                Vector3 pos = new Vector3(((vehiclesPoolCountIndex + 2) * UnityEngine.Random.Range(100, 600)), -8000, ((vehiclesPoolCountIndex + 2)*UnityEngine.Random.Range(100,600)));
                GameObject instantiatedCar = Instantiate(go, pos, transform.rotation);
                instantiatedCar.transform.SetParent(VehicleContainer);
                var car = instantiatedCar.GetComponent<RRCar>();
                car.RRInitializeCar(null);
                car.RRInitializeCarForScene();
                pooledCars.Add(car);
            }
            ++vehiclesPoolCountIndex;
        }

        // Dirty test - disable the rigidbody to avoid physics colliders from affecting the performance.
        // Appears to make a huge difference.
        for (int i = 0; i < pooledCars.Count; ++i)
            pooledCars[i].CarRigidbody.isKinematic = true;

        // Shuffled so that ChooseCarToSpawn, which takes the first idle car, does not always hand
        // out the same prefab type first.
        pooledCars.Shuffle();

        return true;
    }

    protected override bool AttemptToTeardownForGameplay() {
        for(int i = 0; i < pooledCars.Count; ++i)
            pooledCars[i].RRDeactuateCar();

        Debug.Log($"successfully Tore Down traffic manager for gameplay.");
        return true;
    }
    #endregion
    #region Actuation

    protected override bool AttemptToActuateForGameplay() {
        enabled = true;

        if (trafficDensity == TrafficDensity.None) {
            spawnTraffic = false;
        } else {
            spawnTraffic = true;
            delayComplete = false;
            // Also resets timeOfNextDespawn to the interval, so the first despawn pass waits until
            // Time.time reaches it.
            CalculateTrafficSpawnCoefficient();
        }
        
        // Started even when density is None, so a later in-game density change can start spawning
        // once the mission delay has passed.
        StartCoroutine(DelayBeforeStartingTraffic());

        // if car rain is set, send a wave of cars autonomously down the street.
        if (enableCarRain) {
            StartCoroutine(SpawnCarRainCars());
        }
        
        // Endless missions recenter the world, so node indices restart and the despawn window has
        // to be reset through OnRecenter.
        if(GameMode.Current.CurrentMission is EndlessMission)
            Manager<SceneManager>.Instance.roadManager.onRecenterEvent += OnRecenter;

        return true;
    }

    protected override bool AttemptToDeactuateForGameplay() {
        if (GameMode.Current.CurrentMission is EndlessMission)
            Manager<SceneManager>.Instance.roadManager.onRecenterEvent -= OnRecenter;

        // Kill routines and turn this to inactive so Update function won't run and traffic can't spawn
        StopAllCoroutines();
        enabled = false;

        return true;
    }

    #endregion
    #region Traffic Settings

    public void ChangeTrafficSettings(TrafficDensity trafficDensity, TrafficDirection rightLanesTrafficDirection, TrafficDirection leftLanesTrafficDirection, float reverseTrafficMaxSpeed, float forwardTrafficMaxSpeed, bool isTrafficCrazy, bool enableCarRain) {

        //performance
        if (DeviceInfo.PerformanceGrade == DeviceInfo.Performance.Low || DeviceInfo.PerformanceGrade == DeviceInfo.Performance.VeryLow) {
            this.trafficDensity = TrafficDensity.None; 
            this.rightLanesTrafficDirection = TrafficDirection.Forward; 
            this.leftLanesTrafficDirection = TrafficDirection.Forward; 
        }
        else {
            this.trafficDensity = trafficDensity;
            this.rightLanesTrafficDirection = rightLanesTrafficDirection;
            this.leftLanesTrafficDirection = leftLanesTrafficDirection;
        }

        this.reverseTrafficMaxSpeed = reverseTrafficMaxSpeed;
        this.forwardTrafficMaxSpeed = forwardTrafficMaxSpeed;
        this.isTrafficCrazy = isTrafficCrazy;
        this.enableCarRain = enableCarRain;

        // This checks the arguments, not the stored fields, so it still applies on low-end
        // devices.
        if (rightLanesTrafficDirection == TrafficDirection.None && leftLanesTrafficDirection == TrafficDirection.None)
            this.trafficDensity = TrafficDensity.None;
    }

    public void RemoveVehicleFromTrack(RRCar car) {
        car.RRDeactuateCar();
        car.RepairVehicle();
        car.CarRigidbody.isKinematic = true;
        // Sends the car back to the parking area below the map; the car is kinematic first so
        // moving it there causes no physics response.
        car.CarRigidbody.position = new Vector3(UnityEngine.Random.Range(00, 6000), -8000, UnityEngine.Random.Range(00, 6000));
        car.ToggleHeadLights(false);
    }
    #endregion
    #region Traffic Spawning

    private void CalculateRoadNodesToSpawnVehicleInFrontAndBehindPlayer()
    {
        RRPlayer playerLocal = GameMode.Current.Player;

        if(furthestPlayer == null && playerLocal != null) furthestPlayer = playerLocal.actor;

        //set desired nodes around the player
        //splitscreen multiplayer - use traffic nodes around the player farthest along the course
        int greatestNextPlayerNodeIndex = 0;
        // Starts at int.MaxValue so the first actor checked always sets the minimum.
        int smallestPrevPlayerNodeIndex = int.MaxValue;

        if(DEBUG_TrafficFollowsAI) {
            //calculate whether the player is the one farthest along the course
            for (int i = 0; i < Actor.AllActuated.Count; ++i) {
                Actor actor = Actor.AllActuated[i];

                if (actor.RRRoadPosition.NextNodeIndex > greatestNextPlayerNodeIndex) {
                    greatestNextPlayerNodeIndex = actor.RRRoadPosition.NextNodeIndex;
                    furthestPlayer = actor;
                }
                if (actor.RRRoadPosition.PrevNodeIndex < smallestPrevPlayerNodeIndex) 
                    smallestPrevPlayerNodeIndex = actor.RRRoadPosition.PrevNodeIndex;
            }
        } else if(playerLocal != null) {
            smallestPrevPlayerNodeIndex = playerLocal.actor.RRRoadPosition.PrevNodeIndex;
            greatestNextPlayerNodeIndex = playerLocal.actor.RRRoadPosition.NextNodeIndex;
        }

        // Window example: with the next node at 200 on a 1000-node road, cars despawn past node
        // 305, spawn ahead at 280, spawn behind at 140 and despawn behind below 150. Upper bounds
        // stop two nodes short of the end, presumably so a node after the spawn node always
        // exists.
        despawnInFrontNodeIndex = Mathf.Clamp(greatestNextPlayerNodeIndex + 105 , 6, roadData.nodes.Length - 2);
        spawnInFrontNodeIndex = Mathf.Clamp( greatestNextPlayerNodeIndex + 80 , 6, roadData.nodes.Length - 2);

        despawnInRearNodeIndex = Mathf.Clamp( smallestPrevPlayerNodeIndex - 50, 0, roadData.nodes.Length - 2);
        // The rear spawn node lies 10 nodes behind the rear despawn bound, so a car spawned behind
        // is out of range until its NextNodeIndex passes that bound.
        spawnInRearNodeIndex = Mathf.Clamp( smallestPrevPlayerNodeIndex - 60, 6, roadData.nodes.Length - 2);
    }


    /// <summary>
    /// After a recenter the player is near the start of the node array again, so the window goes
    /// back to 0..105 until the next calculation.
    /// </summary>
    void OnRecenter(Vector3 offset) {
        despawnInFrontNodeIndex = 105;
        despawnInRearNodeIndex = 0;
    }


    bool ChooseSpawnLane(out int laneIndex, out TrafficDirection trafficDirection) {
        laneIndex = -1;
        trafficDirection = TrafficDirection.None;

        // if left lanes are set to Traffic direction none, start in the right lane and vice versa.
        int min = roadData.trafficLaneRangeOverride.min <= 0 ? 1 : roadData.trafficLaneRangeOverride.min; // account for turns overriding 0 as an index due to serialization defaults.
        // Random.Range with ints excludes max, so max stays one past the last lane.
        int max = roadData.trafficLaneRangeOverride.max <= 0 ? roadData.NumberOfLanes + 1 : roadData.trafficLaneRangeOverride.max;
        // Restricts spawning to the lane group whose direction is not None.
        if (leftLanesTrafficDirection == TrafficDirection.None) {
            min = roadData.leftLaneOffsets.Length + 1;
        } else if (rightLanesTrafficDirection == TrafficDirection.None) {
            max = roadData.leftLaneOffsets.Length;
        }

        // try to not spawn a car in the same spot we just did
        laneIndex = UnityEngine.Random.Range(min,max);
        if (laneIndex == laneIndexOfLastSpawn) {
            // Steps to the next lane, wrapping to min at the exclusive upper bound, so the same
            // lane is not picked twice in a row.
            if (++laneIndex == max)
                laneIndex = min;
        }

        trafficDirection = laneIndex > roadData.leftLaneOffsets.Length ? rightLanesTrafficDirection : leftLanesTrafficDirection;
        return true;
    }


    /// <summary> Setup car spawn based on supplied placement.  </summary>
    RRCar SpawnCar(RRCar car, RoadPlacement spawnPlacement) {
        RRCarAIController carController = car.AIController;
        Rigidbody carRigidbody = car.CarRigidbody;

        laneIndexOfLastSpawn = spawnPlacement.laneIndex;
        // Signed offset from the road centre; a positive value means the right side.
        float newSpawnLane = roadData.GetLaneOffsetSigned(spawnPlacement.laneIndex, this);
        carController.laneDistanceFromRoadCenter = newSpawnLane;
        carController.actualDistanceFromRoadCenter = newSpawnLane;
        carController.shouldDriveOnRightSideOfRoad = newSpawnLane > 0f;
        carController.whichLaneAmISupposedToBeIn = spawnPlacement.laneIndex;

        // put car in it's new spot
        carRigidbody.position = spawnPlacement.worldPlacement.position + Vector3.up * 0.3f;
        carRigidbody.rotation = spawnPlacement.worldPlacement.rotation;
        carRigidbody.isKinematic = false;
        carRigidbody.velocity = Vector3.zero;
        carRigidbody.angularVelocity = Vector3.zero;

        // Clamped to 1..length-2 so both neighbour nodes passed to SetNodes below are valid
        // indices.
        spawnPlacement.nodeIndex = Mathf.Clamp(spawnPlacement.nodeIndex,1,roadData.nodes.Length - 2);

        // Tell the car whether to drive backwards so it starts going that way from the instant it spawns.
        if (spawnPlacement.flipDirection) {
            carController.driveCourseBackwards = true;
            carController.maxPossibleSpeed = reverseTrafficMaxSpeed;
            car.roadPosition.SetNodes(spawnPlacement.nodeIndex, spawnPlacement.nodeIndex + 1);
            car.enableClosePassZone();
        }
        else {
            carController.driveCourseBackwards = false;
            carController.maxPossibleSpeed = forwardTrafficMaxSpeed;
            // Forward cars have their previous node one index lower; reversed cars have it one
            // index higher, because they move toward lower indices.
            car.roadPosition.SetNodes(spawnPlacement.nodeIndex, spawnPlacement.nodeIndex - 1);
            car.disableClosePassZone();
        }

        if (carController.isThisACarRainVehicle) {
            car.disableClosePassZone();
            // Car rain vehicles drop in from 75 units above the spawn point.
            carRigidbody.position += new Vector3(0, 75.0f, 0);
            car.RRActuateCar(); 
            car.ResetVehicleToStartingConditions(true);
        }
        else {
            car.RRActuateCar();
            car.ResetVehicleToStartingConditions(isTrafficCrazy);
            // Restarts the AI loop so coroutines left over from the car's last use are stopped.
            carController.StopAllCoroutines();
            carController.StartCoroutine(carController.VehicleUpdate());
        }

        return car;
    }
    #endregion
    
    bool CheckIfVehicleNeedsToBeRemoved(RRCar car) {
        // if the car is out of range, remove it from the track
        if (car.roadPosition.NextNodeIndex < despawnInRearNodeIndex ||
            car.roadPosition.NextNodeIndex > despawnInFrontNodeIndex ||
            car.AIController.maxCurrentSpeed <= 0f) {
            RemoveVehicleFromTrack(car);
            return true;
        }

        // Only wrecked cars that are also airborne are considered here.
        if (!car.carHealthScript.isAlive && !car.amITouchingTheGround) {
            RRPlayer playerLocal = GameMode.Current.Player;
            
            // If you aren't splitscreen multiplayer or your bike hasn't moved farther than 350 units since spawning
            // the car can't respawn
            if (playerLocal == null ||
                Mathf.Abs(car.Transform.position.y - playerLocal.actor.RRBike.bikePosition.y) > 350f) {
                RemoveVehicleFromTrack(car);
                return true;
            }
        }

        return false;
    }

    public void ChangeTrafficSettings_DuringGame(TrafficDensity trafficDensity) {
        // This only sets the field; the call below overwrites it, and ChangeTrafficSettings
        // applies its own performance check.
        if (DeviceInfo.PerformanceGrade == DeviceInfo.Performance.VeryLow) {
            this.trafficDensity = TrafficDensity.None;
        }

        ChangeTrafficSettings(trafficDensity, rightLanesTrafficDirection, leftLanesTrafficDirection, reverseTrafficMaxSpeed, forwardTrafficMaxSpeed, isTrafficCrazy, enableCarRain);


        if (this.trafficDensity == TrafficDensity.None) {
            spawnTraffic = false;
        } else {
            spawnTraffic = true;
            CalculateTrafficSpawnCoefficient();
        }
    }

    /// <summary>
    /// Maps density to the spawn interval, halving at each step from High (1 s) up to Highest
    /// (0.125 s). None keeps the previous interval and logs an error.
    /// </summary>
    private void CalculateTrafficSpawnCoefficient() {
        switch (trafficDensity) {
            case TrafficDensity.VeryLow:
                secondsBetweenSpawns = 4;
                break;
            case TrafficDensity.Low:
                secondsBetweenSpawns = 3;
                break;
            case TrafficDensity.Medium:
                secondsBetweenSpawns = 2;
                break;
            case TrafficDensity.High:
                secondsBetweenSpawns = 1;
                break;
            case TrafficDensity.VeryHigh:
                secondsBetweenSpawns = .5f;
                break;
            case TrafficDensity.VeryVeryHigh:
                secondsBetweenSpawns = .25f;
                break;
            case TrafficDensity.Highest:
                secondsBetweenSpawns = .125f;
                break;
            default:
                Debuger.LogError($"Unimplemented {trafficDensity.GetType()}: {trafficDensity}");
                break;
        }
        
        timeOfNextDespawn = secondsBetweenSpawns;
    }

    private IEnumerator DelayBeforeStartingTraffic() {
        Mission currentMission = GameMode.Current.CurrentMission;
        // Polled once per frame until the mission clock reaches the mission's traffic delay.
        while (currentMission.MissionTime < currentMission.DelayBeforeStartingTraffic)
            yield return null;

        delayComplete = true;
    }

    void Update() {
        //despawn traffic and spawn it into new places.
        if (spawnTraffic == true && delayComplete) {
            SpawnTrafficCars();
        }
    }

    void SpawnTrafficCars() {
        // nextSpawnTime is kept between calls, so spawns follow the interval and slow-player delay.

        if (Time.time >= timeOfNextDespawn) {
            // Despawn checks run at most once per spawn interval, after the window has been
            // recomputed.
            timeOfNextDespawn = Time.time + secondsBetweenSpawns;

            CalculateRoadNodesToSpawnVehicleInFrontAndBehindPlayer();
            //foreach vehicle.
            for (int i = 0; i < pooledCars.Count; ++i) {
                if (pooledCars[i].IsCarRRActuated) {
                    CheckIfVehicleNeedsToBeRemoved(pooledCars[i]);
                }
            }
        }

        if (Time.time >= nextSpawnTime) {
            //default delay if the player is moving quickly so that the traffic wont bunch up behind the boss when that boss vehicle pulls ahead.
            //if player is moving slowly, cars can spawn as usual.
            float extraDelayBecauseBossVehicleIsMovingSlowly = 0;

            if (furthestPlayer != null) {
                float speed = furthestPlayer.RRBike.ForwardSpeed;
                // Speed thresholds in m/s: below 20 adds 2 s, below 40 adds 1 s, below 60 adds 0.5
                // s, above that nothing. A knocked-off rider always adds 3 s.
                if (speed < 20) //if player is moving below 20 m/s, delay by 2 seconds.
                {
                    extraDelayBecauseBossVehicleIsMovingSlowly = 2;
                }
                else if (speed < 40) //if player is moving 20m/s to below 40m/s, delay by 1 second.
                {
                    extraDelayBecauseBossVehicleIsMovingSlowly = 1;
                }
                else if (speed < 60) //if player is moving 40m/s to below 60m/s, delay by .5 seconds.
                {
                    extraDelayBecauseBossVehicleIsMovingSlowly = .5f;
                }
                else //if player is moving faster than 60m/s, spawn cars as normal.
                {
                    extraDelayBecauseBossVehicleIsMovingSlowly = 0;
                }

                //slow the delay a bit more if the player wreck, so other cars can keep chasing, ie, not "gap out" from the player while the player is busted on the road.
                if (furthestPlayer.RRBike.IsKnockedOffBike) {
                    extraDelayBecauseBossVehicleIsMovingSlowly = 3;
                }
            }

            nextSpawnTime = Time.time + secondsBetweenSpawns + extraDelayBecauseBossVehicleIsMovingSlowly;
            CalculateRoadNodesToSpawnVehicleInFrontAndBehindPlayer();
            PositionAndSpawnTrafficCar();
        }
    }

    private void PositionAndSpawnTrafficCar() {
        // Returns null when every pooled car is on the track.
        RRCar car = ChooseCarToSpawn();
        if (car == null) return;

        if(car.shouldWeSetAColorToThisCar)
            car.SetCarToRandomColor();

        // initialize these values so they can be used later to determine where to place and carRain cars
        TrafficDirection whichDirIsThisCarHeading;
        int spawnLane;
        // spawn a car that's a car rain car
        if (car.AIController.whichLaneAmISupposedToBeIn != 0) {
            whichDirIsThisCarHeading = car.AIController.whichLaneAmISupposedToBeIn > roadData.leftLaneOffsets.Length
                ? rightLanesTrafficDirection
                : leftLanesTrafficDirection;
            if (car.AIController.whichLaneAmISupposedToBeIn <= roadData.leftLaneOffsets.Length) {
                spawnLane = UnityEngine.Random.Range(1, roadData.leftLaneOffsets.Length + 1);
            }
            else {
                spawnLane = UnityEngine.Random.Range(roadData.leftLaneOffsets.Length + 1,
                    roadData.rightLaneOffsets.Length + roadData.leftLaneOffsets.Length + 1);
            }
        }
        else if (!ChooseSpawnLane(out spawnLane,out whichDirIsThisCarHeading)) {
            return;
        }
        
        //Is this a reversing lane?
        bool flipDirection = whichDirIsThisCarHeading == TrafficDirection.Reverse;

        //decide whether this lane spawns traffic in front of or behind the player
        bool spawnInFrontOfPlayer = (whichDirIsThisCarHeading == TrafficDirection.Reverse ||
                                     UnityEngine.Random.value > .5f);//if on a reverse course, automatically make the vehicels spawn in front of the player since the player is driving "forwards" into oncoming traffic.

        //create placement object to check if the spawn zone is free
        RoadPlacement checkForFreeSpawnSpot = new RoadPlacement {
            targetRoad = roadData,
            flipDirection = flipDirection,
            ignoreReversedRoad = true,
        };

        if (checkForFreeSpawnSpot.flipDirection) {
            car.enableClosePassZone();
        }
        else {
            car.disableClosePassZone();
        }

        //get the size of the car's colliders to determine how large the sphere must be to check whether all parts of the car have room to spawn based on it's mesh.
        Bounds bounds = car.carOnWorldColliders[0].bounds;
        for (int i = 1; i < car.carOnWorldColliders.Length; ++i) {
            bounds.Encapsulate(car.carOnWorldColliders[i].bounds);
        }
        Vector3 extents = bounds.extents;
        extents += new Vector3(.5f, .5f, 1f); //add a little buffer space in case other cars are a bit finicky, eg. not spawning inside another player.

        //do the calculations to figure out where the car can be spawned.
        bool canCarSpawnAtTheRoadspot = false;

        int numberOfTimesThisSpawnHasTried = 0;
        // Up to five placement attempts; each failure moves the spawn node toward the player.
        while (numberOfTimesThisSpawnHasTried++ < 5) {
            int newNodeIndex = spawnInFrontOfPlayer ? spawnInFrontNodeIndex : spawnInRearNodeIndex;

            //hack to make the vehicles reverse index much closer to the player. Needed because of vehicle speed differences.
            if (flipDirection && reverseTrafficMaxSpeed < 50) {
                newNodeIndex += 20;
            }


            //hack to make the vehicles forward index much farther from the player (so they don't only travel between the player's spawn points in Rush Hour). Needed because of vehicle speed differences.
            if (!flipDirection && forwardTrafficMaxSpeed > 65) {
                newNodeIndex -= 10;
            }


            newNodeIndex = Mathf.Clamp(newNodeIndex, 0, roadData.nodes.Length - 1);
            checkForFreeSpawnSpot.Set(newNodeIndex, spawnLane, this);


            // Uses the half-diagonal of the padded bounds as the radius, so the check is
            // conservative in every direction.
            canCarSpawnAtTheRoadspot = !Physics.CheckSphere(checkForFreeSpawnSpot.worldPlacement.position, extents.magnitude, VehicleLayers); // if there's not a car there , return true.

            if (canCarSpawnAtTheRoadspot)
                break;

            // The shift is written back to the stored spawn node, so it lasts until the next
            // window calculation. Example: extents.z of 3.2 shifts by 7 nodes.
            int desiredNodeShift = Mathf.CeilToInt(2 * extents.z);
            if (spawnInFrontOfPlayer)
                spawnInFrontNodeIndex -= desiredNodeShift;
            else
                spawnInRearNodeIndex += desiredNodeShift;
        }

        if (!canCarSpawnAtTheRoadspot) {
            // The counter has already been incremented past the last attempt, so 1 is subtracted
            // for the message.
            Debuger.LogWarning($"Failed to spawn a vehicle after {numberOfTimesThisSpawnHasTried-1} attempts.");
            return;
        }

        RRCarAIController carController = car.AIController;

        Rigidbody carRigidbody = car.CarRigidbody;

        carController.isThisACarRainVehicle = false;

        SpawnCar(car, checkForFreeSpawnSpot);

        if (isTrafficCrazy) {
            if (UnityEngine.Random.value < .25f) {
                carRigidbody.AddRelativeTorque(UnityEngine.Random.onUnitSphere, ForceMode.VelocityChange);
                //make the car push forward a little for a fun effect.
                RoadNode node = roadData.nodes[Mathf.Clamp(spawnInFrontNodeIndex - 58, 0, roadData.nodes.Length - 1)];

                Vector3 pushForwardDirection = node.position - checkForFreeSpawnSpot.worldPlacement.position;

                pushForwardDirection.y = 0;
                pushForwardDirection = pushForwardDirection.normalized;
                carRigidbody.AddForce(pushForwardDirection * 250f, ForceMode.Acceleration);
            }
        }
    }
    
    private IEnumerator SpawnCarRainCars() {
        Debug.Log("todo: spawn car rain cars");
        yield break;
    }

    /// <summary>
    /// Returns the first idle pooled car in shuffled order. New cars are never instantiated here.
    /// </summary>
    RRCar ChooseCarToSpawn () {
        RRCar carToSpawn = null;
        for (int i = 0; i < pooledCars.Count; ++i) {
            if (!pooledCars[i].IsCarRRActuated) {
                carToSpawn = pooledCars[i];
                break;
            }
        }
        ++numberOfCarsOnTrack;
        
        return carToSpawn;
    }
}
