/*
 * Empty MonoBehaviour with no data; attaching it only adds its type to an object.
 */
using UnityEngine;

public class TAGBike : MonoBehaviour 
{
}
