/*
 * Base class for a player's weapon controllers, holding the references, ammo count and HUD updates
 * they share. SetImportantReferences must run before StartupWeapon and the ammo methods, since
 * those read the player's HUD, stats and weapon selector through the references it sets. Firing
 * code calls DecrementRoundsRemaining, which schedules the empty weapon to be dropped half a
 * second after the last round, provided it is still selected.
 */
using UnityEngine;
using System.Collections;

public class PlayerCombatController : MonoBehaviour
{
	// public vars set in inspector
	[SerializeField]
	[Tooltip("The icon that represents the type of ammo this weapon uses")]
	private Sprite hudWeaponAmmoIcon;

	[Tooltip("How many rounds our player starts with when he picks up his weapon.")]
	public int StartingRounds;

	[Tooltip("True if gun has infinite ammo")]
	public bool infiniteAmmo;

	// private vars set in inspector
	[SerializeField] protected float fov_AttackRange;
	[SerializeField] protected float minDistance_AttackRange;
	[SerializeField] protected float maxDistance_AttackRange;
	
	protected RRPlayer associatedPlayer;

	protected Rigidbody bikeRigidbody;
	protected ActorController actorController;
	protected MeleeCombatScript meleeCombatScript;
	protected RiderAnimScript riderAnimScript;
	protected DontHurtYourselfScript dontHurtSelfScript;
	protected WeaponBase weapon;
	protected GeneralCombatController generalCombatController;
	protected WeaponSelector weaponSelector;

	/// <summary>
	/// Set by StartupWeapon and never cleared here; the expendables subclass reads it so that
	/// starting ammo is set only on the first startup.
	/// </summary>
	public bool IsWeaponStartedUp { get; protected set; }

	protected Transform bikeTransform;



	/// <summary>
	/// Sets references to object necessary to the combat controller.
	/// </summary>
	/// <param name="player">Player.</param>
	public void SetImportantReferences(RRPlayer player)
	{
		associatedPlayer = player;

		riderAnimScript = player.actor.RiderAnim;
		actorController = player.actor.RRActorController;
		
		bikeRigidbody = player.actor.RRBike.BikeRigidbody;

		weaponSelector = player.actor.UnchangingElements.myWeaponSelectScript;
		meleeCombatScript = player.actor.UnchangingElements.myMeleeCombatScript;
		generalCombatController =  player.actor.UnchangingElements.myGeneralCombatScript;

		dontHurtSelfScript = player.actor.UnchangingElements.myDontHurtSelfScript;

		bikeTransform = player.actor.VehicleTransform;
	}


	/// <summary>
	/// Starts up the weapon.
	/// </summary>
	public virtual void StartupWeapon()
	{
		// Marked as started before the HUD update, so a subclass that checks IsWeaponStartedUp
		// must do so before calling this base method.
		IsWeaponStartedUp = true;
		
		weapon = GetComponent<WeaponBase>();

		if(hudWeaponAmmoIcon)
		{
			associatedPlayer.rrHUD.ChangeAmmoIcon(hudWeaponAmmoIcon);
			associatedPlayer.rrHUD.UpdateAmmoAmount(RemainingRounds.ToString());
		}


		associatedPlayer.rrHUD.UpdateAmmoAmount(RemainingRounds.ToString());
	}

	/// <summary>
	/// We call this method when we need to make sure to reset the state of our gun if we cancel our current move (swinging)
	/// </summary>
	public virtual void CurrentMoveCancelled()
	{

	}

	protected void ShiftPhysicalWeaponToAppropriateHand(MeleeCombatScript.AttackSide newAttackSide)
	{

		weaponSelector.currentWeaponSelected.PhysicalWeapon.SetActive(true);
		Transform weaponTrans = weaponSelector.currentWeaponSelected.PhysicalWeapon.transform;
		Transform targetTransform = (newAttackSide == MeleeCombatScript.AttackSide.RIGHT) 
			? weaponSelector.rightHandWeaponTransform : weaponSelector.leftHandWeaponTransform;

		// Takes the hand anchor's parent and copies the anchor's world pose, so the weapon sits
		// where the anchor is without becoming its child.
		weaponTrans.parent = targetTransform.parent;
		weaponTrans.rotation = targetTransform.rotation;
		weaponTrans.position = targetTransform.position;
	}
	
