using UnityEngine;

/// <summary>
/// Lets a fire left behind by a grenade or landmine carry on with the velocity of the bike it came
/// from, slowing down until it lies still on the road.
/// </summary>
public class FireMove : MonoBehaviour
{
	[SerializeField]
	[Tooltip("How much of its speed the fire loses per second.")]
	private float slowDownPerSecond = 20f;

	[System.NonSerialized]
	public Vector3 speed;

	private void Update()
	{
		transform.position += speed * Time.deltaTime;
		speed = Vector3.MoveTowards(speed, Vector3.zero, slowDownPerSecond * Time.deltaTime);
	}
}
