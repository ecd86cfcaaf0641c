/*
 * Runs every mission of every gameplay scene in turn and records framerate samples while each one
 * plays. Playthrough setup gives the debug player float.MaxValue max health and loads the first
 * gameplay scene. Scene initialization, which acts only in the target scene, picks the mission at
 * currentMissionIndex and enters gameplay three frames later. Entering gameplay starts per-frame
 * sampling and a 360-second fail-safe that forces a win. On a win or a failure the samples are
 * reduced to one historical record and a sorted summary of all records is logged. StartNextMission
 * then advances the mission index, moving to the next scene, and back to the first, when the
 * missions run out. The two indices and the historical list live on this object and carry over
 * from mission to mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DG.Tweening;

using UnityEngine;

using BradaNo.Tools;

using SGF;

public class RRGameMode_PerformanceTesting : GameMode
{
    private Level currentLevel;
    protected RRPlayer player;

    public override bool IsNextLevelPreloaded
    {
        get
        {
            return false;
        }
    }

    public override Status PlaythroughStatus
    {
        get
        {
            return Status.InProgress;
        }
    }

    public override bool IsFirstMissionOfPlaythrough
    {
        get
        {
            return true;
        }
    }

    public override RRPlayer Player
    {
        get
        {
            return player;
        }
    }

    private GameModeDataContainer.GameModeData gameData;

    public override Type GameType
    {
        get
        {
            return Type.PerformanceTesting;
        }
    }

    public override GameModeDataContainer.GameModeData GameData
    {
        get
        {
            return gameData;
        }
    }

    public override int NumberOfLevels
    {
        get
        {
            return 1;
        }
    }

    /// <summary>
    /// Set to the first gameplay scene at playthrough setup and moved on by StartNextMission.
    /// </summary>
    RRScene _targetScene;

    public override RRScene TargetScene
    {
        get
        {
            return _targetScene;
        }
    }

    /// <summary>
    /// Index into the AllMissions array; StartNextMission wraps it back to 0.
    /// </summary>
    private int currentMissionIndex = 0;
    /// <summary>
    /// Index into SceneExtensions.GameplayScenes, also wrapped back to 0.
    /// </summary>
    private int currentSceneIndex = 0;

    /// <summary>
    /// Handle of the running EndMissionAtTime coroutine, kept so it can be stopped.
    /// </summary>
    private Coroutine missionEndFailSafe;
    /// <summary>
    /// Seconds, passed to WaitForSeconds.
    /// </summary>
    private float failSafeMissionEndTime = 360;

    /// <summary>
    /// Unlike the debug mode there is no scene check: the mode pauses into GUI mode and then
    /// immediately enters gameplay.
    /// </summary>
    private void EnterMissionSelection()
    {
        Manager<Overseer>.Instance.SwitchFromGameplayModeToGuiMode();
        Manager<Overseer>.Instance.SetPauseState(true);

        EnterGameplayFromMissionSelect();
    }

    private void EnterGameplayFromMissionSelect()
    {
        // CurrentMission is null after StartNextMission moves to a new scene; the mission is then
        // picked here from currentMissionIndex, which is 0 at that point.
        if (CurrentMission == null)
        {
            var allMissions = Manager<SceneManager>.Instance.MissionGroups.AllMissions.ToArray();
            CurrentMission = allMissions[currentMissionIndex];
        }

        GUIManager.GUICamera.StopBlurringGameView();
        // Forces normal time speed before gameplay resumes.
        Time.timeScale = 1;
        Manager<Overseer>.Instance.SetPauseState(false);
        Manager<Overseer>.Instance.SwitchFromGUIModeToGameplayMode();
        Manager<Overseer>.Instance.ActuateForGameplay();

        StartRecordingFramerate();

        // Any earlier fail-safe is stopped first, so only one timer is pending; a mission entered
        // now is forced to a win 360 seconds later.
        if (missionEndFailSafe != null)
            MonoBehaviourProxy.Instance.StopCoroutine(missionEndFailSafe);
        missionEndFailSafe = MonoBehaviourProxy.Instance.StartCoroutine(EndMissionAtTime(failSafeMissionEndTime));
    }

    public override void RestartMission()
    {
        throw new NotImplementedException();
    }

    protected override bool AttemptToInitializeForPlaythrough_GameMode()
    {
        if (base.AttemptToInitializeForPlaythrough_GameMode() == false)
            return false;

        gameData = Manager<Overseer>.Instance.GameModeData.DebugData;

        var playerActorPrefab = Manager<Overseer>.Instance.GeneralData.PlayerActorPrefab;
        // Raised before CreateDebugPlayer so that the player built from this prefab starts with
        // float.MaxValue max health.
        playerActorPrefab.actorStats.startOfRunMaxHealth = float.MaxValue;
        CreateDebugPlayer(playerActorPrefab, ref player);

        // A run always starts in the first gameplay scene, which matches the initial
        // currentSceneIndex of 0.
        _targetScene = SceneExtensions.GameplayScenes[0];

        currentLevel = new Level(TargetScene, Mission.Group.NULL);
        CurrentLevelIndex = 0;

        Manager<Overseer>.Instance.SwitchFromGameplayModeToGuiMode();
        // Loads the target scene, with EnterMissionSelection as the callback once it has loaded.
        Manager<Overseer>.Instance.GoToSceneSync(TargetScene, onSceneLoaded: EnterMissionSelection);

        return true;
    }

    protected override bool AttemptToTeardownForPlaythrough_GameMode()
    {
        if (base.AttemptToTeardownForPlaythrough_GameMode() == false)
            return false;

        player.TeardownPlayer();
        player = null;

        return true;
    }

    protected override bool AttemptToInitializeForScene_GameMode()
    {
        // In any other scene nothing is set up, and initialization still reports success.
        if (SceneExtensions.IsCurrent(TargetScene))
        {
            base.AttemptToInitializeForScene_GameMode();

            var allMissions = Manager<SceneManager>.Instance.MissionGroups.AllMissions.ToArray();
            // The index is kept inside the array by the wrap in StartNextMission.
            CurrentMission = allMissions[currentMissionIndex];

            if (CurrentMission == null)
            {
                Debuger.LogError("Unable to find a mission to play in this scene.");
                return false;
            }

            MonoBehaviourProxy.ExecuteActionAfterFrames(3, EnterMissionSelection);
        }

        return true;
    }

    #region Debug Finishing Controls

    public override void PlayerDied(RRPlayer player)
    {
        base.PlayerDied(player);

        if (this.player.health.isAlive == false)
        {
            this.player.Resurrect();
            RestartMission();
        }
    }

    protected override void MissionFailed()
    {
        StopRecordingFramerate();
        base.MissionFailed();

        StartNextMission();
    }

    /// <summary>
    /// Gameplay is deactuated and torn down, then the scene is torn down, before the mode switches
    /// to GUI and advances.
    /// </summary>
    private void StartNextMission()
    {
        Manager<Overseer>.Instance.DeactuateForGameplay();
        Manager<Overseer>.Instance.TeardownForGameplay();
        Manager<Overseer>.Instance.TeardownForScene();
        Manager<Overseer>.Instance.SwitchFromGameplayModeToGuiMode();

        currentMissionIndex++;

        var allMissions = Manager<SceneManager>.Instance.MissionGroups.AllMissions.ToArray();

        // With 4 missions, the index goes from 3 to 4, which equals the length; it resets to 0 and
        // the scene index advances. The scene index wraps to 0 the same way after the last
        // gameplay scene.
        if (allMissions.Length == currentMissionIndex)
        {
            currentMissionIndex = 0;
            currentSceneIndex++;

            if (SceneExtensions.GameplayScenes.Count == currentSceneIndex)
                currentSceneIndex = 0;

            // Cleared so that EnterGameplayFromMissionSelect picks the first mission of the new
            // scene after the load.
            CurrentMission = null;

            _targetScene = SceneExtensions.GameplayScenes[currentSceneIndex];
            Manager<Overseer>.Instance.GoToSceneSync(_targetScene, LoadingScreen.HintType.Random, true, new Action(EnterGameplayFromMissionSelect));
        }
        else
        {
            CurrentMission = allMissions[currentMissionIndex];

            bool isCurrentScene = SceneExtensions.IsCurrent(_targetScene);
            bool hasMissionBeenLoadedInScene = Manager<Overseer>.Instance.HasAMissionBeenLoadedInThisScene;

            // The scene is reloaded when it is not the target scene or already had a mission
            // loaded. Otherwise this method loads nothing.
            if (isCurrentScene == false || hasMissionBeenLoadedInScene == true)
            {
                Manager<Overseer>.Instance.GoToSceneSync(_targetScene, LoadingScreen.HintType.Random, true, new Action(EnterGameplayFromMissionSelect));
            }
        }
    }

    /// <summary>
    /// Waits the given seconds, logs the forced end and forces a win, which then runs through
    /// MissionWon.
    /// </summary>
    private IEnumerator EndMissionAtTime(float time)
    {
        yield return new WaitForSeconds(time);

        // The mission's own MissionTime is logged next to the fail-safe time for comparison.
        Debug.Log("FORCING MISSION END AT TIME: " + time + " Mission Time: " + CurrentMission.MissionTime);

        CurrentMission.DEBUG_ForceMissionWin();
    }

    protected override void MissionWon()
    {
        StopRecordingFramerate();
        base.MissionWon();

        StartNextMission();
    }

    #endregion

    public override void PlayerQuit()
    {
    }

    public override void AddPlayer(RRPlayer player)
    {
        throw new NotImplementedException("AddPlayer not implemented in debug game modes");
    }

    public override void RemovePlayer(RRPlayer player)
    {
        throw new NotImplementedException("RemovePlayer not implemented in debug game modes");
    }

    public override void AppendLevelInfo(StringBuilder stringBuilder)
    {
        stringBuilder.AppendLine("Game Mode: Performance Testing");
        stringBuilder.AppendLine("Scene: " + TargetScene.GetName());
        stringBuilder.AppendLine("Mission: " + CurrentMission.Name);
    }

    /// <summary>
    /// One sample, taken at the end of a frame while a mission is past its first 5 seconds.
    /// </summary>
    private struct FramerateData
    {
        public float framerate;
        public float missionTime;
        public int numberOfActiveActors;
        public int numberOfActiveAdvancedCars;
    }

    /// <summary>
    /// Summary of one mission's samples, added to the historical list when recording stops.
    /// </summary>
    private struct HistoricalFramerateData
    {
        public string sceneName;
        public string missionName;
        public string cameraName;
        public int missionId;
        public float averageFrameRate;
        public float numberOfFrameDrops;
        public FramerateData lowestFrameRate;
        public int maxNumberOfActiveActors;
        public int maxNumberOfActiveAdvancedCars;
        public DateTime RecordedDateTime;
    }

    /// <summary>
    /// Replaced with a new list at each StartRecordingFramerate. The historical list is never
    /// cleared, so it gathers every mission of the run.
    /// </summary>
    private List<FramerateData> framerateDataList;
    private List<HistoricalFramerateData> framerateDataHistoricalList = new List<HistoricalFramerateData>();

    private Coroutine frameRecordingCoroutine;

    private void StartRecordingFramerate()
    {
        framerateDataList = new List<FramerateData>();
        frameRecordingCoroutine = MonoBehaviourProxy.Instance.StartCoroutine(this.FramerateRecordingCoroutine());
    }

    private void StopRecordingFramerate()
    {
        // Both coroutines are stopped before the summary, so no samples are added while it is
        // computed.
        MonoBehaviourProxy.Instance.StopCoroutine(missionEndFailSafe);
        MonoBehaviourProxy.Instance.StopCoroutine(frameRecordingCoroutine);

        // Average, Min and First throw on an empty list, so a mission that ended before any
        // sample was taken records nothing.
        if (framerateDataList.Count == 0)
            return;

        float averageFramerate = framerateDataList.Average(d => d.framerate);
        // A drop is a sample more than 10 below the mission average: with an average of 58, a
        // sample of 47 counts and a sample of 48 does not.
        int numberOfFramerateDrops = framerateDataList.Count(d => ((averageFramerate - d.framerate) > 10));
        float minFramerate = framerateDataList.Min(f => f.framerate);
        // Takes the earliest sample at the minimum; exact float equality matches because
        // minFramerate is one of the listed values.
        FramerateData minFrameRateData = framerateDataList.First(d => d.framerate == minFramerate);
        // The camera name comes from the player of the current game mode.
        string camName = GameMode.Current.Player.rrCamera.Camera.name;
        var maxNumberOfActiveActors = framerateDataList.Max(f => f.numberOfActiveActors);
        var maxNumberOfActiveAdvancedCars = framerateDataList.Max(f => f.numberOfActiveAdvancedCars);

        var data = new HistoricalFramerateData
        {
            averageFrameRate = averageFramerate,
            numberOfFrameDrops = numberOfFramerateDrops,
            lowestFrameRate = minFrameRateData,
            sceneName = _targetScene.GetName(),
            missionName = CurrentMission.Name,
            missionId = CurrentMission.ID,
            cameraName = camName,
            maxNumberOfActiveActors = maxNumberOfActiveActors,
            maxNumberOfActiveAdvancedCars = maxNumberOfActiveAdvancedCars,
            RecordedDateTime = System.DateTime.Now,
        };

        framerateDataHistoricalList.Add(data);

        Debuger.Log(string.Format("Scene: {0}", _targetScene.GetName()));
        Debuger.Log(string.Format("Mission: {0}, {1}", CurrentMission.Name, CurrentMission.ID));
        Debuger.Log(string.Format("Camera: {0}", camName));
        Debuger.Log(string.Format("Average Framerate: {0}", averageFramerate));
        Debuger.Log(string.Format("Number of Frame Rate Drops: {0}", numberOfFramerateDrops));
        Debuger.Log(string.Format("Lowest Frame Rate: {0}, Mission Time: {1}, Number of Actors: {2}, Number of Advanced Cars: {3}",
            minFrameRateData.framerate,
            minFrameRateData.missionTime,
            minFrameRateData.numberOfActiveActors,
            minFrameRateData.numberOfActiveAdvancedCars));

        PrintFramerateSummary();
    }

    private void PrintFramerateSummary()
    {
        // Sorts the historical list in place, lowest average first, so the slowest missions head
        // the summary.
        framerateDataHistoricalList.Sort((f1, f2) => f1.averageFrameRate.CompareTo(f2.averageFrameRate));

        Debuger.Log(string.Format("PERFORMANCE SUMMARY ==============================================="));
        foreach (var data in framerateDataHistoricalList)
        {
            Debuger.Log(string.Format("Framerate: {0}, Scene: {1}, Mission Name: {2}, Mission ID: {3}, Camera: {4}, # of Actors: {5}, # of Adv. Cars: {6}, Date Time: {7}",
                data.averageFrameRate,
                data.sceneName,
                data.missionName,
                data.missionId,
                data.cameraName,
                data.maxNumberOfActiveActors,
                data.maxNumberOfActiveAdvancedCars,
                data.RecordedDateTime));
        }
    }

    private IEnumerator FramerateRecordingCoroutine()
    {
        while (true)
        {
            // Samples are skipped while there is no mission and during the first 5 seconds of
            // mission time, so a MissionTime of 4.9 adds nothing.
            if (CurrentMission != null && CurrentMission.MissionTime > 5)
            {
                var framerateData = new FramerateData
                {
                    framerate = PerformanceTracker.AverageFramerate,
                    missionTime = CurrentMission.MissionTime,
                    numberOfActiveActors = Player.rrHUD.DebugNumActorsAlive,
                    numberOfActiveAdvancedCars = Player.rrHUD.DebugNumAdvCarsAlive,
                };

                this.framerateDataList.Add(framerateData);
            }

            // At most one sample per frame; the loop runs until StopRecordingFramerate stops it.
            yield return new WaitForEndOfFrame();
        }
    }
}
