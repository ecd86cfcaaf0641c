/*
 * Lets a collider component hold a reference to an associated Rigidbody.
 */
using SGF;
using UnityEngine;

public class ColliderScript : MonoBehaviour {
	public Rigidbody associatedRigidbody;
}
