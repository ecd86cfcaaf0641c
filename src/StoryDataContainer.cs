/*
 * A ScriptableObject holding all story data: characters, chapters and dialogue sets, plus chances
 * to skip some dialogue kinds. OnEnable prepares it for use. It replaces missing lists with empty
 * ones, wraps each list in a read-only view and builds an ID lookup for characters. It then calls
 * OnEnable on every chapter and dialogue set so their segment views exist. Character lookups go
 * through the dictionary, while chapters and sets are found by linear search.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using UnityEngine;

public class StoryDataContainer : ScriptableObject
{
    [SerializeField]
    private List<StoryCharacter> characters;
    /// <summary>
    /// This dictionary is not serialized and is rebuilt in OnEnable, so GetCharacter needs OnEnable
    /// to have run.
    /// </summary>
    private Dictionary<int, StoryCharacter> characterDict;

    [SerializeField]
    private List<StoryChapter> chapters;

    [SerializeField] private List<StoryDialogueSet> dialogueSets;

    public float ChanceToSkipMissionBeginningDialogue;
    public float ChanceToSkipMissionEndingDialogue;
    public float ChanceToSkipKillActorOrCarDialgoue;
    public float ChanceToSkipDamageBossDialgoue;

    public StoryDataContainer()
    {
    }

    private void OnEnable()
    {
        if (characters == null)
        {
            characters = new List<StoryCharacter>();
        }

        // Read-only wrapper over the same list, so edits to characters show through.
        Characters = new ReadOnlyCollection<StoryCharacter>(characters);
        characterDict = new Dictionary<int, StoryCharacter>();
        for(int i = 0; i < characters.Count; i++)
        {
            // The indexer overwrites instead of throwing, so with duplicate IDs the later
            // character wins. For example, two characters with ID 2 leave the second in the
            // lookup.
            characterDict[characters[i].ID] = characters[i];
        }

        if (chapters == null)
        {
            chapters = new List<StoryChapter>();
        }

        Chapters = new ReadOnlyCollection<StoryChapter>(chapters);
        for (int i = 0; i < Chapters.Count; i++)
        {
            Chapters[i].OnEnable();
        }

        if (dialogueSets == null)
        {
            dialogueSets = new List<StoryDialogueSet>();
        }

        DialogueSets = new ReadOnlyCollection<StoryDialogueSet>(dialogueSets);
        for (int i = 0; i < DialogueSets.Count; i++)
        {
            DialogueSets[i].OnEnable();
        }
    }

    public ReadOnlyCollection<StoryCharacter> Characters { get; private set; }

    public StoryCharacter GetCharacter(int characterID)
    {
        StoryCharacter character;
        // Unmatched IDs, including the -1 a new subtitle starts with, return the shared
        // UnknownCharacter instead of null.
        if(!characterDict.TryGetValue(characterID, out character))
        {
            character = StoryCharacter.UnknownCharacter;
        }
        return character;
    }

    public ReadOnlyCollection<StoryChapter> Chapters { get; private set; }

    public StoryChapter GetChapter(int chapterID)
    {
        // Find returns the first match, so with duplicate IDs the earliest chapter wins. A missing
        // ID logs a warning and returns null, so callers must check the result.
        StoryChapter returnChapter = chapters.Find(c => c.ChapterID == chapterID);
        if (returnChapter != null)
        {
            return returnChapter;
        }
        else
        {
			Debug.LogWarning(chapterID + " is not a valid chapter ID! Returning null!");
            return null;
        }
    }

    public ReadOnlyCollection<StoryDialogueSet> DialogueSets { get; private set; }

    public StoryDialogueSet GetDialogueSet(string setID)
    {
        // Same first-match, warn-and-return-null behavior as GetChapter, keyed by the string set
        // ID.
        StoryDialogueSet returnSet = dialogueSets.Find(c => c.SetID == setID);
        if (returnSet != null)
        {
            return returnSet;
        }
        else
        {
            Debug.LogWarning(setID + " is not a valid chapter ID! Returning null!");
            return null;
        }
    }
}
