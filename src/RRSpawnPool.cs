using System;
using System.Collections.Generic;
using BradaNo.Tools;
using SGF;
using SGF.Tools;
using UnityEngine;
using Debug = SGF.Debuger;
using Object = UnityEngine.Object;

/// <summary>
/// Pools are keyed by prefab name, and instances take that same name so Despawn can find their
/// element.
/// </summary>
public class RRSpawnPool : PlaythroughManagerBase<RRSpawnPool>
{
    //The public spawn pool elements that we want to pool
    //------------------------------------
    [SerializeField]
    [Tooltip("The road redemption spawn pool!")] 
    private SpawnPoolElement[] spawnPoolElements;
    //------------------------------------

    //A private dictionary that we use to find the stuff in the spawnPoolElements faster
    //------------------------------------
    private readonly Dictionary<string, SpawnPoolElement> spawnPoolDictionary = new Dictionary<string, SpawnPoolElement>();
    //------------------------------------

    //Our unpooled container
    //---------------------------------
    private Transform unpooledContainer;
    //---------------------------------

    //Our despawned container
    //---------------------------------
    private Transform despawnContainer;

    /// <summary>
    /// Holds every object this pool created, pooled or overflow, so the playthrough teardown can
    /// destroy them all.
    /// </summary>
    private List<GameObject> spawnedObjects = new List<GameObject>( 50);
    //---------------------------------

    //We don't want an unpooled container anymore since we loaded a new level
	//---------------------------------
	private void OnLevelWasLoaded(int level)
	{
	    // The old container went with the previous scene, so a fresh one is made on the next
	    // unpooled spawn.
	    unpooledContainer = null;
	}
    //---------------------------------

    //Initialize our spawn pool
    //----------------------------------
    protected override bool AttemptToInitializeForPlaythrough()
    {
        // The despawn container is a child of this manager and is created once, then reused on
        // later initializations.
        if(despawnContainer == null)
        {
            despawnContainer = transform.AddNewChild("Despawned");
        }

        //Empty out our spawn pool dictionary
        spawnPoolDictionary.Clear();

        //Then go through and fill up our pool
        foreach (var spawnPoolElement in spawnPoolElements)
        {
            // Elements with no prefab are skipped and never reach the dictionary.
            if(spawnPoolElement.prefabToSpawn == null)
            {
                continue;
            }
            //Re-create our spawnableObjects list if necessary
            if(spawnPoolElement.spawnableObjects == null)
            {
                spawnPoolElement.spawnableObjects = new List<GameObject>(spawnPoolElement.amountToSpawn);
            }
            else
            {
                spawnPoolElement.spawnableObjects.Clear();
            }

            //Add to our dictionary so we can find the spawnPoolElement easier in the future
            spawnPoolDictionary.Add(spawnPoolElement.prefabToSpawn.name, spawnPoolElement);

            // The element is still registered, so spawns of it create new instances instead of
            // drawing from a pre-filled list.
            if (RRDebug.DisableSpawnPoolInitSetup)
            {
                continue;
            }
            //Loop through and create an instance
            for (int j = 0; j < spawnPoolElement.amountToSpawn; j++)
            {
                //Instantiate the object
                GameObject spawnable = Instantiate(spawnPoolElement.prefabToSpawn);
                // Dropping the "(Clone)" suffix is what lets Despawn find this object's pool by
                // name.
                spawnable.name = spawnPoolElement.prefabToSpawn.name;
                var weapon = spawnable.GetComponent<WeaponBase>();
                if (weapon != null)
                {
                    // The physical weapon is tracked on its own so teardown destroys it too.
                    spawnedObjects.Add(weapon.PhysicalWeapon.gameObject);
                }

                //After instantiating add it to the gameObject list
                spawnedObjects.Add(spawnable);

                //If we are a character, re-initialize our avatar
                var rc = spawnable.GetComponent<RagdollController>();
                if(rc != null)
                {
                    rc.RRInitialize();
                }

                spawnable.transform.parent = transform;
                // Moves the object 100 units below wherever it was created, keeping kept-enabled
                // objects out of view.
                spawnable.transform.position -= Vector3.up * 100f;
				
                //Add it to our list and disable it
                spawnPoolElement.spawnableObjects.Add(spawnable);

                if (!spawnPoolElement.keepEnabled)
                {
                    spawnable.SetActive(false);
                }
            }
        }
        return true;
    }
    //----------------------------------

