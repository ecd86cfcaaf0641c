using System;
using System.Collections.Generic;
using UnityEngine;
using SGF;

/// <summary>
/// Builds the scene's road for the current mission: the segment prefabs that a road sequence
/// numbers are placed end to end and their nodes joined into one list. In an endless mission the
/// road keeps going: as the player travels, the nodes behind are dropped, new segments are added
/// ahead, and the world is moved back toward the start (onRecenterEvent).
/// </summary>
public class RoadManager : MonoBehaviour
{
	/// <summary>
	/// Node samples closer than this to the previous node (where one segment ends and the next
	/// begins) are dropped when segments are joined.
	/// </summary>
	private const float MinimumNodeSpacing = 0.5f;

	[Tooltip("The road pieces of each map type. The entries of a road sequence are indices into the list of its map type.")]
	[SerializeField] private RoadSegementDataContainer roadSegementData;
	[Tooltip("The named road sequences of each map type. A mission that names a road without listing its entries gets them from here.")]
	[SerializeField] private RoadSequencesDataContainer roadSequencesData;
	[Tooltip("Where the first segment starts and which way it faces. This transform when left empty.")]
	[SerializeField] private Transform roadStart;
	[Tooltip("The zone that puts a rider who left the track back on it.")]
	public TooFarFromTrackZone tooFarFromTrackZone;
	[Tooltip("Endless missions: the road is recentred once the player has passed this many nodes (or half the road, if that is fewer).")]
	[SerializeField] private int endlessRecenterNodeIndex = 200;
	[Tooltip("Endless missions: how many nodes behind the player are kept when the road is recentred.")]
	[SerializeField] private int endlessNodesKeptBehindPlayer = 20;

	/// <summary>
	/// Raised after an endless road was recentred, with the offset that every world position was
	/// moved back by (new position = old position - offset).
	/// </summary>
	public event Action<Vector3> onRecenterEvent;

	/// <summary>
	/// The road sequence that the current mission drives on; null while no road is actuated.
	/// </summary>
	public RoadSequence currentSelectedRoadSequence { get; private set; }

	/// <summary>
	/// The road's nodes in driving order, numbered from 0.
	/// </summary>
	public List<RoadNode> nodes { get; private set; }

	public bool IsActuatedForGameplay { get; private set; }
	public bool IsEndless { get; private set; }

	private readonly List<RoadSegement> activeSegments = new List<RoadSegement>();
	// How many of the joined nodes (road, then pending) each active segment gave, in order.
	private readonly List<int> segmentNodeCounts = new List<int>();
	// Endless only: nodes of segments placed past the end of the road, not yet part of it.
	private readonly List<RoadNode> pendingNodes = new List<RoadNode>();
	private Vector3 nextSegmentPosition;
	private Quaternion nextSegmentRotation;
	private int nextEndlessEntry;

	void Awake()
	{
		if (nodes == null)
		{
			nodes = new List<RoadNode>();
		}
	}

	/// <summary>
	/// Chooses the road for a mission. An endless road is built here at once (GenerateRoad is not
	/// called for it) and is then kept going by Update.
	/// </summary>
	public bool ActuateForGameplay(RoadSequence roadSequence, bool isEndless)
	{
		if (IsActuatedForGameplay)
		{
			DeactuateForGameplay();
		}

		currentSelectedRoadSequence = ResolveRoadSequence(roadSequence);
		IsEndless = isEndless;
		IsActuatedForGameplay = true;

		if (isEndless)
		{
			return GenerateRoad();
		}
		return currentSelectedRoadSequence != null;
	}

	/// <summary>
	/// Places the segments of the current road sequence end to end from the road start and joins
	/// their nodes. Any road built before is removed first.
	/// </summary>
	public bool GenerateRoad()
	{
		ClearRoad();

		if (currentSelectedRoadSequence == null || currentSelectedRoadSequence.roadSequence == null || currentSelectedRoadSequence.roadSequence.Length == 0)
		{
			Debuger.LogError(string.Format("{0} has no road sequence to generate a road from.", name));
			return false;
		}

		Transform start = roadStart != null ? roadStart : transform;
		nextSegmentPosition = start.position;
		nextSegmentRotation = start.rotation;

		for (int i = 0; i < currentSelectedRoadSequence.roadSequence.Length; i++)
		{
			PlaceSegment(currentSelectedRoadSequence.roadSequence[i], nodes);
		}
		Renumber(nodes);
		nextEndlessEntry = 0;

		if (nodes.Count < 2)
		{
			Debuger.LogError(string.Format("Road '{0}' gave {1} nodes; a road needs at least 2.", currentSelectedRoadSequence.roadName, nodes.Count));
			return false;
		}
		return true;
	}

	/// <summary>
	/// Removes the road's segments and nodes.
	/// </summary>
	public void DeactuateForGameplay()
	{
		ClearRoad();
		currentSelectedRoadSequence = null;
		IsEndless = false;
		IsActuatedForGameplay = false;
	}

