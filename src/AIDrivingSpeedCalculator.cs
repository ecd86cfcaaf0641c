/*
 * Works out an AI vehicle's gas pedal each time CalculateGasPedal is called. It starts from a base
 * target speed, raises it to spread out mission racers early on, or else replaces it through
 * rubberbanding or magneting according to the mode chosen at construction. Mission participants
 * then get difficulty offsets, and the target is clamped before being mapped onto a pedal value by
 * comparing it with the current speed. GetReverseGasPedalIfStuck is a separate check that reads
 * the forward speed stored by the last CalculateGasPedal call. The constructor registers the
 * instance in a static list and subscribes to actor deaths, and Deactuate undoes both.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIDrivingSpeedCalculator {
    public enum AIRubberbandingMode {
        NONE,
        MISSION_PARTICIPANT,
        STAY_NEAR_PLAYERS,
        STAY_NEAR_TARGET,
    }
    private float speedWeAreTryingToAchieve;
    private float gasPedal;
    private float currentForwardSpeed;

    private AIDataContainer aiDataContainer;

    private Transform participantTransform;
    private Participant participant;

    private AIRubberbandingMode rubberbandingMode;
    private AIBikeController aiBikeController;
    private float missionParticipantSpeedAdjustmentModifier;
    private Participant targetParticipant;
    private RRPlayer nearestPlayer;
    private int numberOfRoadNodesToStayFromTarget;
    private bool ignoreSpeedModifierDueToBeingInMagnetRange;
    /// <summary>
    /// Shared by every calculator: the constructor adds to it, Deactuate removes from it and
    /// Teardown empties it.
    /// </summary>
    private static List<AIDrivingSpeedCalculator> instances = new List<AIDrivingSpeedCalculator>();
    private float baseGasPedalModifier;
    private bool isMissionParticipant;
    private int updatesStuck;
    /// <summary>
    /// Number of consecutive slow calls before the vehicle starts reversing.
    /// </summary>
    private int maxUpdateStuck = 10;
    private float reverseTimeWhenStuck = 2f;
    private float timeReversingWhileStuck;
    private float timeSinceReverse = 11f;
    private bool wasDriving;
    private Transform transform;
    private bool isTankBoss;

    /// <summary>
    /// Bikes pass their controller and cars pass null, and many speed tables below switch between
    /// "AdvancedCars" and biker values on that null.
    /// </summary>
    public AIDrivingSpeedCalculator(Participant participantVehicle, float speedAdjustmentModifier, AIBikeController aiBikeController = null, bool isTankBoss = false, int tankBoss_NumberOfRoadNodesToStayInFrontOfTarget = 0) {

        instances.Add(this);

        this.participant = participantVehicle;
        aiDataContainer = Manager<Overseer>.Instance.AIData;
        transform = participantVehicle.transform;
        participantTransform = participantVehicle.transform;

        this.missionParticipantSpeedAdjustmentModifier = speedAdjustmentModifier;
        this.aiBikeController = aiBikeController;
        this.isTankBoss = isTankBoss;

        // The tank boss offset set here is overwritten whenever a bike controller is also given,
        // because the block below runs afterwards.
        if (isTankBoss) {
            numberOfRoadNodesToStayFromTarget = tankBoss_NumberOfRoadNodesToStayInFrontOfTarget;
        }

        if (aiBikeController != null) {
            targetParticipant = aiBikeController.stayNearThisTarget;
            numberOfRoadNodesToStayFromTarget = aiBikeController.numberOfRoadNodesToStayNearTarget;
        }

        isMissionParticipant = GameMode.Current.CurrentMission.IsMissionParticipant(participant);
        SetRubberbandingMode();

        // The subscription keeps this instance referenced by the static event until Deactuate
        // removes it.
        ActorHealthTracker.ActorDied_Event += ActorHealthTracker_ActorDied_Event;

    }

    private bool IsFullyMagneting
    {
        get
        {
            // Only bikes can magnet, so this is always false for a calculator built without a
            // controller.
            if (aiBikeController != null)
            {
                return aiBikeController.isMagnetingATarget;
            }
            return false;
        }
    }
    private bool IsRooftops
    {
        get
        {
            return GameMode.Current.CurrentMission.AIMissionParticipantsDrivingDifficulty == Mission.AIDrivingDifficulty.RooftopsEasy ||
                GameMode.Current.CurrentMission.AIMissionParticipantsDrivingDifficulty == Mission.AIDrivingDifficulty.RooftopsNormal ||
                GameMode.Current.CurrentMission.AIMissionParticipantsDrivingDifficulty == Mission.AIDrivingDifficulty.RooftopsHard;
        }
    }
    /// <summary>
    /// Picks the mode in priority order: a living stay-near target, then the
    /// stay-in-front-of-player setting, then mission participation, and STAY_NEAR_PLAYERS for
    /// everything else.
    /// </summary>
    private void SetRubberbandingMode() {
        if (targetParticipant != null && targetParticipant.RRHealthTracker.isAlive) {
            rubberbandingMode = AIRubberbandingMode.STAY_NEAR_TARGET;
        } else if (aiBikeController != null && aiBikeController.RRActor.actorAISettings.StayInFrontNearestPlayer == true) {
            SetStayNearPlayerAI();
        } else if (isMissionParticipant) {
            rubberbandingMode = AIRubberbandingMode.MISSION_PARTICIPANT;
        } else if (aiBikeController != null && aiBikeController.RRActor.IsAllyOfPlayer) {
            SetStayNearPlayerAI();
        } else {
            SetStayNearPlayerAI();
        }
    }

    /// <summary>
    /// Lets outside code change the node offset and then rerun the same mode selection.
    /// </summary>
    public void SetRubberbandingMode(int numberOfRoadNodesToStayNearTarget) {
        numberOfRoadNodesToStayFromTarget = numberOfRoadNodesToStayNearTarget;

        SetRubberbandingMode();
    }

    void ActorHealthTracker_ActorDied_Event(Actor actorWhoDied, Actor actorWhoKilledThem) {
        // STAY_NEAR_TARGET does not need this handler, because CalculateNormalRubberbanding
        // reselects the mode itself when its target is dead.
        if (rubberbandingMode != AIRubberbandingMode.NONE) { //don't reset settings if we had settings set manually by the system
            return;
        }
        SetRubberbandingMode();
    }

    private void SetStayNearPlayerAI() {
        rubberbandingMode = AIRubberbandingMode.STAY_NEAR_PLAYERS;
    }

    public void Deactuate() {
        instances.Remove(this);
        ActorHealthTracker.ActorDied_Event -= ActorHealthTracker_ActorDied_Event;
    }
    public static void Teardown() {
        instances.Clear();
    }
    public void ResetStuck() {
        updatesStuck = 0;
        wasDriving = false;
    }

    /// <summary>
    /// Returns -0.25 while reversing out of a stall and 1 otherwise. A bike reverses for 0.35 s and
    /// any other vehicle for 2 s. At a fixed step of 0.02 s, a bike reverses for about 18 calls
    /// after 10 stuck calls.
    /// </summary>
    public float GetReverseGasPedalIfStuck() {
        if (aiBikeController != null) {
            reverseTimeWhenStuck = 0.35f;
        }
        timeSinceReverse += Time.deltaTime;

        // Detection waits for wasDriving, which is set only after CalculateGasPedal has seen a
        // speed above 5, so a vehicle that has just spawned at rest does not reverse.
        if (participant.isActiveAndEnabled && wasDriving) {
            if (currentForwardSpeed < 5 && currentForwardSpeed > -10) {
                updatesStuck++;
                if (updatesStuck >= maxUpdateStuck) {
                    // This time is taken from the fixed step rather than deltaTime, so the reverse
                    // duration assumes one call per physics step.
                    timeReversingWhileStuck += Time.fixedDeltaTime;
                    if (timeReversingWhileStuck > reverseTimeWhenStuck) {
                        updatesStuck = 0;
                        timeReversingWhileStuck = 0;
                        timeSinceReverse = 0;
                    }
                    return -0.25f;
                }
            } else {
                updatesStuck = 0;
                timeReversingWhileStuck = 0;
            }
        }
        return 1f;
    }

    /// <summary>
    /// The currentForwardSpeed parameter shadows the field, so it is stored through this. The
    /// magnet flag is reset on every call because only ModifySpeedToGetNearMagnetingTarget sets it
    /// during this call.
    /// </summary>
    public float CalculateGasPedal(bool applyRubberbanding, float currentForwardSpeed, float maximumSpeed = 0) {
        ignoreSpeedModifierDueToBeingInMagnetRange = false;
        speedWeAreTryingToAchieve = aiDataContainer.BaseSpeed;
        this.currentForwardSpeed = currentForwardSpeed;
        // Spreading out and rubberbanding exclude each other: during the separation window the
        // base speed only gets the fixed bonus.
        if (SpreadOutThisMissionParticipant()) {
            speedWeAreTryingToAchieve += aiDataContainer.AmountOfSpeedChangeForSeparatingRacers;
        } else if (applyRubberbanding) { 
            CalculateRubberBandingOrMagneting();
        }

        // Difficulty offsets are added on top of whatever rubberbanding produced, but they are
        // skipped while magneting, so magnet speeds stay within their own clamp.
        if (IsFullyMagneting == false && ignoreSpeedModifierDueToBeingInMagnetRange == false && rubberbandingMode == AIRubberbandingMode.MISSION_PARTICIPANT) {
            speedWeAreTryingToAchieve += GetMissionParticipantDrivingDifficultyModifier();
            speedWeAreTryingToAchieve += missionParticipantSpeedAdjustmentModifier;
        }
        if (maximumSpeed > 0 && speedWeAreTryingToAchieve > maximumSpeed) {
            speedWeAreTryingToAchieve = maximumSpeed;
        }

        // The minimum is applied after the maximum, so MinimumSpeed wins if a caller passes a
        // maximumSpeed below it.
        if (speedWeAreTryingToAchieve < aiDataContainer.MinimumSpeed) {
            speedWeAreTryingToAchieve = aiDataContainer.MinimumSpeed;
        }

        // The pedal starts at full, and the adjustment below lowers it only when the vehicle is
        // near or above its target speed.
        gasPedal = aiDataContainer.MaximumGasPedalAmount;

        AdjustGasPedalfWeAreOverOrCloseToOurDesiredSpeed();

        if (currentForwardSpeed > 5) {
            wasDriving = true;
        }
        return gasPedal;
    }

    private bool SpreadOutThisMissionParticipant() {
        if (rubberbandingMode != AIRubberbandingMode.MISSION_PARTICIPANT) {
            return false;
        }
        Mission mission = GameMode.Current.CurrentMission;
        // Returns true only for mission-participant mode in race or takedown missions, during the
        // first AmountOfTimeForSeparatingRacers of mission time, and while not magneting.
        if (mission != null && mission.MissionTime < aiDataContainer.AmountOfTimeForSeparatingRacers) {
            if (this.IsFullyMagneting == true) {
                return false;
            }
            if (mission is RaceMission || mission is KillEnemiesBeforeTheyEscapeMission) {
                return true;
            }
        }
        return false;
    }

    private void CalculateRubberBandingOrMagneting() {
        // Only the takedown path sets a catch-up modifier, so clearing it here stops an earlier
        // value from carrying into the pedal.
        baseGasPedalModifier = 0f;
        GetPlayerSqrDistance(out float currentDistanceToPlayer);
        // CalculateNormalRubberbanding reads nearestPlayer for STAY_NEAR_PLAYERS, so this
        // assignment has to come before that call.
        nearestPlayer = GameMode.Current.Player;
        if (IsFullyMagneting == true) {
            // Magnet steering needs all of these: the player within DefaultFullyMagnetingDistance
            // (compared squared), a bike controller, not being a magnet target itself, and a melee
            // weapon selected. If any of them fails, normal rubberbanding is used.
            if ((nearestPlayer.actor.RRRoadPosition.ProjectedPosition - participant.RRRoadPosition.ProjectedPosition).sqrMagnitude < aiDataContainer.DefaultFullyMagnetingDistance * aiDataContainer.DefaultFullyMagnetingDistance //true means on the road vertically, not relative to direction
                && aiBikeController != null && aiBikeController.WeAreTheTargetOfAMagnet == false && aiBikeController.IsMeleeWeaponSelected) {
                Participant targetParticipant = aiBikeController.targetParticipantWeAreMagneting;

                float distanceBetweenBikesRelativeToRoadVertical = Vector3.Distance(targetParticipant.RRRoadPosition.ProjectedPosition, participant.RRRoadPosition.ProjectedPosition);
                bool isTargetBikeInFrontOfUs = targetParticipant.RRRoadPosition > participant.RRRoadPosition;
                ModifySpeedToGetNearMagnetingTarget(targetParticipant, isTargetBikeInFrontOfUs, distanceBetweenBikesRelativeToRoadVertical);
            } else {
                CalculateNormalRubberbanding();
            }
        } else {
            CalculateNormalRubberbanding();
        }
    }

    /// <summary>
    /// Aims for the target's speed plus a distance term scaled by the in-front or behind factor,
    /// then clamps the result to the magnet speed range. The ±1 sign set first is overwritten by the
    /// factor, so the sign comes only from the factors. When the target is a player going no faster than
    /// MinimumSpeedOfTargetToMagnet, nothing is changed.
    /// </summary>
    private void ModifySpeedToGetNearMagnetingTarget(Participant target, bool isTargetBikeInFrontOfUs, float distanceBetweenBikesRelativeToRoadVertical) {
        RRPlayer nearestPlayer = null;
        // The local nearestPlayer is set only when the target is the player, which decides both
        // the slow-player skip and which speed formula is used below.
        if (target == this.nearestPlayer.actor) {
            nearestPlayer = this.nearestPlayer;
        }
        // When the target is a player going no faster than MinimumSpeedOfTargetToMagnet, the
        // method returns without setting the flag, so CalculateGasPedal still applies difficulty
        // offsets.
        if (nearestPlayer == null || nearestPlayer.actor.RRAIBikeController.currentForwardSpeed > aiDataContainer.MinimumSpeedOfTargetToMagnet) {
            float distanceSpeedModifier = aiDataContainer.MagnetingSpeedModifier * distanceBetweenBikesRelativeToRoadVertical;
            float speedModifier = isTargetBikeInFrontOfUs ? 1 : -1;
            float inFrontFactor = aiBikeController == null ? aiDataContainer.MagnetingInFrontFactorAdvanedCars : aiDataContainer.MagnetingInFrontFactor;
            float behindFactor = aiBikeController == null ? aiDataContainer.MagnetingBehindFactorAdvancedCars : aiDataContainer.MagnetingBehindFactor;
            speedModifier = isTargetBikeInFrontOfUs == true ? inFrontFactor : behindFactor;

            // This reads the nearest player's road position, whatever the magnet target is,
            // whenever the stay-in-front setting is on.
            if (aiBikeController != null && aiBikeController.RRActor.actorAISettings.StayInFrontNearestPlayer && aiBikeController.RRActor.RRRoadPosition.NextNodeIndex+2 > this.nearestPlayer.actor.RRRoadPosition.NextNodeIndex) {
                speedModifier += aiBikeController == null ? aiDataContainer.StayInFrontPlayerMagnetingModifierAdvancedCars : aiDataContainer.StayInFrontPlayerMagnetingModifier;
            }

            // For example, with MagnetingSpeedModifier 0.5, a distance of 20 and an in-front
            // factor of 1.2, the distance term is 10 × 1.2 = 12, so a player moving at 60 gives a
            // target of 72 before the clamp.
            distanceSpeedModifier *= speedModifier;
            if (nearestPlayer != null) {
                speedWeAreTryingToAchieve = target.CurrentForwardSpeed + distanceSpeedModifier;
                //BossSummon
                float bossModifier = 0f;
                if (participant is RRAdvancedCar && (participant as RRAdvancedCar).isTankBoss)
                    bossModifier = 100f;
                else if (participant is Actor && (participant as Actor).actorAISettings.isBoss)
                    bossModifier = 100f;

                if (nearestPlayer.actor.RRAIBikeController.bikeScript.IsNitroOn) {
                    speedWeAreTryingToAchieve = Mathf.Min(speedWeAreTryingToAchieve, aiDataContainer.MaxMagnetingSpeedWhenPlayerUsingNitro + bossModifier);
                }
            } else {
                speedWeAreTryingToAchieve = aiDataContainer.BaseSpeed + distanceSpeedModifier;
            }

            float maxMagnetingSpeed = aiBikeController == null ? aiDataContainer.MaximumMagnetingSpeedAdvancedCars : aiDataContainer.MaximumMagnetingSpeed;
            speedWeAreTryingToAchieve = Mathf.Clamp(speedWeAreTryingToAchieve, aiDataContainer.MinimumMagnetingSpeed, maxMagnetingSpeed);

            // This tells CalculateGasPedal to skip the difficulty and per-participant offsets for
            // this call.
            ignoreSpeedModifierDueToBeingInMagnetRange = true;
        }
    }

    private void CalculateNormalRubberbanding() {

        switch (rubberbandingMode) {
            case AIRubberbandingMode.MISSION_PARTICIPANT:
                Mission mission = GameMode.Current.CurrentMission;
                // Other mission types leave the target at BaseSpeed.
                if (mission is RaceMission) {
                    CalculateRubberbandingForRaceMissionParticipants(mission);
                } else if (mission is KillEnemiesBeforeTheyEscapeMission) {
                    CalculateRubberbandingOrMagnetingForTakedownMissionParticipants();
                }
                break;
            case AIRubberbandingMode.STAY_NEAR_PLAYERS:
                CalculateRubberbandingOrMagnetingForStayNearTargetAI(nearestPlayer.actor);
                break;
            case AIRubberbandingMode.STAY_NEAR_TARGET:
                if (targetParticipant.RRHealthTracker.isAlive) {
                    CalculateRubberbandingOrMagnetingForStayNearTargetAI(targetParticipant);
                } else {
                    // With a dead target the mode is reselected and the speed stays at BaseSpeed
                    // for this call; the new mode takes effect from the next call.
                    SetRubberbandingMode();
                }
                break;
        }
    }

    private void CalculateRubberbandingOrMagnetingForTakedownMissionParticipants() {
        Mission mission = GameMode.Current.CurrentMission;
        Actor player = GameMode.Current.Player.actor;
        float distToPlayer = (player.RRRoadPosition.ProjectedPosition - participant.RRRoadPosition.ProjectedPosition).sqrMagnitude;
        // While the player is ahead, or within DistToPlayerToBehaveLikeStayNearPlayer (compared
        // squared), the participant shadows the player and also gets the takedown catch-up pedal
        // boost.
        if (player.RRRoadPosition > participant.RRRoadPosition || distToPlayer < aiDataContainer.DistToPlayerToBehaveLikeStayNearPlayer * aiDataContainer.DistToPlayerToBehaveLikeStayNearPlayer) {
            CalculateRubberbandingOrMagnetingForStayNearTargetAI(player);
            baseGasPedalModifier = aiDataContainer.TakedownTargetCatchupGasPedalModifier;
        } else {
            if (mission.HasParticipants) {
                Participant targetParticipant = mission.FindFurthestNonPlayerMissionParticipant();
                if (player != null && targetParticipant != null) {
                    // This is negative when the player is behind the leading AI. For example, with
                    // the player 5 nodes behind and a modifier of 2, the target becomes BaseSpeed
                    // - 10 before the clamp.
                    int numTilesBehindTarget = (player.RRRoadPosition.PrevNodeIndex - targetParticipant.RRRoadPosition.PrevNodeIndex);
                    float roadSpeedModifier = IsRooftops == false ? aiDataContainer.TakedownParticipantRubberbandingSpeedModifier : aiDataContainer.RooftopsTakedownParticipantRubberbandingSpeedModifier;
                    speedWeAreTryingToAchieve = aiDataContainer.BaseSpeed + (roadSpeedModifier * numTilesBehindTarget);
                    speedWeAreTryingToAchieve = Mathf.Clamp(speedWeAreTryingToAchieve, aiDataContainer.MinimumTakedownParticipantRubberbandingSpeed, aiDataContainer.MaximumTakedownParticipantRubberbandingSpeed);
                }
            }
        }
    }

    private void CalculateRubberbandingForRaceMissionParticipants(Mission mission) {
        Participant targetParticipant = mission.FindFurthestNonPlayerMissionParticipant();
        Actor player = GameMode.Current.Player.actor;
        if (player != null && targetParticipant != null) {
            // Every participant is scaled by the gap between the player and the leading AI
            // participant, not by its own gap. Both values are positive when the player is ahead.
            float numTilesBehindTarget = player.RRRoadPosition.PrevNodeIndex - targetParticipant.RRRoadPosition.PrevNodeIndex;
            float numTilesBehindParticipant = player.RRRoadPosition.PrevNodeIndex - participant.RRRoadPosition.PrevNodeIndex;
            float rubberbandingSpeed = aiDataContainer.RaceParticipantRubberbandingSpeedModifier * numTilesBehindTarget;
            // For example, with the player at node 40, the leader at 50 and this participant at
            // 35, the gaps are -10 and 5. A modifier of 1.5 gives -15, which is halved to -7.5, so
            // AIs the player has passed slow down less.
            if (numTilesBehindTarget < 0 && numTilesBehindParticipant > 0) {
                rubberbandingSpeed *= 0.5f;
            }
            speedWeAreTryingToAchieve = aiDataContainer.BaseSpeed + rubberbandingSpeed;
            speedWeAreTryingToAchieve = Mathf.Clamp(speedWeAreTryingToAchieve, aiDataContainer.MinimumRaceMissionParticipantRubberbandingSpeed, aiDataContainer.MaximumRaceMissionParticipantRubberbandingSpeed);
        }
    }

    private void CalculateRubberbandingOrMagnetingForStayNearTargetAI(Participant target) {
        Actor actorTarget = target as Actor;
        Vector3 targetProjectedPosition = target.RRRoadPosition.ProjectedPosition;
        // The aim point lies numberOfRoadNodesToStayFromTarget nodes past the target's previous
        // node. A zero offset uses the target's own projected position instead.
        int targetRoadNodeIndex = target.RRRoadPosition.PrevNodeIndex + numberOfRoadNodesToStayFromTarget;
        if (numberOfRoadNodesToStayFromTarget != 0) {
            Actor actorTargetTarget = target as Actor;
            RoadNode[] nodesToAccountFor;
            if (actorTargetTarget != null) {
                // An actor target is measured on its own road data and anything else on the main
                // road. The index is capped at the last node so the aim point cannot run off the
                // end.
                nodesToAccountFor = actorTargetTarget.RRAIBikeController.roadData.nodes;
            } else {
                nodesToAccountFor = Manager<SceneManager>.Instance.mainRoad.nodes;
            }

            if (targetRoadNodeIndex >= nodesToAccountFor.Length) {
                targetRoadNodeIndex = nodesToAccountFor.Length - 1;
            }

            targetProjectedPosition = nodesToAccountFor[targetRoadNodeIndex].position;
        }

        float distWeAreFromTargetSqr = (targetProjectedPosition - participant.RRRoadPosition.ProjectedPosition).sqrMagnitude;
        // Ahead-or-behind is decided by node index against the offset aim node, not by the squared
        // distance.
        bool isTargetAheadOfUs = targetRoadNodeIndex > participant.RRRoadPosition.PrevNodeIndex;
        // Outside StayNearPlayerMagnetingDistance a fixed catch-up or slow-down speed is used, and
        // inside it the smooth magnet formula takes over with the real distance.
        if (distWeAreFromTargetSqr > aiDataContainer.StayNearPlayerMagnetingDistance * aiDataContainer.StayNearPlayerMagnetingDistance) {
            if (isTargetAheadOfUs == true) {
                // Cars use the AdvancedCars catch-up speed, and bikes choose between the road and
                // rooftop speeds by mission difficulty.
                speedWeAreTryingToAchieve = aiBikeController == null ? aiDataContainer.StayNearPlayerCatchUpSpeedAdvancedCars : IsRooftops == false ? aiDataContainer.StayNearPlayerCatchUpSpeed : aiDataContainer.StayNearPlayerCatchUpSpeedRooftops;
                if (actorTarget != null && actorTarget.RRAIBikeController.bikeScript.IsNitroOn) {
                    speedWeAreTryingToAchieve = Mathf.Min(speedWeAreTryingToAchieve, aiDataContainer.MaxStayNearPlayerCatchupSpeedWhenPlayerUsingNitro);
                }
            } else {
                if (actorTarget != null && actorTarget.RRAIBikeController.bikeScript.IsNitroOn) {
                    speedWeAreTryingToAchieve = aiDataContainer.StayNearPlayerSlowDownSpeedWhenPlayerUsingNitro;
                } else {
                    speedWeAreTryingToAchieve = aiDataContainer.StayNearPlayerSlowDownSpeed;
                }
            }
        } else {
            ModifySpeedToGetNearMagnetingTarget(target, isTargetAheadOfUs, Mathf.Sqrt(distWeAreFromTargetSqr));
        }
    }

    private void GetPlayerSqrDistance(out float sqrDistance) {
        // The initial value is always replaced, because the player's vehicle transform is read
        // without a null check.
        sqrDistance = float.MaxValue;

        Transform playerVehicle = GameMode.Current.Player.actor.VehicleTransform;

        sqrDistance = (playerVehicle.position - transform.position).sqrMagnitude;
    }

    private void AdjustGasPedalfWeAreOverOrCloseToOurDesiredSpeed() {
        // Below the adjustment window nothing changes here, so the pedal stays at
        // MaximumGasPedalAmount.
        if (currentForwardSpeed >= speedWeAreTryingToAchieve - aiDataContainer.AdjustGasPedalWhenThisCloseToDesiredSpeed) {
            if (Mathf.Abs(currentForwardSpeed - speedWeAreTryingToAchieve) < aiDataContainer.MaintainGasPedalAtThisSpeed) {
                gasPedal = aiDataContainer.MinimumGasPedalForMaintainingSpeed;
            } else if (currentForwardSpeed > speedWeAreTryingToAchieve) {
                // Over the target by more than the brake margin, a bike also presses its brake
                // input and the pedal goes negative. For example, 15 over gives -0.5.
                if (currentForwardSpeed > speedWeAreTryingToAchieve + ((participant is Actor) == false ? aiDataContainer.BreakWhenOverTargetSpeedByThisAmountAdvCars : aiDataContainer.BreakWhenOverTargetSpeedByThisAmountBikers)) {
                    if (participant is Actor) {
                        Actor actorParticipant = participant as Actor;
                        actorParticipant.RRAIBikeController.InputWriter.Brake = 1;
                    }
                    gasPedal = (speedWeAreTryingToAchieve - currentForwardSpeed) / 30f;
                } else {
                    // A smaller overshoot gives a small positive pedal. For example, 4 over gives
                    // 0.04.
                    gasPedal = (currentForwardSpeed - speedWeAreTryingToAchieve) / 100f;
                }
            } else {
                // The denominator simplifies to AdjustGasPedalWhenThisCloseToDesiredSpeed, so this
                // is the fraction of the window already covered. For example, with a target of 50,
                // a window of 10 and a speed of 45, the fraction is 0.5.
                float distanceFromDesiredSpeed = (currentForwardSpeed - (speedWeAreTryingToAchieve - aiDataContainer.AdjustGasPedalWhenThisCloseToDesiredSpeed)) / (speedWeAreTryingToAchieve - (speedWeAreTryingToAchieve - aiDataContainer.AdjustGasPedalWhenThisCloseToDesiredSpeed));

                if (distanceFromDesiredSpeed < 0.0f) {
                    distanceFromDesiredSpeed = 0.0f;
                }

                distanceFromDesiredSpeed = aiDataContainer.BaseGasPedal + baseGasPedalModifier - distanceFromDesiredSpeed;

                // This blends from BaseGasPedal + modifier at the bottom of the window down to
                // MinimumGasPedalForMaintainingSpeed at the target. With base 1, modifier 0,
                // minimum 0.2 and a fraction of 0.5, the pedal is 0.5 × 0.8 + 0.2 = 0.6.
                gasPedal = distanceFromDesiredSpeed * (aiDataContainer.BaseGasPedal + baseGasPedalModifier - aiDataContainer.MinimumGasPedalForMaintainingSpeed) + aiDataContainer.MinimumGasPedalForMaintainingSpeed;
            }
        }
    }

    private float GetMissionParticipantDrivingDifficultyModifier() {
        Mission mission = GameMode.Current.CurrentMission;

        // Returns 0 while magneting, for non-participants, with no mission, or for a difficulty
        // missing from the matching switch.
        if (IsFullyMagneting || isMissionParticipant == false) {
            return 0;
        }
        float difficultyModifier = 0;

        if (mission != null) {
            // Takedown missions read the TakeDown tables, and every other mission type reads the
            // general ones.
            if (mission.MissionType == Mission.TypeOfMission.Takedown) {
                switch (mission.AIMissionParticipantsDrivingDifficulty) {
                    case Mission.AIDrivingDifficulty.VeryEasy:
                        difficultyModifier = aiDataContainer.TakeDownSpeedDifficultyModifierVeryEasy;
                        break;
                    case Mission.AIDrivingDifficulty.Easy:
                        difficultyModifier = aiDataContainer.TakeDownSpeedDifficultyModifierEasy;
                        break;
                    case Mission.AIDrivingDifficulty.LessEasy:
                        difficultyModifier = aiDataContainer.TakeDownSpeedDifficultyModifierLessEasy;
                        break;
                    case Mission.AIDrivingDifficulty.Normal:
                        difficultyModifier = aiDataContainer.TakeDownSpeedDifficultyModifierNormal;
                        break;
                    case Mission.AIDrivingDifficulty.SuperNormal:
                        difficultyModifier = aiDataContainer.TakeDownSpeedDifficultyModifierSuperNormal;
                        break;
                    case Mission.AIDrivingDifficulty.Hard:
                        difficultyModifier = aiDataContainer.TakeDownSpeedDifficultyModifierHard;
                        break;
                    case Mission.AIDrivingDifficulty.VeryHard:
                        difficultyModifier = aiDataContainer.TakeDownSpeedDifficultyModifierVeryHard;
                        break;
                    case Mission.AIDrivingDifficulty.RooftopsEasy:
                        difficultyModifier = aiDataContainer.TakeDownRooftopsSpeedDifficultyModifierEasy;
                        break;
                    case Mission.AIDrivingDifficulty.RooftopsNormal:
                        difficultyModifier = aiDataContainer.TakeDownRooftopsSpeedDifficultyModifierNormal;
                        break;
                    case Mission.AIDrivingDifficulty.RooftopsHard:
                        difficultyModifier = aiDataContainer.TakeDownRooftopsSpeedDifficultyModifierHard;
                        break;
                }
            } else {
                switch (mission.AIMissionParticipantsDrivingDifficulty) {
                    case Mission.AIDrivingDifficulty.VeryEasy:
                        difficultyModifier = aiDataContainer.SpeedDifficultyModifierVeryEasy;
                        break;
                    case Mission.AIDrivingDifficulty.Easy:
                        difficultyModifier = aiDataContainer.SpeedDifficultyModifierEasy;
                        break;
                    case Mission.AIDrivingDifficulty.LessEasy:
                        difficultyModifier = aiDataContainer.SpeedDifficultyModifierLessEasy;
                        break;
                    case Mission.AIDrivingDifficulty.Normal:
                        difficultyModifier = aiDataContainer.SpeedDifficultyModifierNormal;
                        break;
                    case Mission.AIDrivingDifficulty.SuperNormal:
                        difficultyModifier = aiDataContainer.SpeedDifficultyModifierSuperNormal;
                        break;
                    case Mission.AIDrivingDifficulty.Hard:
                        difficultyModifier = aiDataContainer.SpeedDifficultyModifierHard;
                        break;
                    case Mission.AIDrivingDifficulty.VeryHard:
                        difficultyModifier = aiDataContainer.SpeedDifficultyModifierVeryHard;
                        break;
                    case Mission.AIDrivingDifficulty.RooftopsEasy:
                        difficultyModifier = aiDataContainer.RooftopsSpeedDifficultyModifierEasy;
                        break;
                    case Mission.AIDrivingDifficulty.RooftopsNormal:
                        difficultyModifier = aiDataContainer.RooftopsSpeedDifficultyModifierNormal;
                        break;
                    case Mission.AIDrivingDifficulty.RooftopsHard:
                        difficultyModifier = aiDataContainer.RooftopsSpeedDifficultyModifierHard;
                        break;
                }
            }
        }

        return difficultyModifier;
    }
}
