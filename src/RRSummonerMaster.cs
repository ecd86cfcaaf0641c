using System.Collections.Generic;
using UnityEngine;
using SGF;
using BradaNo.Tools;

/// <summary>
/// Drives dynamic enemy summoning each frame: pooled participants are parked inactive and moved
/// onto a viable road node when the global and per-group alive caps allow.
/// </summary>
public class RRSummonerMaster : MonoBehaviour 
{

	/// <summary>
	/// Base node offset for in-front summons; the player's speed can add up to 20 more nodes.
	/// </summary>
	private const int RoadNodesBetweenPlayerAndInFrontSummonNode = 27;
	
	/// <summary>
	/// Used when the closer behind node is on camera, so the summon happens farther back and out of
	/// view.
	/// </summary>
	private const int RoadNodesBetweenPlayerAndBehindSummonNodePlayerLooking = 7;
	private const int RoadNodesBetweenPlayerAndBehindSummonNodePlayerNotLooking = 3;
		
	public enum RelativeSummonPosEnum
	{
		BehindAllPlayers,
		InFrontOfAllPlayers,
		NotSummonedAtAll
	};

	// when we're going to summon an object, we'll scan to see if it hits one of these layers, to ensure that we're not trying to summon something over a chasm
	[SerializeField]
	[Tooltip("When we're going to summon an object, we'll scan to see if it hits one of these layers, to ensure that we're not trying to summon something over a chasm")]
	private LayerMask LayersToLandOn;
	
	// when we're going to summon an object, we'll check for objects on this layer to see if they're going to block our summon.
	[SerializeField]
	[Tooltip("When we're going to summon an object, we'll check for objects on this layer to see if they're going to block our summon.")]
	private LayerMask SpawnBlockingLayers;
	
	[Tooltip("Pre-summoned enemies should be listed here if they should count toward the max allowed alive enemies")]
	[SerializeField]
	private List<Participant> startingEnemies;
	
	/// <summary>
	/// Counts living dynamically summoned participants across all containers; it is compared
	/// against totalMaxSummonableAliveAllowed.
	/// </summary>
	private int currentTotalLivingSummonables = 0;
	
	[SerializeField]
	private bool onlyForAIBossToUse = false;
	
	[SerializeField]
	List<RRSummonedObjectGroup> SummonedObjects = new List<RRSummonedObjectGroup> ();
	
	[SerializeField]
	List<RRStaticPlacedObject> StaticPlacedObjects = new List<RRStaticPlacedObject>();
	
	[SerializeField]
	[Tooltip("Determines how many dynamically-summoned living RRParticipants (actors and advance cars) are allowed at one time.  Once this number is hit, no one else will be summoned until a dynamically summoned entity dies.")]
	public int totalMaxSummonableAliveAllowed = 5;

	public List<RRSummonedObjectGroupContainer> containersForSummonedObjectGroups = new List<RRSummonedObjectGroupContainer>();
	
	/// <summary>
	/// Runtime state for one summon group: its config, the last summon time and the pooled objects,
	/// including the original scene object.
	/// </summary>
	public class RRSummonedObjectGroupContainer
	{
		public RRSummonedObjectGroup SummonedObjectGroup;
		public float timeLastSummonOccurred;
		/// <summary>
		/// Only the participants currently placed and alive; the pool stays in
		/// ParticipantsAsGameObjects.
		/// </summary>
		public List<Participant> rrParticipantsSummonedFromThisSummoner = new List<Participant>();
		public List<GameObject> ParticipantsAsGameObjects = new List<GameObject>();
	}
	
	[System.Serializable]
	public class RRStaticPlacedObject
	{
		
		[Tooltip ("Which bike/car we should spawn")]
		public Participant vehicleToSpawn;
		[Tooltip ("The place to spawn the object")]
		public RoadPlacement roadPlacement;
	}
	
	/// <summary>
	/// A struct, so containers hold a copy of the slot and later edits to SummonedObjects do not
	/// reach them.
	/// </summary>
	[System.Serializable]
	public struct RRSummonedObjectGroup
	{
		public bool isEndless;
		[Tooltip ("If we want this summoner to summon its objects after a set duration from the scene start time, this is how long it will wait.")]
		public float timeToWaitBeforeAutoSummon;
		[Tooltip ("How much time we'll wait between 'summoning' each object in our list")]
		public float timeBetweenSummons;
		[Tooltip ("Which bike/car we should spawn")]
		public Participant vehicleToSpawn;
		[Tooltip ("How many of this vehicle are we going to summon")]
		public float howManyToSummon;
		[Tooltip ("INCLUDES ADVANCED CARS TOO! This variable makes sure that only a certain number of LIVING RRactors or RRAdvancedCars, from THIS summoner, are in the scene at the same time")]
		public int MaxSummonableActorsAliveAllowed;
		[Tooltip ("Our objects will either be summoned in front of all of the player-controlled bikes or behind them all.")]
		public RelativeSummonPosEnum RelativeSummonPosition;
	}
	
