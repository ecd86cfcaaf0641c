/*
 * Carries no fields or methods; its presence on a GameObject is all it provides.
 */
using UnityEngine;

public class TAGObstacleInRoad : MonoBehaviour 
{
}
