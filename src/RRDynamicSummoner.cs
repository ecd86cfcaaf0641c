using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SGF;

/// <summary>
/// Spawns participants one at a time on the main road relative to the player, waiting while the
/// alive cap is reached or no clear node is found. Each participant is summoned at most once per
/// activation.
/// </summary>
public class RRDynamicSummoner : RRSummonerBase
{
    #region Variables
    #region Constants
    /// <summary>
    /// Seconds to wait before rechecking the alive cap once it has been reached.
    /// </summary>
    private const float WaitBeforeSummonRetryIfMaxActors = 5.0f;
    /// <summary>
    /// Base retry delay after a failed spawn point search; it is multiplied by the number of
    /// consecutive failures, so the third failure in a row waits 1.5 seconds.
    /// </summary>
    private const float MinTimeAfterSummonPointFailBeforeRetry = 0.5f;
    /// <summary>
    /// Base distance ahead of the player's next node; a speed-based margin is added on top of it.
    /// </summary>
    private const int RoadNodesBetweenPlayerAndInFrontSummonNode = 55;
    /// <summary>
    /// Used when the farther behind node is visible on camera: the spawn is moved to 7 nodes behind
    /// instead of 3.
    /// </summary>
    private const int RoadNodesBetweenPlayerAndBehindSummonNodePlayerLooking = 7;
    private const int RoadNodesBetweenPlayerAndBehindSummonNodePlayerNotLooking = 3;
    /// <summary>
    /// The candidate search covers this many nodes starting at the desired node, so nodes desired
    /// to desired+2 are tested.
    /// </summary>
    private int NodesToTryInFrontIfDesiredNodeIsntClear = 3;
    #endregion

    #region Exposed

    /// <summary>
    /// Compared against the count of summoned participants whose health tracker reports alive; zero
    /// or less blocks every summon.
    /// </summary>
    [Tooltip("INCLUDES ADVANCED CARS TOO! This variable makes sure that only a certain number of LIVING RRactors or RRAdvancedCars, from THIS summoner, are in the scene at the same time")]
    [SerializeField]
    private int MaxSummonableActorsAliveAllowed;

    [Tooltip("Our objects will either be summoned in front of all of the player-controlled bikes or behind them all.")]
    [SerializeField]
    private RRSummonerMaster.RelativeSummonPosEnum RelativeSummonPosition;

    #endregion

    #region Hidden
    private int numberOfSummonPointFailsSinceLastSuccess = 0;
    private List<Participant> rrParticipantsSummonedFromThisSummoner;
    private IList<RoadNode> roadNodes;

    #endregion
    #endregion

    protected override void AttemptRRInitializeSummoner()
    {
        base.AttemptRRInitializeSummoner();

        // Cached so the index lookups and node reads below share one node list with the main road.
        roadNodes = Manager<SceneManager>.Instance.mainRoad.nodes;
    }

    protected override bool AttemptRRTeardownSummoner()
    {
        base.AttemptRRTeardownSummoner();

        roadNodes = null;

        return true;
    }

    protected override IEnumerator Activate_Coroutine()
    {
        // Recreated on every activation, so the alive count only covers the current run.
        rrParticipantsSummonedFromThisSummoner = new List<Participant>();

        for (int i = 0; i < Participants.Count; i++)
        {
            // Every path through this loop either advances i or undoes the increment after a wait,
            // so participants are summoned strictly in list order.
            if (MaxAliveRRParticipantsFromSummonerLimitHit() == false)
            {
                if (AttemptToMoveInactiveObjectToSummonPosition(Participants[i].gameObject))
                {
                    ActivateAndActuateParticipant(Participants[i]);

                    var participantAsActor = Participants[i] as Actor;
                    if (participantAsActor != null && participantAsActor.IsPlayer)
                    {
                        // The velocity set below only sticks after the body has been unfrozen for
                        // a frame.
                        yield return true; //wait one frame for rb unfreeze to take effect

                        //give player a boost start
                        var rb = Participants[i].VehicleTransform.GetComponent<Rigidbody>();
                        // 80 world units per second along the vehicle's forward axis.
                        rb.velocity = Participants[i].VehicleTransform.forward * 80;
                    }

                    // A success resets the growing failure backoff.
                    numberOfSummonPointFailsSinceLastSuccess = 0;
                    rrParticipantsSummonedFromThisSummoner.Add(Participants[i]);

                    if (timeBetweenSummons > 0)
                        yield return new WaitForSeconds(timeBetweenSummons);
                }
                else
                {
                    Debuger.LogWarning(string.Format("Failed to summon '{0}' because no viable summon point could be found. We'll wait until next frame to try again", Participants[i].name));

                    // Undoes the loop increment so the same participant is retried.
                    i--;
                    numberOfSummonPointFailsSinceLastSuccess++;
                    // The wait grows linearly with consecutive failures and has no upper bound.
                    yield return new WaitForSeconds(MinTimeAfterSummonPointFailBeforeRetry * numberOfSummonPointFailsSinceLastSuccess);
                }
            }
            else
            {
                //prevent us from going any further in the 'for' loop, we don't want to summon any of the participants until a previously-summoned participant totally dies
                i--;

                yield return new WaitForSeconds(WaitBeforeSummonRetryIfMaxActors);
            }
        }
    }

