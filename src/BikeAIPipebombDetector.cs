/*
 * Tracks opposing bikes inside a trigger volume and, while any are inside, runs a coroutine that
 * has the actor's pipe-bomb combat controller drop a pipe near the closest one. OnTriggerEnter and
 * OnTriggerExit keep opponentBikesInRange current, ignoring same-allegiance and
 * DoNotAttackThisTeam actors; the first entry starts the coroutine and the last exit stops it. The
 * coroutine finds the AIPipeBombCombatController on the selected droppable explosive weapon once,
 * then polls. When the actor dies, the loop ends and the detector switches itself off. The actor
 * field is read without a null check, so it must be assigned before any trigger fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BikeAIPipebombDetector : MonoBehaviour
{
	[SerializeField]
	private AIBikeController thisBikeAI;
	[System.NonSerialized]
	public Actor actor;
	[System.NonSerialized]
	public AIPipeBombCombatController aiFuseCombatController;
	[System.NonSerialized]
	public List<Bike> opponentBikesInRange = new List<Bike>();
	
	/// <summary>
	/// Set once the controller lookup succeeds and never cleared here, so a later explosive weapon
	/// reuses the first controller found.
	/// </summary>
	private bool setAIFuseCombatScript = false;
	private Collider cachedCollider;


	/// <summary>
	/// Caches lazily; the coroutine's shutdown reads cachedCollider directly, so if this property
	/// was never read it is still null and the disable step is skipped.
	/// </summary>
	public Collider Collider
	{
		get
		{
			if (cachedCollider == null)
			{
				cachedCollider = GetComponent<Collider>();
			}
			
			return cachedCollider;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		ActorUnchangingElements otherElements = other.transform.GetComponent<ActorUnchangingElements>();
		if(otherElements != null)
		{
			Participant.Allegiance otherAllegiance = otherElements.actor.allegiance;
			if(otherAllegiance == actor.allegiance || otherAllegiance == Participant.Allegiance.DoNotAttackThisTeam)
			{
				return;
			}
			// Add does not check for duplicates, so an actor with several matching colliders can
			// be listed more than once.
			opponentBikesInRange.Add(otherElements.myBikeScript);

			// Starting only on the first entry keeps a single polling coroutine running;
			// StopAllCoroutines clears any coroutine still running from earlier.
			if(opponentBikesInRange.Count == 1)
			{
				StopAllCoroutines();
				
				StartCoroutine(ShouldWeDropAPipe());
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		ActorUnchangingElements thingThatExitedOurTrigger = other.transform.GetComponent<ActorUnchangingElements>(); 
		if(thingThatExitedOurTrigger != null)
		{
			Participant.Allegiance otherAllegiance = thingThatExitedOurTrigger.actor.allegiance;
			if(otherAllegiance == actor.allegiance || otherAllegiance == Participant.Allegiance.DoNotAttackThisTeam)
			{
				return;
			}
			// Remove drops only the first matching entry, so a duplicated bike needs one exit per
			// entry.
			opponentBikesInRange.Remove(thingThatExitedOurTrigger.myBikeScript);

			if(opponentBikesInRange.Count == 0)
			{
				StopAllCoroutines();
			}
		}

	}

	IEnumerator ShouldWeDropAPipe()
	{
		while(actor.RRHealthTracker.isAlive)
		{
			// If there is no holdble explosive selected, go back to sleep
			if(!thisBikeAI.IsDroppableExplosiveWeaponSelected)
			{
				yield return new WaitForSeconds(0.25f);
			}
			// If no combat controller has been set for the bomb, set that up
			else if(!setAIFuseCombatScript)
			{
				WeaponBase currentWeapon = actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;
				if(currentWeapon != null)
				{
					if(currentWeapon is DroppableExplosiveWeapon || currentWeapon.GetType().IsSubclassOf(typeof(DroppableExplosiveWeapon)))
					{
						aiFuseCombatController = currentWeapon.GetComponent<AIPipeBombCombatController>();
						
						setAIFuseCombatScript = true;
					}
				}
				
				// Off to the next frame to check if conditions are met
				yield return new WaitForFixedUpdate();
			}
			else
			{
				// If fuse expires when nobody is within detonation range, drop the pipe near the closest enemy target, and look for the next target in one second
				WeaponBase currentWeapon = actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;
				if(currentWeapon != null)
				{
					if(currentWeapon is DroppableExplosiveWeapon || currentWeapon.GetType().IsSubclassOf(typeof(DroppableExplosiveWeapon)))
					{
						// The int.MaxValue sentinel is compared against squared distances, so any
						// real opponent wins the first comparison.
						float bikeDist = int.MaxValue;
						Bike bestBikeTarget = null;
						for(int index = 0; index < opponentBikesInRange.Count; index++)
						{
							Bike opponent = opponentBikesInRange[index];
							var sqrDist = (actor.RRBike.bikePosition - opponent.bikePosition).sqrMagnitude;
							if(sqrDist < bikeDist)
							{
								bikeDist = sqrDist;
								bestBikeTarget = opponent;
							}
						}

						// Null when the list is empty, in which case only the 0.25 second wait
						// below applies.
						if(bestBikeTarget)
						{
							aiFuseCombatController.AttemptToDropPipe(bestBikeTarget);
							// Together with the 0.25 second wait below, a drop pauses the next
							// check for 3 seconds.
							yield return new WaitForSeconds(2.75f);
						}
					}
				}

				yield return new WaitForSeconds(0.25f);
			}
		}

		// Reached only after the actor's health tracker reports death.
		if (cachedCollider == null)
		{
			yield break;
		}
		
		cachedCollider.enabled = false;
		gameObject.SetActive(false);

		yield break;
	}
}