	#region configuration
	void  Awake() 
	{
		// Keeps the component's enabled state matching whether it is really active, so Update does
		// not run before actuation.
		enabled = isActiveAndEnabled;
	}

	void  Update() 
	{
		if(onlyForAIBossToUse == true)
			return;

		SummonDynamicObjects();
	}
	
	protected virtual void OnDrawGizmos()
	{
	}
	private void OnValidate()
	{
		for (int i = 0; i < SummonedObjects.Count; i++)
		{
			var slot = SummonedObjects[i];
			if (slot.vehicleToSpawn != null)
			{
				if(slot.vehicleToSpawn.IsPrefab())
				{
					// Editor-time check only; parented prefab references would be cloned from an
					// asset instead of a scene object.
					Debuger.LogError(string.Format("Slot index {0} of the summoner has a prefab reference. You should only have scene objects referenced. Mission Name: " + transform.parent.name, i));
				}
				else
				{
					// offset each vehicle's position just so we can see them next to each other in the editor
					slot.vehicleToSpawn.transform.position = new Vector3(0, i * -3, 0);
				}
					
			}
		}
		
		// Only warns in the editor; runtime initialization passes true and destroys unmanaged
		// children.
		CheckForUnmanagedParticipants(false);
	}
	#endregion

	public bool IsSummonMasterRRInitialized { get; private set; }

	// for scene initialization (before the level starts with the countdown n such,
	// for things that need to exist in the scene but not actuate until the level loads in (like summon masters)
	public bool RRInitializeSummonMaster()
	{
		// Re-entrant calls return early so pools are not built twice.
		if(IsSummonMasterRRInitialized == true)
			return true;

		IsSummonMasterRRInitialized = true;
		
		
		AttemptRRInitializeSummonMaster();
		
		
		// On low and medium devices, race missions allow only one dynamic enemy alive at a time.
		if (DeviceInfo.PerformanceGrade == DeviceInfo.Performance.Low
		    || DeviceInfo.PerformanceGrade == DeviceInfo.Performance.Medium)
		{
			if (GameMode.Current.CurrentMission is RaceMission)
			{
				totalMaxSummonableAliveAllowed = 1;
			}
		}
		// Medium devices also get a cap of one in kill and endless missions; low devices keep the
		// configured cap there.
		if (DeviceInfo.PerformanceGrade == DeviceInfo.Performance.Medium)
		{
			if ((GameMode.Current.CurrentMission is KillEnemiesBeforeTheyEscapeMission)
			    || (GameMode.Current.CurrentMission is EndlessMission))
			{
				totalMaxSummonableAliveAllowed = 1;
			}
		}
		
		
		return IsSummonMasterRRInitialized;

	}

	// attempt an RRInitialize on the summoner, if it doesnt already exist
	protected void  AttemptRRInitializeSummonMaster() 
	{
		InitializeDynamicObjects();
		InitializeStaticObjects();


		// If any participants are preplaced on the road and want to count toward the "alive" tally, then we should be told about them here so we can measure them.
		if(startingEnemies.Count > 0) 
		{ // create a new container for them
			// This container has a default SummonedObjectGroup, with
			// MaxSummonableActorsAliveAllowed 0, so it never summons; it only tracks the preplaced
			// enemies.
			RRSummonedObjectGroupContainer container = new RRSummonedObjectGroupContainer();
			container.ParticipantsAsGameObjects = new List<GameObject>();
			containersForSummonedObjectGroups.Add(container);

			for (int i = 0; i < startingEnemies.Count; i++) 
			{
				Participant p = startingEnemies[i];
				container.rrParticipantsSummonedFromThisSummoner.Add(p);
				currentTotalLivingSummonables ++;
			}
		}
	}

