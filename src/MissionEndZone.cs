/*
 * Tells the assigned mission when an actor or a car enters this end-zone trigger.
 */
using UnityEngine;

using System;
using BradaNo.Tools;

//Trigger zone to detect when a player reaches the end of a mission
public class MissionEndZone : TriggerZone
{
    [NonSerialized]
    public Mission CorrespondingMission;

    protected override Color GizmoColor { get { return new Color(0.19f, 0.21f, 0.65f, 0.5f); } }

    void OnTriggerEnter(Collider other)
    {
        // CorrespondingMission is not serialized, so the zone does nothing until code assigns a
        // mission at runtime.
        if (CorrespondingMission == null)
        {
            return;
        }

        ActorUnchangingElements actorUnchangingElements = other.transform.GetComponent<ActorUnchangingElements>();
        if (actorUnchangingElements != null)
        {
            CorrespondingMission.EndZoneReached(actorUnchangingElements.actor);
        }
        else
        {
            // Colliders without actor elements are tried as cars. The RRAdvancedCar is read from
            // the object that RRCarReferences points to, not from the collider itself.
            RRCarReferences carReferences = other.GetComponent<RRCarReferences>();
            if (carReferences)
            {
                RRAdvancedCar advancedCar = carReferences.myCarObject.GetComponent<RRAdvancedCar>();
                if (advancedCar)
                {
                    CorrespondingMission.EndZoneReached(advancedCar);
                }
            }
        }
    }
}
