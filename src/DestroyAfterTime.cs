using UnityEngine;
using System.Collections;

/// <summary>
/// Our component destroys the game objectafter a specified amount of seconds. If we try to despawn
/// our object but it is being viewed by the player, we'll wait a bit, then attempt to despawn/destroy
/// it again. This prevents us from recycling an object that is super far away and then having it
/// zoom in front of the player
/// </summary>
public class DestroyAfterTime : MonoBehaviour 
{
    const float TimeToWaitForNextOffCameraSpawnAttempt = 2.5f;
    
    /// <summary>
    /// This game object will self destruct / despawn this many seconds after it's initialized/spawned
    /// </summary>
    [Tooltip("This game object will self destruct / despawn this many seconds after it's initialized/spawned")]
    public float TimeBeforeDestroy;
    
    /// <summary>
    /// If true, we won't even attempt to despawn this object with our spawn pool. Instead we'll
    /// just destroy it straightup. Use this sparingly!
    /// </summary>
    [Tooltip("If true, we won't even attempt to despawn this object with our spawn pool. Instead we'll just destroy it straightup. Use this sparingly!")]
    public bool dontAttemptToDespawn;

    /// <summary>
    /// If our object is being viewed by a player camera, we won't destroy it when time is up. Instead,
    /// we'll wait a few seconds and then try again.
    /// </summary>
    [Tooltip("If our object is being viewed by a player camera, we won't destroy it when time is up. Instead, we'll wait a few seconds and then try again.")]
    public bool onlyDestroyIfOffCamera;
    
    void Start()
    {
        // Runs once from Start, so a pooled object that is respawned without Start running again
        // is not timed again.
        StartCoroutine( DestroyAfterSeconds() );
    }

    /// <summary>
    /// coroutine waits the designated time then despawns/destroys our item
    /// </summary>
    public IEnumerator DestroyAfterSeconds()
    {
        yield return new WaitForSeconds( TimeBeforeDestroy );
        
        //we need this check because sometimes these items get destroyed by a scene unloading/ changing, 
        //and we'll get the apocalypse play if we attempt to do anything else with it
        if( this != null )
        {
            if( onlyDestroyIfOffCamera )
            {
                // Despawning does not end this loop, so a pooled object that is still alive keeps
                // being checked every 2.5 seconds.
                while( this != null )
                {
                    if( transform.position.IsPointNotOnCamera_Simple() )
                    {
                        DestroyOrDespawn();
                    }
                    
                    yield return new WaitForSeconds( TimeToWaitForNextOffCameraSpawnAttempt );
                }
            }
            else
            {
                DestroyOrDespawn();
            }
        }
    }

    void DestroyOrDespawn()
    {
        if( dontAttemptToDespawn )
        {
            Destroy( gameObject );
        }
        else
        {
            // Requires an RRSpawnPool manager in the scene unless dontAttemptToDespawn is set.
            Manager<RRSpawnPool>.Instance.Despawn( gameObject );
        }
    }
}