	/// <summary>
	/// A child participant is managed only if it is some slot's vehicleToSpawn; clones are created
	/// later, so they are not checked here.
	/// </summary>
	void CheckForUnmanagedParticipants(bool destroyUnmanaged)
	{
		var ps = GetComponentsInChildren<Participant>(true);
		for (int i = 0; i < ps.Length; i++)
		{
			var isManaged = false;
			for (int j = 0; j < SummonedObjects.Count; j++)
			{
				// Reference comparison between the slot's scene object and the child.
				isManaged |= SummonedObjects[j].vehicleToSpawn == ps[i];
			}

			if (!isManaged)
			{
				var missionName = "Unknown";
				var missions = GetComponentsInParent<Mission>(true);
				if (missions.Length > 0)
				{
					missionName = missions[0].Name;

				}
				Debug.LogWarning("Participant " + ps[i].name + " is parented under summoner " + name + ", in mission "+ missionName + " but the" +
				                 " summoner is not configured to manage it.", ps[i].gameObject);
				if (destroyUnmanaged)
				{
					Destroy(ps[i].gameObject);
				}
			}
		}
	}

	void  InitializeDynamicObjects() 
	{
		// Runs before cloning, so only unconfigured children are destroyed, not pool clones.
		CheckForUnmanagedParticipants(true);
		
		KillEnemiesBeforeTheyEscapeMission escapeMission;
		escapeMission = GameMode.Current.CurrentMission as KillEnemiesBeforeTheyEscapeMission;
		
		// Create our summoned objects
		
		int index = 0;
		for (int i = 0; i < SummonedObjects.Count; i++)
		{
			var slot = SummonedObjects[i];
			// A float compared to zero; a slot set to 0 gets no container at all.
			if (slot.howManyToSummon == 0)
			{
				// we just dont init this slot we're shutting it off
				continue;
			}
			// error checking, mostly for objects AI boss summoners
			if(slot.vehicleToSpawn == null)
			{
			    Debuger.LogError(string.Format("Slot index {0} of the master summoner has a null entry for vehicle.", i));
			    // Returns instead of continuing, so the slots after a bad one are never
			    // initialized.
			    return;
			}
			if(slot.vehicleToSpawn.IsPrefab())
			{
			    Debuger.LogError(string.Format("Slot index {0} of the master summoner has a prefab reference. You should only have scene objects referenced.", i));
			    return;
			}
			
			// if its a kill mission, register our "died" events so we can keep track of how many have been killed
			if(escapeMission && escapeMission.isBossMission == false)
				slot.vehicleToSpawn.ParticipantDiedEvent += escapeMission.TakeDownTargetDiedEvent;
			
			if(GameMode.Current.CurrentMission is EndlessMission)
				slot.vehicleToSpawn.ParticipantDiedEvent += (GameMode.Current.CurrentMission as EndlessMission).TakeDownTargetDiedEvent;

			Actor actorVehicle = slot.vehicleToSpawn as Actor;
			if (actorVehicle != null)
			{
				actorVehicle.isEndlessSummond = slot.isEndless;
			}
			
			
			var newContainer = new RRSummonedObjectGroupContainer();
			newContainer.SummonedObjectGroup = slot; // contains a reference to the summoned 'how';
			newContainer.timeLastSummonOccurred = 0; // init this to zero since we just summoned a whole bunch of stuff
			
			// the first object is already in the scene, so treat that as a summoned object without reinstantiating it
			newContainer.ParticipantsAsGameObjects.Add(slot.vehicleToSpawn.gameObject);
			
			containersForSummonedObjectGroups.Add(newContainer);
			
			// howManyToSummon is a float, so a fractional value such as 2.5 runs j = 0 and 1,
			// which gives 2 clones.
			for (int j = 0; j < (slot.howManyToSummon - 1); j++)
			{
				// move it super far below the scene for now, and well reenable it on a summon later on
				Vector3 newPos = new Vector3( ( index + 2 ) * UnityEngine.Random.Range( 100, 600 ),
				                             -9000f,
				                             ( index + 2 ) * UnityEngine.Random.Range( 100, 600 ) );
                
				GameObject spawnedGameObject = Instantiate(slot.vehicleToSpawn.gameObject, newPos, transform.rotation);
				spawnedGameObject.transform.parent = this.transform;
				Participant spawnedObject = spawnedGameObject.GetComponent<Participant>();

				// If we have a reference to the mission, then we have to adjust the configuration on the spawned object.
				if (escapeMission && !escapeMission.isBossMission)
				{
			    
					spawnedObject.ParticipantDiedEvent += escapeMission.TakeDownTargetDiedEvent;
				}

				if(GameMode.Current.CurrentMission is EndlessMission)
					spawnedObject.ParticipantDiedEvent += (GameMode.Current.CurrentMission as EndlessMission).TakeDownTargetDiedEvent;

				// Initializing before deactivating lets the clone set itself up while still
				// active.
				spawnedObject.InitializeParticipant();
			    spawnedObject.InitializeParticipantForScene();   // should call RRInitialize on all actors, etc
				spawnedObject.gameObject.SetActive(false);

				spawnedObject.summonedPositionRelativeToPlayers = slot.RelativeSummonPosition;

				Actor spawnedActor = spawnedObject as Actor;
				if (spawnedActor != null)
				{
					if (slot.isEndless)
					{
						spawnedActor.isEndlessSummond = true;
					}
					else
					{
						spawnedActor.isEndlessSummond = false;
					}
				}
				
				// add this object as well
				containersForSummonedObjectGroups.Last().ParticipantsAsGameObjects.Add(spawnedObject.gameObject);
				index ++;
			}
			
			// The original is initialized after its clones so the clones copy the uninitialized
			// scene object.
			slot.vehicleToSpawn.InitializeParticipant();
			slot.vehicleToSpawn.InitializeParticipantForScene();
			slot.vehicleToSpawn.gameObject.SetActive(false);
		}
	}

