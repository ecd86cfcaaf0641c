using System;
using UnityEngine;

/// <summary>
/// The buy button of the garage: shown with its price and purchase while the displayed item is
/// locked, hidden once it is owned. Whether it takes clicks (IsInteractive) is left to its callers,
/// since the store tutorial frees it only at its own step.
/// </summary>
public class GUIPurchaseObject : GUIInteractable
{
	[SerializeField]
	[Tooltip("Shows the price")]
	private UILabel priceLabel;

	[SerializeField]
	[Tooltip("Format of the price text; {0} is the price")]
	private string priceFormat = "{0}";

	public void RefreshDisplay(int price, Action onPurchase, bool animate)
	{
		gameObject.SetActive(true);
		priceLabel.text = string.Format(priceFormat, price);
		onClick = onPurchase;
		if (animate)
		{
			transform.DOScaleOpen(0.3f);
		}
	}

	/// <summary>
	/// Nothing to buy: the button goes away.
	/// </summary>
	public void RefreshDisplay()
	{
		onClick = null;
		gameObject.SetActive(false);
	}
}
