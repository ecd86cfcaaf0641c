using UnityEngine;

/// <summary>
/// The tooltip of a store player region.
/// </summary>
public class GUITooltip : MonoBehaviour
{
}