	List<Participant> staticParticipants = new List<Participant>();
	/// <summary>
	/// Static objects are spawned active immediately and never pooled or counted toward the alive
	/// caps.
	/// </summary>
	void  InitializeStaticObjects() 
	{
		// create our static objects  (e.g. an advanced car that just waits for you at one road position, off to the side, in a very specific spot)
		for (int i = 0; i < StaticPlacedObjects.Count; i++) 
		{
			var slot = StaticPlacedObjects[i];

			GameObject spawnedGameObject = Instantiate(slot.vehicleToSpawn.gameObject, slot.roadPlacement.worldPlacement.position, slot.roadPlacement.worldPlacement.rotation);
			Participant spawnedObject = spawnedGameObject.GetComponent<Participant>();

			spawnedObject.InitializeParticipant();
		    spawnedObject.InitializeParticipantForScene(); // should call RRInitialize on all actors, etc
			spawnedObject.gameObject.SetActive(true);

			staticParticipants.Add(spawnedObject);
		}
	}

	public void  RRTeardownSummonMaster() 
	{
		if(IsSummonMasterRRInitialized == false)
			return;

        Debuger.Log("Tearing Down summoner master.");
		IsSummonMasterRRInitialized = false;

		for (int i = 0; i < staticParticipants.Count; i++)
		{
			staticParticipants[i].TeardownParticipantForScene();
			staticParticipants[i].TeardownParticipant();
		}

		// Null checks skip pool entries that have been destroyed.
		for(int i = 0; i < containersForSummonedObjectGroups.Count; i ++)
		{
			for(int j = 0; j < containersForSummonedObjectGroups[i].ParticipantsAsGameObjects.Count; j ++)
			{
				if (containersForSummonedObjectGroups[i].ParticipantsAsGameObjects[j] != null)
				{
					var p = containersForSummonedObjectGroups[i].ParticipantsAsGameObjects[j].GetComponent<Participant>();
				    p.TeardownParticipantForScene();
				    p.TeardownParticipant();
				}		
			}
		}

	}

	// for the race count down (depending on if its invoked before or after the countdown, the RR_actuate might have to enable components' scripts... not sure yet
	public bool IsSummonMasterRRActuated { get; private set; }


	public void  RRActuateSummonMaster() 
	{
		if (IsSummonMasterRRActuated)
			return;
	    IsSummonMasterRRActuated = true;

		// actuate static objects;
		for (int i = 0; i < staticParticipants.Count; i++)
		{
			staticParticipants[i].ActuateParticipant();
		}

		// Resets the respawn health each time the summoner is actuated, overriding any inspector
		// value.
		initHealth = 70;
		base.enabled = true;
	}

	public void  RRDeactuateSummonMaster() 
	{
		if(IsSummonMasterRRActuated == false)
			return;
		
		IsSummonMasterRRActuated = false;

		
		for (int i = 0; i < staticParticipants.Count; i++)
		{
			staticParticipants[i].DeactuateParticipant();
		}



		for(int i = 0; i < containersForSummonedObjectGroups.Count; i ++)
		{
			for(int j = 0; j < containersForSummonedObjectGroups[i].ParticipantsAsGameObjects.Count; j ++)
			{
				// No null check here, unlike teardown; every pool entry must still exist.
				var p = containersForSummonedObjectGroups[i].ParticipantsAsGameObjects[j].GetComponent<Participant>();
                p.DeactuateParticipant();	
			    p.gameObject.SetActive(false);
			}
		}
		
		base.enabled = false;

	}
	#region node calculation utilities
	
