using UnityEngine;

/// <summary>
/// The page marker of a garage player region.
/// </summary>
public class GUIPagination : MonoBehaviour
{
}
