using UnityEngine;

/// <summary>
/// Base for expendable weapons, which spawn physical copies of themselves that are thrown or stuck
/// and then detonate.
/// </summary>
public class PlayerExpendablesCombatController : PlayerCombatController 
{

	public enum OnlinePipeBombTypePipeBombType 
	{
		CREATED_BY_THIS_COMPUTER,
		CREATED_OVER_NETWORK,// not really used
		NOT_ONLINE,
		SPAWNED_BY_SERVER,
	};

	//The current copy that our player has, for example the c4 that we  just stuck against a wall in city
	protected GameObject currentCopyOfPhysicalWeaponInHand;




	/// <summary>
	/// Starts up the weapon.
	/// </summary>
	public override void StartupWeapon()
	{
		// Ammo is set only on the first startup, so switching back to the weapon keeps the rounds
		// already spent. Unlike the refill, this rounds up: 5 times 1.5 gives 8.
		if (!IsWeaponStartedUp)
		{
			RemainingRounds = Mathf.CeilToInt(StartingRounds * associatedPlayer.stats.AmmoMultiplier);
		}

		base.StartupWeapon();
	}

	#region SECONDARY WEAPONS

	/// <summary>
	/// Creates a new, extra copy of this expendable weapon, and returns it. Used to create copies of explosive weapons
	/// to throw, or C4 to put on buildings, or the like.
	/// </summary>
	/// <returns>The expendable copy of physical weapon.</returns>
	protected GameObject CreateExpendableCopyOfPhysicalWeapon()
	{
		GameObject myCurrentPhysicalWeapon = weaponSelector.currentWeaponSelected.PhysicalWeapon;
		GameObject spawnedCarryable = Manager<RRSpawnPool>.Instance.Spawn(myCurrentPhysicalWeapon, 
			myCurrentPhysicalWeapon.transform.position, myCurrentPhysicalWeapon.transform.rotation) as GameObject;
		// The copy takes the held weapon's pose and parent, so it starts out sitting in the hand.
		spawnedCarryable.transform.SetParent(myCurrentPhysicalWeapon.transform.parent);

		return spawnedCarryable;
	}

	/// <summary>
	/// Releases the copy of the physical weapon in our hand, for example, a thrown pipe bomb from our hand, or a C4 left on a wall.
	/// </summary>
	public virtual Rigidbody ReleaseCopyOfPhysicalWeaponInHand()
	{
		if(currentCopyOfPhysicalWeaponInHand == null)
		{
			SGF.Debuger.LogWarning("We're trying to release a copy of an expendable weapon from our hand, but there's no copy to release. This may not be an error.");
			return null;
		}

		currentCopyOfPhysicalWeaponInHand.transform.SetParent(null);

		// Only the first child collider and rigidbody are enabled and made non-kinematic, and the
		// copy inherits the bike's velocity so it does not lag behind.
		currentCopyOfPhysicalWeaponInHand.GetComponentInChildren<Collider>().enabled = true;

		Rigidbody releaseBody = currentCopyOfPhysicalWeaponInHand.GetComponentInChildren<Rigidbody>();
		if(releaseBody != null)
		{
			releaseBody.isKinematic = false;
			releaseBody.velocity = bikeRigidbody.velocity;
			releaseBody.interpolation = RigidbodyInterpolation.Interpolate;
		}
		return releaseBody;
	}
	#endregion

	/// <summary>
	/// A copy counts as in hand while its parent is the parent of either hand anchor.
	/// </summary>
	protected bool StillInRiderHand(GameObject copyOfDroppable)
	{
		return copyOfDroppable != null && (copyOfDroppable.transform.parent == weaponSelector.rightHandWeaponTransform.parent || 
		                                   copyOfDroppable.transform.parent == weaponSelector.leftHandWeaponTransform.parent);
	}

	public bool IsACopyOfThePhysicalWeaponInHand
	{
		get
		{
			return currentCopyOfPhysicalWeaponInHand != null;
		}
	}

	public virtual void CountdownOver(GameObject copyOfPhysicalObject){}
}
