/*
 * Lets a player slap a C4 charge onto whatever the swinging hand touches and detonates it later.
 * Each frame, CheckForInput picks the attack side. On a ranged click with rounds left and no
 * cooldown or grab move, it starts the cooldown, plays that side's attach animation and moves the
 * weapon to that hand. AttemptToStickToSomething then spends a round, spawns a pool copy of the
 * physical weapon and places it on a rider attach point, a car attach point or the touched
 * surface. It then arms the copy's PipebombAndC4CountDownAndFuse, whose timer later calls
 * CountdownOver here to spawn the explosion.
 */
using UnityEngine;
using System.Collections;

public class PlayerC4CombatController : PlayerExpendablesCombatController
{
	/// <summary>
	/// Radius handed to ExplosionScript.Explode when a stuck charge goes off.
	/// </summary>
	private const float ExplosionRadiusForActingUponAI = 7;
	[SerializeField] AudioSource stickyBombAttachAudio;

	[SerializeField]
	[Tooltip("When this collider is enabled, we'll be able to attach a sticky bomb onto something on our left side.")]
	private Collider stickyCollider_LeftSide;
	[SerializeField]
	[Tooltip("When this collider is enabled, we'll be able to attach a sticky bomb onto something on our right side.")]
    private Collider stickyCollider_RightSide;

	DroppableWeapon thisStickyBombWeapon;

	MeleeCombatScript.AttackSide currentStickySide;

	/// <summary>
	/// False for the whole cooldown started by a placement attempt; new input is ignored until it
	/// turns true again.
	/// </summary>
	bool EnoughTimePassedSinceLastAttack = false;

	RaycastHit stickyBombRayCastHitData;

	/// <summary>
	/// Set by the first successful stick and cleared only when the cooldown ends, so further
	/// contacts within that swing spend no extra round.
	/// </summary>
	bool stickyBombCopyStuckToSomethingThisSwing = false;




	/// <summary>
	/// Prepares the player to be able to use the sticky bomb.
	/// </summary>
	public override void StartupWeapon()
	{
		base.StartupWeapon();

		//setup other values
		EnoughTimePassedSinceLastAttack = true; 

		if(GetComponent<DroppableWeapon>())
		{
			thisStickyBombWeapon = GetComponent<DroppableWeapon>();
		}
		else
		{
			SGF.Debuger.LogWarning("We have a droppable weapon combat script assigned to a weapon that isn't a Droppable Weapon (doesn't have the DroppableWeapon script assigned to it)");
		}

		// Both sticky colliders start disabled; only EnableStickyBombCollider turns one on, for
		// the chosen side.
		if(stickyCollider_RightSide)
		{
			stickyCollider_RightSide.enabled = false;
		}
		else
		{
			SGF.Debuger.LogWarning("No right side collider on your weapon " + name);
		}

		if(stickyCollider_LeftSide)
		{
			stickyCollider_LeftSide.enabled = false;
		}
		else
		{
			SGF.Debuger.LogWarning("No left side collider on your weapon " + name);
		}
	}

	/// <summary>
	/// Checks for the sticky bomb attack input every frame.
	/// </summary>
	void Update () 
	{
		CheckForInput();
	}


	private void CheckForInput()
	{

		// The side is refreshed every frame, even during cooldown, so EnableStickyBombCollider
		// uses whichever side was chosen most recently.
		currentStickySide = associatedPlayer.actor.UnchangingElements.myMeleeCombatScript.AutoChooseAttackSide();


		if(EnoughTimePassedSinceLastAttack && meleeCombatScript.CurrentGrabMoveState == MeleeCombatScript.GrabMoveState.NONE)
		{
			if(actorController.AssociatedActor.IsPlayer  && actorController.RangedAttackClick)
			{
				// The one-arm rider profile ignores the click entirely: no cooldown starts and no
				// round is spent.
				if(actorController.RangedAttackClick && actorController.AssociatedActor.IsPlayer && actorController.AssociatedActor.AssociatedPlayer.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.CRY_BABY_ONE_ARM)
				{
					return;
				}
				
				if(!IsWeaponEmpty)
				{
					StartCoroutine(WaitForAttackCooldownTime());

					if(currentStickySide == MeleeCombatScript.AttackSide.LEFT)
					{
						riderAnimScript.AttachStickyBombLeft();
					}
					else
					{
						riderAnimScript.AttachStickyBombRight();
					}



					ShiftPhysicalWeaponToAppropriateHand(currentStickySide);
				}
			}
		}
	}


