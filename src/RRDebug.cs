/*
 * Static debug switches shared across the game, each kept in a private field and exposed through a
 * property. Most getters pass the stored value on only while IsEditorOrDebugBuild is true and
 * report false otherwise, so setting a cheat in a player build has no effect on those switches.
 * NeverDie, InfiniteAmmo, InfiniteNitro, DisableHUDElements and IgnoreGameModeStartingWeapons are
 * not gated and return their stored value everywhere. Setters always store the value regardless of
 * build.
 */
using UnityEngine;


public static class RRDebug
{

    
    private static GameMode.Type defaultGameType;

    /// <summary>
    /// Plain stored value with no build check; it starts as the default of GameMode.Type until
    /// something sets it.
    /// </summary>
    public static GameMode.Type DefaultGameType
    {
        get
        {
            return defaultGameType;
        }
        set
        {
            defaultGameType = value;
        }
    }

    private static bool neverDie = false;
    private static bool infiniteAmmo = false;
    private static bool infiniteNitro = false;
    private static bool infiniteCrit = false;
    private static bool alwaysWinMissions = false;
    private static bool invincibleEnemies = false;
    private static bool disableSpawnPoolInitSetup = false;

    private static bool disableHUDElements = false;

    /// <summary>
    /// Despite the name, the result depends only on Application.isEditor: true in the editor, false
    /// in every built player.
    /// </summary>
    public static bool IsEditorOrDebugBuild
    {
        get
        {
            if (!Application.isEditor)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Starts as true, so AI states show in the editor until turned off; a null value would make
    /// the getter report false.
    /// </summary>
    private static bool? showAIStates = true;

    public static bool ShowAIStates
    {
        get
        {
            if (IsEditorOrDebugBuild && showAIStates != null)
            {
                return (bool)showAIStates;
            }
            return false;
        }
        set
        {
            showAIStates = value;
        }
    }

    /// <summary>
    /// The nullable flags share one rule: the getter returns the stored value only in the editor
    /// and only when it is not null; the setter takes a plain bool, so once set the value can't
    /// become null again.
    /// </summary>
    private static bool? showBikeAIPathing = false;

    public static bool ShowBikeAIPathing
    {
        get
        {
            if (IsEditorOrDebugBuild && showBikeAIPathing != null)
            {
                return (bool)showBikeAIPathing;
            }
            return false;
        }
        set
        {
            showBikeAIPathing = value;
        }
    }

    public static bool DisableSpawnPoolInitSetup
    {
        get
        {
            if (IsEditorOrDebugBuild)
            {
                return disableSpawnPoolInitSetup;
            }
            return false;
        }
        set
        {
            disableSpawnPoolInitSetup = value;
        }
    }

    private static bool? showCarAIPathing = false;

    public static bool ShowCarAIPathing
    {
        get
        {
            if (IsEditorOrDebugBuild && showCarAIPathing != null)
            {
                return (bool)showCarAIPathing;
            }
            return false;
        }
        set
        {
            showCarAIPathing = value;
        }
    }

    /// <summary>
    /// No editor check here, so this switch also applies in built players.
    /// </summary>
    public static bool DisableHUDElements
    {
        get
        {
            return disableHUDElements;
        }
        set
        {
            disableHUDElements = value;
        }
    }

    /// <summary>
    /// Starts as null, so HideMissionGizmos reads false until a value is assigned.
    /// </summary>
    private static bool? hideMissionGizmos = null;

    public static bool HideMissionGizmos
    {
        get
        {
            if (IsEditorOrDebugBuild && hideMissionGizmos != null)
            {
                return (bool)hideMissionGizmos;
            }
            return false;
        }
        set
        {
            hideMissionGizmos = value;
        }
    }




    public static bool AlwaysWinMissions
    {
        get
        {
            return IsEditorOrDebugBuild &&  alwaysWinMissions;
        }
        set
        {
            alwaysWinMissions = value;
        }
    }

    public static bool InvincibleEnemies
    {
        get
        {
            if (IsEditorOrDebugBuild)
            {
                return invincibleEnemies;
            }
            return false;
        }
        set
        {
            invincibleEnemies = value;
        }
    }

    private static bool  disableDebugHUD = false;

    public static bool DisableDebugHUD
    {
        get
        {
            return IsEditorOrDebugBuild && disableDebugHUD;
        }
        set
        {
            disableDebugHUD = value;
        }
    }

    private static bool ignoreGameModeStartingWeapons = false;

    public static bool IgnoreGameModeStartingWeapons
    {
        get
        {
            return ignoreGameModeStartingWeapons;
        }
        set
        {
            ignoreGameModeStartingWeapons = value;
        }
    }









    public static bool InfiniteCrit
    {
        get {return IsEditorOrDebugBuild &&  infiniteCrit; }
        set {infiniteCrit = value; } 
    }

    /// <summary>
    /// NeverDie, InfiniteAmmo and InfiniteNitro return their stored value in every build, unlike
    /// InfiniteCrit above.
    /// </summary>
    public static bool NeverDie
    {
        get { return neverDie; }
        set { neverDie = value; }
    }

    public static bool InfiniteAmmo
    {
        get
        {
            return infiniteAmmo;
        }

        set
        {
            infiniteAmmo = value;
        }
    }

    public static bool InfiniteNitro
    {
        get
        {
            return infiniteNitro;
        }

        set
        {
            infiniteNitro = value;
        }
    }

    private static bool disableMusic = false;
    public static bool DisableMusic
    {
        get
        {
            return IsEditorOrDebugBuild && disableMusic;
        }
        set
        {
            disableMusic = value;
        }
    }


    private static bool unlockAllRiders = false;

    public static bool UnlockAllRiders
    {
        get
        {
            return IsEditorOrDebugBuild && unlockAllRiders;
        }
        set
        {
            unlockAllRiders = value;
        }
    }

    private static bool forceShowUnlocks = false;

    public static bool ForceShowUnlocks
    {
        get
        {
            return IsEditorOrDebugBuild && forceShowUnlocks;
        }
        set
        {
            forceShowUnlocks = value;
        }
    }



}