	int remainingRounds;
	protected int RemainingRounds
	{
		set
		{
			if(!infiniteAmmo)
			{
				remainingRounds = value;
			}
			else
			{
				// With infinite ammo every write stores 999, so decrementing from 999 writes 998
				// but reads back 999, and the weapon never empties.
				remainingRounds = 999;
			}
		}
		get
		{
			return remainingRounds;
		}
	}

	protected bool IsWeaponEmpty
	{
		get
		{
			return RemainingRounds <= 0;
		}
	}

	const float TimeAfterWeaponEmptyToDrop = .5f;

	/// <summary>
	/// Drops the weapon if empty.
	/// </summary>
	public void DropWeaponIfEmpty()
	{
		if(weapon is ProjectileWeaponBase || weapon is DroppableWeapon)
		{
			if(IsWeaponEmpty)
			{
				StartCoroutine(WaitAndThenDropEmptyWeapon());
			}
		}
	}

	protected void DecrementRoundsRemaining()
	{
		// At zero nothing changes, so the HUD is not redrawn and no second drop is scheduled.
		if(RemainingRounds <= 0)
		{
			return;
		}

		RemainingRounds--;
		associatedPlayer.rrHUD.UpdateAmmoAmount(RemainingRounds.ToString());
		if(RemainingRounds == 0)
		{
			StartCoroutine(WaitAndThenDropEmptyWeapon());
		}
	}
	
	IEnumerator WaitAndThenDropEmptyWeapon()
	{
		yield return new WaitForSeconds(TimeAfterWeaponEmptyToDrop);

		// The drop is skipped if the player switched to another weapon during the wait.
		if(weaponSelector.currentWeaponSelected == weapon)
		{
			weaponSelector.DropCurrentlySelectedOutOfAmmoWeaponFromInventory();
		}
	}

	/// <summary>
	/// Refills the ammo to initialize the ammo.
	/// </summary>
	public void RefillAmmoToInitAmmo(int rounds = -1)
	{
		if (associatedPlayer == null)
		{
			return;
		}
		
		// A negative argument means StartingRounds is used. The product is truncated, so 3 rounds
		// with a 1.5 multiplier gives 4, and the count is only ever raised, never lowered.
		float startingRoundsFloat = (rounds > -1 ? rounds : StartingRounds) *
			associatedPlayer.stats.AmmoMultiplier;

		if (RemainingRounds < (int)startingRoundsFloat)
		{
			RemainingRounds = (int)startingRoundsFloat;
		}


		// The HUD shows only the selected weapon's ammo, so refilling another weapon updates its
		// count without a HUD change.
		if (associatedPlayer.actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected != weapon)
		{
			return;
		}
		
		associatedPlayer.rrHUD.UpdateAmmoAmount(RemainingRounds.ToString());
	}
	
	public bool IsInitialized { get; private set; }
	public bool Initialize(Actor actor)
	{
		// Repeated calls are no-ops, and every path returns true.
		if (IsInitialized) { return true; }
		
		IsInitialized = true;
		return true;
	}
	
	
	public bool Teardown()
	{
		if (!IsInitialized) { return true; }
		
		IsInitialized = false;
		return true;
	}
	
	public bool IsPlayerCombatControllerActuated { get; private set; }
	public void ActuatePlayerCombatController()
	{
		if (IsPlayerCombatControllerActuated) { return; }
		
		IsPlayerCombatControllerActuated = true;
	}
	public virtual void DeactuatePlayerCombatController()
	{
		if (!IsPlayerCombatControllerActuated) { return; }
		// Stopping coroutines also cancels a pending empty-weapon drop, and disabling the
		// component stops its Update.
		StopAllCoroutines();
		this.enabled = false;
		IsPlayerCombatControllerActuated = false;
	}
}
