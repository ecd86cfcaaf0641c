/*
 * Drives one difficulty row of a mission result panel, made of a star sprite, an action button and
 * a reward readout. SetDisplay picks one of four states: locked, current and won, current but
 * lost, or another row. SetStar swaps the star between the serialized win and fail sprites by
 * copying their atlas and sprite name onto the widget. A won current row also adds the reward to
 * the saved player money and starts an asynchronous save.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class GUIMissionResult
{
    public UISprite    starSprite;
    public GameObject  missionReward;
    public UILabel     missionRewardLabel;
    public UISprite     buttonSprite;
    public UILabel     buttonLabel;
    public GUIInteractable button;
    public Transform animRoot;

    [SerializeField]
    private SpriteReference winStarSprite,
                failStarSprite,
                lockSprite,
                unlockSprite;

    /// <summary>
    /// Both branches copy atlas and name from a serialized reference, then MakePixelPerfect resizes
    /// the widget to match the new sprite.
    /// </summary>
    private void SetStar(bool isWin)
    {
        if(isWin)
        {
            starSprite.atlas = winStarSprite.atlas;
            starSprite.spriteName = winStarSprite.name;
            starSprite.MakePixelPerfect();
        }
        else
        {
            starSprite.atlas = failStarSprite.atlas;
            starSprite.spriteName = failStarSprite.name;
            starSprite.MakePixelPerfect();
        }

    }

    /// <summary>
    /// Only the first argument is required; by default a row is not current, not crossed, has no
    /// Play button, no reward and is not won.
    /// </summary>
    public void SetDisplay(bool unlocked, bool isCurrent = false, bool crossed = false, bool showPlayButton = false, int reward = 0, bool isWin = false)
    {

        // A locked row always gets the fail star and a disabled LOCKED button, whatever the other
        // flags say.
        if (!unlocked)
        {
            SetStar(false);
            button.gameObject.SetActive(true);
            button.IsInteractive = false;
            buttonSprite.atlas = lockSprite.atlas;
            buttonSprite.spriteName = lockSprite.name;
            buttonLabel.text = "LOCKED";
            missionReward.gameObject.SetActive(false);
        }
        else
        {
            if (isCurrent)
            {
                // A current row that was won hides the button and shows the reward instead.
                if (isWin)
                {
                    SetStar(true);
                    button.gameObject.SetActive(false);
                    missionReward.gameObject.SetActive(true);
                    missionRewardLabel.text = "+" + reward;
                    // Each call in this state adds the reward to saved money and starts a save, so
                    // calling it twice for one result credits the reward twice.
                    SavedDataManager.playerSave.MoneyAcquired = SavedDataManager.playerSave.MoneyAcquired + reward;
                    SavedDataManager.SavePlayerDataAsync();
                }
                else
                {
                    // While retrying, a row that was beaten before keeps its win star through
                    // crossed.
                    if (crossed)
                    {
                        SetStar(true);
                    }
                    else
                    {
                        SetStar(false);
                    }
                    button.gameObject.SetActive(true);
                    button.IsInteractive = true;
                    buttonSprite.atlas = unlockSprite.atlas;
                    buttonSprite.spriteName = unlockSprite.name;
                    buttonLabel.text = "RETRY";
                    missionReward.gameObject.SetActive(false);
                }

            }
            else
            {
                if (crossed)
                {
                    SetStar(true);
                }
                else
                {
                    SetStar(false);
                }
                if (showPlayButton)
                {
                    button.gameObject.SetActive(true);
                    // Play is visible but can only be clicked once the store tutorial has been
                    // viewed.
                    button.IsInteractive = SavedDataManager.playerSave.tutorialStoreViewed;
                    buttonSprite.atlas = unlockSprite.atlas;
                    buttonSprite.spriteName = unlockSprite.name;
                    buttonLabel.text = "PLAY";
                }
                else
                {
                    button.gameObject.SetActive(false);
                }
                missionReward.gameObject.SetActive(false);
            }
        }
    }
}
