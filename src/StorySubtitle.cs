/*
 * A serializable timed subtitle line with start and end times, text and a speaker ID. The speaker
 * character is resolved through the owning StoryDataContainer.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class StorySubtitle
{
    [SerializeField]
    private int speakerID;
    [SerializeField]
    private float startTime;
    [SerializeField]
    private float endTime;
    [SerializeField]
    private string text;

    [SerializeField]
    private StoryDataContainer container;

    public StorySubtitle(StoryDataContainer container, float startTime, float endTime)
    {
        this.container = container;
        // Starts at -1, which GetCharacter resolves to UnknownCharacter until a real ID is set.
        speakerID = -1;
        this.startTime = startTime;
        this.endTime = endTime;
        text = string.Empty;
    }

    public int SpeakerID { get { return speakerID; } }

    public float StartTime { get { return startTime; } }

    public float EndTime { get { return endTime; } }

    public string Text { get { return text; } }

    /// <summary>
    /// Looked up on every read, so it follows the container's current character table. It requires
    /// container to be non-null.
    /// </summary>
    public StoryCharacter Speaker { get { return container.GetCharacter(speakerID); } }
}
