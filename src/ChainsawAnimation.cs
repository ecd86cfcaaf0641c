/*
 * Spins the object around its local Y axis at 720 degrees per second.
 */
using UnityEngine;

public class ChainsawAnimation : MonoBehaviour
{
	void Update ()
    {
        transform.Rotate(new Vector3(0f, 720f * Time.deltaTime, 0f));
	}
}
