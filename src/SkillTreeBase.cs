/*
 * Base component for skill-tree entries: it holds the name, icon, prerequisites, price and a
 * description template filled with amountToAlterStatBy. Buying a skill clones its game object
 * under the player's actor; rank, cost and application are virtual.
 */
using System.Threading;
using System.Collections.Generic;
using UnityEngine;

// Useful info on Percentages: http://msdn.microsoft.com/en-us/library/dwhawy9k.aspx#PFormatString
public class SkillTreeBase : MonoBehaviour
{
    enum DescriptionFormat { None, Percentage, WholeNumber }

	[SerializeField] [Tooltip("The name of the skill")] string skillName;
	[SerializeField] [Tooltip("The description of the skill for the upgrade tree")] string description;
	[SerializeField] [Tooltip("The format of the description for displaying numerical (or other) values")] DescriptionFormat format;
	[Tooltip("The amount to alter the stat by, if this applies")] public float amountToAlterStatBy;
    [SerializeField] SpriteReference sprite;
    [Tooltip("List of required skills in order to unlock this skill")] public List<SkillTreeBase> PreRequisiteSkills;
    [SerializeField] bool disableSkillPurchase;
    [SerializeField, Tooltip("The price of this skill in experience for the store, this will be multiplied by a value or modified somehow to account for increased experience from progression")]
    int basePriceInExperience = 1;
    [SerializeField, Tooltip("We can have more than one level of some skills. This is the max limit of how many of this skill we can have")]
    protected int maxAllowedAmountOfSkill = 1;
    protected RRPlayer player;
    protected bool haveWeAddedThisSkillToAPlayer;
    protected bool haveWeAppliedThisSkillToAPlayer;

    public string Name => skillName;

    public SpriteReference Sprite => sprite;

    public int MaxSkillRank => maxAllowedAmountOfSkill;

    /// <summary>
    /// Each rank adds 50 to the price, so a base price of 1 at rank 2 costs 101.
    /// </summary>
    public virtual int XPCost => basePriceInExperience + 50 * CurrentSkillRank;

    public bool IsDisabled => disableSkillPurchase;

    /// <summary>
    /// In this base class the rank is always 0 and assignments are ignored, so XPCost equals the
    /// base price.
    /// </summary>
    public virtual int CurrentSkillRank
    {
        get { return 0; }
        set { }
    }

    public string Description
    {
        get
        {
            // A {0} placeholder in the description receives the amount: Percentage uses one
            // decimal, so 0.125 reads as 12.5 percent; WholeNumber inserts the default ToString
            // text; None returns the text unchanged.
            if (format == DescriptionFormat.Percentage)
            {
                return string.Format(description, amountToAlterStatBy.ToString("P1"));
            }
            else if (format == DescriptionFormat.WholeNumber)
            {
                return string.Format(description, amountToAlterStatBy.ToString());
            }

            return description;
        }
    }

    /// <summary>
    /// Records the player on this object, then parents a clone of its game object under the
    /// player's actor.
    /// </summary>
    public virtual void AddSkillToPlayer(RRPlayer player)
    {
        this.player = player;
        GameObject SkillInstance = Instantiate(gameObject);
        SkillInstance.transform.parent = player.actor.transform;
    }

    /// <summary>
    /// The base version only records that the skill was applied.
    /// </summary>
    public virtual void ApplySkillToPlayer()
	{
		haveWeAppliedThisSkillToAPlayer = true;

	}

    public void Start()
    {
        // The current culture is cloned so it can be edited; pattern 1 puts the percent sign right
        // after the number, as in 12.5%, for all later formatting on this thread.
        System.Globalization.CultureInfo _currentCultureInfo = Thread.CurrentThread.CurrentCulture.Clone() as System.Globalization.CultureInfo;
        _currentCultureInfo.NumberFormat.PercentPositivePattern = 1;
        Thread.CurrentThread.CurrentCulture = _currentCultureInfo;
    }
}
