/*
 * Drives one entry in a selection list: its name label, sprite, selected background and click
 * button. Until the store tutorial has been viewed, only the entry named "Pipe" is clickable, and
 * clicking it leads the tutorial on to the buy button.
 */
using System;
using DG.Tweening;
using QuavaVan;
using BradaNo;
using UnityEngine;

public class GUISelectionItem : MonoBehaviour {

    public GUIInteractable itemButton;
    
    [SerializeField]
    private UILabel itemNameLabel;
    public UISprite itemSprite;
    [SerializeField]
    private UISprite itemSelectedBackground;
    
    public void Initialize(string name, SpriteReference spriteReference,Action<int> itemClick,int index)
    {
        this.itemNameLabel.text=name;
        this.itemSprite.atlas = spriteReference.atlas;
		this.itemSprite.spriteName = spriteReference.name;
        // The click always reports this entry's index first; the tutorial branch then disables the
        // Pipe button, moves the tutorial icon below the buy button over 0.5 seconds, and only
        // after the move enables the buy button.
        this.itemButton.onClick=()=>{
            
            itemClick(index);
            if(!SavedDataManager.playerSave.tutorialStoreViewed
                && name=="Pipe")
            {
                itemButton.IsInteractive=false;
                MSingleton<FlurryAnalysis>.Instance.TutorialShowEvent(8);
                GUIManager.BikeSelectionMenu.tutorialIcon.DOMove(
                    GUIManager.BikeSelectionMenu.playerRegion.sharedState.buyButton.transform.position
                    -Manager<GUIManager>.Instance.transform.localScale.x*Vector3.up*GUIManager.BikeSelectionMenu.button_ForToturial.height/4f,
                    0.5f)
                    .OnComplete(()=>GUIManager.BikeSelectionMenu.playerRegion.sharedState.buyButton.IsInteractive=true);
            }
                
            else
                itemButton.IsInteractive=true;
        };

        if(!SavedDataManager.playerSave.tutorialStoreViewed)
            itemButton.IsInteractive= name=="Pipe";
    }

    /// <summary>
    /// Re-enables the button after the tutorial, and changes the background only when its active
    /// state differs from isSelected.
    /// </summary>
    public void SetState(bool isSelected)
    {
        if(SavedDataManager.playerSave.tutorialStoreViewed)
            itemButton.IsInteractive=true;
        
        if (this.itemSelectedBackground.gameObject.activeInHierarchy == isSelected)
        {
            return;
        }
        this.itemSelectedBackground.gameObject.SetActive(isSelected);
    }
}
