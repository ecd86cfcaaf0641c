using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;




/// <summary>
/// Level-wide keeper for one scene: owns the road, the skybox and the mission groups, and builds
/// the road for whichever mission is current when gameplay starts.
/// </summary>
public class SceneManager : SceneManagerBase<SceneManager>
{
	[Tooltip("When the RROverseer moves from RRLevel to RRLevel, it will choose a mission from a specific mission group of our scene. Which mission group is requested will depend on the RRLevel.")]
	[Header("Missions")]
	[SerializeField]
	MissionGroupsContainer missionGroups = null;


	// The main road
	public RoadManager roadManager = null;
	public SkyboxManager skyboxManager = null;
	public RoadData mainRoad = null;
	public Mission DEBUG_forcedMission;
	// Probably temporary, but a way to limit crash cam
	public bool limitCrashCamMinY;




	// private
	bool didGenerateRoadNodes = false;
	/// <summary>
	/// Created lazily by DynamicObjectContainer, so a scene that never asks for it gets no extra
	/// object.
	/// </summary>
	GameObject dynamicObjectContainer = null;



	/// <summary>
	/// A destroyed container compares equal to null in Unity, so a new one is made on the next
	/// access instead of handing back a dead object.
	/// </summary>
	public GameObject DynamicObjectContainer
	{
		get
		{
			if (dynamicObjectContainer == null)
			{
				dynamicObjectContainer = new GameObject("Dynamic Objects");
			}
			return dynamicObjectContainer;
		}
	}



	/// <summary>
	/// Only one road exists per scene, so any GUID other than mainRoad's gives null, as does a null
	/// or empty GUID.
	/// </summary>
	public RoadData GetRoad(string roadGUID)
	{
		if (string.IsNullOrEmpty(roadGUID))
		{
			return null;
		}

		// This is in here, because OnValidate isn't getting called before the scene loads
		if (!didGenerateRoadNodes)
		{
			// During play, generation belongs to gameplay init; calling OnValidate here would hide
			// an ordering mistake, so it only warns and carries on with the current nodes.
			if (Application.isPlaying)
			{
				SGF.Debuger.LogWarning("Attempting to retrieve a road, but roads have not been generated.");
			}
			else
			{
				OnValidate();
			}
		}


		// Throws if mainRoad is not assigned, because the GUID check runs before any null check.
		if (mainRoad.guid == roadGUID)
		{
			return mainRoad;
		}
		else
		{
			return null;
		}
	}



	void Start()
	{
		// The component needs no per-frame work; its lifecycle is driven through the staged init
		// and teardown calls.
		this.enabled = false;
	}


	void OnValidate()
	{
	}


	void Reset()
	{
		OnValidate();
	}



	protected override bool AttemptToInitializeForScene()
	{
		if (base.AttemptToInitializeForScene() == false)
		{
			return false;
		}


		// Must run before anything enumerates AllMissions or looks missions up by ID, since those
		// read m.ID on every entry.
		missionGroups.RemoveNullEntries();

		PopupNumberCanvas.Initialize();


		// Note: We return true, because there is nothing to initialize, but all our missions don't reference transforms from our scene, they actually reference prefabs.
		return true;
	}

	protected override bool AttemptToInitializeForGameplay()
	{
		if (limitCrashCamMinY == true)
		{
			SGF.Debuger.Log("Note: This scene limits the tilt and drop of the camera when the player crashes.");
		}


		// Generate the road here to ensure the missions exist the mission index
		bool generateRoadComplete = GenerateAllRoadNodes(GameMode.Current.CurrentMission);

		// Include the skyboxn gameobject and skybox material in our gameplay init
		skyboxManager.InitializeForGamePlay();

		// And done
		return generateRoadComplete;
	}

	protected override bool AttemptToTeardownForGameplay()
	{
		// Teardown order is the reverse of init: skybox, then road, then the base class.
		skyboxManager.TeardownForGameplay();

		roadManager.DeactuateForGameplay();

		return base.AttemptToTeardownForGameplay();
	}




	/// <summary>
	/// Sets didGenerateRoadNodes first, so GetRoad stops warning even if a later step throws.
	/// </summary>
	public bool GenerateAllRoadNodes(Mission mission)
	{
		didGenerateRoadNodes = true;


		// A null mission, as from the context menu, skips actuation and just regenerates from the
		// road manager's current setup.
		if (mission != null)
		{
			// The mission can change which road is chosen
			if (mission is EndlessMission)
			{
				// Tell the mission to prepare this particular road
				(mission as EndlessMission).RandomRoad();
			}



			// Also, let the mission chose a different path.
			roadManager.ActuateForGameplay(mission.roadSequenceReference, mission is EndlessMission);
		}


		// We'll retrieve a road from a RoadCreator if this is an EndlessMission
		if (mission is EndlessMission == false)
		{
			// Endless missions get their nodes from the road that was actuated above, so only
			// fixed roads are generated here.
			roadManager.GenerateRoad();
		}


		// Copies the node list into an array snapshot; later changes to roadManager.nodes are not
		// seen until this runs again.
		mainRoad.nodes = roadManager.nodes.ToArray();
		mainRoad.isGenerated = true;


		return true;
	}