    private bool MaxAliveRRParticipantsFromSummonerLimitHit()
    {
        // Below the cap, dead entries cannot matter, so the health scan is skipped.
        if (rrParticipantsSummonedFromThisSummoner.Count < MaxSummonableActorsAliveAllowed)
            return false;

        var numAlive = 0;

        for (int i = 0; i < rrParticipantsSummonedFromThisSummoner.Count; i++)
        {
            var participant = rrParticipantsSummonedFromThisSummoner[i];
            var rrht = participant.RRHealthTracker;
            if (rrht.isAlive)
                numAlive++;
        }

        // Dead participants stay in the list; only those still alive count against the cap.
        return numAlive >= MaxSummonableActorsAliveAllowed;
    }

    private bool AttemptToMoveInactiveObjectToSummonPosition(GameObject objectToSummon)
    {
        // Always overwritten below; only -999 means failure.
        var roadNodeIndexForSummon = 5;

        var objectToSummonAsRRActor = objectToSummon.GetComponent<Actor>();

        //get the index
        if (RelativeSummonPosition == RRSummonerMaster.RelativeSummonPosEnum.InFrontOfAllPlayers)
        {
            roadNodeIndexForSummon = GetRoadNodeIndexForInFrontOfPlayersSummonNode(RoadNodesBetweenPlayerAndInFrontSummonNode);
        }
        else
        {
            //more than one node var, meaning we can choose between multiple 'desired' positions based on if the FrontCamPlayers' are looking or not
            roadNodeIndexForSummon = GetRoadNodeIndexForBehindPlayersSummonNode(RoadNodesBetweenPlayerAndBehindSummonNodePlayerNotLooking, RoadNodesBetweenPlayerAndBehindSummonNodePlayerLooking);
        }

        //set position
        if (roadNodeIndexForSummon != -999)
        {
            Vector3 targetPos = Vector3.one;
            targetPos = roadNodes[roadNodeIndexForSummon].position;

            Quaternion targetRot;
            //if summoning back something like the flying pizza guy, for example...
            if (objectToSummon.GetComponent<RRRunOverPlayerCar>() != null)
            {
                // Objects with RRRunOverPlayerCar face against the road direction so they drive
                // toward the player.
                targetRot = Quaternion.LookRotation(-roadNodes[roadNodeIndexForSummon].direction, roadNodes[roadNodeIndexForSummon].normal);
            }
            else
            {
                targetRot = Quaternion.LookRotation(roadNodes[roadNodeIndexForSummon].direction, roadNodes[roadNodeIndexForSummon].normal);
            }

            // Actors are moved through their vehicle transform instead of the root object.
            var tform = objectToSummonAsRRActor != null ? objectToSummonAsRRActor.VehicleTransform : objectToSummon.transform;
            tform.position = targetPos;
            tform.rotation = targetRot;

            var rrCar = objectToSummon.GetComponent<RRCar>();
            if (rrCar != null)
            {
                //We don't want the car getting confused and thinking its on the wrong nodes
                rrCar.AIController.DetermineRoadNodesInFrontAndBehindCar(true);
            }

            if (objectToSummonAsRRActor != null && objectToSummonAsRRActor.RRAIBikeController != null)
            {
                // Searches every node because the actor may have moved far along the road.
                objectToSummonAsRRActor.RRAIBikeController.DetermineRoadNodesInFrontAndBehindActor(AIBikeController.SearchRadius.All);
            }

            return true;
        }

        return false;
    }

