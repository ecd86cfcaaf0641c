using System;
using UnityEngine;

/// <summary>
/// One coin pack of the coin store: its coins, price and icon, and a button that reports the
/// pack's index.
/// </summary>
public class GUIIAPItem : MonoBehaviour
{
	[SerializeField]
	[Tooltip("Buys the pack")]
	private GUIInteractable buyButton;

	[SerializeField]
	[Tooltip("Shows the coins in the pack")]
	private UILabel goldLabel;

	[SerializeField]
	[Tooltip("Shows the pack's price")]
	private UILabel priceLabel;

	[SerializeField]
	[Tooltip("Shows the pack's icon")]
	private UISprite goldIcon;

	public void Initialzie(IAPItemData data, int index, Action<int> onClick)
	{
		goldLabel.text = data.goldCount.ToString();
		priceLabel.text = data.price;
		if (data.goldIcon != null)
		{
			goldIcon.Set(data.goldIcon);
		}
		buyButton.onClick = () => onClick(index);
	}
}
