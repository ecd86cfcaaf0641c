/*
 * Anchors an object to a node and lane of a road and computes the object's world position and
 * rotation from that road. Set stores the road, node and lane, then calls UpdateWorldPlacement,
 * which first runs Validate. Validate resolves targetRoad from roadGUID through the scene manager
 * when it is unset, and checks both indices before any road node is read. A mission's main road
 * replacement changes both the allowed lane range and how the lane position is computed. The
 * result goes into worldPlacement, which stays untouched whenever validation fails.
 */
using UnityEngine;
using SGF;
using SGF.Group.Prefab;
using BradaNo.Tools;

[System.Serializable]
public class RoadPlacement
{
	public string roadGUID;
	public int laneIndex;
	public int nodeIndex;
	public WorldPlacement worldPlacement;

	/// <summary>
	/// Not serialized, so it is null after loading until Validate looks the road up again by
	/// roadGUID.
	/// </summary>
	[System.NonSerialized]
	public RoadData targetRoad;

	[HideInInspector]
	public Mission restrictToMission;
	
	[HideInInspector]
	public bool restrictToRoad;

	[HideInInspector]
	public bool hideLanes;

	[HideInInspector]
	public bool flipDirection;

	[HideInInspector]
	public bool ignoreReversedRoad;

    /// <summary>
    /// Returns true only if the context is not a prefab, a scene manager exists, roadGUID is set,
    /// the road resolves and is generated, and both indices are in range. It caches the found road
    /// in targetRoad.
    /// </summary>
    public bool Validate(Object context)
    {
        // For prefab assets, both the GUID and the cached road are cleared, so a prefab holds no
        // road reference.
        if (context.IsPrefab())
        {
            roadGUID = null;
            targetRoad = null;

            return false;
        }

        if (Manager<SceneManager>.Instance == null)
        {
            Debuger.Log(string.Format("RoadPlacement cannot find scene manager.\nRoad GUID: '{0}', Object: '{1}'.", roadGUID, context.NullSafeName()));

            return false;
        }

        if (string.IsNullOrEmpty(roadGUID))
        {
            Debuger.LogError(string.Format("RoadPlacement has no roadGUID.\nObject: '{0}'.", context.NullSafeName()));

            return false;
        }

        // With no road assigned, the road is looked up by roadGUID.
        if (targetRoad == null)
        {
            targetRoad = Manager<SceneManager>.Instance.GetRoad(roadGUID);

            if (targetRoad == null)
            {
                Debuger.LogError(string.Format("RoadPlacement could not find targetRoad.\nRoad GUID: '{0}', Object: '{1}'.  Disable 'useRoadPlacement' on this object to make this error go away.", roadGUID, context.NullSafeName()));

                return false;
            }
        }

        // A road that is not generated yet fails quietly, with no log, since its nodes cannot be
        // used.
        if (!targetRoad.isGenerated)
        {
            return false;
        }

        if (nodeIndex < 0 || nodeIndex >= targetRoad.nodes.Length)
        {
            Debuger.LogError(string.Format("RoadPlacement nodeIndex is out of range.\nIndex: {0}, Road: '{1}', Nodes: '{2}', Object: '{3}'.", nodeIndex, targetRoad.roadName, targetRoad.nodes.Length, context.NullSafeName()));

            return false;
        }

		var isAltRoad = false;
		var laneOffsetCount = 0;

		if(restrictToMission != null && restrictToMission.mainRoadReplacement != null)
		{
			isAltRoad = true;

			var mainRoadReplacement = restrictToMission.mainRoadReplacement;

			// One more than the replacement's offsets. For example, 2 left and 3 right offsets
			// give 6, so laneIndex 0 to 5 is valid.
			laneOffsetCount = mainRoadReplacement.leftLaneOffsets.Length +
							  mainRoadReplacement.rightLaneOffsets.Length + 1;
		}
		else
		{
			// For example, a road with 3 lanes accepts laneIndex 0 to 3.
			laneOffsetCount = targetRoad.NumberOfLanes + 1;
		}

        if (laneIndex < 0 || laneIndex >= laneOffsetCount)
        {
			var altRoadMessage = (isAltRoad) ? "You're using an alternate road for this object's mission!" : string.Empty;

            Debug.LogError(string.Format("RoadPlacement laneIndex is out of range.\nIndex: {0}, Road: '{1}', Object: '{2}'. {3}", laneIndex, targetRoad.roadName, context.NullSafeName(), altRoadMessage));

            return false;
        }

        return true;
    }

