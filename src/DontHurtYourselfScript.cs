/*
 * Keeps a fixed-size array of the object's own colliders, with null entries as free slots. The add
 * methods fill the first nulls in index order and log a warning when the slots run out; the array
 * is never resized. RemoveOldHelmetCollider nulls every slot holding the given collider, so the
 * slot can be reused.
 */
using UnityEngine;
using SGF;

public class DontHurtYourselfScript : MonoBehaviour
{
	public Collider[] selfColliders;

	public void AddAdditionalSelfCollider(Collider newCollider)
	{
		bool didWeFindTheEmptySpaceWeExpected = false;
		for(int i = 0; i < selfColliders.Length; i++)
		{
			if(selfColliders[i] == null)
			{
				selfColliders[i] = newCollider;
				didWeFindTheEmptySpaceWeExpected = true;
				break;
			}
		}

		if(!didWeFindTheEmptySpaceWeExpected)
		{
			Debuger.LogWarning("There was no place to add collider " + newCollider.name + " to the array of self colliders in " + name);
		}
	}

	public void AddAdditionalSelfColliders(Collider[] newColliders)
	{
		int newColliderIndex = 0;
		for(int i = 0; i < selfColliders.Length; i++)
		{
			// New colliders are placed in order; with 3 free slots and 5 new colliders, only the
			// first 3 are stored and the warning below fires.
			if(selfColliders[i] == null && newColliders.Length > newColliderIndex)
			{
				selfColliders[i] = newColliders[newColliderIndex];
				newColliderIndex ++;
			}
		}

		if(newColliderIndex < newColliders.Length)
		{
			Debuger.LogWarning("There weren't enough empty self collider slots in " + name);
		}
	}

	public void RemoveOldHelmetCollider(Collider helmetCollider)
	{
		for(int i = 0; i < selfColliders.Length; i++)
		{
			if(selfColliders[i] != null)
			{
				if(selfColliders[i] == helmetCollider)
				{
					selfColliders[i] = null;
				}
			}
		}
	}
}
