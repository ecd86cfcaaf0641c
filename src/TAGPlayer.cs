/*
 * A component with an empty body, findable on objects only through its type.
 */
using UnityEngine;

public class TAGPlayer : MonoBehaviour 
{
}
