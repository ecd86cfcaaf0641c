/*
 * Empty component type with no state; code can only test for its presence.
 */
using UnityEngine;

public class TAGVehicle : MonoBehaviour 
{
}
