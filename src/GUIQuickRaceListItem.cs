/*
 * Drives one mission entry in the quick race list. Initialize stores the mission and two
 * callbacks, wires the mission button's select and click events, and writes the mission ID into
 * both labels. RefreshState then shows either the locked sprite or the unlocked label and its
 * stars, colours the label by highlight, and fills or empties the path sprite. SetPathTarget
 * rotates and stretches the path sprite toward another transform. Reset hides the entry and drops
 * its callbacks so a pooled entry can be reused.
 */
using UnityEngine;
using System;
using SGF;

public class GUIQuickRaceListItem : GUIScrollViewItem
{
    [SerializeField]
    private GUIInteractable missionButton;

    [SerializeField]
    private UILabel missionIDLabel_Unlocked;

    [SerializeField]
    private UILabel missionIDLabel_Locked;

    [SerializeField]
    private GameObject missionIDSprite_Locked;

    [SerializeField]
    private UISprite[] stars;

    [SerializeField]
    private UISprite pathBg_Sprite;

    [SerializeField]
    private UISprite pathFill_Sprite;

    [SerializeField]
    private SpriteReference goldenStarSprite;

    [SerializeField]
    private SpriteReference normalStarSprite;

    [SerializeField]
    private Color highlightColor = Color.white;

    [SerializeField]
    private Color unhighlightColor = Color.white;

    [HideInInspector]
    public MissionReference missionReference;

    private Action<MissionReference> onItemSelect;

    private Action<MissionReference> onItemClick;

    private bool IsLocked
    {
        get
        {
            // A trailer build reports every mission as unlocked, whatever the mission's own lock
            // flag says.
            return (!Manager<Overseer>.Instance.isTrailerBuild) && missionReference.IsLocked;
        }
    }
    public GUIInteractable MissionButton
    {
        get
        {
            return missionButton;
        }
    }
    public void Initialize(
        MissionReference missionReference,
        bool startsSelected,
        Action<MissionReference> onItemSelect,
        Action<MissionReference> onItemClick,
        Transform pathTarget,
        bool showPath)
    {
        // A null mission deactivates the entry and returns early, so the callbacks from any
        // earlier use are left as they were.
        if (missionReference == null)
        {
            Debuger.LogError
                (
                    string.Format
                        (
                            "Quick Race Entry '{0}' was given a null mission reference.",
                            name
                        )
                );
            gameObject.SetActive(false);
            return;
        }
        this.missionReference = missionReference;
        this.onItemSelect = onItemSelect;
        this.onItemClick = onItemClick;

        missionButton.startsSelected = startsSelected;
        missionButton.onSelect = OnSelect;
        missionButton.onClick = OnClick;

        missionIDLabel_Unlocked.text = missionReference.MissionID.ToString();
        missionIDLabel_Locked.text = missionReference.MissionID.ToString();

        // Both the lock state and the highlight are applied before the entry is activated, so it
        // never shows a stale state for a frame.
        RefreshState(startsSelected, showPath);

        gameObject.SetActive(true);

        // The path is measured only after activation, from the world positions of this entry and
        // the target.
        SetPathTarget(pathTarget);
        missionIDLabel_Unlocked.color = startsSelected ? highlightColor : unhighlightColor;
    }
    public void RefreshState(bool highlight, bool showPath)
    {
        // Locked entries stop taking clicks and hide the parent of stars[0], so the stars array
        // must hold at least one sprite that sits under the shared star container.
        if (IsLocked)
        {
            missionButton.IsClickable = false;
            missionIDLabel_Unlocked.gameObject.SetActive(false);
            missionIDSprite_Locked.gameObject.SetActive(true);
            stars[0].transform.parent.gameObject.SetActive(false);
        }
        else
        {
            stars[0].transform.parent.gameObject.SetActive(true);

            missionButton.IsClickable = true;
            missionIDLabel_Unlocked.gameObject.SetActive(true);
            // The saved progress count picks how many stars turn golden.
            SetStarsDisplay(SavedDataManager.playerSave.GetMissionProgressByID(missionReference.MissionID));
            missionIDSprite_Locked.gameObject.SetActive(false);
        }

        missionIDLabel_Unlocked.color = highlight ? highlightColor : unhighlightColor;
        // The fill sprite is shown either fully or not at all, with no partial progress.
        pathFill_Sprite.fillAmount = showPath ? 1 : 0;
    }
    public override void SetInteractive(bool isInteractive)
    {
        Debug.Log("todo gui quick race list item");
        missionButton.IsInteractive = true;
    }
    public override void Reset()
    {
        // The button is initialized first if needed, so later calls on it do not find it
        // uninitialized.
        if (!missionButton.IsInitialized)
        {
            missionButton.Initialize();
        }

        base.Reset();

        gameObject.SetActive(false);
        // Clearing both callbacks stops a pooled entry from reporting a mission it no longer
        // shows.
        onItemClick = null;
        onItemSelect = null;
    }
    private void OnSelect(bool isSelected, int playerIndex)
    {
        if (onItemSelect != null)
        {
            // Both selection and deselection invoke the callback, because isSelected is ignored.
            onItemSelect(missionReference);
        }
    }
    private void OnClick()
    {
        if (onItemClick != null)
        {
            onItemClick(missionReference);
        }
    }
    private void SetPathTarget(Transform pathTarget)
    {
        if (pathTarget == null)
        {
            // With no target the background is hidden, and the child fill sprite is presumably
            // hidden with it.
            pathBg_Sprite.gameObject.SetActive(false);
            return;
        }
        // Atan2 gives a signed angle from -180 to 180, so a target below this entry rotates the
        // path downward and one above rotates it upward.
        Vector3 toTarget = pathTarget.position - transform.position;
        float angle = Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg;
        // The world distance is divided by the GUI root's world scale to get widget pixels; for
        // example, 0.5 world units at a scale of 0.0025 gives a width of 200.
        int width = Mathf.RoundToInt(Vector3.Distance(pathTarget.position, transform.position) / Manager<GUIManager>.Instance.transform.lossyScale.x);
        pathBg_Sprite.transform.localEulerAngles = new Vector3(0,0,angle);
        pathBg_Sprite.width = width;
        pathFill_Sprite.width = width;
    }
    private void SetStarsDisplay(int count)
    {
        // With three stars and a count of 2, stars 0 and 1 turn golden and star 2 stays normal; a
        // count at or above the array length makes every star golden.
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < count)
            {
                stars[i].atlas = goldenStarSprite.atlas;
                stars[i].spriteName = goldenStarSprite.name;
            }
            else
            {
                stars[i].atlas = normalStarSprite.atlas;
                stars[i].spriteName = normalStarSprite.name;
            }
        }
    }
}
