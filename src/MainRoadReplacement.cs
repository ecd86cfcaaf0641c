using UnityEngine;

/// <summary>
/// Per-scene lane layout. When passed to RoadData.GetWorldPosition, its offsets replace the road's
/// own.
/// </summary>
public class MainRoadReplacement : MonoBehaviour
{
    public GameObject roadMeshObject;

    [Range(0, 20)]
    public float baseRoadWidth;

    // These are relative to the assigned road center. Can not be 0. Sign determines which side it is on. Order does not matter, dose not have to be symmetrical.
    public float[] leftLaneOffsets = new float[0];
    public float[] rightLaneOffsets = new float[0];

    [Tooltip("OPTIONAL: Override what lanes traffic will use.  Also applies to advanced cars.  -1 means no min/max.")]
    public IntRange trafficLaneRangeOverride = new IntRange(-1, -1);
}