	void Update()
	{
		if (!IsActuatedForGameplay || !IsEndless || nodes.Count < 2)
		{
			return;
		}

		GameMode gameMode = GameMode.Current;
		if (gameMode == null || gameMode.Player == null || gameMode.Player.actor == null || gameMode.Player.actor.RRRoadPosition == null)
		{
			return;
		}

		int playerNodeIndex = gameMode.Player.actor.RRRoadPosition.PrevNodeIndex;
		int recenterIndex = Mathf.Min(endlessRecenterNodeIndex, nodes.Count / 2);
		if (playerNodeIndex >= recenterIndex)
		{
			Recenter(Mathf.Max(1, playerNodeIndex - endlessNodesKeptBehindPlayer));
		}
	}

	/// <summary>
	/// Drops the first dropCount nodes, adds as many new ones at the end (placing more segments
	/// when needed), and moves the world back so the new first node sits where the road started.
	/// The node count stays the same, and the main road's node array is updated in place, so
	/// every road position that holds it sees the new nodes.
	/// </summary>
	private void Recenter(int dropCount)
	{
		int safety = 64;
		while (pendingNodes.Count < dropCount && safety-- > 0)
		{
			if (!PlaceSegment(NextEndlessEntry(), pendingNodes))
			{
				break;
			}
		}
		dropCount = Mathf.Min(dropCount, pendingNodes.Count);
		if (dropCount <= 0)
		{
			return;
		}

		Transform start = roadStart != null ? roadStart : transform;
		Vector3 offset = nodes[dropCount].position - start.position;

		List<RoadNode> window = new List<RoadNode>(nodes.Count);
		for (int i = dropCount; i < nodes.Count; i++)
		{
			window.Add(nodes[i]);
		}
		for (int i = 0; i < dropCount; i++)
		{
			window.Add(pendingNodes[i]);
		}
		pendingNodes.RemoveRange(0, dropCount);

		for (int i = 0; i < window.Count; i++)
		{
			RoadNode node = window[i];
			node.position -= offset;
			window[i] = node;
		}
		for (int i = 0; i < pendingNodes.Count; i++)
		{
			RoadNode node = pendingNodes[i];
			node.position -= offset;
			pendingNodes[i] = node;
		}
		Renumber(window);
		nodes = window;

		// Segments whose nodes were all dropped are removed; the rest move with the world.
		int remainingDrop = dropCount;
		while (activeSegments.Count > 0 && segmentNodeCounts[0] <= remainingDrop)
		{
			remainingDrop -= segmentNodeCounts[0];
			Destroy(activeSegments[0].gameObject);
			activeSegments.RemoveAt(0);
			segmentNodeCounts.RemoveAt(0);
		}
		if (segmentNodeCounts.Count > 0)
		{
			segmentNodeCounts[0] -= remainingDrop;
		}
		for (int i = 0; i < activeSegments.Count; i++)
		{
			activeSegments[i].transform.position -= offset;
		}
		nextSegmentPosition -= offset;

		if (tooFarFromTrackZone != null)
		{
			tooFarFromTrackZone.transform.position -= offset;
			tooFarFromTrackZone.entryLocation -= offset;
		}

		SceneManager sceneManager = Manager<SceneManager>.Instance;
		if (sceneManager != null && sceneManager.mainRoad != null)
		{
			RoadNode[] mainNodes = sceneManager.mainRoad.nodes;
			if (mainNodes != null && mainNodes.Length == nodes.Count)
			{
				nodes.CopyTo(mainNodes);
			}
			else
			{
				sceneManager.mainRoad.nodes = nodes.ToArray();
			}
		}

		// Other riders, cars and pickups move themselves through the event; the player's rider
		// is moved, and its place on the road renumbered, here.
		GameMode gameMode = GameMode.Current;
		if (gameMode != null && gameMode.Player != null && gameMode.Player.actor != null)
		{
			RoadPosition playerRoadPosition = gameMode.Player.actor.RRRoadPosition;
			if (playerRoadPosition != null)
			{
				playerRoadPosition.SetNodes(Mathf.Max(1, playerRoadPosition.NextNodeIndex - dropCount), Mathf.Max(0, playerRoadPosition.PrevNodeIndex - dropCount));
			}
			gameMode.Player.actor.OnRecenter(offset);
		}

		Debuger.Log(string.Format("Recentred the endless road by {0}.", offset));
		if (onRecenterEvent != null)
		{
			onRecenterEvent(offset);
		}
	}

	private int NextEndlessEntry()
	{
		int[] entries = currentSelectedRoadSequence.roadSequence;
		int entry = entries[nextEndlessEntry % entries.Length];
		nextEndlessEntry++;
		return entry;
	}

