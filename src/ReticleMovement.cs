/*
 * Each frame, casts a ray from the mouse through the main camera and moves this object to the hit
 * on an object named ground, at a height of 5.
 */
using UnityEngine;

public class ReticleMovement : MonoBehaviour {
	
		void Update () 
	{ 
		Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hits;
		hits = Physics.RaycastAll(r);
		foreach(RaycastHit h in hits)
		{
			// With no ground hit the reticle stays where it was; if several hits match, the last
			// one in the array wins.
			if(h.collider.name == "ground")
			{
				transform.position = new Vector3(h.point.x,5,h.point.z);
				
			}
		}
	}
}
