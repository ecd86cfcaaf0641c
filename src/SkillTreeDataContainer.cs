/*
 * Asset listing skill-tree entries, exposed through a read-only wrapper that is created on first
 * read and reused afterwards.
 */
using System;
using System.Collections.ObjectModel;
using UnityEngine;

public class SkillTreeDataContainer : ScriptableObject
{
    ReadOnlyCollection<SkillTreeBase> skillTreeItemsRO;
    [SerializeField] SkillTreeBase[] skillTreeItems;

    public ReadOnlyCollection<SkillTreeBase> SkillTreeItems
    {
        get
        {
            if (skillTreeItemsRO == null)
            {
                // Wraps the array without copying it.
                skillTreeItemsRO = Array.AsReadOnly(skillTreeItems);
            }
            return skillTreeItemsRO;
        }
    }
}
