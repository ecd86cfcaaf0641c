/*
 * Asset holding per-mode settings: one GameModeData for debug play and one for quick races, each
 * exposing its serialized values through read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class GameModeDataContainer : ScriptableObject
{
    /// <summary>
    /// Kinds of result a playthrough summary can list; each mode picks them, in order, through
    /// PlaythroughResultsEntries.
    /// </summary>
    public enum PlaythroughResultType
    {
        LevelReached,
        Takedowns
    }

    [Serializable]
    public class GameModeData
    {
		[SerializeField] string toBeContinuedText;
		[SerializeField] bool useSkillTree;
		[SerializeField] bool startWithRandomWeapons;
		/// <summary>
		/// Built on the first read of PlaythroughResultsEntries and reused afterwards;
		/// Array.AsReadOnly wraps the serialized array rather than copying it.
		/// </summary>
		ReadOnlyCollection<PlaythroughResultType> playthroughResultsEntriesRO;
		[SerializeField] PlaythroughResultType[] playthroughResultsEntries;

        public string ToBeContinuedText => toBeContinuedText;

        public bool UseSkillTree => useSkillTree;

        public bool StartWithRandomWeapons => startWithRandomWeapons;

        public ReadOnlyCollection<PlaythroughResultType> PlaythroughResultsEntries
        {
            get
            {
                if (playthroughResultsEntriesRO == null)
                {
                    playthroughResultsEntriesRO = Array.AsReadOnly(playthroughResultsEntries);
                }
                return playthroughResultsEntriesRO;
            }
        }
    }

    [SerializeField] GameModeData debugData;
    [SerializeField] GameModeData quickRaceData;

    public GameModeData DebugData => debugData;

    public GameModeData QuickRaceData => quickRaceData;
}
