/*
 * The Armor base holds the owning actor and its armor HP. A Helmet keeps its rigidbody kinematic
 * while worn. When destroyed, it detaches and flings itself off using the bike's velocity, and
 * Reset makes it kinematic again.
 */
using System;
using UnityEngine;

public abstract class Armor : MonoBehaviour {
	[NonSerialized]
	public Actor associatedActor;
	
	[NonSerialized]
	public float currentArmorHp;

    public virtual void ArmorDestroyed() {

	}
}

public class Helmet : Armor {
    /// <summary>
    /// For example, an actor starting at 100 health gets 70 helmet HP.
    /// </summary>
    private const float HelmetInitHealthMultiplier = 0.7f;

    #region Instance Data
    private float currentHelmetHP;
    
	private Rigidbody thisRigidbody;
    
	[HideInInspector]
	public bool isDestroyed = false;
    #endregion

    #region MonoBehavior Methods
    protected void Start () {
		thisRigidbody = GetComponent<Rigidbody> ();
		ToggleRigidbodyAndCollider (false);
	}
    #endregion

    #region Public Methods

    /// <summary>
    /// Armor HP starts at the actor's health scaled by HelmetInitHealthMultiplier.
    /// </summary>
    public void SetInitialHP(float actorInitialHealth) {
        currentArmorHp = actorInitialHealth * HelmetInitHealthMultiplier;
	}
	
	/// <summary>
	/// Only the rigidbody is switched; with no Rigidbody on this object the call does nothing.
	/// </summary>
	private void ToggleRigidbodyAndCollider(bool rigidbodyToggle){
		
		if ( thisRigidbody != null ) {
			if ( rigidbodyToggle ) {
				thisRigidbody.isKinematic = false;
				thisRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			} else {
				thisRigidbody.isKinematic = true;
				thisRigidbody.interpolation = RigidbodyInterpolation.None;
			}
		}
	}

    public override void ArmorDestroyed() {
		isDestroyed = true;
		ToggleRigidbodyAndCollider (true);
		// associatedActor must be set before this runs. The helmet inherits the bike's velocity,
		// then gains 9 units/s upward and a spin about its local x axis.
		thisRigidbody.velocity = associatedActor.RRBike.BikeRigidbody.velocity;
        thisRigidbody.AddForce(Vector3.up * 4.5f * 2.0f, ForceMode.VelocityChange);
		thisRigidbody.AddRelativeTorque (Vector3.right * -55, ForceMode.VelocityChange);
		// Detached so it moves freely; Reset does not reattach it.
		transform.parent = null;
		StartCoroutine (associatedActor.RRRiderAttributes.WaitThenReactivateHeadCollider());
	}
	
	public void Reset () {
		isDestroyed = false;
		ToggleRigidbodyAndCollider (false);
	}

    #endregion
    
    #region MonoBehaviorDebugger Methods

	private void OnDrawGizmos() {
		SphereCollider col = GetComponent<SphereCollider>();
		if(gameObject.activeInHierarchy && col.enabled == true) {
				Gizmos.DrawWireSphere (transform.position, col.radius);
			}
	}
    #endregion
}    