    public bool UpdateWorldPlacement(Object context)
    {        
        if (!Validate(context)) return false;

		// On a reversed road the node index is mirrored unless ignoreReversedRoad is set. For
		// example, with 10 nodes, index 2 becomes 7.
		var nodeIdx = (!targetRoad.isReversed || ignoreReversedRoad) ? nodeIndex : targetRoad.nodes.Length - nodeIndex - 1;
		var mission = restrictToMission;

		// Without an explicit mission, the current game mode's mission decides reversal.
		if(mission == null && GameMode.Current != null)
		{
			mission = GameMode.Current.CurrentMission;
		}
		
		var isMissionReversed = mission != null && mission.IsMissionReversed;
		// A reversed road on a reversed mission cancels out to not reversed.
		var isRoadReversed = targetRoad.isReversed ^ isMissionReversed;

		if(ignoreReversedRoad)
		{
			isRoadReversed = false;
		}

		// The node direction is negated when exactly one of flipDirection and the road reversal is
		// true.
		var direction = !(flipDirection ^ isRoadReversed) ? targetRoad.nodes[nodeIdx].direction :  -targetRoad.nodes[nodeIdx].direction;

		// The replacement lane layout is applied only when the target is the scene's main road.
		if(restrictToMission != null && restrictToMission.mainRoadReplacement != null && targetRoad == Manager<SceneManager>.Instance.mainRoad)
		{
            worldPlacement.position = targetRoad.GetWorldPosition(nodeIdx, laneIndex, restrictToMission.mainRoadReplacement, false);
		}
		else
		{
			worldPlacement.position = targetRoad.GetWorldPosition(nodeIdx, laneIndex, null, false);
        }

        // Faces along the chosen direction, with the node's surface normal as up.
        worldPlacement.rotation = Quaternion.LookRotation(direction, targetRoad.nodes[nodeIdx].normal);

        return true;
    }

    /// <summary>
    /// These overloads keep the stored values for any argument left out. The forms without a road
    /// reuse targetRoad, which must already be set because Set reads its guid.
    /// </summary>
    public bool Set(int nodeIndex, Object context)
    {
        return Set(targetRoad, nodeIndex, laneIndex, context);
    }

    public bool Set(int nodeIndex, int laneIndex, Object context)
    {
        return Set(targetRoad, nodeIndex, laneIndex, context);
    }

    public bool Set(RoadData targetRoad, Object context)
    {
        return Set(targetRoad, nodeIndex, laneIndex, context);
    }

    public bool Set(RoadData targetRoad, int nodeIndex, Object context)
    {
        return Set(targetRoad, nodeIndex, laneIndex, context);
    }

    /// <summary>
    /// Overwrites the stored road, GUID and indices before recomputing, so a failed update still
    /// leaves the new values in place.
    /// </summary>
    public bool Set(RoadData targetRoad, int nodeIndex, int laneIndex, Object context)
    {
        this.nodeIndex = nodeIndex;
        this.laneIndex = laneIndex;
        this.targetRoad = targetRoad;
        this.roadGUID = targetRoad.guid;

        return UpdateWorldPlacement(context);
    }

    /// <summary>
    /// Shallow copy: targetRoad and restrictToMission are shared with the original, while
    /// worldPlacement, a struct, is copied.
    /// </summary>
    public RoadPlacement Copy()
    {
        return MemberwiseClone() as RoadPlacement;
    }
}
