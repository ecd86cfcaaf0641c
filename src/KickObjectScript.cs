/*
 * Forwards whatever enters this kick trigger, with this transform, to the assigned
 * MeleeCombatScript; without that reference it only logs a warning.
 */
using SGF;
using UnityEngine;

public class KickObjectScript : MonoBehaviour
{
	[SerializeField] private MeleeCombatScript meleeCombatScript;

	private void OnTriggerEnter(Collider other)
	{
		if (meleeCombatScript == null)
		{
			Debuger.LogWarning("Melee combat reference not setup for our kick collider!");
			return;
		}

		meleeCombatScript.KickedSomething(transform, other.gameObject);
	}
}
