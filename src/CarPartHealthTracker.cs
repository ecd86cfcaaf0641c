using UnityEngine;
using System.Collections;
using Debuger = SGF.Debuger;
using BradaNo.Tools;
using System;

/// <summary>
/// This script goes onto our car. It's meant to describe the health of a part of the car - like the wheels or
/// the hood. It does not keep track of its own hp though—the main car health script does.
/// When this script is hit, it damages its car by taking into account how much health our piece of the car has.
/// I made specific car part tracking scripts instead of using the health script bc each part of the car can fall 
/// off, which the normal health tracker wasn't equipped to do.
/// </summary>
public class CarPartHealthTracker : HealthTracker
{
    /// <summary>
    /// Once the active damaged-mesh list holds more than this many parts, new parts fly off by
    /// script instead of by physics, which caps how many physics-driven parts exist at one time.
    /// </summary>
    private const int MaxRigidbodyCarPartsAllowedInTheScene = 30;
    private const float TimeForNonRigidbodyDamagedPartToMove = 5f; // how long it takes for our non rigidbody damaged part to fall off the car
    private const float NonRigidbodyDamagedPartDrag = 0.2f; // how much the damaged mesh whizzes through the sky when this number is low, the faster it falls.
    private const float NonRigidbodyDamagedPartInitSpinSpeed = 900f;
    private const float NonRigidbodyDamagedPartAngularDrag = 0.5f; // how much the damaged mesh spins when it's created.
    /// <summary>
    /// Lower clamp for the scripted upward speed. The upward speed always ends up between 5 and 10.
    /// </summary>
    private const float MaxYCarPartVelocity = 5f;

    [Tooltip("What happens when the HP of this piece of the car reaches zero. Does it simply display the " +
        "damaged mesh with no behavior? Does it create a damaged mesh that immediately falls off the car? Does it " +
        "create a damaged mesh that has its own HP, which won't fall off of the car until its own hp goes to zero?")]
    [SerializeField]
    private DamageMeshType damageMeshType;
    public enum DamageMeshType
    {
        NO_DAMAGE_MESH_BEHAVIOR,
        RIGIDBODY_DAMAGE_MESH_WITHOUT_HP,
        RIGIDBODY_DAMAGE_MESH_WITH_HP,
    }
    public GameObject damagedMesh; // the damaged mesh that we'll turn on when our part HP drops to zero. May have a rigidbody
    [Tooltip("When the damaged mesh falls off we activate these gameObjects(Things inside the vehicle usually that were not visible before), like exposed wires or boxes of drugs in the trunk, etc.")]
    [SerializeField]
    private GameObject[] gameObjectsToActivateWhenMeshFallsOff;


    [Tooltip("The amount of health we should start with.")]
    [SerializeField]
    private float initialHP = 90f;
    protected Rigidbody damagedMeshRigidbody;

    // We need to keep track of when our car part is 'damaged' and when it is 'fully damaged'. When we fall off, we need to take the car with us!
    private CarHealthTracker mainCarHealthScriptForGunDamage;
    private CarMainColliderScript mainCarColliderScript;
     protected Rigidbody carRigidbody; // for setting damaged mesh rigidbody velocity
    private Collider thisCollider;
    private CarPartHealthTracker[] childCarPartHealthTrackers;
    private static Transform damagedMeshContainer;

    // we don't wanna take any damage if our car part allows it to fall off right away, hence this:
    private CarPartDamagedState currentDamageState = CarPartDamagedState.UNDAMAGED_MESH_ONCAR;
    public enum CarPartDamagedState
    {
        UNDAMAGED_MESH_ONCAR,
        DAMAGED_MESH_ONCAR,
        NO_MESHES_LEFT_TO_DEAL_WITH, // All our stuff is gone - either we have no damaged mesh or we've popped off entirely
    }

    // how much gravity affects our damaged mesh as it falls through the sky
    private Vector3 GravityAccelerationForNonRigidbodyDamagedPart = Physics.gravity;

