/*
 * A store slot that shows one item's name, icon and price for the current player. Clicking buys
 * the item when the player can both afford it and buy it. A purchase grants the item, runs the
 * caller's callback and the purchase animation, deducts the cost from the saved money, saves,
 * shows the cost as a popup, and disables the slot. Initialize must be called for each item shown,
 * and it clears purchasedByPlayer again.
 */
using System;
using UnityEngine;

public class GUIStoreItem : GUIInteractable
{
    public enum ItemTypeEnum
    {
        /// <summary>
        /// The values are explicit, so the serialized integers of existing assets stay tied to the
        /// same members.
        /// </summary>
        Enhancement = 0,
        InstantUse = 2,
        LotteryTicket = 3,
        PlayerRespawn = 4,
        SmallHealthItem = 5
    }

    [Serializable]
    private struct SelectionInfo
    {
        public GUIAnimator animator;
    }

    public ItemTypeEnum ItemType
    {
        get
        {
            return itemType;
        }
    }
    public StoreItemBase DisplayedItem
    {
        get
        {
            return displayedItem;
        }
    }

    [SerializeField]
    private SelectionInfo selectionInfo;

    [SerializeField]
    private ItemTypeEnum itemType;

    [SerializeField]
    private AnimatorStateReference cantAffordAnimation;

    [SerializeField]
    private AnimatorStateReference alreadyOwnedAnimation;

    [SerializeField]
    private AnimatorStateReference purchasedAnimation;

    [SerializeField]
    private AudioClip purchasedSound;

    [SerializeField]
    private AudioClip cantAffordSound;

    [SerializeField]
    private AudioClip alreadyOwnedSound;

    [SerializeField]
    private UILabel itemNameLabel;

    [SerializeField]
    private UITexture itemIcon;

    [SerializeField]
    private UILabel itemCostLabel;

    [SerializeField]
    private Vector3 animatedCashLabelOffset = new Vector3(-0.025f, 0.05f, 0f);

    [SerializeField]
    private string cashAmountFormatText;

    [SerializeField]
    private Color singlePlayerCantAffordColor;

    private Action onItemPurchased;
    private StoreItemBase displayedItem;
    public bool purchasedByPlayer;

    private bool isOneTimeInitDone = false;

    public void Initialize(StoreItemBase item, Action onItemPurchased)
    {
        // Only the first call wires the select and click handlers.
        if (!isOneTimeInitDone)
        {
            isOneTimeInitDone = true;
            onSelect = OnSelect;
            onClick = OnClick;
        }

        this.onItemPurchased = onItemPurchased;
        displayedItem = item;

        // A null item leaves the labels unchanged and makes the slot non-interactive.
        if (item != null)
        {
            itemNameLabel.text = item.ItemName;
            itemIcon.mainTexture = item.ItemTexture;

            RRPlayer player = GameMode.Current.Player;
            // The format text receives the price as argument 0.
            itemCostLabel.text = string.Format(cashAmountFormatText, item.GetPriceForPlayer(player));
            IsInteractive = true;
        }
        else
        {
            IsInteractive = false;
        }

        selectionInfo.animator.GoToState(GUIAnimator.State.Hide, true);
        purchasedByPlayer = false;
    }

    public void RefreshSelectionAppearance()
    {
        if (purchasedByPlayer)
        {
            // Never bother showing cost for enhancement already owned
        }
        else
        {
            RRPlayer player = GameMode.Current.Player;
            bool playerCanAfford = displayedItem.CanPlayerAfford(player);
        }
    }

    private void OnSelect(bool isSelected, int playerIndex)
    {
        bool isGroupSelected = false;
        for (int i = 0; i < playerStates.Length; ++i)
        {
            isGroupSelected |= playerStates[i].isSelected;
        }

        if (isSelected)
        {
            RefreshSelectionAppearance();
        }
    }

    private void OnClick()
    {
        RRPlayer player = GameMode.Current.Player;

        // A second click after a purchase does nothing.
        if (purchasedByPlayer)
        {
            //Item is already purchased
        }
        else if(displayedItem.CanPlayerAfford(player) && displayedItem.CanPlayerBuy(player))
        {
            
            //TO FLURRY ANALYSIS
            if (displayedItem is AmmoUpEnhancement)
            {
                // Each enhancement type reports its own analytics event before the purchase is
                // applied.
                QuavaVan.MSingleton<FlurryAnalysis>.Instance.PowerUpAmmoEvent();
            }
            else if (displayedItem is MaxNitroAndHealthUpEnhancement)
            {
                QuavaVan.MSingleton<FlurryAnalysis>.Instance.PowerUpHpAndNitroEvent();
            }
            else if (displayedItem is AttackDamageUpEnhancement)
            {
                QuavaVan.MSingleton<FlurryAnalysis>.Instance.PowerUpDamageEvent();
            }
			else if (displayedItem is OneUpEnhancement)
			{
				QuavaVan.MSingleton<FlurryAnalysis>.Instance.PowerUpReviveEvent();
			}
			
            // The price is read before the item is added, so it is the price the player paid.
            int cost = displayedItem.GetPriceForPlayer(player);

            purchasedByPlayer = true;

            displayedItem.AddItemToPlayer(player);

            // onItemPurchased is invoked without a null check, so Initialize must be given a
            // non-null callback.
            onItemPurchased();

            selectionInfo.animator.PlayAnimation(purchasedAnimation);

            player.rrHUD.UpdateCashDisplay(false);

            IsInteractive = false;
            
            // The save is changed and then written asynchronously.
            SavedDataManager.playerSave.MoneyAcquired -= cost;
            SavedDataManager.SavePlayerDataAsync();

            GUIManager.Poptips.ShowTips("-" + cost, this.transform.position);
        }
        else
        {
            // This branch runs when either the affordability check or the buy check fails.
            GUIManager.Poptips.ShowTips("Not enough money!", this.transform.position);
        }
    }
}
