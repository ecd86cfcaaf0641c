using UnityEngine;

/// <summary>
/// A cosmetic bullet (tracer): it flies along its forward at its own speed plus the velocity of the
/// vehicle that fired it, and goes back to the spawn pool after a short while. The damage is done by
/// the weapon's ray trace, not by this.
/// </summary>
public class SimpleBullet : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The bullet's own speed along its forward.")]
	private float speed = 200f;
	[SerializeField]
	[Tooltip("How long the bullet flies before it is despawned.")]
	private float lifetime = 1.5f;

	/// <summary>
	/// The velocity of the shooter's vehicle, which the bullet keeps.
	/// </summary>
	[System.NonSerialized]
	public Vector3 velocity;

	private float timeAlive;

	private void OnEnable()
	{
		// Pooled bullets are reused, so each spawn starts a fresh flight.
		timeAlive = 0f;
	}

	private void Update()
	{
		transform.position += (transform.forward * speed + velocity) * Time.deltaTime;

		timeAlive += Time.deltaTime;
		if (timeAlive >= lifetime)
		{
			velocity = Vector3.zero;
			Manager<RRSpawnPool>.Instance.Despawn(gameObject);
		}
	}
}
