/*
 * A serializable story chapter holding an ID, a title, play rules and a list of segments kept
 * sorted by StorySegment's ordering. Segments is a read-only view over the private list, created
 * in OnEnable. Both new and deserialized chapters therefore need OnEnable to run before Segments
 * is read. Chapters order by ascending ChapterID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using SGF;
using UnityEngine;

[Serializable]
public class StoryChapter : IComparable<StoryChapter>
{
    [SerializeField]
    private int chapterID;
    [SerializeField]
    private string title;
    [SerializeField]
    private PlayPriorityType playPriority;
    [SerializeField]
    private PlayCountType playCount;
    [SerializeField]
    private List<StorySegment> segments;

    public StoryChapter(int id)
    {
        chapterID = id;
        title = "New Chapter";
        playCount = PlayCountType.Once;
        playPriority = PlayPriorityType.PickFirst;
        segments = new List<StorySegment>();
        // Creates the Segments view for new chapters. Loaded chapters get it when
        // StoryDataContainer.OnEnable calls this method.
        OnEnable();
    }

    public int ChapterID { get { return chapterID; } }

    public string Title { get { return title; } }

    public PlayPriorityType PlayPriority { get { return playPriority; } }

    public PlayCountType PlayCount { get { return playCount; } }

    public ReadOnlyCollection<StorySegment> Segments { get; protected set; }

    public void AddSegment(StorySegment segment)
    {
        // StorySegment does not override Equals, so this check compares references. Two separate
        // segments with the same GUID both get added.
        if (segments.Contains(segment))
        {
            Debuger.LogWarning(string.Format("Chapter {0} already contains segment guid {1}.",
                                             chapterID.ToString(),
                                             segment.GUID));
            return;
        }

        // Re-sorting after every add keeps the list in display-name or title order.
        segments.Add(segment);
        segments.Sort();
    }

    public void RemoveSegment(StorySegment segment)
    {
        // Removing leaves the remaining segments in order, so no re-sort is needed.
        if (!segments.Remove(segment))
        {
            Debuger.LogWarning("Segment id " + segment.GUID + " is not in Chapter " + chapterID);
            return;
        }
    }

    public void SortSegments()
    {
        segments.Sort();
    }

    public void ClearSegments()
    {
        segments.Clear();
    }

    /// <summary>
    /// Maximum track index for all segments.
    /// </summary>
    /// <returns></returns>
    public int GetMaxTrackIndex()
    {
        // Starting at -1 means an empty chapter, or one whose segments all have track -1, returns
        // -1. For example, tracks 0, 2 and -1 give 2.
        int maxIndex = -1;
        for (int i = 0; i < segments.Count; i++)
        {
            maxIndex = Mathf.Max(segments[i].TrackIndex, maxIndex);
        }
        return maxIndex;
    }

    public void OnEnable()
    {
        for (int i = 0; i < segments.Count; i++)
        {
            segments[i].OnEnable();
        }

        segments.Sort();

        // AsReadOnly wraps the list without copying it, so later adds and removals show through
        // Segments without another OnEnable.
        Segments = segments.AsReadOnly();
    }

    public int CompareTo(StoryChapter other)
    {
        // A null other counts as greater, so non-null chapters sort before it.
        if (other == null)
        {
            return -1;
        }

        if (other.ChapterID == ChapterID)
        {
            return 0;
        }

        // For example, chapter 3 compared with chapter 5 returns -1, so lower IDs sort first.
        if (other.ChapterID > ChapterID)
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }

    public enum PlayCountType
    {
        Once,
        Many
    }

    public enum PlayPriorityType
    {
        PickFirst,
        PickRandomly
    }
}
