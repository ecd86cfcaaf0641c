/*
 * Keeps a list of enemy participants inside a trigger volume and answers nearest-target and
 * in-range queries for a projectile weapon controller. Bikes are recorded by their actor and cars
 * by their RRAdvancedCar, and anything sharing this zone's allegiance is skipped. Each addition
 * prompts the player or AI controller to run CheckForTargets. Entries leave on trigger exit, when
 * an actor or car death event names them, and all at once in OnDisable, which also unsubscribes
 * from those events.
 */
using UnityEngine;
using System.Collections.Generic;


public class AIProjectileTargetFinderZone : TriggerZone {

    public Participant.Allegiance allegiance;
    [System.NonSerialized]
    public AIProjectileWeaponCombatController currentAIProjectileWeaponController;
    [System.NonSerialized]
    public PlayerProjectileWeaponCombatController currentPlayerProjectileWeaponController;
    private bool isPlayer;
    /// <summary>
    /// Setting IsPlayer moves the detector box 65 units forward along local z for the player and
    /// recentres it otherwise. detectorCollider must be assigned before the setter runs.
    /// </summary>
    public bool IsPlayer {
        get { return isPlayer; }
        set { 
            isPlayer = value; 
            if (isPlayer) 
                detectorCollider.center = new Vector3(0, 3.1f, 65);
            else
                detectorCollider.center = new Vector3(0, 3.1f, 0);
        }
    }

    public List<Participant> potentialTargets = new List<Participant>();
    [SerializeField]
    private BoxCollider detectorCollider;

    void OnTriggerEnter(Collider colliderThatEnteredTrigger) {
        // Is it a Bike?
        Bike participantBike = colliderThatEnteredTrigger.GetComponent<Bike>();
        if (participantBike != null) {
            if (participantBike.AssociatedActor.allegiance == allegiance) { return; }
            // Bikes are added with no duplicate check, unlike cars. A repeated enter adds a second
            // entry, and List.Remove in OnTriggerExit takes out only one.
            potentialTargets.Add(participantBike.AssociatedActor);

            // When IsPlayer is true but no player controller is set, the AI controller is notified
            // instead, if one is set.
            if(IsPlayer && currentPlayerProjectileWeaponController != null) {
                currentPlayerProjectileWeaponController.CheckForTargets();
            } else if ( currentAIProjectileWeaponController != null) {
                currentAIProjectileWeaponController.CheckForTargets();
            }

        } else {
            // Must be a Car.
            RRCarReferences carReference = colliderThatEnteredTrigger.GetComponent<RRCarReferences>();

            if (carReference == null) { return; }

            RRAdvancedCar participantCar = carReference.RRCar.GetComponent<RRAdvancedCar>();

            if (participantCar == null || participantCar.allegiance == allegiance) { return; }

            if (potentialTargets.Contains(participantCar)) { return; }

            potentialTargets.Add(participantCar);

            if (IsPlayer && currentPlayerProjectileWeaponController != null) {
                currentPlayerProjectileWeaponController.CheckForTargets();
            } else if (currentAIProjectileWeaponController != null) {
                currentAIProjectileWeaponController.CheckForTargets();
            }
        }
    }

    void OnTriggerExit(Collider colliderThatExitedTrigger) {
        Bike participantBike = colliderThatExitedTrigger.GetComponent<Bike>();
        if (participantBike != null) {
            potentialTargets.Remove(participantBike.AssociatedActor); 
        } else {
            // See if it's a Car.
            RRCarReferences carReference = colliderThatExitedTrigger.GetComponent<RRCarReferences>();

            if (carReference == null) { return; }

            RRAdvancedCar participantCar = carReference.RRCar.GetComponent<RRAdvancedCar>();

            if (participantCar == null) { return; }

            potentialTargets.Remove(participantCar);
        }
    }

    void OnEnable() {
        ActorHealthTracker.ActorDied_Event += new System.Action<Actor, Actor> (ActorHealthTracker_ActorDied_Event);
        AdvancedCarHealthTracker.AdvancedCarDied_Event += new System.Action<RRAdvancedCar, Actor>(AdvancedCarHealthTracker_AdvancedCarDied_Event);
    }

