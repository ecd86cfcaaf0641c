// Stand-in for the native platform bridge (billing, ads, rating, notifications, analytics), which can't be had here.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's bridge to the phone's store, ads, rating page, notifications and analytics. Here
/// nothing native is reached: billing answers unpaid, so no purchase listener ever hears of a
/// purchase; the notification switch is kept; ads, rating and analytics events are logged.
/// The coin products are the rows of the IAPItemData table; the offers, those of OnSaleData.
/// </summary>
public class Platform
{
	private static Platform instance;
	private static string[] skus;
	private static int[] counts;
	private static bool notificationOn = true;

	private readonly List<Action<string>> purchaseListeners = new List<Action<string>>();

	public static Platform Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Platform();
			}
			return instance;
		}
	}

	/// <summary>
	/// The limited-time offers; an offer without products gets an empty list of them.
	/// </summary>
	public List<OnSaleData> onSaleDatas;

	private Platform()
	{
		onSaleDatas = DataReader.LoadImportData<OnSaleData>("OnSaleData");
		foreach (OnSaleData offer in onSaleDatas)
		{
			if (offer.Products == null)
			{
				offer.Products = new OnSaleSubProduct[0];
			}
		}
	}

	/// <summary>
	/// The store's product IDs of the coin packs, in the coin store's order.
	/// </summary>
	public static string[] coinSkus
	{
		get
		{
			LoadCoinProducts();
			return skus;
		}
	}

	/// <summary>
	/// The coins each pack of coinSkus gives.
	/// </summary>
	public static int[] coinCount
	{
		get
		{
			LoadCoinProducts();
			return counts;
		}
	}

	private static void LoadCoinProducts()
	{
		if (skus != null)
		{
			return;
		}
		List<IAPItemData> items = DataManager.GetIAPItemDataList();
		skus = new string[items.Count];
		counts = new int[items.Count];
		for (int i = 0; i < items.Count; i++)
		{
			skus[i] = items[i].iapName;
			counts[i] = items[i].goldCount;
		}
	}

	public void RegisterOnPurchaseListener(Action<string> listener)
	{
		purchaseListeners.Add(listener);
	}

	public void UnRegisterOnPurchaseListener(Action<string> listener)
	{
		purchaseListeners.Remove(listener);
	}

	/// <summary>
	/// Asks the store to sell the product. There is no store here: the purchase is never paid, so
	/// no listener is told of it.
	/// </summary>
	public static void Billing(string sku)
	{
		Debug.Log("[Platform] billing " + sku + ": no store here, not paid");
	}

	public static void Rating()
	{
		Debug.Log("[Platform] rating page requested");
	}

	public static bool IsNotificationOn()
	{
		return notificationOn;
	}

	public static void SetNotificationStatus(bool on)
	{
		notificationOn = on;
		Debug.Log("[Platform] notifications " + (on ? "on" : "off"));
	}

	public static void SetNotificationAlarm()
	{
		Debug.Log("[Platform] notification alarm " + (notificationOn ? "set" : "not set: notifications are off"));
	}

	public static void ShowFeatureView()
	{
		Debug.Log("[Platform] ad: feature view shown");
	}

	public static void HideFeatureView()
	{
		Debug.Log("[Platform] ad: feature view hidden");
	}

	public static void ShowFullScreenSmall()
	{
		Debug.Log("[Platform] ad: full screen shown");
	}

	public static void FlurryLogEventMap(string title, string name, string value)
	{
		Debug.Log("[Platform] analytics " + title + " " + name + "=" + value);
	}
}
