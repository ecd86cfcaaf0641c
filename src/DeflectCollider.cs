using UnityEngine;
using SGF;

//Pretty much used like a trigger or hitbox, determines whats being touched and if its the right thing, tells the melee weapon it beat to do damage
public class DeflectCollider : MonoBehaviour
{
	//Reference to a MeleeWeapon script so this object can give information about the collision it had to the player's melee
	[Tooltip("A reference to the weapon object that this physical object falls under.")]
	public WeaponBase myParentWeapon;
	
	private TAGSubstance substanceTag;
	
	/// <summary>
	/// The substance tag decides impact effects, so its absence is logged at once.
	/// </summary>
	void Start()
	{
		substanceTag = GetComponent<TAGSubstance>();
		
		if (substanceTag != null)
		{
			return;
		}
		
		Debuger.LogError("This Weapon Doesn't have a substance tag. This is going to cause errors for you.\n weapon is called: " + name);
	}
	
	//When we can see that the trigger collides with something, check if it is the same type of object as our enemy (so causing more room for an actual enemy hit), then if its an actual enemy (the 3 lines inside the if statement), and then tell the SawWeapon to do some damage. Else if the controller collides with something else (which at the moment, should be nothing else), send a warning message for error checking
	public virtual void OnTriggerEnter(Collider thingThatEnteredTrigger)
	{
		if(myParentWeapon != null)
		{
			myParentWeapon.OurDeflectColliderWasHit(thingThatEnteredTrigger);
		}
		else
		{
			Debuger.LogWarning("Physical weapon object called " + name + " does not have a parent melee weapon script assigned to it!");
		}
	}
}
