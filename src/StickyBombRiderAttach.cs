/*
 * Empty marker component that StickyBombCollider looks for on colliders that enter its trigger.
 */
using UnityEngine;

public class StickyBombRiderAttach : MonoBehaviour {

}
