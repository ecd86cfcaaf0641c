/*
 * Base controller for a player's gun. Each frame it follows the animator's aimOnLeftHemi flag to
 * keep the weapon in the matching hand, rechecks targets on a timer and turns the rider's aim
 * animation toward the current target or straight ahead. StartupWeapon sets the starting ammo
 * once, caches the projectile weapon, places a line-of-fire end point 100 units ahead of the
 * camera for players, and registers with the weapon selector's target finder zone. CheckForTargets
 * fills currentTarget, currentTargetTransform and targetFoundToAimAt, which the aiming code and
 * subclasses read. For AI actors the script disables itself.
 */
using UnityEngine;
using System.Collections;
using BradaNo.Tools;
using SGF;

public class PlayerProjectileWeaponCombatController : PlayerCombatController {

	#region Private Variables
	
	protected ProjectileWeaponBase projectileWeapon;
	protected AIProjectileTargetFinderZone projectileTargetFinderZone;
	protected Participant currentTarget;
	protected Transform currentTargetTransform;
	protected bool targetFoundToAimAt;
	/// <summary>
	/// Time of the last CheckForTargets call; AutoCheckTarget adds TimeBetweenAutoTargetChecks to
	/// it, so an interval of zero rechecks on every frame.
	/// </summary>
	protected float momentOfLastTargetCheck;
	protected float TimeBetweenAutoTargetChecks;
	/// <summary>
	/// Set by AdjustAimingAnimation and reused for idle aiming and recoil, so the rider keeps the
	/// last side after the target is lost.
	/// </summary>
	protected bool aimOnLeftHemi;
	/// <summary>
	/// NONE differs from both real sides, so the first frame back on the bike always shifts the
	/// weapon into the current hand.
	/// </summary>
	private MeleeCombatScript.AttackSide previousAttackSide = MeleeCombatScript.AttackSide.NONE;
    /// <summary>
    /// The gun subclass adds this to Time.time at startup, delaying the first shot by 0.55 seconds.
    /// </summary>
    [System.NonSerialized] public const float timePlayerHasToWaitBeforeHeCanFireRightAfterHePullsOutWeapon = 0.55f;
	#endregion
	
	#region Protected Variables

	[SerializeField]
	[Tooltip("The crosshair GUI texture that displays in the center of the screen when the player is just aiming normally (not hitting a target, etc)")]
	protected Sprite GUICrosshairStandard;

	[Tooltip("The crosshair GUI texture that displays in the center of the screen when the player hits something with his shot.")]
	[SerializeField]
	protected Sprite GUICrosshairHitTarget;

	[SerializeField]
	[Tooltip("Whenever our gun takes a shot, we'll shake the camera this many times.")]
	protected int NumberOfCameraShakesPerShot;
	[Tooltip("Whenever our gun takes a shot, we'll shake the camera with this speed.")]
	[SerializeField]
	protected float CameraShakeSpeed;
	[SerializeField]
	[Tooltip("Whenever our gun takes a shot, we'll shake the camera this much from the center point.")]
	protected float CameraShakeTranslateMultiplier;

	protected Transform lineOfFireOrigin;
	protected Transform lineOfFireEndPoint;
	#endregion
	
	#region Protected Variables

	/// <summary>
	/// Offset in the target's local space, so the aim point is the target transform's origin moved
	/// slightly down.
	/// </summary>
	protected Vector3 LocalTargetOffset = new Vector3(0f, -0.1f, 0f);

	#endregion
	#region Private Methods
	protected virtual void Update () {
		// The script disables itself rather than running before StartupWeapon.
		if (!IsWeaponStartedUp)
		{
			Debuger.LogWarning ("A weapon script is doing its Update() but somehow hasn't been started up. Disabling this script now.");
			enabled = false;
			return;
		}
		// The knocked-off check reads the player through GameMode.Current, not associatedPlayer.
		if(GameMode.Current.Player.actor.RRBike.IsKnockedOffBike) {
			previousAttackSide = MeleeCombatScript.AttackSide.NONE;
		} else {
			MeleeCombatScript.AttackSide currAttackSide = riderAnimScript.myAnimator.GetBool("aimOnLeftHemi") ? MeleeCombatScript.AttackSide.LEFT : MeleeCombatScript.AttackSide.RIGHT;
			if (currAttackSide != previousAttackSide) {
				// The weapon moves only when the animator's side changes, not on every frame.
				ShiftPhysicalWeaponToAppropriateHand (currAttackSide);
			}
			previousAttackSide = currAttackSide;

			GunWielderAIBehavior ();
		}
	}


	public Sprite GUICrosshairNormal {
		get { return GUICrosshairStandard; }
	}

