/*
 * A serializable story speaker with an ID, a display name and a HUD portrait animator override.
 * UnknownCharacter, with ID -1, is the shared fallback that StoryDataContainer.GetCharacter
 * returns for IDs it cannot match.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class StoryCharacter
{
    [SerializeField][HideInInspector]
    private int id;
    [SerializeField]
    private string name;
    [SerializeField]
    private AnimatorOverrideController hudPortraitAnimatorController;

    public static readonly StoryCharacter UnknownCharacter = new StoryCharacter(-1, "** UNKNOWN **");

    public StoryCharacter(int id, string name = null)
    {
        this.id = id;
        this.name = name;
        // A null or empty name is replaced with one built from the ID. For example, ID 4 gives
        // "New Character 4".
        if(string.IsNullOrEmpty(name))
        {
            this.name = "New Character " + ID;
        }
    }

    public int ID { get { return id; } }

    public string Name { get { return name; } }

	public AnimatorOverrideController HudPortraitAnimatorController { get { return hudPortraitAnimatorController; } }
}
