/*
 * Flies a pooled missile that does nothing until LaunchTankMissile sets its target, boss and
 * inherited velocity and marks it launched. Each frame Update turns the missile toward the target
 * and moves it, and any of the ways it ends goes through Explode, which spawns the explosion,
 * clears the state and returns the missile to the spawn pool.
 */
using UnityEngine;

/// <summary>
/// A missile fired by the tank boss. It leaves the launcher with the tank's velocity, homes on its
/// target (the warning indicator the boss placed) and explodes when it gets there, when it hits
/// something or when its fuel runs out.
/// </summary>
public class TankBossMissile : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The missile's own speed along its nose, on top of the tank's velocity at launch.")]
	private float speed = 60f;
	[SerializeField]
	[Tooltip("How fast the missile turns toward its target, in degrees per second.")]
	private float turnRate = 120f;
	[SerializeField]
	[Tooltip("The missile explodes once it is this close to its target.")]
	private float explodeDistance = 2f;
	[SerializeField]
	[Tooltip("The missile explodes by itself after this many seconds.")]
	private float lifetime = 6f;
	[SerializeField]
	[Tooltip("The explosion spawned where the missile goes off. Its damage is the boss's explosion damage.")]
	private ExplosionScript explosionPrefab;

	private Transform target;
	private TankBossScript firingBoss;
	private Vector3 inheritedVelocity;
	private float launchTime;

	public bool IsLaunched { get; private set; }

	public void LaunchTankMissile(Transform launcherTip, Transform missileTarget, TankBossScript boss, Rigidbody tankRigidbody)
	{
		target = missileTarget;
		firingBoss = boss;
		// The tank's velocity is read once at launch and never updated, so the missile keeps the
		// motion the tank had when it fired.
		inheritedVelocity = tankRigidbody != null ? tankRigidbody.velocity : Vector3.zero;
		transform.position = launcherTip.position;
		transform.rotation = Quaternion.LookRotation(launcherTip.forward);
		launchTime = Time.time;
		IsLaunched = true;
	}

	private void Update()
	{
		if (!IsLaunched) { return; }

		if (target != null)
		{
			Vector3 toTarget = target.position - transform.position;
			// Squared lengths are compared, so no square root is needed: with explodeDistance 2,
			// the missile explodes within a squared distance of 4.
			if (toTarget.sqrMagnitude <= explodeDistance * explodeDistance)
			{
				Explode();
				return;
			}
			// The turn per frame is capped: at 120 degrees per second and 60 frames per second, it
			// turns at most 2 degrees a frame.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toTarget), turnRate * Time.deltaTime);
		}

		transform.position += (transform.forward * speed + inheritedVelocity) * Time.deltaTime;

		if (Time.time > launchTime + lifetime) { Explode(); }
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (!IsLaunched || IsPartOfTheBoss(collision.gameObject)) { return; }
		Explode();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!IsLaunched || IsPartOfTheBoss(other.gameObject)) { return; }
		Explode();
	}

	private bool IsPartOfTheBoss(GameObject thing)
	{
		// A null object counts as part of the boss and is ignored, as is anything under the boss
		// car's transform.
		return thing == null || (firingBoss != null && thing.transform.IsChildOf(firingBoss.associatedAdvancdCar.transform));
	}

	private void Explode()
	{
		// Cleared first, so collision and trigger calls that arrive before the despawn return
		// early and spawn no second explosion.
		IsLaunched = false;

		if (explosionPrefab != null)
		{
			ExplosionScript explosion = Manager<RRSpawnPool>.Instance.Spawn(explosionPrefab, transform.position, Quaternion.identity, true) as ExplosionScript;
			explosion.associatedWeapon = null;
			explosion.maxExplosionDamage = firingBoss != null ? firingBoss.ExplosionDamage : 0f;
			// The boss is never hurt by his own missiles.
			explosion.Explode(ignoreBoss: true);
		}

		target = null;
		firingBoss = null;
		Manager<RRSpawnPool>.Instance.Despawn(gameObject);
	}
}
