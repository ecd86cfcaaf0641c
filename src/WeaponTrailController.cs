using SGF;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
This class is designed to physically handle our WeaponTrail object in Unity. So it being created, enabled, disabled, all of that junk.
Make sure whatever weapon we attach this script to has a weaponTrail attached to it, dummy!
*/
public class WeaponTrailController : MonoBehaviour {

	private const float TrailSectionLifetime = 0.14f;

	[Tooltip("The weapontrail object associated with this weapon, when we are NOT doing a crit attack")]
	public WeaponTrail nonCritAttackWeaponTrail;

	[Tooltip("The weapontrail object associated with this weapon, that comes on when we ARE doing a crit attack")]
	public WeaponTrail critAttackWeaponTrail;
	
	WeaponTrail currentWeaponTrail;

	Transform myActorForTrailToFollow;

	bool freeStanding = true;

	bool drawTrail = false;

	public void SetActorToFollow(Transform actorToFollow)
	{
		myActorForTrailToFollow = actorToFollow;
		freeStanding = false;
		// Following an actor switches off free-standing mode and disables this component, so
		// Update does nothing until it is enabled again.
		enabled = false;
	}

	void Awake()
	{
		if(nonCritAttackWeaponTrail == null)
		{
			Debuger.LogWarning("No weapon trail object is referenced by weapon " + gameObject.name + ".Destroying weapon trail controller");
			// Destroy only removes this component, at the end of the frame, so the rest of Awake
			// still runs.
			Destroy(this);
		}

		if(critAttackWeaponTrail == null)
		{
			Debuger.LogWarning("No critical weapon trail object is referenced by weapon " + gameObject.name + ".Destroying weapon trail controller");
			Destroy(this);
		}

		currentWeaponTrail = critAttackWeaponTrail;
	}

	void Update () 
	{
		if(!freeStanding)
		{
			if(myActorForTrailToFollow != null)
			{
				if(drawTrail && currentWeaponTrail != null)
				{
					currentWeaponTrail.Itterate(Time.time,myActorForTrailToFollow.position);
				}

				// The mesh is rebuilt every frame even when not drawing, so existing sections keep
				// fading out after drawTrail turns off.
				currentWeaponTrail.UpdateTrailMesh(Time.time,myActorForTrailToFollow.position);
			}
			else
			{
				drawTrail = false;
			}
		}
	}

	public void StartDrawingCritAttackTrail()
	{
		if(critAttackWeaponTrail != null)
		{
			// The non-crit trail is cleared so only one trail shows at a time.
			nonCritAttackWeaponTrail.ClearTrail();
			drawTrail = true;
			currentWeaponTrail = critAttackWeaponTrail;
			currentWeaponTrail.SetTrailSectionLifeTime(TrailSectionLifetime);
		}
		else
		{
			Debuger.LogWarning(this, "Our weapon doesn't have a crit attack weapon trail object!");
		}
	}


	public void StartDrawingNonCritAttackTrail()
	{
		//This just means that we want to add a new segment at our (I believe) current position (which is right at our enemy, if we're 
		//just beginning a non-critical hit, and will begin to move as more new segments are added). Old ones disappear automatically based off their life time.
		if(drawTrail == false)
		{
			drawTrail = true;
			currentWeaponTrail = nonCritAttackWeaponTrail;
			currentWeaponTrail.SetTrailSectionLifeTime(TrailSectionLifetime);
		}
	}

	public IEnumerator StopDrawingTrailAfterWaitingSegmentLifetime()
	{
		// The playthrough state is checked again after the wait because it can change during it.
		if(GameMode.IsCurrentPlaythroughInitialized == false)
		{
			yield break;
		}

		drawTrail = false;
	
		// Waits one section lifetime plus a small margin so the last sections have expired before
		// Update stops.
		yield return new WaitForSeconds(TrailSectionLifetime + 0.014f);

		if(GameMode.IsCurrentPlaythroughInitialized == false)
		{
			yield break;
		}
		
		enabled = false;
	}

	public void StopDrawingTrailImmediately()
	{
		drawTrail = false;
		currentWeaponTrail.ClearTrail();
		enabled = false;
	}
}