	// How many road nodes in front of the last summoned node we will try to summon an object if the last summoned node is not valid
	private int NodesToTryInFrontIfDesiredNodeIsntClear = 3;
	
	/// <summary>
	/// Scans from desiredNodeIndex up to 3 nodes ahead and returns the first node that has ground,
	/// no blockers within 8 units, no no-spawn zone and no gap within the next 14 nodes; otherwise
	/// it returns -999.
	/// </summary>
	int FindViableSummonPoint(int desiredNodeIndex, IList<RoadNode> roadNodes, UnityEngine.Object summonedObject)
	{
		// If the desired summon point is blocked, we'll move to the "next" road nodes in front and check them
		int lastIndex = desiredNodeIndex + NodesToTryInFrontIfDesiredNodeIsntClear;
		// but dont go past the final collider node.   remember:  node arrays have "nodes" and "connecting lanes" between them, i believe
		lastIndex = Mathf.Min(lastIndex, (roadNodes.Count - 2));
		
		
		for (int i = desiredNodeIndex; i <= lastIndex; i++)
		{
			// raycast the road beneath this point first to make sure theres no obstruction nor that it hovers over a gap
			RaycastHit hit;
			// A ray from 3 units above down 6 units, so the ground must lie within 3 units of the
			// node height.
			if (Physics.Raycast(roadNodes[i].position + (Vector3.up * 3.0f), Vector3.down, out hit, 6.0f, LayersToLandOn))
			{
				// check for objects in this spherecast distance
				Collider[] col = Physics.OverlapSphere(hit.point, 8f, SpawnBlockingLayers);
				if ( ! (col.Length > 0))
				{
					bool isInNoSpawnZone = false;
					var noSpawnZones = NoSpawnZone.AllInstances;
					for (int j = 0; j < noSpawnZones.Count; j++)
					{
						if (noSpawnZones[j].BoxCollider.bounds.Contains(hit.point))
						{
							isInNoSpawnZone = true;
							break;
						}
					}

					if (isInNoSpawnZone == false)
					{
						// check that there's more road in front of this point upto a specific amount in-front
						bool lookAheadIntoAFallLine = false;
						// Checks nodes i+1 through i+14 for gaps, ending early near the end of the
						// road.
						int endCheckIndex = Mathf.Min(i + 15, (roadNodes.Count - 1));
						for (int j = i + 1; j < endCheckIndex; j++)
						{
							// check to see if we're going to summon the object on the edge of a cliff/drop
							RaycastHit hit2;
							if (!Physics.Raycast(roadNodes[j].position + (Vector3.up * 3.0f), Vector3.down, out hit2, 6.0f, LayersToLandOn))
							{
								lookAheadIntoAFallLine = true;
								break;
							}
						}
						
						if (!lookAheadIntoAFallLine)
						{
							return i; // the index of the node
						}
					}
				}
			}
		}

		return -999; // failed to find one
	}
	/// <summary>
	/// Adds speed-based lead, for example at speed 100 it adds ceil(20) = 20 nodes, and at the
	/// minimum speed of 1 it adds 1, then clamps to 6..Count-2.
	/// </summary>
	int GetRoadNodeIndexForInFrontOfPlayersSummonNode(int desiredRoadNodesInFrontOfFarthestPlayer, UnityEngine.Object summonedObject, bool isAlternatePath = false)
	{
		int farthestPlayerPosIndex = 0;
		float playerSpeed = 0.0f;
		RRPlayer player = GameMode.Current.Player;
		{
			farthestPlayerPosIndex = player.actor.RRRoadPosition.NextNodeIndex;
			playerSpeed = Mathf.Clamp(player.actor.RRBike.ForwardSpeed, 1, 100);
		}
		
		IList<RoadNode> roadNodes = SceneManager.Instance.mainRoad.nodes;
		var farthestPlayerIndexInFront = Mathf.Clamp(farthestPlayerPosIndex + desiredRoadNodesInFrontOfFarthestPlayer + Mathf.CeilToInt(20 * playerSpeed * 0.01f),
		                                             6, roadNodes.Count - 2);
		
		return FindViableSummonPoint(farthestPlayerIndexInFront, roadNodes, summonedObject);
	}
	
