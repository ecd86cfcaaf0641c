/*
 * Connects an AI traffic car to the Participant lifecycle. Initialize, scene setup, actuate,
 * deactuate and teardown each forward to the RRCar in thisCar, and all of them except the two
 * scene steps also forward to the health tracker. Two static registries record the cars that are
 * initialized and the cars that are actuated. Each registry has a read-only view and a pair of
 * events, and each event is raised after its list changes. Initialization checks references first,
 * moves the health tracker into RRHealthTracker, and spawns one fire effect per flame location for
 * PlayDamagedEffects to start later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// Controls the artificial intelligence for an advanced traffic car.
/// </summary>
public class RRAdvancedCar : Participant
{
    /// <summary>
    /// When set, actuation and teardown call into myTankBossScript, so that field must be assigned
    /// or those steps throw.
    /// </summary>
    public bool isTankBoss;

    public int numberOfRoadNodesToStayInFrontOfTarget;

    #region Car Settings
    [Tooltip("Drag Our Car Script here")]
    public RRCar thisCar;

    [Tooltip("Is this a log truck?")]
	public bool isALogTruck;

	#region Indicator Settings
    [SerializeField]
    [Tooltip("Our indicator will float on top of the car's head using this offset. Bigger cars will need bigger offsets.")]
    private float IndicatorVerticalOffset = 3.5f;
	#endregion
	#region Speed Vars
	[Tooltip("Whether this advanced car uses rubberbanding - IMPORTANT TO STOP THESE FROM BUNCHING UP TOGETHER!")]
    public bool applyRubberbanding = true;
	[Tooltip("Speed if this car does not use rubberbanding")]
    public float maxSpeedIfNoRubberbanding = 80f;
    public float maxPredictedSteeringBeforeBraking = 0.05f;
	public float maxSpeedOnTurns = 90f;
	public int numberOfRoadNodesToLookAheadForSlowingOnTurns = 30;
	public float additionalSteeringMultiplier = 1.3f;
	public float speedReductionPerSteeringAmount = 10f;
	#endregion
	#region Behavior

	[Tooltip("Locations where flames will burst out of our car when it's taken a lot of damage.")]
	public Transform[] damagedFlameLocations;
	#endregion
	#region Attacks
	[Tooltip("Whether this car engages its enemies")]
    public bool doesNotAttack = false;
	[Tooltip("Whether this car attempts to avoid traffic")]
    public bool doesNotAvoidTraffic = false;
    [Tooltip("If checked, car will try to stay in their lane")]
    public bool stayInLane = false;
    public float timeBetweenAttacks = 1.5f;
    public float lengthOfAttack = 0.8f;
	[Tooltip("Audio source for attack audio")]
	public AudioSource attackAudio;
	[Tooltip("Audio clip will be chosen at random from this list")]
	public List<AudioClip> attackAudioClips;
	#endregion
    #endregion


    private const float TimeBetweenChecksForTooFarBehindPlayers = 4;

	#region DEBUG
	#region Speed Vars
	public float debugPredictedSteering;
	public int debugSlowdownLookAheadIndex;
	#endregion
	#region Behavior
	public bool DEBUG_runningStayNearPlayerRoutine;
	public bool DEBUG_withinGasPedalMagnetingDistanceOfTarget;
	public bool DEBUG_gasPedalMagneting;
	public float DEBUG_actualForwardSpeed;
	public float DEBUG_actualGasPedal;
	public float DEBUG_actualMotortorque;
	public float DEBUG_actualBraketorque;

	public float DEBUG_speedWithRubberBandingButNoModifiers;
	public float DEBUG_participantSeperationSpeedModifier;
	public float DEBUG_missionPartSpeedAdjust;
	public float DEBUG_difficultyLevelSpeedModifier;
	public float DEBUG_speedTryingToAchieve;
	#endregion
	#endregion

	public TankBossScript myTankBossScript;
    #region Flames
    private ParticleSystem[] damagedFlameEffects;
    #endregion

    #region Statics/Events
    /// <summary>
    /// Holds every car that passed AttemptToInitializeParticipant and has not yet been torn down.
    /// The 20 is only a starting capacity, and the list grows past it.
    /// </summary>
    private static List<RRAdvancedCar> allInitialized = new List < RRAdvancedCar>(20);

    public static event Action<RRAdvancedCar> AdvancedCarInitializing_Event;
    public static event Action<RRAdvancedCar> AdvancedCarTearingDown_Event;

    private static ReadOnlyCollection<RRAdvancedCar> allInitializedRO = null;
    public static ReadOnlyCollection<RRAdvancedCar> AllInitialized
    {
        get
        {
            // The wrapper is built once on first read and stays a live view of allInitialized, so
            // later adds and removes show through without rebuilding it, while callers cannot
            // change the list through it.
            if (allInitializedRO == null)
            {
                allInitializedRO = allInitialized.AsReadOnly();
            }

            return allInitializedRO;
        }
    }

    /// <summary>
    /// Holds the cars between AttemptToActuateParticipant and AttemptToDeactuateParticipant.
    /// </summary>
    private static List<RRAdvancedCar> allActuated = new List<RRAdvancedCar>(20);

    public static event Action<RRAdvancedCar> AdvancedCarActuating_Event;
    public static event Action<RRAdvancedCar> AdvancedCarDeactuating_Event;

    private static ReadOnlyCollection<RRAdvancedCar> allActuatedRO = null;
    public static ReadOnlyCollection<RRAdvancedCar> AllActive
    {
        get
        {
            if (allActuatedRO == null)
            {
                allActuatedRO = allActuated.AsReadOnly();
            }

            return allActuatedRO;
        }
    }
    #endregion
    #region Participant Overrides

    protected override bool AttemptToInitializeParticipant()
    {
        // The base result is ignored; whether initialization succeeds here depends only on
        // ValidateReferences.
        base.AttemptToInitializeParticipant();

        if (!ValidateReferences()) { return false; }

        // The tracker is moved out of HealthTrackerScript and that field is cleared, so from here
        // on every lifecycle step in this class reaches it only through RRHealthTracker.
        RRHealthTracker = HealthTrackerScript;
        HealthTrackerScript = null;
        RRHealthTracker.InitializeHealthTracker(this);

        VehicleTransform = transform;
		// Flames are created before the car is registered and announced, so a listener on the
		// initializing event can already call PlayDamagedEffects.
		SetupCarDamagedFlameEffects();
		allInitialized.Add(this);

        // The event is raised only when something has subscribed, because invoking an event with
        // no listeners would throw.
        if (null != AdvancedCarInitializing_Event)
        {
            AdvancedCarInitializing_Event(this);
        }

        // The car itself is initialized last, after the listeners have seen this participant.
        thisCar.RRInitializeCar(this);

        return true;
    }

    private bool ValidateReferences()
    {
        if (null == thisCar)
        {
            SGF.Debuger.LogWarning(String.Format("RRAdvancedCar '{0}' is missing reference to car in object.", name));
            // A missing reference deactivates the whole GameObject and returns false, so the
            // tracker is never initialized and the car is never added to allInitialized.
            gameObject.SetActive(false);
            return false;
        }

        if (null == HealthTrackerScript)
        {
            SGF.Debuger.LogWarning(String.Format("RRAdvancedCar '{0}' is missing reference to health tracker. Deactivating.", name));
            gameObject.SetActive(false);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Teardown runs in this order: tracker, registry removal, event, car, then the tank boss if
    /// there is one.
    /// </summary>
    protected override bool AttemptToTeardownParticipant()
    {
        RRHealthTracker.TeardownHealthTracker();
		allInitialized.Remove(this);

        if (null != AdvancedCarTearingDown_Event)
        {
            AdvancedCarTearingDown_Event(this);
        }

        thisCar.RRTeardownCar();

        if (isTankBoss)
        {
	        myTankBossScript.DeactuateTankBoss();
        }

        return true;
    }

    protected override bool AttemptToInitializeParticipantForScene()
    {
        base.AttemptToInitializeParticipantForScene();

        thisCar.RRInitializeCarForScene();

        AttemptToSetDefaultIndicatorTexture();

        return true;
    }

    protected override bool AttemptToTeardownParticipantForScene()
    {
        base.AttemptToTeardownParticipantForScene();

        thisCar.RRTeardownCarForScene();

        return true;
    }

    protected override bool AttemptToActuateParticipant()
    {
        base.AttemptToActuateParticipant();

        RRHealthTracker.ActuateHealthTracker();
		allActuated.Add(this);

        if (null != AdvancedCarActuating_Event)
        {
            AdvancedCarActuating_Event(this);
        }

        thisCar.RRActuateCar();

		if (isTankBoss)
		{
			myTankBossScript.ActuateTankBoss(this);
		}

        return true;
    }

    protected override bool AttemptToDeactuateParticipant()
    {
		// This stops every coroutine running on this component, so none keeps working after the
		// car leaves the active list.
		base.StopAllCoroutines();

        RRHealthTracker.DeactuateHealthTracker();
        allActuated.Remove(this);

        if (null != AdvancedCarDeactuating_Event)
        {
            AdvancedCarDeactuating_Event(this);
        }

        thisCar.RRDeactuateCar();

        return true;
    }
    #endregion

    #region Multi Indicator
    public override bool InitializeMultiIndicator()
    {
        if (!base.InitializeMultiIndicator())
        {
            return false;
        }

        return true;
    }
	#endregion

    public void PlayDamagedEffects()
    {
        for (int i = 0; i < damagedFlameEffects.Length; i++)
        {
            // Effects that are already playing are skipped, so repeated calls while damaged do not
            // restart the fire or its sound. The AudioSource on each effect is optional.
            if (!damagedFlameEffects[i].isPlaying)
            {
                damagedFlameEffects[i].Play();
				AudioSource audio = damagedFlameEffects[i].GetComponent<AudioSource>();
				if (audio != null)
				{
					audio.Play();
				}
            }
        }
    }

	protected override IEnumerator ShutDownIfTooFarBehindPlayerLoop()
	{
        // If the car or its AI controller is missing, the loop waits one second once and then
        // carries on either way.
        if (thisCar == null || !thisCar.AIController)
        {
            yield return new WaitForSeconds(1f);
        }

        Mission currentMission = GameMode.Current.CurrentMission;
        // Polls every 2 seconds until a mission exists, since the participant check below needs
        // one.
        while (currentMission == null)
        {
            yield return new WaitForSeconds(2);
            currentMission = GameMode.Current.CurrentMission;
        }

        UnityEngine.Debug.Log("todo: RRRunOverPlayerCar");

        // Mission participants leave the loop at once, so only cars outside the mission keep
        // running checks.
        if (GameMode.Current.CurrentMission.IsMissionParticipant(this))
        {
            yield break;
        }

        // While the car is alive, every TimeBetweenChecksForTooFarBehindPlayers seconds (4) this
        // records the smallest and largest next road node of the player. With a single player,
        // both values equal that player's NextNodeIndex; for example, a NextNodeIndex of 57 gives
        // 57 for both.
        while (RRHealthTracker.isAlive)
        {
            if (null != thisCar.AIController)
            {
                int smallestPlayerRoadNode = int.MaxValue;
                int largestPlayerRoadNode = 0;

                RRPlayer player = GameMode.Current.Player;
                
                    int pNextNode = player.actor.RRRoadPosition.NextNodeIndex;

                    if (pNextNode < smallestPlayerRoadNode)
                    {
                        smallestPlayerRoadNode = pNextNode;
                    }
                    if (pNextNode > largestPlayerRoadNode)
                    {
                        largestPlayerRoadNode = pNextNode;
                    }
            }

            yield return new WaitForSeconds(TimeBetweenChecksForTooFarBehindPlayers);
		}
	}
    #region Flames
    void SetupCarDamagedFlameEffects()
    {
        // One fire effect is created for each flame location. It is parented to the location's
        // parent and copies the location's local position and rotation, so it sits on the marker
        // and moves with that car part. The effects are not started here.
        damagedFlameEffects = new ParticleSystem[damagedFlameLocations.Length];

        for (int i = 0; i < damagedFlameEffects.Length; i++)
        {
            damagedFlameEffects[i] = Instantiate(Manager<Overseer>.Instance.GeneralData.AdvancedCarFirePrefab) as ParticleSystem;
            damagedFlameEffects[i].transform.SetParent(damagedFlameLocations[i].parent);
            damagedFlameEffects[i].transform.localPosition = damagedFlameLocations[i].localPosition;
            damagedFlameEffects[i].transform.localRotation = damagedFlameLocations[i].localRotation;
        }
    }
    #endregion
    #region Editor
    [ContextMenu("Snap To Nearest Road Node")]
    protected override void SnapToNearestRoadNode()
    {
        base.SnapToNearestRoadNode();
    }
    #endregion
}
