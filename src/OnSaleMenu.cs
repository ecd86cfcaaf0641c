/*
 * Popup for the current limited-time offer, chosen from Platform.Instance.onSaleDatas by the index
 * saved in the player save. Show resets the purchase state and wires the buy button, which bills
 * the offer's coin sku. The purchase callback works out what the bundle grants. Sub-products the
 * player already owns add their bakupProduct amount to a popup number; any new one requests the
 * unlock effect. It then closes the popup, and GUIPopupHideCompleted plays those effects once the
 * hide finishes. Money and countdown listeners are attached only between show completion and hide
 * completion.
 */
using System.Collections.Generic;
using QuavaVan;
using UnityEngine;
using DG.Tweening;
using System;
using Rotorz.Games.Collections;
using System.Net.NetworkInformation;

public class OnSaleMenu : GUIPopup
{
    [SerializeField]
    UILabel playerMoney;

    [SerializeField]
    GUIInteractable iapStoreButton;

    [SerializeField]
    GUIInteractable backButton;

    [SerializeField]
    GUIInteractable purchaseButton;

    [SerializeField]
    [Header("Animation")]
    private List<Transform> animationList;

    [SerializeField]
    UILabel countDown;

    OnSaleData currentOnSaleData;

    /// <summary>
    /// Set by the purchase callback and read in GUIPopupHideCompleted to decide whether to play the
    /// post-purchase effects.
    /// </summary>
    public bool purchaseSuccess;
    public bool playUnlockAnimation;
    public bool playPopupNumber;
    /// <summary>
    /// Accumulated total of bakupProduct values granted for sub-products the player already owned.
    /// </summary>
    public int popupNumberToShow;

    public void MoneyChange(int money)
    {
        playerMoney.text = money + "";
    }

    protected override void AttemptInitializeGUIPopup()
    {
        base.AttemptInitializeGUIPopup();
        backButton.onClick = () => { HideGUIPopup(false); };
        iapStoreButton.onClick = IAPStoreButtonClick;
    }

    public void Show(string initCountDownLabel)
    {
        MSingleton<FlurryAnalysis>.Instance.ShowLTOEvent();
        ShowInternal(null, SystemInputOnly, false);
        playerMoney.text = SavedDataManager.playerSave.MoneyAcquired.ToString();
        countDown.text = initCountDownLabel;
        // The offer is re-read on every Show, so it follows the saved index at that moment.
        currentOnSaleData = Platform.Instance.onSaleDatas[SavedDataManager.playerSave.currentOnSaleItemIndex];
        purchaseButton.onClick = OnPurchaseButtonClick;
        purchaseSuccess = false;
        // Cleared here because the purchase callback only adds to it.
        popupNumberToShow = 0;
        animationList.DOScaleOpen(0.5f, 0.04f, Ease.OutBack);
        backButton.IsInteractive = false;
    }

    private void UpdateCountDownLabel(int hour, int minute, int second)
    {
        // Values are not zero-padded, so 1 hour, 5 minutes and 9 seconds reads "Time Left: 1:5:9".
        countDown.text = string.Format("Time Left: {0}:{1}:{2}", hour, minute, second);

    }

    protected override void GUIPopupShowCompleted()
    {
        base.GUIPopupShowCompleted();
        SavedDataManager.playerSave.moneyChangeEvent += MoneyChange;
        Manager<GUIManager>.Instance.OnSaleCountDownEvent += UpdateCountDownLabel;
        backButton.IsInteractive = true;
    }

    protected override void GUIPopupHideCompleted()
    {
        base.GUIPopupHideCompleted();
        SavedDataManager.playerSave.moneyChangeEvent -= MoneyChange;
        Manager<GUIManager>.Instance.OnSaleCountDownEvent -= UpdateCountDownLabel;

        // Effects run after the hide completes rather than in the purchase callback, which only
        // records what to show.
        if (purchaseSuccess)
        {

            if (playUnlockAnimation)
            {
                GUIManager.BikeSelectionMenu.playerRegion.sharedState.selectionWheel.SetValidateSelection();
                // The unlock effect is placed half a unit below the selected bike in the selection
                // wheel, rotated -90 degrees about x.
                Manager<ImpactEffectsManager>.Instance.CreateUnlockEffect(GUIManager.BikeSelectionMenu.playerRegion.sharedState.selectionWheel.SelectedBikeInstance.transform.position - Vector3.up * 0.5f, Quaternion.Euler(-90, 0, 0));
            }

            if (playPopupNumber)
            {
                GUIManager.Poptips.ShowTips("+" + popupNumberToShow, Vector3.zero);
            }
        }
    }

    void IAPStoreButtonClick()
    {
        GUIManager.IAPMenu.Show();
    }

    void CountdownCompleteEvent()
    {
        // Fades the countdown alpha to 0 over one second and loops forever in yoyo mode, making
        // the label blink.
        DOTween.To(() => countDown.alpha,
                   x => countDown.alpha = x, 0, 1).SetLoops(-1, LoopType.Yoyo);
    }

    void OnPurchaseButtonClick()
    {
        Platform.Billing(Platform.coinSkus[currentOnSaleData.iapIndex]);
        MSingleton<FlurryAnalysis>.Instance.BuyLTOEvent();
    }

    void OnSalePurchaseSuccessCallback_Cosmetic(string skuID)
    {
        // Only the sku of the offer currently shown is handled; other purchases are ignored.
        if (Platform.coinSkus[currentOnSaleData.iapIndex] == skuID)
        {
            purchaseSuccess = true;
            var subProductSpecs = currentOnSaleData.Products;
            playUnlockAnimation = false;
            playPopupNumber = false;

            // Example: a bundle with an owned bike whose bakupProduct is 500 and an unowned rider
            // ends with popupNumberToShow 500 and both flags true.
            for (int i = 0; i < subProductSpecs.Length; ++i)
            {
                switch (subProductSpecs[i].Type)
                {
                    case OnSaleSubProductType.Bike:
                        if (SavedDataManager.playerSave.bikeDictionary.ContainsKey(subProductSpecs[i].normalProduct))
                        {
                            popupNumberToShow += subProductSpecs[i].bakupProduct;
                            playPopupNumber = true;
                        }
                        else
                        {
                            playUnlockAnimation = true;
                        }
                        break;
                    case OnSaleSubProductType.Rider:
                        if (SavedDataManager.playerSave.riderDictionary.ContainsKey(subProductSpecs[i].normalProduct))
                        {
                            popupNumberToShow += subProductSpecs[i].bakupProduct;
                            playPopupNumber = true;
                        }
                        else
                        {
                            playUnlockAnimation = true;
                        }
                        break;
                    case OnSaleSubProductType.Weapon:
                        // Weapons are checked in a list, while bikes and riders are checked by
                        // dictionary key.
                        if (SavedDataManager.playerSave.weaponList.Contains(subProductSpecs[i].normalProduct))
                        {
                            popupNumberToShow += subProductSpecs[i].bakupProduct;
                            playPopupNumber = true;
                        }
                        else
                        {
                            playUnlockAnimation = true;
                        }
                        break;
                }
            }

            GUIManager.PlayGUISound(GUIManager.PurchaseSuccessfulClip, 1f, 1f);
            // Main menu offer display is refreshed before the popup hides.
            GUIManager.MainMenu.UpdateOnSale();
            HideGUIPopup(false);
        }
    }
}