	// in this case, we want it to be in front of the provided player.
	// 'targetPlayer' will be set by AICars who want a node close to their target player
	int GetRoadNodeIndexForInFrontOfProvidedPlayer(RRPlayer targetPlayer, int desiredRoadNodesInFrontOfFarthestPlayer, UnityEngine.Object summonedObject, bool isAlternatePath = false)
	{
		int desiredPlayerPosIndex = targetPlayer.actor.RRRoadPosition.NextNodeIndex;
		float desiredPlayerSpeed = Mathf.Clamp(targetPlayer.actor.RRBike.ForwardSpeed, 1, 100);
		
		IList<RoadNode> roadNodes = SceneManager.Instance.mainRoad.nodes;
		
		// Unlike the method above, this adds no speed lead; it only clamps to 6..Count-2.
		var farthestPlayerIndexInFront = Mathf.Clamp(desiredPlayerPosIndex + desiredRoadNodesInFrontOfFarthestPlayer,6,roadNodes.Count-2);
		
		return FindViableSummonPoint(farthestPlayerIndexInFront, roadNodes, summonedObject);
	}
	
	
	/// <summary>
	/// Tries 3 nodes behind the player's previous node, falling back to 7 behind when that point is
	/// visible.
	/// </summary>
	int GetRoadNodeIndexForBehindPlayersSummonNode(UnityEngine.Object summonedObject, bool isAlternatePath = false)
	{
		int playerPosIndex = int.MaxValue;
			RRPlayer player = GameMode.Current.Player;
			playerPosIndex = Mathf.Min(playerPosIndex, player.actor.RRRoadPosition.PrevNodeIndex);
		
		// place the summoning here, unless the summoning point is on camera
		int behindIndexOne = Mathf.Max(0, playerPosIndex - RoadNodesBetweenPlayerAndBehindSummonNodePlayerNotLooking);

		IList<RoadNode> roadNodes = SceneManager.Instance.mainRoad.nodes;
		
		// The scan itself only moves forward, so a blocked behind point may end up closer to the
		// player.
		behindIndexOne = Mathf.Min(behindIndexOne, roadNodes.Count - 2);
		
		Vector3 thisPos = roadNodes[behindIndexOne].position;
		var isNotOnScreen = RRUtility.IsPointNotOnCamera_Simple(thisPos);
		
		
		// the point is visible, so summon farther away
		if (!isNotOnScreen)
		{
			var behindIndexTwo = Mathf.Max(0, playerPosIndex - RoadNodesBetweenPlayerAndBehindSummonNodePlayerLooking);
			behindIndexOne = behindIndexTwo;
		}
		
		
		return FindViableSummonPoint(behindIndexOne, roadNodes, summonedObject);
	}
	#endregion
	
