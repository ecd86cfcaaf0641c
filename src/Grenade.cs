/*
 * Moves a thrown grenade and then explodes it. A non-player grenade is placed one point per frame
 * along an arc until it nears the end, or it explodes earlier on a collision when shouldExplode is
 * set. A player grenade skips the arc and only explodes on collision. ThrowGrenade must run before
 * a non-player grenade updates: it stores the arc endpoints, resets the arc position and spawns a
 * paused fire effect that Explode later moves and starts. Exploding returns the grenade to the
 * pool and spawns an ExplosionScript carrying the source weapon and its damage.
 */
using UnityEngine;

public class Grenade : MonoBehaviour
{
    public float spinTorque;
    private Vector3[] trajectory;
    private int currentIndex;

    public WeaponBase WeaponThatGrenadeCameFrom { get; set; }

    public ExplosionScript Explosion;
    private Transform startPoint, endPoint;

    public GameObject fire_Buzzer;
    GameObject fire;

    [SerializeField]
    private bool forPlayer;
    [SerializeField]
    private WeaponBase weaponThatGrenadeCameFrom_ForPlayer;

    [System.NonSerialized]
    public bool shouldExplode;  //boolean to determine if our grenade should explode

    // Update is called once per frame
    void Update()
    {
        // Player grenades get no arc movement and no spin here.
        if (forPlayer) return;

        // The arc is recomputed every frame from the current transforms, so it follows moving
        // endpoints. It starts 2 units to the right of the start point and 0.5 units up, and ends
        // 5 units below the end point.
        trajectory = Arc.CalculateArc(startPoint.position + startPoint.right * 2 + startPoint.up * 0.5f, endPoint.position - Vector3.up * 5.0f, 2f, 75);

        if (trajectory != null && currentIndex < trajectory.Length)
        {
            // One arc point is used per frame, so flight time depends on the frame rate.
            transform.localPosition = trajectory[currentIndex];
            currentIndex++;

            // For example, with a 10-point arc the grenade is placed at points 0 through 8 and
            // explodes on the frame that places point 8.
            if (currentIndex == trajectory.Length - 1)
            {
                GetComponent<Rigidbody>().isKinematic = false;
                Explode();
            }
        }

        transform.Rotate(Vector3.right, spinTorque, Space.Self);

    }

    void OnCollisionEnter(Collision collision)
    {
        // Collisions are ignored unless shouldExplode is true.
        if (!shouldExplode)
        {
            return;
        }

        //explode!!!
        Explode();
    }

    public void ThrowGrenade(Transform startPoint, Transform endPoint, WeaponBase ownWeapon, bool shouldExplode)
    {
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        currentIndex = 0;
        WeaponThatGrenadeCameFrom = ownWeapon;
        // The fire effect is spawned now with its timed destruction and movement switched off, so
        // it waits until Explode positions and starts it.
        fire = Manager<RRSpawnPool>.Instance.Spawn(fire_Buzzer, transform.position, new Quaternion(0, 0, 0, 0), false) as GameObject;
        fire.GetComponent<DestroyAfterTime>().enabled = false;
        fire.GetComponent<FireMove>().enabled = false;
        this.shouldExplode = shouldExplode;
    }

    void Explode()
    {
        // The grenade is despawned first, but the rest of the method still runs and reads its
        // transform position.
        Manager<RRSpawnPool>.Instance.Despawn(gameObject);

        // Player grenades use the weapon assigned in the inspector.
        if (forPlayer) WeaponThatGrenadeCameFrom = weaponThatGrenadeCameFrom_ForPlayer;
        // Without a source weapon, no explosion is created.
        if (WeaponThatGrenadeCameFrom == null)
        {
            return;
        }

        if (!forPlayer)
        {
            fire.transform.position = transform.position;
            fire.GetComponent<DestroyAfterTime>().enabled = true;
            fire.GetComponent<FireMove>().enabled = true;
            // The fire takes the thrower's current bike velocity as its speed.
            fire.GetComponent<FireMove>().speed = WeaponThatGrenadeCameFrom.associatedActor.RRBike.BikeRigidbody.velocity;
        }

        ExplosionScript newExplosion = Manager<RRSpawnPool>.Instance.Spawn(Explosion, transform.position, new Quaternion(0, 0, 0, 0), true) as ExplosionScript;
        // A non-null associatedWeapon makes ExplosionScript deal damage through the thrower's
        // combat script rather than its own maxExplosionDamage path.
        newExplosion.associatedWeapon = WeaponThatGrenadeCameFrom;
        // The source weapon must be a DroppableExplosiveWeapon for player grenades and a
        // ThrowableExplosiveWeapon otherwise. Any other type makes the cast null.
        if (forPlayer)
            newExplosion.maxExplosionDamage = (WeaponThatGrenadeCameFrom as DroppableExplosiveWeapon).MaxExplosionBaseDamagePts;
        else
            newExplosion.maxExplosionDamage = (WeaponThatGrenadeCameFrom as ThrowableExplosiveWeapon).MaxExplosionBaseDamagePts;
        // Uses ExplosionScript's defaults: a radius of 13, with neither the player nor bosses
        // ignored.
        newExplosion.Explode();
    }
}