	public void EnableStickyBombCollider()
	{
		if(currentStickySide == MeleeCombatScript.AttackSide.LEFT)
		{
			stickyCollider_LeftSide.enabled = true;
		}
		else
		{
			stickyCollider_RightSide.enabled = true;
		}
	}

	public void DisableStickyBombCollider()
	{
		stickyCollider_LeftSide.enabled = false;
		stickyCollider_RightSide.enabled = false;
	}



	public void AttemptToStickToSomething(Collider thingToStickTo)
	{
		// Contacts with the rider's own colliders return before anything is disabled, so the swing
		// can still reach something else.
		if(BradaNo.Tools.ArrayExtensions.Contains(associatedPlayer.actor.UnchangingElements.myDontHurtSelfScript.selfColliders, thingToStickTo))
		{
			return;
		}

		DisableStickyBombCollider();

		Debug.Log("Sticky bomb sticks to " + thingToStickTo, thingToStickTo.gameObject);

		//make sure that we only do this once per swing!!! 
		//this is REAL miserable still -- only fixes sticking to the same collider
		if(!stickyBombCopyStuckToSomethingThisSwing)
		{
			stickyBombCopyStuckToSomethingThisSwing = true;

			// The round is spent before the copy is placed; reaching zero here schedules the empty
			// weapon to be dropped from the inventory after half a second.
			DecrementRoundsRemaining();

			
			if(SavedDataManager.Settings.sfxON)
			{
				//play our sound
				stickyBombAttachAudio.RRPlay();
			}
			
			//create our actual copy of the weapon
			currentCopyOfPhysicalWeaponInHand = CreateExpendableCopyOfPhysicalWeapon();
			
			//hide our own physical copy
			thisStickyBombWeapon.PhysicalWeapon.SetActive(false);
			
			Transform copyToManipulate = currentCopyOfPhysicalWeaponInHand.transform;

			//if its something that has the attachment script on it, rope and attachment it
			StickyBombRiderAttach _attachPointScript = thingToStickTo.GetComponent<StickyBombRiderAttach>();
			if(_attachPointScript != null)
			{
				Transform attachPoints = _attachPointScript.transform;



				currentCopyOfPhysicalWeaponInHand.transform.SetParent(attachPoints.parent);
				// Sets the copy 0.15 units below the attach point along its up axis, under the
				// attach point's parent rather than the attach point itself.
				currentCopyOfPhysicalWeaponInHand.transform.position = attachPoints.position + attachPoints.up * -0.15f;

				currentCopyOfPhysicalWeaponInHand.transform.localRotation = Quaternion.Euler(0f, -180f, -180f);

				//run away from the bomb
				StartCoroutine(RunAwayFromPlayer(thingToStickTo));
			}
			else if(!StickBombOnCarAttachPoint(thingToStickTo))
			{
				//attach it to base
				copyToManipulate.position = thingToStickTo.ClosestPointOnBounds(associatedPlayer.actor.RRBike.transform.position);
				copyToManipulate.SetParent(thingToStickTo.transform);
			}

			if(currentCopyOfPhysicalWeaponInHand == null || currentCopyOfPhysicalWeaponInHand.GetComponent<StickyBombLight>() == null)
			{
				SGF.Debuger.Log("C4 doesn't have its light script setup properly");
				return;
			}

			//blink the light
			StartCoroutine(currentCopyOfPhysicalWeaponInHand.GetComponent<StickyBombLight>().MakeLightBlink());
			
			PipebombAndC4CountDownAndFuse currentCopyCountdown = currentCopyOfPhysicalWeaponInHand.GetComponent<PipebombAndC4CountDownAndFuse>();
			currentCopyCountdown.StartCountdownAndFuse(thingToStickTo.transform);

			currentCopyCountdown.countdown3dText.gameObject.layer = gameObject.layer;


			// Clearing the reference keeps ReleaseCopyOfPhysicalWeaponInHand from acting on a
			// charge that is already stuck.
			currentCopyOfPhysicalWeaponInHand = null;

		}
	}

