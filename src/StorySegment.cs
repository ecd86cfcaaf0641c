/*
 * A serializable piece of story dialogue holding an audio clip, timed subtitles and a delay, with
 * a track index that places it in a lettered lane. It is attached either to a chapter by index or
 * to a dialogue set by ID. Each constructor fills one of these links and sets the chapter index to
 * -1 for dialogue-set segments. OnEnable sorts the subtitles by start time and exposes them
 * read-only. Segments sort by DisplayName when it is set, otherwise by title.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class StorySegment : IComparable<StorySegment>
{
    [SerializeField]
    public string guid;
    [SerializeField]
    private string title;
    [SerializeField]
    private DialogueSetType type;
    [SerializeField]
    private int chapterIndex;
    [SerializeField]
    private string dialogueSetId;
    [SerializeField]
    private int trackIndex;
    [SerializeField]
    private AudioClip audio;
    [SerializeField]
    private List<StorySubtitle> subtitles;
    [SerializeField]
    private float timeDelay;

    [SerializeField]
    private StoryDataContainer container;

    public StorySegment(StoryDataContainer container, int chapterID)
    {
        this.container = container;
        guid = System.Guid.NewGuid().ToString();
        dialogueSetId = new Guid().ToString();
        chapterIndex = chapterID;
        // -1 means no track yet, which TrackIndexToString shows as a dash.
        trackIndex = -1;
        subtitles = new List<StorySubtitle>();
        timeDelay = 0;
        title = "New Segment";
        OnEnable();
    }

    public StorySegment(StoryDataContainer container, string dialogueSetId)
    {
        this.container = container;
        guid = System.Guid.NewGuid().ToString();
        this.dialogueSetId = dialogueSetId;
        // -1 marks that the segment belongs to no chapter.
        chapterIndex = -1;
        trackIndex = -1;
        subtitles = new List<StorySubtitle>();
        timeDelay = 0;
        title = "New Segment";
        OnEnable();
    }

    public string GUID { get { return guid; } }

    public string Title { get { return title; } }

    public DialogueSetType Type { get { return type; } }

    public int ChapterIndex { get { return chapterIndex; } }

    public string DialogueSetId { get { return dialogueSetId; } }

    public int TrackIndex { get { return trackIndex; } }

    public AudioClip Audio { get { return audio; } }

    public ReadOnlyCollection<StorySubtitle> Subtitles { get; protected set; }

    public float TimeDelay { get { return timeDelay; } }

    //This cannot go into the XML.
    public int NumberOfTimesPlayed { get; set; }

    public static string TrackIndexToString(int trackIndex)
    {
        // Non-negative indexes map to letters counting from 'A', so 0 gives A and 2 gives C. Index
        // 26 and above go past Z into non-letter characters.
        return trackIndex < 0 ? "-" : ((char)('A' + trackIndex)).ToString();
    }

    /// <summary>
    /// This is not serialized to XML!  Last letter always corresponds to TrackIndex.
    /// This is basically just for the GUI purposes.
    /// </summary>
    public string GUIString
    {
        get
        {
            // For example, chapterIndex 3 with track 1 gives "3B", and a dialogue-set segment with
            // no track gives "-1-".
            return chapterIndex + TrackIndexToString(TrackIndex);
        }
    }

    public string DisplayName { get; set; }

    public int CompareTo(StorySegment other)
    {
        if (other == null)
        {
            return -1;
        }
        // Only this segment's DisplayName picks the branch. If it is set but the other's is null,
        // string comparison against null returns a positive value.
        if (DisplayName == null)
        {
            return Title.CompareTo(other.Title);
        }
        else
        {
            return DisplayName.CompareTo(other.DisplayName);
        }
    }

    public void OnEnable()
    {
        // Sorting by StartTime puts subtitles in playback order, so starts of 2.0 and 0.5 become
        // 0.5 and 2.0. List.Sort is unstable, so equal start times may swap.
        subtitles.Sort(delegate (StorySubtitle a, StorySubtitle b) { return a.StartTime.CompareTo(b.StartTime); });
        // Wraps the same list, so Subtitles reflects later edits without another OnEnable.
        Subtitles = subtitles.AsReadOnly();
    }

    public enum DialogueSetType
    {
        MissionBeginning,
        MissionEndingWin,
        MissionEndingFail,
        KillActor,
        KillAdvancedCar,
        KillParticipant,
        DamageAlly,
        PlayerDied,
        DamageBoss,
        SecondToLastTakedownTargetKilled
    }
}
