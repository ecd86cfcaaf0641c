/*
 * Component storing one Rigidbody reference, null unless set in the inspector or code.
 */
using UnityEngine;

public class TAGRiderPart : MonoBehaviour 
{
	public Rigidbody associatedRagdollRigidbody = null;
}