	IEnumerator RunAwayFromPlayer(Collider thingToStickTo)
	{
		yield return new WaitForSeconds(1.5f);

		// After 1.5 seconds, the stuck target's rigidbody velocity is scaled by 1.4, so 10 m/s
		// becomes 14 m/s; the touched collider must carry an HPColliderScript.
		thingToStickTo.GetComponent<HPColliderScript>().associatedRigidbody.velocity *= 1.4f;
	}


	private bool StickBombOnCarAttachPoint(Collider thingOurBombTouched)
	{
		RRCarReferences carRefsScript = thingOurBombTouched.GetComponent<RRCarReferences>();

		if(carRefsScript != null)
		{
			RRCar rrcar = carRefsScript.RRCar;

			//if we have attachment areas for the C4 on our car script, and one's actually set
			if(rrcar != null)
			{
				if(rrcar.C4attachPointsParent != null)
				{
					//find the closest attachment point we have
					Transform closestAttachmentTransform = null;
					// GetComponentsInChildren also returns the parent's own transform, so the
					// parent itself can be chosen as the nearest point.
					Transform[] allAttachmentTransforms = rrcar.C4attachPointsParent.GetComponentsInChildren<Transform>();

					Transform ourC4 = currentCopyOfPhysicalWeaponInHand.transform;
					float _minimumSquardDistanceFound = float.MaxValue;
					for(int i = 0; i < allAttachmentTransforms.Length; i++)
					{
						float sqrDistFromAttachmentTransform = (ourC4.position - allAttachmentTransforms[i].position).sqrMagnitude;

						// Keeps the smallest squared distance; with candidates at squared
						// distances 9 and 4, the second wins.
						if(sqrDistFromAttachmentTransform < _minimumSquardDistanceFound)
						{
							_minimumSquardDistanceFound = sqrDistFromAttachmentTransform;
							closestAttachmentTransform = allAttachmentTransforms[i];
						}
					}

					if(closestAttachmentTransform != null)
					{
						currentCopyOfPhysicalWeaponInHand.transform.position = closestAttachmentTransform.position;
						currentCopyOfPhysicalWeaponInHand.transform.rotation = closestAttachmentTransform.rotation;

						currentCopyOfPhysicalWeaponInHand.transform.SetParent(closestAttachmentTransform.parent);
					}


					// Returns true as soon as the car has an attach points parent, which stops the
					// surface fallback from also moving the copy.
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Waits the time it takes for the sticky bomb to go on cooldown.
	/// </summary>
	/// <returns>The for attack cooldown time.</returns>
	IEnumerator WaitForAttackCooldownTime()
	{
		
		EnoughTimePassedSinceLastAttack = false;
		
		yield return new WaitForSeconds(thisStickyBombWeapon.MinTimeBetweenDrops);
		
		EnoughTimePassedSinceLastAttack = true;

		//failsafe in case animation doesnt reset to idle
		DisableStickyBombCollider();
		// Clearing the swing flag here is what lets the next swing stick again.
		stickyBombCopyStuckToSomethingThisSwing = false;

		//if after the timer ends, and we're still holding our stickybomb, show us our unequipped bomb, phsyically on our harness/bike
		if(!thisStickyBombWeapon.PhysicalWeapon.activeSelf && weaponSelector.currentWeaponSelected == thisStickyBombWeapon)
		{
			thisStickyBombWeapon.PhysicalWeapon.SetActive(true);
		}
		
		yield break;
	}

	public override void CountdownOver(GameObject copyToDetonate)
	{
		// Nothing explodes unless the weapon is a DroppableExplosiveWeapon and the copy still
		// exists.
		DroppableExplosiveWeapon dWeapon = thisStickyBombWeapon as DroppableExplosiveWeapon;

		if(dWeapon != null && copyToDetonate != null)
		{
			GameObject spawnedExplosion = Manager<RRSpawnPool>.Instance.Spawn(dWeapon.explosionObj, copyToDetonate.transform.position, Quaternion.identity) as GameObject;
	
			ExplosionScript explosionScript = spawnedExplosion.GetComponent<ExplosionScript>();
			explosionScript.associatedWeapon = thisStickyBombWeapon;
			explosionScript.maxExplosionDamage = ((DroppableExplosiveWeapon) thisStickyBombWeapon).MaxExplosionBaseDamagePts;
			
			explosionScript.Explode(ExplosionRadiusForActingUponAI);
			
			Destroy(copyToDetonate);
		}
	}
}