    /// <summary>
    /// Do all the things we need to do to get our car setup.
    /// </summary>
    protected override bool AttemptInitializeHealthTracker(Participant participant)
    {
        // Find our car and the main health script!
        base.AttemptInitializeHealthTracker(participant);

        // The inspector value is overwritten here, so every part starts with 1 HP and any hit of 1
        // or more damage uses up its first stage.
        initialHP = 1;
        CurrentHealth = initialHP;
        FindCarThatThisPartBelongsTo(transform);
        thisCollider = GetComponent<Collider>();

        if (damagedMesh != null)
        {
            if (damagedMesh.GetComponent<Rigidbody>() != null)
            {
                damagedMeshRigidbody = damagedMesh.GetComponent<Rigidbody>();

                // Warning to our asset team
                if (!damagedMesh.GetComponent<Collider>())
                {
                    Debuger.LogError("Asset-Our damaged mesh " + damagedMesh.name + " on our car doesn't have a collider component! It needs that if it's going to be able to fall off of this car and bounce around!");
                    // Returning false reports a failed initialization. The child tracker cache
                    // below is left unset in that case.
                    return false;
                }
            }
            else if (damageMeshType != DamageMeshType.NO_DAMAGE_MESH_BEHAVIOR)
            {
                Debuger.LogError("Asset-The behavior you're selected for the car part " + name + " requires a rigidbody on our damaged mesh but none is found!");
                return false;
            }
        }
        else
        {
            if (damageMeshType != DamageMeshType.NO_DAMAGE_MESH_BEHAVIOR)
            {
                Debuger.LogError(this, "Asset-No damaged mesh found for car part " + name + " yet the damaged mesh type says there should be!");
            }
            // A part with no damaged mesh starts out finished, so SubtractFromCurrentHealth
            // ignores it from then on.
            currentDamageState = CarPartDamagedState.NO_MESHES_LEFT_TO_DEAL_WITH;
        }

        // GetComponentsInChildren also returns this component, so this part appears in its own
        // list.
        childCarPartHealthTrackers = gameObject.GetComponentsInChildren<CarPartHealthTracker>();
        return true;
    }

    public CarPartDamagedState DamageState
    {
        get { return currentDamageState; }
    }

    public override void ClaimCreditForKill(Actor ourAttackingActor, float timeCreditClaimedFor, MeleeCombatScript.KillType howAmIBeingKilled)
    {
        if (mainCarHealthScriptForGunDamage != null)
        {
            mainCarHealthScriptForGunDamage.ClaimCreditForKill(ourAttackingActor, timeCreditClaimedFor, howAmIBeingKilled);
        }
    }

    public void DamageDealtAttemptFromCarCollision(float damageWeWantToTakeOff)
    {
        DamageDealtAttempt(damageWeWantToTakeOff, null);
    }

    public override bool DamageDealtAttempt(float damageWeWantToTakeOff, GameObject attacker, Collider colliderThatWasHit = null, WeaponBase weaponDoingDamage = null, bool isCritAttack = false, bool isDamageReduced = false)
    {
        // Hits within 0.5 s of the last accepted one are dropped but still return true. That stops
        // one collision, which reports many contacts, from stripping several stages at once.
        if (Time.time > momentOfLastDamageDealt + 0.5f)
        {
            momentOfLastDamageDealt = Time.time;

            // Check to see if this is a gun that's hitting us - if so, pass our damage off to our main car health script!!!
            if (attacker != null && mainCarHealthScriptForGunDamage != null)
            {
                Actor actor = attacker.GetComponent<Actor>();
                if (actor != null)
                {
                    WeaponBase weaponEquipped = actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;
                    if (weaponEquipped != null && weaponEquipped.GetComponent<RayTraceProjectileWeapon>() != null)
                    {
                        // Only hitscan guns send their damage on to the whole-car tracker. The
                        // part itself takes just 8% of that damage so it still reacts visibly.
                        mainCarHealthScriptForGunDamage.DamageDealtAttempt(damageWeWantToTakeOff, attacker, colliderThatWasHit, null);
                        // Let's freak out the car a bit when shot up!
                        SubtractFromCurrentHealth(-damageWeWantToTakeOff * 0.08f);
                        return true;
                    }
                }
            }

            // The value is passed negated because SubtractFromCurrentHealth adds its argument to
            // the health.
            SubtractFromCurrentHealth(-damageWeWantToTakeOff);
        }

        return true;
    }