	bool AttemptToMoveInactiveObjectToSummonPosition(GameObject objectToSummon, RRSummonedObjectGroup RRSummonerGroup)
	{
		// The default of 5 is used only when the object is neither an AI actor nor a car.
		int adjustedIdealNodePosition = 5;
		
		Actor actorToSummon = objectToSummon.GetComponent<Actor>();
		
		RRCar carToSummon = objectToSummon.GetComponent<RRCar>();
		
		
		bool tryAlternatePath = false;
		// are we dealing with a car or an actor?
		
		if(actorToSummon != null && actorToSummon.RRAIBikeController != null)
		{
			tryAlternatePath = false;
			if(RRSummonerGroup.RelativeSummonPosition == RelativeSummonPosEnum.InFrontOfAllPlayers)
			{
				adjustedIdealNodePosition = GetRoadNodeIndexForInFrontOfProvidedPlayer(GameMode.Current.Player, RoadNodesBetweenPlayerAndInFrontSummonNode, objectToSummon, tryAlternatePath);
			}
			else
			{
				adjustedIdealNodePosition = GetRoadNodeIndexForBehindPlayersSummonNode(objectToSummon, tryAlternatePath);
			}
		}
		
		else if (carToSummon != null)
		{
			if (RRSummonerGroup.RelativeSummonPosition == RelativeSummonPosEnum.InFrontOfAllPlayers)
			{
				adjustedIdealNodePosition = GetRoadNodeIndexForInFrontOfProvidedPlayer(GameMode.Current.Player, RoadNodesBetweenPlayerAndInFrontSummonNode, objectToSummon, false);
			}
			else
			{
				adjustedIdealNodePosition = GetRoadNodeIndexForBehindPlayersSummonNode(objectToSummon, false);
			}
		}
		
		
		// set the road node
		if(adjustedIdealNodePosition != -999)
		{			
			// Places the object at a random lateral offset of up to 8 units either side of the
			// node, across the road direction.
			Vector3 positionToSpawnAt = Vector3.one;
			Quaternion rotationToSpawnAt = Quaternion.identity; // the returned value we'll use
			
			
			RoadNode[] roadNodes = SceneManager.Instance.mainRoad.nodes;
			
			// get the node and point to spawn at
			positionToSpawnAt = roadNodes[adjustedIdealNodePosition].position + Vector3.Cross(roadNodes[adjustedIdealNodePosition].direction,roadNodes[adjustedIdealNodePosition].normal) * UnityEngine.Random.Range(-8f, 8f);
			rotationToSpawnAt = Quaternion.LookRotation(roadNodes[adjustedIdealNodePosition].direction, roadNodes[adjustedIdealNodePosition].normal);		
			
			// Run-over cars face their target instead of the road direction.
			if (carToSummon != null && (carToSummon.AIController is RRAdvancedCarRunOverTargetAIController))
			{
				var runOverTargeAICont = carToSummon.AIController as RRAdvancedCarRunOverTargetAIController;
				Vector3 directionOfTargetCar = runOverTargeAICont.TargetToRunOverTransform.position - roadNodes[adjustedIdealNodePosition].position;
				rotationToSpawnAt = Quaternion.LookRotation(directionOfTargetCar, roadNodes[adjustedIdealNodePosition].normal);
			}
			
			
			// if it's an actor, we want to place it slightly over the road to look a little safer
			Transform transformToModify;
			// Actors move their vehicle transform rather than the root object.
			if (actorToSummon != null)
			{
				transformToModify = actorToSummon.VehicleTransform;
				actorToSummon.PlayRespawnSmoke(positionToSpawnAt, rotationToSpawnAt);
			}     
			else
			{
				transformToModify = objectToSummon.transform;
			}
            
            transformToModify.position = positionToSpawnAt;
            
            
			// move the y up slightly since we're going to summon it near the road which has an odd pitch
			transformToModify.position += (Vector3.up * 1);
            transformToModify.rotation = rotationToSpawnAt;
            
			// This is written this way because the car's RoadPosition is instantiatated inside car's RRInitialize which may happen after the summon (since the RR Master can Initialize before the participants even within it)
			if (carToSummon != null)
			{
				carToSummon.AIController.DetermineRoadNodesInFrontAndBehindCar(true);
			}
			
			
			// this is for the race - if its a car, then theres no node, so this is also designed this way
			if (actorToSummon != null && actorToSummon.RRAIBikeController != null)
			{
				actorToSummon.RRAIBikeController.DetermineRoadNodesInFrontAndBehindActor(AIBikeController.SearchRadius.All);
			}
			
			
			return true;
		}
		else
		{
			return false;
		}
	} // end function AttemptToMoveInactiveObjectToSummonPosition
    
	/// <summary>
	/// Endless respawn: reactivates the actor after 4 seconds, restores its health after 1 more,
	/// then parks it inactive but alive for pooling. Assumes the participant is an Actor.
	/// </summary>
	System.Collections.IEnumerator  DeadEnemyResetDelay(Participant participant) 
	{
	    var actor = participant as Actor;
	    
		yield return new WaitForSeconds(4.0f);
		
		participant.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(1.0f);
		
        actor.RRHealthTracker.isAlive = true;
        if(actor.helmet != null)
            actor.RespawnHelmetForPlayerOnRevive();
        actor.RRBike.AttemptRespawnAfterKnockedOffBike(false);
        // Restores health to initHealth, which is 70 after actuation.
        actor.RRHealthTracker.CurrentHealth = initHealth;
        actor.actorStats.currentMaxHealth = initHealth;
        
        participant.DeactuateParticipant();
		
		participant.gameObject.SetActive(false);
	}
    
	public float initHealth = 70;
	
