/*
 * Subclass of TAGRiderPart adding nothing, so it holds only the inherited rigidbody reference.
 */
using UnityEngine;

public class TAGRiderHeadArea : TAGRiderPart
{
}