    /// <summary>
    /// Walks up the hierarchy to the first ancestor, or self, that has a CarMainColliderScript. If
    /// none is found the script disables itself, and mainCarColliderScript stays null.
    /// </summary>
    private void FindCarThatThisPartBelongsTo(Transform currentTransformToCheck)
    {
        if (currentTransformToCheck.GetComponent<CarMainColliderScript>() != null)
        {
            if (currentTransformToCheck.GetComponent<CarHealthTracker>() != null)
            {
                mainCarHealthScriptForGunDamage = currentTransformToCheck.GetComponent<CarHealthTracker>();
            }
            else
            {
                Debuger.LogWarning("Asset-No main car health script found on car " + currentTransformToCheck.name);
            }

            if (currentTransformToCheck.GetComponent<Rigidbody>() != null)
            {
                carRigidbody = currentTransformToCheck.GetComponent<Rigidbody>();
            }

            mainCarColliderScript = currentTransformToCheck.GetComponent<CarMainColliderScript>();

            return;
        }

        if (currentTransformToCheck.parent != null)
        {
            FindCarThatThisPartBelongsTo(currentTransformToCheck.parent);
        }
        else
        {
            Debuger.LogWarning("Asset-No car found for our car part " + name + " to belong to! Car parts need to be on cars! Disabling script!");
            this.enabled = false;
        }
    }

    private void RemoveAllHpFromCarPartChildren()
    {
        for (int i = 0; i < childCarPartHealthTrackers.Length; i++)
        {
            CarPartHealthTracker tempTracker = childCarPartHealthTrackers[i];
            Collider tempCollider = tempTracker.GetComponent<Collider>();
            if (tempCollider != null && tempCollider.enabled)
            {
                // A large negative amount that drives any child with a live collider to zero.
                // Children whose collider is already off are taken as gone already.
                tempTracker.SubtractFromCurrentHealth(-3000);
            }
        }
    }