	public MissionGroupsContainer MissionGroups
	{
		get { return missionGroups; }
	}



	void OnDrawGizmos()
	{
	}




	public MissionReference MissionToReference(Mission mission)
	{
		if (mission == null)
		{
			return MissionReference.Empty;
		}


		// Stores the current scene alongside the ID so the reference can later be resolved in the
		// right scene.
		return new MissionReference(SceneExtensions.GetCurrent(), mission.ID, mission.Name, mission.DescriptionShort);
	}

	public Mission ReferenceToMission(MissionReference missionReference)
	{
		// Matches by ID only, so with duplicate IDs the first group in A to F, then QuickRace
		// order wins; no match gives null.
		Mission retrievedMission = MissionGroups.AllMissions.FirstOrDefault(m => m.ID == missionReference.MissionID);


		// DEBUG
		// Attempt to find the debug mission
		if (retrievedMission == null && DEBUG_forcedMission != null && DEBUG_forcedMission.ID == missionReference.MissionID)
		{
			retrievedMission = DEBUG_forcedMission;
		}
		// END DEBUG


		return retrievedMission;
	}




	[ContextMenu("Regenerate Road with Alt Paths")]
	void DEBUG_RegenerateRoadNodes()
	{
		GenerateAllRoadNodes(null);
	}




	[System.Serializable]
	public class MissionGroupsContainer
	{
		[SerializeField]
		MissionGroup groupA;
		[SerializeField]
		MissionGroup groupB;
		[SerializeField]
		MissionGroup groupC;
		[SerializeField]
		MissionGroup groupD;
		[SerializeField]
		MissionGroup groupE;
		[SerializeField]
		MissionGroup groupF;
		[SerializeField]
		MissionGroup groupQuickRace;

		/// <summary>
		/// Maps each enum value to its serialized group; an unknown value is logged and gets a new
		/// empty group, which belongs to no serialized field.
		/// </summary>
		public MissionGroup this[Mission.Group group]
		{
			get
			{
				switch (group)
				{
					case Mission.Group.A:
						{
							return groupA;
						}
					case Mission.Group.B:
						{
							return groupB;
						}
					case Mission.Group.C:
						{
							return groupC;
						}
					case Mission.Group.D:
						{
							return groupD;
						}
					case Mission.Group.E:
						{
							return groupE;
						}
					case Mission.Group.F:
						{
							return groupF;
						}
					case Mission.Group.QuickRace:
						{
							return groupQuickRace;
						}
					default:
						{
							SGF.Debuger.LogError("Attempting to retrieve unimplemented mission group: " + group);
							return new MissionGroup();
						}
				}
			}
		}


		/// <summary>
		/// Lazy and not cached: each enumeration walks all seven groups again in A to F, then
		/// QuickRace order.
		/// </summary>
		public IEnumerable<Mission> AllMissions
		{
			get
			{
				// Add all the previous groups and then this one
				return
					groupA.Missions.
					Concat(groupB.Missions).
					Concat(groupC.Missions).
					Concat(groupD.Missions).
					Concat(groupE.Missions).
					Concat(groupF.Missions).
					Concat(groupQuickRace.Missions);
			}
		}




		public void RemoveNullEntries()
		{
			groupA.RemoveNullEntries();
			groupB.RemoveNullEntries();
			groupC.RemoveNullEntries();
			groupD.RemoveNullEntries();
			groupE.RemoveNullEntries();
			groupF.RemoveNullEntries();
			groupQuickRace.RemoveNullEntries();
		}




		[System.Serializable]
		public class MissionGroup
		{
			[SerializeField]
			RRCamera.Group cameraGroup = RRCamera.Group.A;
			[SerializeField]
			RRCamera.Group cameraGroupHalloween = RRCamera.Group.A;

			[SerializeField]
			List<Mission> missions = new List<Mission>();


			public RRCamera.Group CameraGroup
			{
				// Chosen at read time from the current game type, so the same group can give
				// different cameras in different modes.
				get { return ((GameMode.Current.GameType == GameMode.Type.Campaign_Halloween) ? cameraGroupHalloween : cameraGroup); }
			}
			public ReadOnlyCollection<Mission> Missions
			{
				// Read-only wrapper over the live list; callers can't add or remove, but they do
				// see later RemoveNullEntries changes.
				get { return missions.AsReadOnly(); }
			}

			public void RemoveNullEntries()
			{
				missions.RemoveAll(m => m == null);
			}
		}
	}
}