    void OnDisable() {
        potentialTargets.Clear();
        // Removing a freshly built delegate works because delegate equality compares target and
        // method, so it matches the one added in OnEnable.
        ActorHealthTracker.ActorDied_Event -= new System.Action<Actor, Actor> (ActorHealthTracker_ActorDied_Event);
        AdvancedCarHealthTracker.AdvancedCarDied_Event -= new System.Action<RRAdvancedCar, Actor>(AdvancedCarHealthTracker_AdvancedCarDied_Event);
    }

    void AdvancedCarHealthTracker_AdvancedCarDied_Event(RRAdvancedCar car, Actor actorWhoKilledThem) {
        if (!potentialTargets.Contains(car)) { return; }
        potentialTargets.Remove(car);
    }

    void ActorHealthTracker_ActorDied_Event(Actor actorWhoDied, Actor actorWhoKilledThem) {
        if (!potentialTargets.Contains(actorWhoDied)) { return; }
        potentialTargets.Remove(actorWhoDied);
    }
    
    /// <summary>
    /// Sometimes, we might not be aiming at a bike. Eg. When staying in place. Which is why we need to use the detection zone to find
    /// the closest bike, instead of using RaycastHit.
    /// </summary>
    public Transform GetClosestTargetToPosition(Vector3 positionToCheck) {
        Transform closestTarget = null;
        // Squared distances are compared against a large starting value, and an empty list returns
        // null.
        float closestTargetDistance = 1000000000000f;

        for (int i = 0; i < potentialTargets.Count; i++) {
            float currentDistance = (potentialTargets[i].VehicleTransform.position - positionToCheck).sqrMagnitude;
            if (currentDistance < closestTargetDistance) {
                closestTargetDistance = currentDistance;
                closestTarget = potentialTargets[i].VehicleTransform;
            }
        }

        return closestTarget;
    }

    public Participant GetClosestRRParticipantToPosition(Vector3 positionToCheck) {
        // The closest result is a VehicleTransform, so it is mapped back to a participant by its
        // components: ActorUnchangingElements gives a bike's actor, otherwise RRAdvancedCar gives
        // a car, otherwise the result is null.
        Transform target = GetClosestTargetToPosition(positionToCheck);

        if (target == null) {
            return null;
        }

        // See if it's a bike.

        ActorUnchangingElements bike = target.GetComponent<ActorUnchangingElements>();
        if (bike != null) {
            return bike.actor;
        } else {
            // Must be a car?
            RRAdvancedCar car = target.GetComponent<RRAdvancedCar>();
            if (car != null) {
                return car;
            } else {
                return null;
            }
        }
    }

    /// <summary>
    /// Returns the first target in list order, not the nearest, that passes two tests. Its squared
    /// distance from transformToCheck must lie between minDistance and maxDistance squared, and its
    /// direction from this zone's own position must be within fov degrees of transformToCheck's
    /// forward. Vector3.Angle runs from 0 to 180, so fov is a half-angle. For example, min 10, max
    /// 50 and a target 30 away give 900, inside 100 to 2500.
    /// </summary>
    public Participant GetParticipentInAttackRange(Transform transformToCheck, float fov, float minDistance, float maxDistance, out float sqrMagnitude) {
        // On return, sqrMagnitude holds the value for the last target tested: the match, the final
        // non-match, or 0 when the list is empty.
        sqrMagnitude = 0;
        for (int i = 0; i < potentialTargets.Count; i++) {

            sqrMagnitude = (potentialTargets[i].VehicleTransform.position - transformToCheck.position).sqrMagnitude;
            if (sqrMagnitude >= minDistance * minDistance && sqrMagnitude <= maxDistance * maxDistance && Vector3.Angle(transformToCheck.forward, potentialTargets[i].VehicleTransform.position - this.transform.position) <= fov) {
                return potentialTargets[i];
            }
        }

        return null;
    }
}
