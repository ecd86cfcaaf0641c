using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SGF;
using UnityEngine;

/// <summary>
/// Represents a place along a road.
/// </summary>
public class RoadPosition : IComparable<RoadPosition>
{
    /// <summary>
    /// Read-only view over the same array that roadNodes holds, so changes to the array show
    /// through it.
    /// </summary>
    public readonly ReadOnlyCollection<RoadNode> RoadNodes;
    private readonly RoadNode[] roadNodes;

    /// <summary>
    /// Starts between node 0 and node 1, so a fresh position already has NextNodeIndex 1.
    /// </summary>
    public RoadPosition(RoadNode[] roadNodes)
        : this(1, 0, Vector3.zero, roadNodes)
    {
    }

    public RoadPosition(int nextNodeIndex, int prevNodeIndex, Vector3 worldPosition, RoadNode[] roadNodes)
    {
        // This only logs; Array.AsReadOnly below still throws on a null array.
        if (roadNodes == null)
        {
            Debuger.LogError("roadNodes list is null");
        }

        this.roadNodes = roadNodes;
        RoadNodes = Array.AsReadOnly(roadNodes);
        WorldPosition = worldPosition;
        // MaxValue makes a position that was never updated rank behind any updated one with the
        // same NextNodeIndex.
        SqrDistanceToNextNode = float.MaxValue;
        SetNodes(nextNodeIndex, prevNodeIndex);
    }

    /// <summary>
    /// Get the current road node that the bike has passed or is close to the most.  This will
    /// increment by one when the bike passes the next node. The first node of a road will
    /// be one instead of Zero.
    /// </summary>
    public int NextNodeIndex { get; private set; }

    /// <summary>
    /// Get the road node that the bike just passed.
    /// </summary>
    public int PrevNodeIndex { get; private set; }

    /// <summary>
    /// The node the bike is headed towards.
    /// </summary>
    public Vector3 NextNodePosition { get; private set; }

    /// <summary>
    /// The node the bike is leaving.
    /// </summary>
    public Vector3 PrevNodePosition { get; private set; }

    /// <summary>
    /// Get the Normalized direction from prev to next.
    /// </summary>
    public Vector3 RoadDirection { get; private set; }

    /// <summary>
    /// The physical position of the bike.
    /// </summary>
    public Vector3 WorldPosition { get; private set; }

    /// <summary>
    /// The physical position of the bike projected onto the road path.
    /// </summary>
    public Vector3 ProjectedPosition { get; private set; }

    /// <summary>
    /// Square magnitude of the vector from the projected position to the position of the next node.  
    /// </summary>
    public float SqrDistanceToNextNode { get; private set; }

    /// <summary>
    /// An out-of-range next index leaves every field unchanged. prevNodeIndex is not range-checked.
    /// </summary>
    public void SetNodes(int nextNodeIndex, int prevNodeIndex)
    {
        if (roadNodes.Length <= nextNodeIndex)
            return;
        
        PrevNodeIndex = prevNodeIndex;
        NextNodeIndex = nextNodeIndex;
        NextNodePosition = roadNodes[nextNodeIndex].position;
        PrevNodePosition = roadNodes[prevNodeIndex].position;
        RoadDirection = NextNodePosition - PrevNodePosition;
    }