    /// <summary>
    /// Because our car part needs to destroy itself once it hits zero, I overrode this base method.
    /// </summary>
    protected override void SubtractFromCurrentHealth(float hpToSubtract)
    {
        // Should we bother calculating anything?

        if (currentDamageState == CarPartDamagedState.NO_MESHES_LEFT_TO_DEAL_WITH) return; // We're dead already...why bother?

        // hpToSubtract is added, so damage arrives as a negative number. The result is kept
        // between 0 and the larger of initialHP and the current health.
        CurrentHealth = Mathf.Clamp(CurrentHealth + hpToSubtract, 0, Mathf.Max(initialHP, CurrentHealth));

        // When the car asks for it, any hit skips the staged damage and removes the part at once,
        // whatever health it had left.
        if (mainCarColliderScript.carPartsInvolvedInCollisionShouldPopOffImmediately)
        {
            CurrentHealth = 0;
            thisCollider.enabled = false;
            // The undamaged mesh is the renderer on this collider's parent transform, not on this
            // object.
            transform.parent.GetComponent<Renderer>().enabled = false;
            damagedMesh.GetComponent<Renderer>().enabled = true;
            if (damageMeshType == DamageMeshType.RIGIDBODY_DAMAGE_MESH_WITH_HP ||
               damageMeshType == DamageMeshType.RIGIDBODY_DAMAGE_MESH_WITHOUT_HP)
            {
                MakeAssociatedDamagedMeshFallOff();
            }

            currentDamageState = CarPartDamagedState.NO_MESHES_LEFT_TO_DEAL_WITH;
        }
        else if (CurrentHealth <= 0)
        {
            if (currentDamageState == CarPartDamagedState.UNDAMAGED_MESH_ONCAR)
            {
                transform.parent.GetComponent<Renderer>().enabled = false;
                damagedMesh.GetComponent<Renderer>().enabled = true;

                // first, we need to use the damaged mesh immediately, BUT, what happens after that depends on our damaged mesh type
                if (damageMeshType == DamageMeshType.RIGIDBODY_DAMAGE_MESH_WITH_HP)
                {
                    currentDamageState = CarPartDamagedState.DAMAGED_MESH_ONCAR;
                    // The second stage gets 80 HP, which is above initialHP. AddToCurrentHealth
                    // would clamp it back down to initialHP.
                    CurrentHealth = 80;
                }
                else if (damageMeshType == DamageMeshType.RIGIDBODY_DAMAGE_MESH_WITHOUT_HP)
                {
                    thisCollider.enabled = false;
                    MakeAssociatedDamagedMeshFallOff();
                    currentDamageState = CarPartDamagedState.NO_MESHES_LEFT_TO_DEAL_WITH;
                }
                else if (damageMeshType == DamageMeshType.NO_DAMAGE_MESH_BEHAVIOR)
                {
                    thisCollider.enabled = false;
                    currentDamageState = CarPartDamagedState.NO_MESHES_LEFT_TO_DEAL_WITH;
                }
            }
            else if (currentDamageState == CarPartDamagedState.DAMAGED_MESH_ONCAR && damageMeshType == DamageMeshType.RIGIDBODY_DAMAGE_MESH_WITH_HP)
            {
                thisCollider.enabled = false;
                MakeAssociatedDamagedMeshFallOff();
                currentDamageState = CarPartDamagedState.NO_MESHES_LEFT_TO_DEAL_WITH;
            }
        }
    }

    /// <summary>
    /// The normal part we would usually hit pops off. Turn that mesh off forever since it popped off (well, as long as this damaged
    /// mesh is a child of this car)
    /// Then enable our damaged mesh so we can see it as it flies away. Uses physics when few damaged parts are in the scene,
    /// otherwise moves the part by script.
    /// </summary>
    protected virtual void MakeAssociatedDamagedMeshFallOff()
    {
        // the mesh goes away, and so do the parts attached to it
        RemoveAllHpFromCarPartChildren();

        // so we can apply the velocity from our car to our wheel too, which lets the hit feel wayyyy nicer
        Vector3 velocityOfCarAtTimeOfImpact = carRigidbody.velocity;

        // This container is static, so every part shares one. It is created lazily the first time
        // any part falls off.
        if (damagedMeshContainer == null)
        {
            GameObject containerGO = Manager<SceneManager>.Instance.DynamicObjectContainer.AddNewChild("Damaged Meshes");
            damagedMeshContainer = containerGO.transform;
        }

        // The damaged mesh is moved out of the car's hierarchy, so the car's later movement no
        // longer carries it along.
        damagedMesh.transform.parent = damagedMeshContainer;

        if (ConditionsPermitRigidbodyCarPartsToFallOff())
        {
            // Let our damaged mesh collide with shit
            damagedMesh.GetComponent<Collider>().enabled = true;
            damagedMesh.layer = RRUtility.GetHighestSetBit(Manager<RRTrafficManager>.Instance.DamageLayer);
            // Entries added here are removed by DamagedCarPart when it times out. This list is
            // what ConditionsPermitRigidbodyCarPartsToFallOff counts.
            Manager<RRTrafficManager>.Instance.activeCarMeshList.Add(damagedMesh);

            // Enable our damaged mesh's script so that it can keep track of itself as it falls through the sky
            DamagedCarPart damagedMeshScript = damagedMeshRigidbody.GetComponent<DamagedCarPart>();
            if (damagedMeshScript == null)
            {
                Debuger.LogWarning("This damaged mesh rigidbody doesn't have a DamagedMeshScript");
            }
            else
            {
                damagedMeshScript.enabled = true;
            }

            // Make our damaged mesh fall off
            damagedMeshRigidbody.isKinematic = false;
            damagedMeshRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            // Let the car's speed affect our damaged mesh
            damagedMeshRigidbody.velocity = velocityOfCarAtTimeOfImpact;

            // Make our damaged mesh rotate a bit while it flies
            damagedMeshRigidbody.AddTorque(UnityEngine.Random.onUnitSphere * 7, ForceMode.VelocityChange);
            // Kickstart it down the road! Get it away from the car if the velocity isn't doing the trick - again, always doing this now
            damagedMeshRigidbody.AddForce((transform.position - carRigidbody.position) * 5f, ForceMode.VelocityChange);
        }
        else if (damagedMeshRigidbody && damagedMesh.activeInHierarchy) // make it fly away manually so it doesn't collide with everything
        {
            StartCoroutine(MakeDamagedMeshFlyOffCarByMovingItsTransform(damagedMeshRigidbody, velocityOfCarAtTimeOfImpact));
        }

        // Activate the game objects that are hidden in the vehicle, like boxes of drugs or exposed engines
        ActivateHiddenGameObjects();
    }

