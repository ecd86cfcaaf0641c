/*
 * Popup asking the player to rate the game. Show resets the click flag, marks rating as viewed,
 * saves at once and plays the open animation. Rate opens the platform rating flow, and when the
 * application regains focus after that, the popup hides itself.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class RateMenu : GUIPopup {



    #region Instance Methods

    protected override void AttemptInitializeGUIPopup()
    {
        base.AttemptInitializeGUIPopup();

        rateButton.onClick = OnRateButtonClick;
        closeButton.onClick = OnCloseButtonClick;
    }

    public void Show()
    {
        isRatingClick = false;
        ShowInternal(null, SystemInputOnly, false);
        // This is saved before the player chooses anything, so closing the popup still counts as
        // viewed.
        SavedDataManager.playerSave.isRateViewed = true;
        SavedDataManager.SavePlayerDataAsync();

        animationList.DOScaleOpen(0.5f, 0.04f);
    }

    void OnRateButtonClick()
    {
        isRatingClick = true;
        Platform.Rating();
    }

    void OnCloseButtonClick()
    {
        HideGUIPopup();
    }

    /// <summary>
    /// Only a focus gain after Rate was clicked hides the popup; other focus changes are ignored.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus && isRatingClick)
        {
            HideGUIPopup();
        }
    }



    #endregion

    #region Instance Fields

    [SerializeField]
    private GUIInteractable rateButton;
    [SerializeField]
    private GUIInteractable closeButton;

    private bool isRatingClick;

    [SerializeField]
    [Header("Animation")]
    private List<Transform> animationList;



    #endregion
}