    protected override bool AttemptToTeardownForPlaythrough()
    {
        // Destroys everything created, including objects that are currently spawned and in use.
        for(var i = 0; i < spawnedObjects.Count; ++i)
        {
            Destroy(spawnedObjects[i]);
        }
        spawnedObjects.Clear();
        return true;
    }

    //Re-initialize stuff when the object is spawned
    //--------------------------------
    private void DoSpecialRespawnFunctions(GameObject respawnedObject)
    {
        //Initialize Particles
        var ps = respawnedObject.GetComponent<ParticleSystem>();
        // Pooled particles are replayed by hand only when set to play on awake.
        if (ps != null && ps.playOnAwake)
        {
            ps.Play();
        }

        //Reset light fade scripts
        var lightFade = respawnedObject.GetComponent<LightFadeScript>();
        if(lightFade != null)
        {
            lightFade.ResetLightToInitIntensity();
        }

        //Reset lens flares
        var lensFlare = respawnedObject.GetComponent<LensFlareFadeOutScript>();
        if(lensFlare != null)
        {
            lensFlare.ResetLensFlareToInitBrightness();
        }

        //Destroy after time
        var destroyAfterTime = respawnedObject.GetComponent<DestroyAfterTime>();
        if(destroyAfterTime != null)
        {
            StartCoroutine(destroyAfterTime.DestroyAfterSeconds());
        }

        //Reset ragdolls
        var ragdoll = respawnedObject.GetComponent<RagdollController>();
        // The ragdoll is initialized again only when its optimized flag is set.
        if (ragdoll != null && ragdoll.DEBUG_IsOptimized)
        {
            ragdoll.RRInitialize();
        }
    }
    //--------------------------------

    //The spawn pool container
    //----------------------------
    public Transform SpawnPoolContainer
    {
        get { return transform; }
    }
    //----------------------------

    //Spawning stuff
    //-------------------
    /// <summary>
    /// Spawn an object at position zero, rotation identity;
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="activate"></param>
    /// <returns></returns>
    public Object Spawn(Object prefab, bool activate = true)
    {
        return Spawn(prefab, Vector3.zero, Quaternion.identity, activate);
    }