    private bool ConditionsPermitRigidbodyCarPartsToFallOff()
    {
        // Trailer builds ignore the cap and always use physics parts.
        if (Manager<Overseer>.Instance.isTrailerBuild) { return true; }
        return Manager<RRTrafficManager>.Instance.activeCarMeshList.Count <= MaxRigidbodyCarPartsAllowedInTheScene;
    }

    /// <summary>
    /// Moves the damaged mesh away from the car by script, with gravity, drag and spin, instead of using its rigidbody physics.
    /// Hides it once the time is up.
    /// </summary>
    IEnumerator MakeDamagedMeshFlyOffCarByMovingItsTransform(Rigidbody damagedMeshToMakeMove, Vector3 velocityOfCarAtTimeOfImpact)
    {
        float momentOfCoroutineStart = Time.time;
        Vector3 initialForceAwayFromCar = (damagedMeshToMakeMove.transform.position - carRigidbody.position) * 5f;
        float yVelOfCarImpact = velocityOfCarAtTimeOfImpact.y;
        if (velocityOfCarAtTimeOfImpact.y < 0)
        {
            // When the car is falling, a quarter of that speed is flipped to upward. For example,
            // a y speed of -8 becomes 2.
            yVelOfCarImpact = Mathf.Abs(velocityOfCarAtTimeOfImpact.y * 0.25f);
        }
        // x and z are kept within 3 to 7. Random.Range(5, 3.5) is at most 5, so after the outer
        // clamp y is always exactly 5.
        Vector3 modifiedVelocityOfCarAtTimeOfImpact = new Vector3(Mathf.Clamp(velocityOfCarAtTimeOfImpact.x, 3f, 7), Mathf.Clamp( Mathf.Min(yVelOfCarImpact, UnityEngine.Random.Range(MaxYCarPartVelocity, 3.5f)), MaxYCarPartVelocity, 10), Mathf.Clamp(velocityOfCarAtTimeOfImpact.z, 3f, 7));
        Vector3 currentVelocity = modifiedVelocityOfCarAtTimeOfImpact + initialForceAwayFromCar + GravityAccelerationForNonRigidbodyDamagedPart * Time.deltaTime;
        Vector3 rotationAxis = UnityEngine.Random.onUnitSphere;
        float currentSpinSpeed = NonRigidbodyDamagedPartInitSpinSpeed;

        while (Time.time < momentOfCoroutineStart + TimeForNonRigidbodyDamagedPartToMove)
        {
            // Drag acts only on horizontal speed. Vertical speed is shaped by gravity alone.
            currentVelocity += GravityAccelerationForNonRigidbodyDamagedPart * Time.deltaTime - new Vector3(currentVelocity.x, 0, currentVelocity.z) * NonRigidbodyDamagedPartDrag * Time.deltaTime;
            damagedMeshRigidbody.position += currentVelocity * Time.deltaTime;
            // The spin decays exponentially at a rate of 0.5 per second, starting from 900 degrees
            // per second.
            currentSpinSpeed -= currentSpinSpeed * NonRigidbodyDamagedPartAngularDrag * Time.deltaTime;
            damagedMeshRigidbody.rotation = damagedMeshRigidbody.rotation * Quaternion.Euler(rotationAxis * currentSpinSpeed * Time.deltaTime);

            yield return null;
        }
        // After 5 seconds the part is just hidden. It stays under the damaged mesh container until
        // ResetHealthScript turns it back on.
        damagedMeshRigidbody.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns on the objects hidden inside the vehicle that become visible once the damaged mesh falls off.
    /// </summary>
    private void ActivateHiddenGameObjects()
    {
        for (int i = 0; i < gameObjectsToActivateWhenMeshFallsOff.Length; i++)
        {
            GameObject hiddenObject = gameObjectsToActivateWhenMeshFallsOff[i];
            if (!hiddenObject.activeInHierarchy)
            {
                hiddenObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Instantly make the damaged mesh fall off the car
    /// </summary>
    public void PartShouldPopOffImmediately()
    {
        // Unlike the damage path, the damaged renderer is only shown here for the rigidbody types.
        // NO_DAMAGE_MESH_BEHAVIOR parts just disappear.
        GetComponent<Collider>().enabled = false;
        transform.parent.GetComponent<Renderer>().enabled = false;

        if (damageMeshType == DamageMeshType.RIGIDBODY_DAMAGE_MESH_WITH_HP ||
damageMeshType == DamageMeshType.RIGIDBODY_DAMAGE_MESH_WITHOUT_HP)
        {
            damagedMesh.GetComponent<Renderer>().enabled = true;
            MakeAssociatedDamagedMeshFallOff();
        }

        currentDamageState = CarPartDamagedState.NO_MESHES_LEFT_TO_DEAL_WITH;
    }

    /// <summary>
    /// This car part's health is set back to regular and the undamaged mesh is shown again.
    /// </summary>
    public void ResetHealthScript()
    {
        // The 1 HP start from initialization is applied again here, even when there is no damaged
        // mesh to restore.
        initialHP = 1;
        // With no damaged mesh, the state and health are left exactly as they were.
        if (damagedMesh == null) return;
        if (!damagedMesh.activeInHierarchy)
        {
            damagedMesh.SetActive(true);
        }

        currentDamageState = CarPartDamagedState.UNDAMAGED_MESH_ONCAR;
        CurrentHealth = initialHP;
        GetComponent<Collider>().enabled = true;

        damagedMesh.GetComponent<Renderer>().enabled = false;
        transform.parent.GetComponent<Renderer>().enabled = true;

        // Also, reset the rigidbody of the damaged mesh
        if (damagedMeshRigidbody != null)
        {
            // The mesh is put back to kinematic with its collider off, matching the state before
            // it fell. It does not go back under the car.
            damagedMesh.GetComponent<Collider>().enabled = false;
            damagedMeshRigidbody.isKinematic = true;
            damagedMeshRigidbody.interpolation = RigidbodyInterpolation.None;
            damagedMesh.layer = RRUtility.GetHighestSetBit(Manager<RRTrafficManager>.Instance.NoMotionBlurLayer);

            DamagedCarPart damagedMeshScript = damagedMeshRigidbody.GetComponent<DamagedCarPart>();
            if (damagedMeshScript == null)
            {
                Debuger.LogWarning("This damaged mesh rigidbody doesn't have a DamagedMeshScript");
            }
            else
            {
                damagedMeshScript.enabled = false;
            }
        }

    }

    /// <summary>
    /// Adds health to this car part, clamped to its initial health.
    /// </summary>
    public override void AddToCurrentHealth(float hpToAdd)
    {
        CurrentHealth = Mathf.Clamp(CurrentHealth + hpToAdd, 0, initialHP);
    }
}