	/// <summary>
	/// Instantiates the segment that a sequence entry numbers so that its start meets the end of
	/// the previous one, generates its nodes and appends them (joined) to the given list.
	/// </summary>
	private bool PlaceSegment(int entry, List<RoadNode> into)
	{
		List<GameObject> segmentPrefabs = SegmentsOfMapType(currentSelectedRoadSequence.roadMapType);
		if (segmentPrefabs == null || entry < 0 || entry >= segmentPrefabs.Count || segmentPrefabs[entry] == null)
		{
			Debuger.LogError(string.Format("Road '{0}' names segment {1}, which the {2} segments don't have.", currentSelectedRoadSequence.roadName, entry, currentSelectedRoadSequence.roadMapType));
			return false;
		}

		GameObject segmentObject = Instantiate(segmentPrefabs[entry], nextSegmentPosition, nextSegmentRotation);
		segmentObject.transform.SetParent(transform, true);
		RoadSegement segment = segmentObject.GetComponent<RoadSegement>();
		if (segment == null || segment.startLocation == null || segment.endLocation == null)
		{
			Debuger.LogError(string.Format("Road segment '{0}' needs a RoadSegement with a start and an end location.", segmentObject.name));
			Destroy(segmentObject);
			return false;
		}

		// Turn, then move, the segment so its start location lies on the end of the previous one.
		Transform segmentTransform = segmentObject.transform;
		segmentTransform.rotation = (nextSegmentRotation * Quaternion.Inverse(segment.startLocation.rotation)) * segmentTransform.rotation;
		segmentTransform.position += nextSegmentPosition - segment.startLocation.position;
		nextSegmentPosition = segment.endLocation.position;
		nextSegmentRotation = segment.endLocation.rotation;

		if (segment.nightLight != null)
		{
			segment.nightLight.SetActive(currentSelectedRoadSequence.lightType == RoadLightType.Night);
		}

		segment.GenerateRoadNodes(true);
		int added = 0;
		RoadNode[] segmentNodes = segment.nodes ?? new RoadNode[0];
		for (int i = 0; i < segmentNodes.Length; i++)
		{
			RoadNode node = segmentNodes[i];
			if (into.Count > 0 && (node.position - into[into.Count - 1].position).magnitude < MinimumNodeSpacing)
			{
				continue;
			}
			if (into.Count == 0 && into == pendingNodes && nodes.Count > 0 && (node.position - nodes[nodes.Count - 1].position).magnitude < MinimumNodeSpacing)
			{
				continue;
			}
			into.Add(node);
			added++;
		}

		activeSegments.Add(segment);
		segmentNodeCounts.Add(added);
		return true;
	}

	/// <summary>
	/// Numbers the nodes from 0, measures their distance from the first node along the road and
	/// points each node at its successor (the last keeps facing away from its predecessor).
	/// </summary>
	private static void Renumber(List<RoadNode> roadNodes)
	{
		float distance = 0f;
		for (int i = 0; i < roadNodes.Count; i++)
		{
			RoadNode node = roadNodes[i];
			if (i > 0)
			{
				distance += (node.position - roadNodes[i - 1].position).magnitude;
			}
			node.index = i;
			node.distanceFromStart = distance;
			if (i < roadNodes.Count - 1)
			{
				node.direction = (roadNodes[i + 1].position - node.position).normalized;
			}
			else if (i > 0)
			{
				node.direction = (node.position - roadNodes[i - 1].position).normalized;
			}
			roadNodes[i] = node;
		}
	}

	/// <summary>
	/// A mission may give a whole sequence, or only its map type, light and name; the entries are
	/// then taken from the sequence of that name in the sequences data.
	/// </summary>
	private RoadSequence ResolveRoadSequence(RoadSequence requested)
	{
		if (requested == null)
		{
			Debuger.LogError(string.Format("{0} was given no road sequence.", name));
			return null;
		}
		if (requested.roadSequence != null && requested.roadSequence.Length > 0)
		{
			return requested;
		}

		List<RoadSequence> candidates = null;
		if (roadSequencesData != null)
		{
			candidates = requested.roadMapType == RoadMapType.Desert ? roadSequencesData.desertRoadSequenceList : roadSequencesData.urbanRoadSequenceList;
		}
		if (candidates != null)
		{
			for (int i = 0; i < candidates.Count; i++)
			{
				if (candidates[i] != null && candidates[i].roadName == requested.roadName)
				{
					return candidates[i];
				}
			}
		}

		Debuger.LogError(string.Format("Unable to find road sequence '{0}' for {1} roads.", requested.roadName, requested.roadMapType));
		return requested;
	}

	private List<GameObject> SegmentsOfMapType(RoadMapType roadMapType)
	{
		if (roadSegementData == null)
		{
			return null;
		}
		switch (roadMapType)
		{
			case RoadMapType.Desert:
				return roadSegementData.DesertSegement;
			case RoadMapType.Urban:
				return roadSegementData.UrbanSegement;
			default:
				return null;
		}
	}

	private void ClearRoad()
	{
		for (int i = 0; i < activeSegments.Count; i++)
		{
			if (activeSegments[i] != null)
			{
				Destroy(activeSegments[i].gameObject);
			}
		}
		activeSegments.Clear();
		segmentNodeCounts.Clear();
		pendingNodes.Clear();
		// A new list, so arrays and lists handed out before keep their nodes.
		nodes = new List<RoadNode>();
	}
}
