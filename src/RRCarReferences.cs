using UnityEngine;

/// <summary>
/// Container for references that I wanted to get rid of. Ok, so some of these active and passive query properties are a little odd. 
/// They were created to be placeholders to clear out so a real solution can be revealed... How these variables should be used is if you are too lazy to find/implement the "real" way,
/// that should be preferred in the future.
/// </summary>
public class RRCarReferences : MonoBehaviour {

	/// <summary>
	/// Set in the inspector; the getter returns it unchanged, null when it is not assigned.
	/// </summary>
	[Tooltip("This script just stores a reference to this object for whatever purpose we need it for.")]
	public RRCar myCarObject;
    public RRCar RRCar
    {
        get
        {
            return myCarObject;
        }
    }

	[SerializeField]
	[Tooltip("This script just stores a reference to a rigidbody for whatever purpose we need it for.")]
	private Rigidbody myRigidbody;
    /// <summary>
    /// Read only from code; it can be set only through the serialized field.
    /// </summary>
    public Rigidbody Rigidbody
    {
        get
        {
            return myRigidbody;
        }
    }

}//end RRCarReferences class
