/*
 * Extends TAGRiderPart's rigidbody link with a settable Actor reference, null until something
 * assigns it.
 */
using UnityEngine;

public class TAGRiderBodyArea : TAGRiderPart 
{
	public Actor associatedActor { get; set; }
}
