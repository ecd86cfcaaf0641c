/*
 * Popup that lists the in-app coin packs and starts a purchase when one is clicked. On first
 * initialization it binds one GUIIAPItem per entry in the data list. While visible it follows the
 * saved money total and listens for purchase results. Those listeners are added when the show
 * animation completes and removed when the hide completes. A coin sku's index is shared by
 * Platform.coinSkus, Platform.coinCount and iapItems.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using Rotorz.Games.Collections;
using System.Net.NetworkInformation;

public class IAPMenu : GUIPopup {
    [SerializeField]
    public GUIIAPItem[] iapItems;

    public UILabel playerMoney;
    public GUIInteractable BackButton;

    private List<IAPItemData> iapDatas;

    [SerializeField]
    [Header("Animation")]
    private List<Transform> animationList;

    public void MoneyChange(int money)
    {
        playerMoney.text = money + "";
    }

    protected override void AttemptInitializeGUIPopup()
    {
        base.AttemptInitializeGUIPopup();
        BackButton.onClick = () => { HideGUIPopup(false); };

        iapDatas = DataManager.GetIAPItemDataList();

        // iapItems needs at least as many entries as the data list, since each data entry is bound
        // to the item at the same index.
        for (int i = 0, iCount = iapDatas.Count; i < iCount; i++)
        {
            iapItems[i].Initialzie(iapDatas[i], i, OnStoreItemClick);
        }
    }

    public void Show()
    {
        ShowInternal(null, SystemInputOnly, false);
        playerMoney.text = SavedDataManager.playerSave.MoneyAcquired.ToString();
        animationList.DOScaleOpen(0.5f, 0.04f, Ease.OutBack);
        // The back button stays disabled during the open animation and is re-enabled in
        // GUIPopupShowCompleted.
        BackButton.IsInteractive = false;
    }

    protected override void GUIPopupShowCompleted()
    {
        base.GUIPopupShowCompleted();
        SavedDataManager.playerSave.moneyChangeEvent += MoneyChange;
        Platform.Instance.RegisterOnPurchaseListener(OnItemPurchaseSuccessCallback_Cosmetic);
        BackButton.IsInteractive = true;
    }

    protected override void GUIPopupHideCompleted()
    {
        base.GUIPopupHideCompleted();
        SavedDataManager.playerSave.moneyChangeEvent -= MoneyChange;
        Platform.Instance.UnRegisterOnPurchaseListener(OnItemPurchaseSuccessCallback_Cosmetic);
    }

    public void OnItemPurchaseSuccessCallback_Cosmetic(string skuId)
    {
        // Finds the purchased sku by index, then plays the success sound and shows the matching
        // coin count over the item at that same index; the first match ends the search.
        for (int i = 0; i < Platform.coinSkus.Length; ++i)
        {
            if (skuId.Equals(Platform.coinSkus[i]))
            {
                GUIManager.PlayGUISound(GUIManager.PurchaseSuccessfulClip, 1f, 1f);
                GUIManager.Poptips.ShowTips("+" + Platform.coinCount[i], iapItems[i].transform.position);
                break;
            }
        }
    }

    void OnStoreItemClick(int itemIndex)
    {
        Platform.Billing(Platform.coinSkus[itemIndex]);
    }
}
