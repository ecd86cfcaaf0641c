/*
 * Fills one row of the quick-race results list from a RaceResult, and clears and hides it again
 * for reuse through the IResetable Reset. Initialize sets the racer name, the one-based place and
 * the time. It colours the place from a per-position style table and, for the player only, shows a
 * "P" tag and a best-time marker. The marker is judged against the saved quick-race result for the
 * current mission. Initialize activates the row and Reset deactivates it, so each Initialize is
 * expected to follow a Reset.
 */
using BradaNo.Tools;
using SGF;
using UnityEngine;

public class GUIQuickRaceResultsEntry : MonoBehaviour, IResetable
{
    [System.Serializable]
    public class FinishPositionStyle
    {
        public SpriteReference sprite;
        /// <summary>
        /// Tint applied to the finish position label; defaults to white.
        /// </summary>
        public Color color = Color.white;
    }

    [SerializeField] UILabel racerNameLabel;
    [SerializeField] UILabel finishPositionLabel;
    [SerializeField] UISprite finishPositionSprite;
    [SerializeField] UILabel finishTimeLabel;
    [SerializeField] UILabel playerNumberLabel;
    [SerializeField] UILabel bestLabel;
    [SerializeField]
    [Tooltip("The last style will be used for all positions that follow.")]
    FinishPositionStyle[] positionStyles = new FinishPositionStyle[4];

    public void Initialize(RaceResult result)
    {
        racerNameLabel.text = result.participant.participantName;
        // finishPosition is zero-based, so a value of 0 is shown as "1".
        string finishPositionString = (result.finishPosition + 1).ToString();
        finishPositionLabel.text = string.IsNullOrEmpty(finishPositionString) ? (result.finishPosition + 1).ToString() : finishPositionString;
        // A finish time of -1 marks a racer who did not finish and is shown as a dashed
        // placeholder instead of a formatted time.
        finishTimeLabel.text = result.finishTime == -1 ? "--:--:--" : RRUtility.SecondsToGUIString_Hundreths(result.finishTime);

        if (positionStyles.Length > 0)
        {
            // Positions past the end of the table reuse the last style: with four styles,
            // finishPosition 6 (seventh place) takes positionStyles[3].
            FinishPositionStyle style = result.finishPosition >= positionStyles.Length ? positionStyles.Last() : positionStyles[result.finishPosition];
            finishPositionLabel.color = style.color;
            // A style with no sprite name leaves the sprite as Reset left it, disabled, so only
            // the label colour changes.
            if (!string.IsNullOrEmpty(style.sprite.name))
            {
                finishPositionSprite.Set(style.sprite);
                finishPositionSprite.enabled = true;
            }
        }
        else
        {
            Debuger.LogWarning("There are no styles configured for quick race result entries.");
        }

        if (result.participant.IsPlayer)
        {
            playerNumberLabel.gameObject.SetActive(true);
            playerNumberLabel.text = "P" + 1;

            if (result.finishTime != -1)
            {
                var all = SavedDataManager.playerSave.quickRaceResults;
                int key = GameMode.Current.CurrentMission.ID;
                // Shown when this time equals or beats the saved time for the current mission ID,
                // so a tie still counts as a best.
                if (all.ContainsKey(key) && result.finishTime <= all[key].finishTime)
                {
                    bestLabel.gameObject.SetActive(true);
                }
            }
        }

        gameObject.SetActive(true);
    }

    #region IResetable implementation

    public void Reset()
    {
        racerNameLabel.text = null;
        finishPositionLabel.text = null;
        finishPositionSprite.enabled = false;
        finishPositionSprite.spriteName = null;
        finishTimeLabel.text = null;
        bestLabel.gameObject.SetActive(false);
        playerNumberLabel.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }

    #endregion
}