    #region Providing valid spawn point on the road
    private int GetRoadNodeIndexForInFrontOfPlayersSummonNode(int desiredRoadNodesInFrontOfFarthestPlayer)
    {
        var frontNodeIndex = 0;
        var frontPlayerSpeed = 0f;

        RRPlayer player = GameMode.Current.Player;

        frontNodeIndex = player.actor.RRRoadPosition.NextNodeIndex;
        // Clamped to 1..100, so the extra lead is 1 to 20 nodes; at speed 50 it is ceil(10) = 10.
        frontPlayerSpeed = Mathf.Clamp(player.actor.RRBike.ForwardSpeed, 1, 100);

        // The lower bound of 6 and the upper bound of Count-2 keep the index inside the list. For
        // example, next node 100 at speed 50 gives 100+55+10 = 165.
        var desiredNodeIndex = Mathf.Clamp(frontNodeIndex + desiredRoadNodesInFrontOfFarthestPlayer + Mathf.CeilToInt(20 * frontPlayerSpeed * 0.01f), 6, roadNodes.Count - 2);

        return GetClearAndViableSummonPoint(desiredNodeIndex, roadNodes);
    }

    /// <summary>
    /// Like the behind-player method below, but measured along the route the AI rider will take and
    /// its road data.
    /// </summary>
    private int GetRoadNodeIndexForBehindPlayersSummonNodeAlternateRoute(int desiredRoadNodesBehindFarthestBackPlayer_nobodysLooking, int desiredRoadNodesBehindFarthestBackPlayer_somebodysLooking)
    {
        var backNodeIndex = System.Int32.MaxValue;
        RRPlayer player = GameMode.Current.Player;

        backNodeIndex = player.actor.RRAIBikeController.roadNodeBehindBikeIndexRouteRiderWillTake;

        // Tries the farther spot first, then moves closer only if that far spot is already
        // visible.
        var desiredNodeIndex = Mathf.Max(0, backNodeIndex - desiredRoadNodesBehindFarthestBackPlayer_nobodysLooking);
        //find out if non-hack way isn't on camera...
        if (RoadNodeOnCamera(desiredNodeIndex))
        {
            //if so, if we're spawning it in a place ANY player can see, then we can afford to put it closer to the player because no one will really reasonably be able to notice it spawning
            desiredNodeIndex = backNodeIndex - desiredRoadNodesBehindFarthestBackPlayer_somebodysLooking;
        }

        var clampedNodeIndex = Mathf.Clamp(desiredNodeIndex, 6, (player.actor.RRAIBikeController.roadData.nodes.Length - 2));

        return GetClearAndViableSummonPoint(clampedNodeIndex, player.actor.RRAIBikeController.roadData.nodes);
    }

    private int GetRoadNodeIndexForBehindPlayersSummonNode(int desiredRoadNodesBehindFarthestBackPlayer_nobodysLooking, int desiredRoadNodesBehindFarthestBackPlayer_somebodysLooking)
    {
        var backNodeIndex = System.Int32.MaxValue;
        RRPlayer player = GameMode.Current.Player;

        backNodeIndex = player.actor.RRRoadPosition.PrevNodeIndex;

        var desiredNodeIndex = Mathf.Max(0, backNodeIndex - desiredRoadNodesBehindFarthestBackPlayer_nobodysLooking);
        //find out if non-hack way isn't on camera...
        if (RoadNodeOnCamera(desiredNodeIndex))
        {
            //if so, if we're spawning it in a place ANY player can see, then we can afford to put it closer to the player because no one will really reasonably be able to notice it spawning
            desiredNodeIndex = backNodeIndex - desiredRoadNodesBehindFarthestBackPlayer_somebodysLooking;
        }

        // The near option can be negative; the clamp raises it to at least 6.
        var clampedNodeIndex = Mathf.Clamp(desiredNodeIndex, 6, roadNodes.Count - 2);

        return GetClearAndViableSummonPoint(clampedNodeIndex, roadNodes);
    }

    private bool RoadNodeOnCamera(int roadNodeIndexToTest)
    {
        var targetPos = roadNodes[roadNodeIndexToTest].position;
        return RRUtility.IsPointNotOnCamera_Simple(targetPos) == false;
    }

