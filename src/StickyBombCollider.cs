using UnityEngine;

/// <summary>
/// Trigger on a C4 that hands contacts to the C4 controller so it can stick to them.
/// </summary>
public class StickyBombCollider : MonoBehaviour {
    /// The modular combat script, for players (not AI's) that comes with this type of weapon
    [Tooltip("The modular combat script, for players (not AI's) that comes with this type of weapon")]
    [SerializeField]
    private PlayerExpendablesCombatController playerCombatScript;

	// Use this for initialization
	void Start () {
	}
	


    public void OnTriggerEnter(Collider other)
    {
        // A contact passes if it has either StickyBombRiderAttach or RRCarReferences; anything
        // else is ignored.
        if(other.GetComponent<StickyBombRiderAttach>() == null) // see if we aren't triggered by something that could attach us...this is our check while we're a C4 that's falling through the air)
            if (other.GetComponent<RRCarReferences>() == null) return;	// this is our check for when we're a permanently attached C4 defuser that was set up in the editor.
        // Only a PlayerC4CombatController can attach; any other controller type does nothing.
        PlayerC4CombatController asC4Controller = playerCombatScript as PlayerC4CombatController;
        if (asC4Controller != null)
        {
            asC4Controller.AttemptToStickToSomething(other);
        }
    }

}
