/*
 * Supplies shared state and lifecycle for AI combat components: references pulled from one Actor,
 * a weapon start-up flag, and an actuation flag. Callers bind references through
 * SetImportantReferences before subclasses use the protected fields, then actuate the controller
 * and later deactuate it.
 */
using UnityEngine;

public abstract class AICombatControllerBase : MonoBehaviour {
    protected ActorController       actorController;
    protected RiderAnimScript       riderAnimScript;
    protected DontHurtYourselfScript dontHurtSelfScript;

    protected Actor                 associatedActor;
    protected Transform             bikeTransform;
    protected GeneralCombatController generalCombatController;
    public System.Action             fireCompleteEvent;

    protected Rigidbody           bikeRigidbody;

    public  int                   FireRound            { get; set; }
    public  WeaponSelector        WeaponSelector       { get; private set; }
    public  float                 fireCompleteDelay;
    protected bool                isWeaponStartedUp;

    public virtual void StartupAIWeapon() {
        isWeaponStartedUp = true;
    }
    
    public void SetImportantReferences(Actor actor) {
        // Binds only once: after the first actor, later calls change nothing, even with a
        // different actor.
        if (associatedActor != null)
            return;
        
        associatedActor = actor;
        bikeTransform = associatedActor.VehicleTransform;
        actorController = associatedActor.RRActorController;
        riderAnimScript = associatedActor.RiderAnim;
        bikeRigidbody = associatedActor.RRBike.BikeRigidbody;
        generalCombatController = associatedActor.UnchangingElements.myGeneralCombatScript;
        WeaponSelector = associatedActor.UnchangingElements.myWeaponSelectScript;
        dontHurtSelfScript = associatedActor.UnchangingElements.myDontHurtSelfScript;
    }
    
    public bool IsAICombatControllerRRActuated { get; private set; }
    
    public void RRActuateAICombatController()
    {
        // Repeat calls do nothing; actuation only sets the flag and does not re-enable the
        // component.
        if (IsAICombatControllerRRActuated)
            return;
        IsAICombatControllerRRActuated = true;
    }

    public void RRDeactuateAICombatController()
    {
        if (!IsAICombatControllerRRActuated)
            return;

        // Stopping coroutines and disabling the component halts this controller's running work;
        // the early return above skips this when already inactive.
        StopAllCoroutines();
        enabled = false;
        IsAICombatControllerRRActuated = false;
    }
}