	public void  SummonDynamicObjects() 
	{
		// see if we can summon a new one into position
		var currentMission = GameMode.Current.CurrentMission;
		
		// Shuffles the order each frame so no group always gets first pick of the shared alive
		// cap.
		containersForSummonedObjectGroups.Shuffle();
		
		// For each container, determine if we can dynamically summon anything new
		for(int i = 0; i < containersForSummonedObjectGroups.Count; i ++)
		{
			var thisContainer = containersForSummonedObjectGroups[i];
			
			// First, remove unfit Participants from the living list
			// 'unfit' would mean any Participant that's dead, or an endless one that fell off the road
			
			if(thisContainer.rrParticipantsSummonedFromThisSummoner.Count > 0)
			{	
				// Iterates backwards because entries are removed during the loop.
				for(int j = thisContainer.rrParticipantsSummonedFromThisSummoner.Count - 1; j >= 0;  j --)
				{
				    var thisParticipant = thisContainer.rrParticipantsSummonedFromThisSummoner[j];
						
					Actor actorCastVersion = null;
                    if( thisContainer.SummonedObjectGroup.isEndless )
					    actorCastVersion = thisParticipant as Actor;
                    
					// participant is alive and can still be used, unless it fell off the road
					if(thisParticipant.RRHealthTracker.isAlive == true)
					{
						// A living participant is kept unless it is endless, has been in the air a
						// while and has fallen below y -1.
						if(thisContainer.SummonedObjectGroup.isEndless == false 
						   || actorCastVersion.RRBike.InAirForAwhile == false
						   || actorCastVersion.VehicleTransform.position.y > - 1f)
						{
							continue;
						}
					}
					
					
					// participant is dead (or fell off the road)
					
					// reset the endless participant so it can be summoned again
					if(thisContainer.SummonedObjectGroup.isEndless == true)
					{
						// Only endless participants are recycled; for the others, removing them
						// frees a slot in the cap, but their pool object stays dead and is
						// skipped.
						StartCoroutine(DeadEnemyResetDelay(thisContainer.rrParticipantsSummonedFromThisSummoner[j]));
					}
					
			        // remove it from our list
					thisContainer.rrParticipantsSummonedFromThisSummoner.Remove(thisContainer.rrParticipantsSummonedFromThisSummoner[j]);
					
					currentTotalLivingSummonables --;
				} // end iterating thru the RRSummonerGroup RRParticipantsSummonedFromThisSummoner list
			}
			
			
			// Can we summon new objects?
			if(
			    currentTotalLivingSummonables < totalMaxSummonableAliveAllowed
                && thisContainer.SummonedObjectGroup.timeToWaitBeforeAutoSummon < currentMission.MissionTime
                && thisContainer.SummonedObjectGroup.MaxSummonableActorsAliveAllowed > thisContainer.rrParticipantsSummonedFromThisSummoner.Count
                && thisContainer.SummonedObjectGroup.timeBetweenSummons < (currentMission.MissionTime - thisContainer.timeLastSummonOccurred))
			{
				// At most one object is summoned per group per frame.
				for(int j = 0; j < thisContainer.ParticipantsAsGameObjects.Count; j ++)
				{
					// is this participant inactive, locked into a new summon place, 
					// and still alive?
					if(thisContainer.ParticipantsAsGameObjects[j].activeInHierarchy == false
					   && thisContainer.ParticipantsAsGameObjects[j].GetComponent<Participant>().RRHealthTracker.isAlive == true
					   && AttemptToMoveInactiveObjectToSummonPosition(thisContainer.ParticipantsAsGameObjects[j], thisContainer.SummonedObjectGroup) == true)
					{
						var participant = thisContainer.ParticipantsAsGameObjects[j].GetComponent<Participant>();
						
						// adjusted idefa node position - re enable it
						participant.gameObject.SetActive(true);
						participant.ActuateParticipant();
						
						// Actor/Car specific
						var actor = participant as Actor;
						if(actor != null && actor.IsPlayer == false)
						{
							// randomize the lane of the summmoned object we just placed
							actor.RRAIBikeController.RandomizeLaneIndex();
						}
						
						var advancedCar = participant as RRAdvancedCar;
						if(advancedCar != null)
						{
							// choose a new lane if it wants - advanced car!
							RRAdvancedCarAIController advancedAI = advancedCar.thisCar.AIController as RRAdvancedCarAIController;
							if(advancedAI != null)
								advancedAI.FindNewLane();
						}
						
						// add this to our living ones, which can become unsummoned once they are unfit 
						thisContainer.rrParticipantsSummonedFromThisSummoner.Add(participant);
						
						currentTotalLivingSummonables ++;
						
						// save the time we last summoned something
						thisContainer.timeLastSummonOccurred = currentMission.MissionTime;
						
						// get out of the loop - were done here (just summoned one)
						break;
					}
					// end if theres an inactive object we can move
				} // end iterating tru the Participants
			} // end if we have new objects to summon
		} // end iterating the summoner groups
	} // end [Try] summon dynamic objects

}
