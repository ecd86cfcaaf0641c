using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SGF;

/// <summary>
/// RRSummoner summons Participants (potentially Actors) on our scene when the gameplay begins. Participants are determined via items in a list.
/// 
/// To use this script, place an object as a chlid of this one. If you want it to be set as a 'participant' in this summoner, add any script to the parent
/// object that extends the Participant class. If you want it to 'kill itself' after it's killed, add an RRDieable script.
/// 
/// Don't put a ton of complex logic into your Participant's activation process, because all of the summoner's participants will be summoned at the same
/// time, and have their Activated() methods called roughly together, at the start of gameplay.
/// </summary>
public abstract class RRSummonerBase : MonoBehaviour
{
    #region Variables
    //Exposed

    [Tooltip("If this is true, this summoner will automatically start summoning its objects, after the scene starts running.")]
    [SerializeField]
    [Space(10)]
    private bool AutoStartSummoningAfterASetTime;

    /// <summary>
    /// Only used when AutoStartSummoningAfterASetTime is on. The delay is measured from
    /// initialization.
    /// </summary>
    [Tooltip("If we want this summoner to summon its objects after a set duration from the scene start time, this is how long it will wait.")]
    [SerializeField]
    private float timeToWaitBeforeAutoSummon;

    [Tooltip("How much time we'll wait between 'summoning' each object in our list")]
    [SerializeField]
    protected float timeBetweenSummons;

    //Hidden
    private Coroutine activationCoroutine;
    #endregion

    #region Unity_Callbacks
    void OnValidate()
    {
        if (transform.localScale != Vector3.one)
        {
            Debuger.LogError("Don't change the size of this summoner object! Change the size of the triggerzone(s) instead, if you need to.");
            transform.localScale = Vector3.one;
        }
    }
    #endregion

    #region Public_Interface

    /// <summary>
    /// Guards against double initialization; a second call returns true without doing anything.
    /// </summary>
    public bool IsSummonerRRInitialized { get; private set; }
    /// <summary>
    /// This method should basically get this object ready for its healy activation.
    /// </summary>
    public bool RRInitializeSummoner()
    {
        if (IsSummonerRRInitialized)
            return true;

        AttemptRRInitializeSummoner();

        IsSummonerRRInitialized = true;
        return IsSummonerRRInitialized;
    }

    protected virtual void AttemptRRInitializeSummoner()
    {
        //Get initialization data about the summoner's participants
        Participants = System.Array.AsReadOnly(GetComponentsInChildren<Participant>(true));

        for (int i = 0; i < Participants.Count; i++)
        {
            //Notify our participants that they've been registered to a summoner
            Participants[i].InitializeParticipant(null);

            //Do other pre-scene initialization on the participants...
            Participants[i].InitializeParticipantForScene();

            //Prepare the object to be summoned
            Participants[i].gameObject.SetActive(false);
        }

        if (AutoStartSummoningAfterASetTime)
        {
            //make sure we didn't wade into NaN escape velocity world where "0" is bigger than "0.000000000001"
            //See also: super epsilon
            activationCoroutine = MonoBehaviourProxy.ExecuteAfterDelay(timeToWaitBeforeAutoSummon + float.Epsilon, () =>
            {
                RRActuateSummoner();
            });
        }
    }

    /// <summary>
    /// This should undo all the stuff that RRInitializeSummoner() did
    /// </summary>
    public bool RRTeardownSummoner()
    {
        //If we haven't been Initialized...
        if (IsSummonerRRInitialized == false)
            return true;

        // If the subclass teardown reports failure, the summoner stays initialized so teardown can
        // be tried again.
        IsSummonerRRInitialized = AttemptRRTeardownSummoner() == false;
        return IsSummonerRRInitialized == false;
    }

    protected virtual bool AttemptRRTeardownSummoner()
    {
        if (activationCoroutine != null)
            MonoBehaviourProxy.HaltCoroutine(activationCoroutine);

        for (int i = 0; i < Participants.Count; i++)
        {
            Participants[i].TeardownParticipantForScene();
            //Notify our participants that they're now being unregistered to a summoner
            Participants[i].TeardownParticipant();
        }

        return true;
    }

    public bool IsSummonerRRActuated { get; private set; }
    /// <summary>
    /// This method 'summons' all the things connected to our summoner. Your RRSummoner object(s) should exit this method with all its 
    /// gameobjects set to active.
    /// </summary>
    public bool RRActuateSummoner()
    {
        //If we've already been activated, don't activate again.
        if (IsSummonerRRActuated)
            return true;

        // Only starts the coroutine; the flag is set before any participant has spawned.
        AttemptRRActuateSummoner();

        IsSummonerRRActuated = true;
        return IsSummonerRRActuated;
    }

    protected virtual void AttemptRRActuateSummoner()
    {
        // Runs on this component, so StopAllCoroutines in deactuation stops it.
        StartCoroutine(Activate_Coroutine());
    }

    /// <summary>
    /// This should undo all the stuff that RRActuate() did. Specifically, it should deactivate all the gameobjects that were activated
    /// by this summoner.
    /// </summary>
    public bool RRDeactuateSummoner()
    {
        //If we've been activated...
        if (IsSummonerRRActuated == false)
            return true;

        AttemptRRDeactuateSummoner();

        IsSummonerRRActuated = false;
        return IsSummonerRRActuated == false;
    }

    protected virtual void AttemptRRDeactuateSummoner()
    {
        // Stops spawning first, so no participant is reactivated after being deactivated below.
        StopAllCoroutines();

        for (int i = 0; i < Participants.Count; i++)
        {
            DeactivateAndDeactuateParticipant(Participants[i]);
        }
    }

    public bool IsAutoStarted { get { return AutoStartSummoningAfterASetTime; } }

    public System.Collections.ObjectModel.ReadOnlyCollection<Participant> Participants { get; private set; }
    #endregion
    
    #region Coroutines
    protected virtual IEnumerator Activate_Coroutine() { yield break; }
    #endregion

    #region TriggerZone_Specific
    
    protected void ActivateAndActuateParticipant(Participant participant)
    {
        participant.gameObject.SetActive(true);
        participant.ActuateParticipant();
    }

    protected void DeactivateAndDeactuateParticipant(Participant participant)
    {
        // Deactuation runs while the object is still active, the reverse of the activation order.
        participant.DeactuateParticipant();
        participant.gameObject.SetActive(false);
    }
    #endregion
}