    /// <summary>
    /// Spawn the object at the target and rotation given
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <param name="activate"></param>
    /// <returns></returns>
    public Object Spawn(Object prefab, Vector3 position, Quaternion rotation, bool activate = true)
    {
        //Find the spawn pool element in the dictionary
        SpawnPoolElement spawnPoolElement;
        // Any prefab whose name is not registered is instantiated without pooling, and Despawn
        // later destroys it.
        if (!spawnPoolDictionary.TryGetValue(prefab.name, out spawnPoolElement))
        {
            //We didn't find a spawn pool element which means we don't want to pool this. Just instantiate it and return it.
            
            //Create our object
            Object tempObject = Instantiate(prefab, position, rotation);

            //Create our unpooled container if it doesn't already exist
            if (unpooledContainer == null)
            {
                // Unpooled objects go under the scene manager's dynamic container when one exists,
                // otherwise under a new root object.
                var container = Manager<SceneManager>.Instance != null
                    ? Manager<SceneManager>.Instance.DynamicObjectContainer.AddNewChild("Unpooled")
                    : new GameObject("Unpooled");
                unpooledContainer = container.transform;
            }

            //Add this object to the unpooled container
            if (tempObject is GameObject)
            {
                ((GameObject) tempObject).transform.parent = unpooledContainer;
            }
            else if (tempObject is Component)
            {
                ((Component) tempObject).transform.parent = unpooledContainer;
            }
            else
            {
                Debug.LogWarning("Wtf are we trying to spawn? " + tempObject.name);
            }
            return tempObject;
        }

        List<GameObject> spawnableObjects = spawnPoolElement.spawnableObjects;

        //If we don't have any objects in our list, create a new on and return it
		if (spawnableObjects.Count <= 0)
		{
            Object tempObject = Instantiate(prefab, position, rotation);
            tempObject.name = prefab.name;

            GameObject temp;
            if (tempObject is MonoBehaviour)
            {
                temp = ((MonoBehaviour) tempObject).gameObject;
            }
            else if (tempObject is GameObject)
            {
                temp = (GameObject) tempObject;
            }
            else
            {
                // Objects that are neither a GameObject nor a MonoBehaviour are returned without
                // being tracked.
                return tempObject;
            }

            var weapon = temp.GetComponent<WeaponBase>();
		    if (weapon != null)
		    {
		        spawnedObjects.Add(weapon.PhysicalWeapon.gameObject);
		    }

		    //After instantiating add it to the gameObject list
		    spawnedObjects.Add(temp);

		    return tempObject;
		}

        // Takes from the end of the list so the removal costs nothing to shift.
        GameObject spawnedObject = spawnableObjects.Last();
        spawnableObjects.RemoveAt(spawnableObjects.Count - 1);

        //Debug warning for weirdness
		if (spawnedObject == null)
		{
		    Debug.LogWarning("null value in our spawn pool list of type " + prefab.name + ". Something in our spawn pool is being destroyed that shouldn't be!");
            // A destroyed entry is thrown away and the call retries with the next one. The retry
            // always activates the object, whatever was asked.
            return Spawn(prefab, position, rotation, true);
		}

        //Set the position and rotation
        spawnedObject.transform.position = position;
        // Spawned instances keep their parent, which is this manager or the despawn container from
        // an earlier Despawn.
        spawnedObject.transform.rotation = rotation;

        //Activate it if we want to
        if(activate)
        {
            spawnedObject.SetActive(true);
        }

        //Do any special respawn functions
        DoSpecialRespawnFunctions(spawnedObject);

        if (prefab is GameObject)
        {
            return spawnedObject;
        }

        // When a component prefab was passed, the caller receives the matching component on the
        // pooled object.
        return spawnedObject.GetComponent(prefab.GetType());
    }
    //-------------------

    //Despawning stuff
    //-------------------
    public void Despawn(GameObject objectToDespawn)
    {
        SpawnPoolElement spawnPoolElement;
        // Matching is by name alone, so a renamed object is destroyed instead of being pooled.
        if (spawnPoolDictionary.TryGetValue(objectToDespawn.name, out spawnPoolElement))
        {
            //Add the object back to the list
            List<GameObject> spawnableObjects = spawnPoolElement.spawnableObjects;
            // Nothing stops the same object being added twice, so one object could later be
            // spawned twice.
            spawnableObjects.Add(objectToDespawn);

            //Reset the game objects parent
            objectToDespawn.transform.parent = despawnContainer;

            //Deactivate it (if we should)
            if (!spawnPoolElement.keepEnabled)
            {
                objectToDespawn.SetActive(false);
            }
        }
        else
        {
            Destroy(objectToDespawn);
        }
    }
    //-------------------

    //Classes
    //----------------
    [Serializable]
    public class SpawnPoolElement
    {
        public GameObject prefabToSpawn;
        /// <summary>
        /// The number pre-created at initialization, which is also the starting capacity of the
        /// list.
        /// </summary>
        public int amountToSpawn;
        /// <summary>
        /// When true, pooled objects stay active both while stored and after Despawn.
        /// </summary>
        public bool keepEnabled;

        //Hold the elements we want to spawn
        [NonSerialized]
        public List<GameObject> spawnableObjects;
    }
    //--------------------------
}
