using UnityEngine;

/// <summary>
/// The main hit-point collider of a car, on the car's root next to its CarHealthTracker and Rigidbody.
/// Besides passing hits to the car's health, it looks after the colliders of the car's breakable
/// parts: off while nobody can see the car, back on when it comes into view, and popped off all at
/// once by an explosion (and on any hit once the car is dead).
/// </summary>
public class CarMainColliderScript : HPColliderScript
{
	[SerializeField]
	[Tooltip("If set, any hit on a car part knocks it off at once, even while the car is alive.")]
	private bool alwaysPopOffCarPartsOnCollision;

	private CarPartHealthTracker[] carParts = new CarPartHealthTracker[0];
	private bool partCollidersDisabledBecauseOutOfView;

	/// <summary>
	/// True when hits on the car's parts should knock them off straight away instead of damaging them
	/// in stages: always for a dead car.
	/// </summary>
	public bool carPartsInvolvedInCollisionShouldPopOffImmediately
	{
		get { return alwaysPopOffCarPartsOnCollision || (RRHealthTracker != null && !RRHealthTracker.isAlive); }
	}

	protected override bool AttemptInitializeHpCollider()
	{
		carParts = GetComponentsInChildren<CarPartHealthTracker>(true);
		partCollidersDisabledBecauseOutOfView = false;
		return true;
	}

	protected override bool AttemptActuateHpCollider()
	{
		AllowForCarPartsToBeEnabledBecauseCarInView();
		return true;
	}

	/// <summary>
	/// Turns the colliders of the parts still on the car back on, if they were turned off for being out
	/// of view. Parts that have come off stay off.
	/// </summary>
	public void AllowForCarPartsToBeEnabledBecauseCarInView()
	{
		if (!partCollidersDisabledBecauseOutOfView) { return; }

		for (int i = 0; i < carParts.Length; i++)
		{
			CarPartHealthTracker part = carParts[i];
			if (part == null || part.DamageState == CarPartHealthTracker.CarPartDamagedState.NO_MESHES_LEFT_TO_DEAL_WITH) { continue; }
			Collider partCollider = part.GetComponent<Collider>();
			if (partCollider != null) { partCollider.enabled = true; }
		}
		partCollidersDisabledBecauseOutOfView = false;
	}

	/// <summary>
	/// Nobody can hit what nobody sees, so the part colliders are turned off to save the physics.
	/// </summary>
	public void DisableAllPartCollidersBecauseCarOutOfView()
	{
		if (partCollidersDisabledBecauseOutOfView) { return; }

		for (int i = 0; i < carParts.Length; i++)
		{
			if (carParts[i] == null) { continue; }
			Collider partCollider = carParts[i].GetComponent<Collider>();
			if (partCollider != null) { partCollider.enabled = false; }
		}
		partCollidersDisabledBecauseOutOfView = true;
	}

	/// <summary>
	/// An explosion blows every part that is still on the car off it.
	/// </summary>
	public void AllCarPartsShouldPopOffFromExplosion()
	{
		for (int i = 0; i < carParts.Length; i++)
		{
			CarPartHealthTracker part = carParts[i];
			if (part == null || part.DamageState == CarPartHealthTracker.CarPartDamagedState.NO_MESHES_LEFT_TO_DEAL_WITH) { continue; }
			part.PartShouldPopOffImmediately();
		}
	}
}
