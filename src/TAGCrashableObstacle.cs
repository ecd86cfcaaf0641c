/*
 * Member-less component, so its only effect is letting code detect it by type.
 */
using UnityEngine;

public class TAGCrashableObstacle : MonoBehaviour 
{
}
