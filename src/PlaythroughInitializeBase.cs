/*
 * Tracks four staged lifecycle flags for a game mode: initialized for playthrough, initialized for
 * scene, initialized for gameplay, and actuated for gameplay. Each public method returns true at
 * once if its flag already matches, and otherwise calls a virtual Attempt hook between begin and
 * end log lines and stores the result in the flag. Moving toward gameplay pulls in the earlier
 * stage implicitly: actuation initializes gameplay first, and gameplay initialization initializes
 * the scene first. Teardowns cascade the other way, so scene teardown tears down gameplay and
 * gameplay teardown deactuates. The playthrough flag is not linked to the other three here.
 * Subclasses override the hooks, and each default hook reports success.
 */
using BradaNo.Tools;
using SGF;
using UnityEngine;
using Debug = SGF.Debuger;

public class PlaythroughInitializeBase
{
    public bool IsGameModeInitializedForPlaythrough { get; private set; }

    public bool InitializeForPlaythrough_GameMode()
    {
        // A repeat call returns true without running the hook again, so calling this more than
        // once does no harm.
        if (IsGameModeInitializedForPlaythrough)
        {
            return true;
        }

        LogEvent("Initialize for Playthrough", true);
        // The flag takes the hook's result directly, so a failed attempt leaves it false and a
        // later call tries again.
        IsGameModeInitializedForPlaythrough = AttemptToInitializeForPlaythrough_GameMode();
        LogEvent("Initialize for Playthrough", false);

        return IsGameModeInitializedForPlaythrough;
    }

    protected virtual bool AttemptToInitializeForPlaythrough_GameMode()
    {
        return true;
    }

    public bool TeardownForPlaythrough_GameMode()
    {
        if (!IsGameModeInitializedForPlaythrough)
        {
            return true;
        }

        LogEvent("Teardown for Playthrough", true);
        // The hook returns true on success, so the flag is its negation: success clears the flag,
        // and failure leaves it set so the method returns false.
        IsGameModeInitializedForPlaythrough = !AttemptToTeardownForPlaythrough_GameMode();
        LogEvent("Teardown for Playthrough", false);

        return !IsGameModeInitializedForPlaythrough;
    }

    protected virtual bool AttemptToTeardownForPlaythrough_GameMode()
    {
        return true;
    }

    public bool IsGameModeInitializedForScene { get; private set; }

    public bool InitializeForScene_GameMode()
    {
        if (IsGameModeInitializedForScene)
        {
            return true;
        }

        LogEvent("Initialize for scene", true);
        IsGameModeInitializedForScene = AttemptToInitializeForScene_GameMode();
        LogEvent("Initialize for scene", false);

        return IsGameModeInitializedForScene;
    }

    protected virtual bool AttemptToInitializeForScene_GameMode()
    {
        return true;
    }

    public bool TeardownForScene_GameMode()
    {
        if (!IsGameModeInitializedForScene)
        {
            return true;
        }

        // The gameplay stage must come down before the scene stage. If that implicit teardown
        // fails, the scene hook is skipped and the scene flag stays set.
        if (IsGameModeInitializedForGameplay)
        {
            Debug.LogWarning(("Attempting to Teardown {0} for Scene but it is still initialized for Gameplay." +
                             "Attempting to Teardown {0} for gameplay").FormatWith(GetType()));
            if (!TeardownForGameplay_GameMode())
            {
                return false;
            }
        }

        LogEvent("Teardown for Scene", true);
        IsGameModeInitializedForScene = !AttemptToTeardownForScene_GameMode();
        LogEvent("Teardown for scene", false);

        return !IsGameModeInitializedForScene;
    }

    protected virtual bool AttemptToTeardownForScene_GameMode()
    {
        return true;
    }

    public bool IsGameModeInitializedForGameplay { get; private set; }

    public bool InitializeForGameplay_GameMode()
    {
        if (IsGameModeInitializedForGameplay)
        {
            return true;
        }

        // If the implicit scene initialization fails, the method returns false before the gameplay
        // hook runs, so the gameplay flag stays false.
        if (!IsGameModeInitializedForScene)
        {
            Debug.LogWarning(("Attmpting to initialize {0} for gameplay but it isn't initialized for scene. " +
                             "Attempting to Initialize {0} for scene").FormatWith(GetType()));
            if(!InitializeForScene_GameMode())
            {
                return false;
            }
        }

        LogEvent("Initialize for Gamplay", true);
        IsGameModeInitializedForGameplay = AttemptToInitializeForGameplay_GameMode();
        LogEvent("Initialize for Gameplay", false);

        return IsGameModeInitializedForGameplay;
    }

    protected virtual bool AttemptToInitializeForGameplay_GameMode()
    {
        return true;
    }

    public bool TeardownForGameplay_GameMode()
    {
        if (!IsGameModeInitializedForGameplay)
        {
            return true;
        }

        // Deactuation runs first, so tearing down gameplay never leaves the actuated flag set
        // while the gameplay flag is cleared.
        if (IsGameModeActuatedForGameplay)
        {
            Debug.LogWarning(("Attempting to Teardown {0} for Gameplay but it is still actuated for gameplay. " +
                             "Attempting to Deactuate {0} for Gameplay").FormatWith(GetType()));

            if (!DeactuateForGameplay_GameMode())
            {
                return false;
            }
        }

        LogEvent("Teardown for Gameplay", true);
        IsGameModeInitializedForGameplay = !AttemptToTeardownForGameplay_GameMode();
        LogEvent("Teardown for Gameplay", false);

        return !IsGameModeInitializedForGameplay;
    }

    protected virtual bool AttemptToTeardownForGameplay_GameMode()
    {
        return true;
    }

    public bool IsGameModeActuatedForGameplay { get; private set; }

    public bool ActuateForGameplay_GameMode()
    {
        if (IsGameModeActuatedForGameplay)
        {
            return true;
        }

        // On a fresh instance, one call here runs scene initialization, then gameplay
        // initialization, then actuation, and logs a warning for each implicit step.
        if (!IsGameModeInitializedForGameplay)
        {
            Debug.LogWarning("Attempting to Actuate {0} for gameplay but it isn't initialized for gameplay. ".FormatWith(GetType()) +
                              "Attempting to initialize for gameplay");

            if (!InitializeForGameplay_GameMode())
            {
                return false;
            }
        }

        LogEvent("Actuate for Gameplay", true);
        IsGameModeActuatedForGameplay = AttemptToActuateForGameplay_GameMode();
        LogEvent("Actuate for Gameplay", false);

        return IsGameModeActuatedForGameplay;
    }

    protected virtual bool AttemptToActuateForGameplay_GameMode()
    {
        return true;
    }

    public bool DeactuateForGameplay_GameMode()
    {
        if (!IsGameModeActuatedForGameplay)
        {
            return true;
        }

        LogEvent("Deactuate for Gameplay", true);
        IsGameModeActuatedForGameplay = !AttemptToDeactuateForGameplay_GameMode();
        LogEvent("Deactuate for Gameplay", false);

        return !IsGameModeActuatedForGameplay;
    }

    protected virtual bool AttemptToDeactuateForGameplay_GameMode()
    {
        return true;
    }
    
    /// <summary>
    /// The output reads "init- &lt;type&gt; &lt;event&gt; Begin" or "End". The end line is written
    /// whether the hook succeeded or failed, so it does not signal success.
    /// </summary>
    protected void LogEvent(string eventName, bool isBegin)
    {
        Debug.Log("init- {0} {1} {2}".FormatWith(GetType(), eventName, isBegin ? "Begin" : "End" ));
    }
}