    //Checks desired node and a few in front of it to see if they're viable spawn points
    private int GetClearAndViableSummonPoint(int desiredNodeIndex, IList<RoadNode> roadNodes)
    {
        // The search is exclusive of this bound and capped at Count-2. When the desired index is
        // already Count-2, the loop runs zero times and the method fails.
        var maxNodeIndexToTest = desiredNodeIndex + NodesToTryInFrontIfDesiredNodeIsntClear;

        //If looking ahead that many nodes would put us outside the array...
        if (maxNodeIndexToTest > roadNodes.Count - 2)
        {
            maxNodeIndexToTest = roadNodes.Count - 2;
        }

        //Look at a number of nodes starting with the desired nodeIndex
        for (int i = desiredNodeIndex; i < maxNodeIndexToTest; i++)
        {
            //See if there's a viable spawn point here
            if (CheckViabilityOfPositionForObjectSummon(i, roadNodes))
            {
                return i;
            }
        }

        Debuger.Log(string.Format("Failed to find spawn point. Positions along the track were occupied or over chasms. \nDesired node: {0}, Road node count: {1}", desiredNodeIndex, roadNodes.Count));
        // Callers check for -999.
        return -999;
    }

    /// <summary>
    /// Fails if any of up to 15 nodes from this one lacks road beneath it. Running past the end of
    /// the list counts as clear.
    /// </summary>
    private bool CheckClearenceInFrontOfSpawnPoint(int nodeIndex, IList<RoadNode> roadNodes)
    {
        var indexTestDepth = 0;
        var groundLayer = 1 << Manager<Overseer>.Instance.GeneralData.RoadLayer;

        //Look at a number of nodes starting with the speciced nodeIndex
        for (; indexTestDepth < 15; indexTestDepth++)
        {
            //Make sure we're not starting further down on the road than the road allows...
            if (nodeIndex + indexTestDepth > roadNodes.Count - 1)
            {
                Debuger.Log("No gap in front of the summon point");
                return true;
            }

            //Raycast from above the node to beneath the node and see if there's a gap in the road
            var height = 3f;

            RaycastHit groundHit;
            // Casts 6 units down from 3 above the node, so road within 3 units above or below the
            // node counts as ground.
            var isOnGround = Physics.Raycast(roadNodes[nodeIndex + indexTestDepth].position + (height * Vector3.up), Vector3.down, out groundHit, height * 2f, groundLayer);

            if (isOnGround == false)
            {
                return false;
            }
        }

        return true;
    }

    private bool CheckViabilityOfPositionForObjectSummon(int nodeIndex, IList<RoadNode> roadNodes)
    {
        // An 8-unit blocker check radius around the ground hit point.
        var radiusToCheck = 8f;
        var genData = Manager<Overseer>.Instance.GeneralData;

        var groundLayer = 1 << genData.RoadLayer;
        var blockerLayer = genData.SpawnBlockingLayerMask;

        //ground detect
        var height = 3f;

        RaycastHit groundHit;
        Collider[] something;

        //check a whole bunch of things..

        //check if the road node itself is viable (I.E. not hitting a brick wall or smthn)
        var node = roadNodes[nodeIndex];
        var isOnGround = Physics.Raycast(node.position + (height * Vector3.up), Vector3.down, out groundHit, height * 2f, groundLayer);
        if (isOnGround == false)
            return false;

        // Measured around the ground hit, not the raw node position.
        something = Physics.OverlapSphere(groundHit.point, radiusToCheck, blockerLayer);

        //if there are objects in the way
        if (something.Length > 0)
            return false;

        //check if any 'no spawn zones' are blocking, too...
        foreach (var noSpawnZone in NoSpawnZone.AllInstances)
        {
            var noSpawnZoneBounds = noSpawnZone.BoxCollider.bounds;
            if (noSpawnZoneBounds.Contains(groundHit.point))
                return false;
        }

        //see if there are any gaps (I.E. chasms in the road the player must drive over) near the summon node
        var noChasmWithinASpecifiedRange = CheckClearenceInFrontOfSpawnPoint(nodeIndex, roadNodes);
        // Run last because it costs up to 15 raycasts.
        return noChasmWithinASpecifiedRange;
    }
    #endregion
}
