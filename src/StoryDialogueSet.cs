/*
 * A serializable group of story segments identified by a generated GUID string, with links to
 * other dialogue sets stored as their ID strings. OnEnable prepares each segment and exposes the
 * sorted segments through a read-only view. OtherDialogueSets turns the stored IDs into set
 * objects on first read by searching the Overseer's story data, then caches the result. Sets order
 * by title.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using SGF;
using UnityEngine;

[Serializable]
public class StoryDialogueSet : IComparable<StoryDialogueSet>
{
    [SerializeField]
    private string setID;
    [SerializeField]
    private string title;
    [SerializeField]
    private List<StorySegment> segments;
    [SerializeField]
    private List<string> otherDialogueSetGuids;

    /// <summary>
    /// Lazy cache for OtherDialogueSets; null means the IDs have not been resolved yet.
    /// </summary>
    [NonSerialized]
    private List<StoryDialogueSet> otherDialogSets;

    public StoryDialogueSet()
    {
        // Every new set gets a random GUID as its ID and a default title that embeds it, so
        // default titles differ.
        setID = Guid.NewGuid().ToString();
        title = "New Dialogue Set -" + setID;
        segments = new List<StorySegment>();
        otherDialogueSetGuids = new List<string>();
        OnEnable();
    }

    public string SetID { get { return setID; } }

    public string Title { get { return title; } }

    public ReadOnlyCollection<StorySegment> Segments { get; protected set; }

    public List<string> OtherDialogueSetGuids { get { return otherDialogueSetGuids; } }

    public List<StoryDialogueSet> OtherDialogueSets
    {
        get
        {
            // The list is built once, so IDs added after the first read are not picked up.
            if (otherDialogSets == null)
            {
                otherDialogSets = new List<StoryDialogueSet>();
                // If no Overseer instance exists, an empty list is cached and returned on later
                // reads.
                if (Manager<Overseer>.Instance != null)
                {
                    // Results follow the stored ID order, and IDs with no matching set are
                    // skipped. For example, IDs a and b where only b exists give a one-item list.
                    for (int i = 0; i < OtherDialogueSetGuids.Count; i++)
                    {
                        ReadOnlyCollection<StoryDialogueSet> sets = Manager<Overseer>.Instance.StoryData.DialogueSets;
                        for (int j = 0; j < sets.Count; j++)
                        {
                            if (sets[j].SetID == OtherDialogueSetGuids[i])
                            {
                                otherDialogSets.Add(sets[j]);
                            }
                        }
                    }
                }
            }
            return otherDialogSets;
        }
    }

    public void AddOtherDialogueSet(string dialogueSetGuid)
    {
        // Duplicates are not checked, and the list is re-sorted after each add.
        otherDialogueSetGuids.Add(dialogueSetGuid);
        otherDialogueSetGuids.Sort();
    }

    public void AddSegment(StorySegment segment)
    {
        // Unlike StoryChapter.AddSegment, this does no duplicate check, so the same segment can be
        // added twice.
        segments.Add(segment);
        segments.Sort();
    }

    public void RemoveSegment(StorySegment segment)
    {
        if (!segments.Remove(segment))
        {
            Debuger.LogWarning("Segment guid " + segment.GUID + " is not in Dialogue Set " + SetID);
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
        // Returns -1 for no segments or when every segment has track -1.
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

        // Wraps the same list, so Segments reflects later adds and removals.
        Segments = segments.AsReadOnly();
    }

    public int CompareTo(StoryDialogueSet other)
    {
        if (other == null)
        {
            return -1;
        }
        // A null other sorts after this set. Otherwise sets order by title, with a null title
        // sorting first.
        return String.Compare(Title, other.Title);
    }
}