    /// <summary>
    /// Updates the next node, road direction, and clamped position.
    /// </summary>
    /// <param name="worldPosition">Physical position of the bike.</param>
    /// <param name="facingDirection">Forward axis of the bike.</param>
    /// <param name="closestNodeIndex">The node of the road that is closest to the player.</param>
    public void UpdatePosition(Vector3 worldPosition, Vector3 facingDirection, int closestNodeIndex, bool isThereAnAIBikeController = false, AIBikeController aiBikeController = null)
    {


        // The last node has no successor, so the final segment is used instead. With 10 nodes,
        // closest 9 gives prev 8 and next 9.
        if (closestNodeIndex == roadNodes.Length - 1)
        {
            closestNodeIndex--;
        }

        int nextNodeIndex = closestNodeIndex + 1;
        int prevNodeIndex = closestNodeIndex;

        RoadNode prev = roadNodes[prevNodeIndex];
        RoadNode next = roadNodes[nextNodeIndex];

        SetNodes(nextNodeIndex, prevNodeIndex);


        // aiBikeController must be non-null whenever the flag is true. For a player bike, the
        // direction set by SetNodes is kept.
        if (isThereAnAIBikeController)
        {
            if (!aiBikeController.RRActor.IsPlayer)
            {
                aiBikeController.roadNodeBehindBikeIndexRouteRiderWillTake = prevNodeIndex;
                aiBikeController.roadNodeBehindBikeRouteRiderWillTake = prev.position;

                aiBikeController.roadNodeInFrontOfBikeIndexRouteRiderWillTake = nextNodeIndex;
                aiBikeController.roadNodeInFrontOfBikeRouteRiderWillTake = next.position;
                RoadDirection = next.position - prev.position;
            }
        }
        else
        {
            // Get vector from bike to prev
            Vector3 vectorToPrev = prev.position - worldPosition;

            // Get road direction i.e. it will go along the center of the road
            RoadDirection = next.position - prev.position;

            // This can get really funky if the angle between the bike and the road direction 
            //  is _exactly_ 90 degrees. Highly unlikely to happen.
            if (Vector3.Angle(vectorToPrev, RoadDirection) <= 90 && prevNodeIndex > 0)
            {
                // The car is behind the previous node, treat it as if the prev road node is
                // Closer to the center than when updating the road's nodes.
                RoadDirection = next.position - prev.position;
            }

        }

        // The offset from the next node is projected onto the road, and its squared length is the
        // distance left along the segment. With next at (0,0,10), direction (0,0,10) and the bike
        // at (3,0,4), the projection is (0,0,-6), the squared distance is 36 and the projected
        // position is (0,0,4).
        Vector3 projNodeToPrevNode = worldPosition - NextNodePosition;

        // Dot product
        Vector3 projectedNodeOntoPrevNode = Vector3.Project(projNodeToPrevNode, RoadDirection);
        SqrDistanceToNextNode = projectedNodeOntoPrevNode.sqrMagnitude;

        ProjectedPosition = projectedNodeOntoPrevNode + NextNodePosition;

        WorldPosition = worldPosition;
    }

    /// <summary>
    /// Sorts the leader first: a negative result means this rider is further along. Equal node
    /// indices are decided by the smaller squared distance to the next node.
    /// </summary>
    public int CompareTo(RoadPosition other)
    {
        if (this == other)
            return 0;

        // The further along we are the more we actually have traveled.
        if (NextNodeIndex > other.NextNodeIndex)
            return -1;

        if (NextNodeIndex < other.NextNodeIndex)
            return 1;

        // The closer we are to the next node the more we've traveled.
        if (SqrDistanceToNextNode < other.SqrDistanceToNextNode)
            return -1;

        return SqrDistanceToNextNode > other.SqrDistanceToNextNode ? 1 : 0;
    }

    public void OnGUI(string label)
    {
        GUILayout.BeginVertical("box");
        GUILayout.Label(label);
        GUILayout.Label("NextNodeIndex: " + NextNodeIndex);
        GUILayout.Label("PrevNodeIndex: " + PrevNodeIndex);
        GUILayout.Label("NextNodePosition: " + NextNodePosition);
        GUILayout.Label("PrevNodePosition: " + PrevNodePosition);
        GUILayout.Label("WorldPosition: " + WorldPosition.ToString("0.00000"));
        GUILayout.Label("ProjectedPosition: " + ProjectedPosition.ToString("0.00000"));
        GUILayout.Label("SqrDistanceToNextNode: " + SqrDistanceToNextNode);
        // This shows the number of fixed physics steps taken so far.
        GUILayout.Label("Current Physics Step: " + (Time.fixedTime / Time.fixedDeltaTime));
        GUILayout.EndVertical();
    }

    public void OnDrawGizmos(bool isPlayer)
    {
        Gizmos.color = isPlayer ? Color.green : Color.red;
        Gizmos.DrawSphere(WorldPosition, 0.5f);
        Gizmos.DrawSphere(ProjectedPosition, 0.2f);
        Gizmos.DrawLine(WorldPosition, ProjectedPosition);
    }

    /// <summary>
    /// "&gt;" means "ahead of". Both operators call CompareTo on lhs, so a null lhs throws.
    /// </summary>
    public static bool operator >(RoadPosition lhs, RoadPosition rhs)
    {
        return lhs.CompareTo(rhs) < 0;
    }

    public static bool operator <(RoadPosition lhs, RoadPosition rhs)
    {
        return lhs.CompareTo(rhs) > 0;
    }
}