	public override void StartupWeapon ()
	{
		// Ammo is filled only before the first startup is complete, so equipping again keeps the
		// remaining count. Example: 10 starting rounds with a multiplier of 1.25 gives
		// CeilToInt(12.5) = 13.
		if (!IsWeaponStartedUp)
		{
			RemainingRounds = Mathf.CeilToInt (StartingRounds * associatedPlayer.stats.AmmoMultiplier);
		}
		base.StartupWeapon ();
		projectileWeapon = weapon as ProjectileWeaponBase;
		generalCombatController = associatedPlayer.actor.UnchangingElements.myGeneralCombatScript;
		
		if (!associatedPlayer.actor.IsPlayer)
		{
			Debuger.LogWarning ("An AI-controlled actor is attempting to use a projectile weapon! This isn't supported yet! Disabling script");
			enabled = false;
		}
		else
		{
			Transform rrCameraTransform = associatedPlayer.rrCamera.transform;
			lineOfFireEndPoint = rrCameraTransform.AddNewChild("LineOfFireEndPoint");
			// Placed 100 units along the camera's forward axis.
			lineOfFireEndPoint.position = rrCameraTransform.position + 100 * rrCameraTransform.forward;
		}

		projectileTargetFinderZone = associatedPlayer.actor.UnchangingElements.myWeaponSelectScript.DetectZoneForAIProjectileWeapons;
		// Registers this controller with the zone so the zone can refer back to it.
		projectileTargetFinderZone.currentPlayerProjectileWeaponController = this;
	}

	protected void SetCurrentGUICrosshair (Sprite newGUICrosshair)
	{
	}
	
	protected float DetermineDistanceFromCameraToLineOfFireOriginPoint ()
	{
		// The ray-trace subclass moves its ray origin this far ahead of the camera, which puts it
		// roughly level with the weapon tip along the view.
		return Vector3.Distance (associatedPlayer.rrCamera.transform.position, projectileWeapon.WeaponTip.position);
	}

	
	protected void AutoCheckTarget ()
	{
		// Only a rider in the NORMAL capability state is rechecked, and only after the interval
		// has passed.
		if (associatedPlayer.actor.currentCapabilityState == Actor.CapabilityState.NORMAL
			&& Time.time > momentOfLastTargetCheck + TimeBetweenAutoTargetChecks)
		{
			CheckForTargets ();
		}
	}

	protected virtual void OnDisable ()
	{
		targetFoundToAimAt = false;
		// Clearing the side makes the next Update shift the weapon into the current hand again.
		previousAttackSide = MeleeCombatScript.AttackSide.NONE;
	}
	
	public void CheckForTargets ()
	{
		momentOfLastTargetCheck = Time.time;
		int possibleTargets = projectileTargetFinderZone.potentialTargets.Count;
		
		if (possibleTargets > 0)
		{
			float unusedVariableA = 0;

			// Ray-trace weapons take the participant nearest the bike; other weapons use the
			// attack cone and distance limits.
			if (weapon is RayTraceProjectileWeapon)
			{
				currentTarget = projectileTargetFinderZone.GetClosestRRParticipantToPosition(bikeTransform.position);
			}
			else
			{
				currentTarget = projectileTargetFinderZone.GetParticipentInAttackRange(bikeTransform, fov_AttackRange, minDistance_AttackRange, maxDistance_AttackRange, out unusedVariableA);
			}

			// targetFoundToAimAt becomes true only together with a non-null currentTarget; an
			// empty zone clears all three fields.
			if (currentTarget != null)
			{
				currentTargetTransform = currentTarget.VehicleTransform;
				targetFoundToAimAt = true;
			}
			else
			{
				currentTargetTransform = null;
				targetFoundToAimAt = false;
			}
		}
		else
		{
			targetFoundToAimAt = false;
			currentTarget = null;
			currentTargetTransform = null;
		}
	}
	
	private void GunWielderAIBehavior ()
	{
		Mission currentMission = GameMode.Current.CurrentMission;
		// Outside a mission nothing is aimed.
		if (currentMission == null || !IsWeaponStartedUp)
		{
			return;
		}

		AutoCheckTarget ();
		if (associatedPlayer.actor.currentCapabilityState == Actor.CapabilityState.NORMAL)
		{
			if (targetFoundToAimAt)
			{
				// Vector from the bike to the offset aim point, in world space.
				Vector3 absolVectorToTarget = currentTargetTransform.TransformPoint (LocalTargetOffset) - bikeTransform.position;
				AdjustAimingAnimation (absolVectorToTarget);
			}
			else
			{
				// No target: aim forward (1) on the last used side.
				riderAnimScript.SetGunAimDirection (aimOnLeftHemi, 1, 0);
			}
		}
	}

	/// <summary>
	/// The bike-space direction drives the animator: negative x means the left side, and z, between
	/// -1 and 1 after normalizing, is the forward part. Example: a target straight to the right
	/// gives x = 1 and z = 0.
	/// </summary>
	private void AdjustAimingAnimation (Vector3 vectorTraget) {
		Vector3 vectorToTargetRelativeToBike = bikeTransform.InverseTransformDirection (vectorTraget.normalized);
		aimOnLeftHemi = (vectorToTargetRelativeToBike.x < 0f);
		riderAnimScript.SetGunAimDirection (vectorToTargetRelativeToBike.x < 0f, vectorToTargetRelativeToBike.z, 0);
	}

	protected void PlayMuzzleFlash() {
		// A flash that is still showing blocks a new one, so an earlier coroutine cannot hide a
		// later flash early.
		if(projectileWeapon.MuzzleFlashPrefab.gameObject.activeInHierarchy) return;
		StartCoroutine(ShowMuzzleFlash());
	}
	private IEnumerator ShowMuzzleFlash() {
		projectileWeapon.MuzzleFlashPrefab.gameObject.SetActive(true);
		// The flash stays on for 0.2 seconds.
		yield return new WaitForSeconds(0.2f);
		projectileWeapon.MuzzleFlashPrefab.gameObject.SetActive(false);
	}
	#endregion
}
