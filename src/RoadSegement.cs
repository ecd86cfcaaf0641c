/*
 * Builds a road segment's node array by sampling a Catmull-Rom spline through startLocation and
 * then each markPoint. Each sample is dropped onto the nearest collider on the "Collider_Road"
 * layer. A sample is kept only when it lies at least 5 units, on the horizontal plane, from the
 * last kept one. Each node gets its index, its distance along the path, the surface normal and a
 * direction toward the next node. Editor gizmos draw the nodes and their directions. Reset moves
 * the segment 1000 units up and sets its scale to 1.5.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using SGF;
using BradaNo.Tools;

public class RoadSegement : MonoBehaviour, IResetable
{
    public Transform startLocation;
    public Transform endLocation;
    public List<Transform> markPoints;
    public RoadNode[] nodes;
    public GameObject nightLight;
    public SegmentPoolType poolType;

    /// <summary>
    /// Reused between calls and cleared each time, so repeated generation does not allocate a new
    /// list.
    /// </summary>
    private List<Vector3> markerPositionsEx;
    /// <summary>
    /// Shared by all segments. Each raycast replaces it with the array that RaycastAll returns.
    /// </summary>
    private static RaycastHit[] raycastHits;

    /// <summary>
    /// Returns false if markPoints is null or fewer than 2 nodes result. Otherwise it replaces
    /// nodes with the generated array.
    /// </summary>
    public bool GenerateRoadNodes(bool isMainRoad = true)
    {
        if (markPoints == null)
        {
            Debuger.LogError(string.Format("MarkPoints is null in {0}", name));

            return false;
        }
        
        Vector3[] markerPositions = new Vector3[markPoints.Count + 1];
        markerPositions[0] = startLocation.position;
        for (int i = 0; i < markPoints.Count; i++)
        {
            markerPositions[i + 1] = markPoints[i].position;
            Debug.Log(markerPositions[i]);
        }
            

        if (markerPositionsEx == null)
        {
            markerPositionsEx = new List<Vector3>(markerPositions.Length + 4);
        }
        markerPositionsEx.Clear();

        // Adds a phantom point 10 units before the start, and one after the end, along the end
        // tangents, because each spline span needs a neighbour on both sides.
        var tangentOut = (markerPositions[1] - markerPositions[0]).normalized;
        markerPositionsEx.Add(markerPositions[0] - tangentOut * 10);

        for (int i = 0; i < markerPositions.Length; i++)
        {
            markerPositionsEx.Add(markerPositions[i]);
        }

        var n = markerPositions.Length;
        var tangentIn = (markerPositions[n - 1] - markerPositions[n - 2]).normalized;
        markerPositionsEx.Add(markerPositions[n - 1] + tangentIn * 10);

        var roadNodes = new List<RoadNode>(3000);
        var roadLayer = LayerMask.NameToLayer("Collider_Road");
        var prevLocation2d = new Vector2(markerPositionsEx[0].x, markerPositionsEx[0].z);
        var snappingFailures = 0;
        var pathLength = 0f;
        RoadNode? previousNode = null;

        // With m real points the extended list has m+2 entries, so i runs from 1 to m-1. For
        // example, start plus 2 markPoints gives 2 spans and 200 samples.
        for (int i = 1; i < markerPositionsEx.Count - 2; i++)
        {
            // t runs from 0 to 0.99 in steps of 0.01. Each span's end is the next span's t=0, and
            // the final end point itself is never sampled.
            for (int j = 0; j < 100; j++)
            {
                float t = (float)j / 100;
                RoadNode currentNode = new RoadNode();
                currentNode.isOnMainRoad = isMainRoad;

                // 目标点位置
                currentNode.position = AstarSplines.CatmullRom(markerPositionsEx[i - 1], markerPositionsEx[i], markerPositionsEx[i + 1], markerPositionsEx[i + 2], t);

                if (raycastHits == null)
                {
                    raycastHits = new RaycastHit[20];
                }

                // 以该点为中心射线俯视
                raycastHits = Physics.RaycastAll(new Ray(currentNode.position + Vector3.up * 10, Vector3.down), 20, 1 << roadLayer);

                var hitCount = raycastHits.Length;
                var isFloating = true;

                currentNode.normal = Vector3.up;

                if (hitCount > 0)
                {
                    isFloating = false;
                    var minIdx = 0;
                    var minDist = float.MaxValue;

                    // The closest hit supplies both the position and the normal. With no hit, the
                    // sample keeps its spline position and an up normal.
                    for (var k = 0; k < hitCount; k++)
                    {
                        var hitDistance = (raycastHits[k].point - currentNode.position).sqrMagnitude;
                        if (hitDistance < minDist)
                        {
                            minDist = hitDistance;
                            minIdx = k;
                            currentNode.normal = raycastHits[k].normal;
                        }
                    }

                    currentNode.position = raycastHits[minIdx].point;
                }

                var location2d = new Vector2(currentNode.position.x, currentNode.position.z);

                // The first comparison is against the phantom start point, so the t=0 sample is
                // normally kept.
                if ((prevLocation2d - location2d).magnitude >= 5)
                {
                    prevLocation2d = location2d;

                    // Misses count only for kept samples, so discarded samples never affect the
                    // warning ratio.
                    if (isFloating)
                    {
                        snappingFailures++;
                    }

                    // Each kept node is held back one step so its direction can point at the next
                    // kept node.
                    if (previousNode != null)
                    {
                        RoadNode value = (RoadNode)previousNode;
                        value.direction = (currentNode.position - value.position).normalized;
                        roadNodes.Add(value);
                        previousNode = null;
                    }

                    if (roadNodes.Count > 0)
                    {
                        // This is the straight 3D distance from the last added node, so
                        // distanceFromStart follows the snapped positions, not the spline.
                        pathLength += (currentNode.position - roadNodes[roadNodes.Count - 1].position).magnitude;
                    }

                    // Equals the slot the node will occupy, because its predecessor was just
                    // added.
                    currentNode.index = roadNodes.Count;
                    currentNode.distanceFromStart = pathLength;
                    previousNode = currentNode;
                }
            }
        }

        if (previousNode != null)
        {
            RoadNode value = (RoadNode)previousNode;
            // The last node continues the previous node's heading. A lone node gets
            // Vector3.forward.
            value.direction = roadNodes.Count > 0 ? (value.position - roadNodes[roadNodes.Count - 1].position).normalized : Vector3.forward;
            roadNodes.Add(value);
        }

        nodes = roadNodes.ToArray();

        // For example, 4 misses out of 10 nodes is 0.4, which warns. With zero nodes, 0/0 is NaN
        // and the comparison is false, so only the error below is reported.
        if ((float)snappingFailures / roadNodes.Count > 0.3f)
        {
            Debuger.LogWarning(string.Format("Failed to snap {0} of {1} nodes. Ensure the layer mask is set and the markers aren't floating too far from the geometry.\nRoad: '{2}', LayerMask: '{3}'.", snappingFailures, roadNodes.Count, name, LayerMask.LayerToName(roadLayer)));
        }

        if (roadNodes.Count < 2)
        {
            Debuger.LogError(string.Format("Road is non-functional. Requires at least 2 nodes.\nNodes: {0}, Road: '{1}'.", roadNodes.Count, name));

            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs only outside play mode. Node positions are rotated by the transform and added to its
    /// position; scale is not applied.
    /// </summary>
    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            return;
        }

        Gizmos.color = Color.blue;

        for (int i = 0; i < nodes.Length; i++)
        {
            Gizmos.DrawSphere(transform.position + transform.TransformDirection(nodes[i].position), 0.5f);
        }

        Gizmos.color = Color.cyan;

        for (int i = 0; i < nodes.Length; i++)
        {
            Gizmos.DrawLine(transform.position + transform.TransformDirection(nodes[i].position), transform.position + transform.TransformDirection(nodes[i].position) + transform.TransformDirection(nodes[i].direction));
        }
    }

    /// <summary>
    /// Parks the segment far above the scene at 1.5 scale.
    /// </summary>
    public void Reset()
    {
        transform.localScale = Vector3.one * 1.5f;
        transform.position = Vector3.up * 1000;
    }
}
