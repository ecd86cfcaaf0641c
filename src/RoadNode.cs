using System;
using UnityEngine;

/// <summary>
/// One sample point of a road spline. Roads are arrays of these, spaced about 5 units apart and
/// numbered from the start of the road.
/// </summary>
[Serializable]
public struct RoadNode
{
	[Tooltip("World position of the road centre at this node.")]
	public Vector3 position;
	[Tooltip("Unit direction from this node toward the next one (the last node keeps its predecessor's).")]
	public Vector3 direction;
	[Tooltip("Up direction of the road surface at this node.")]
	public Vector3 normal;
	[Tooltip("Place of this node in its road's node array.")]
	public int index;
	[Tooltip("Length of road, along the nodes, from the first node to this one.")]
	public float distanceFromStart;
	[Tooltip("False for nodes of side paths that are not part of the main road.")]
	public bool isOnMainRoad;
}
