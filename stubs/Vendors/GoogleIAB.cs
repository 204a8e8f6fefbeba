// Stand-in for prime31's Google Play In-app Billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo); the real store is not available here.
using System;
using System.Collections.Generic;
using UnityEngine;

// The billing calls. It answers unpaid: nothing is bought unless a test's own call accepts payments.
public static class GoogleIAB
{
	static bool acceptPayments;
	static readonly List<string> owned = new List<string>();

	// Test-only switch. Nothing in the stand-ins, the game or the host calls it.
	public static void AcceptPaymentsForTest(bool accept = true)
	{
		acceptPayments = accept;
	}

	public static void init(string publicKey)
	{
		Engine.NextFrame(GoogleIABManager.RaiseBillingSupported);
	}

	// Answers with the purchases owned; no sku details, so no price is made up.
	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		foreach (string sku in owned) purchases.Add(new GooglePurchase(sku));
		Engine.NextFrame(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, new List<GoogleSkuInfo>()));
	}

	public static void purchaseProduct(string sku)
	{
		if (!acceptPayments)
		{
			Engine.Log("Google Play billing: purchase of " + sku + " not paid");
			Engine.NextFrame(() => GoogleIABManager.RaisePurchaseFailed("purchase of " + sku + " not paid"));
		}
		else if (owned.Contains(sku))
		{
			Engine.Log("Google Play billing: " + sku + " is already owned");
			Engine.NextFrame(() => GoogleIABManager.RaisePurchaseFailed(sku + " is already owned"));
		}
		else
		{
			owned.Add(sku);
			Engine.Log("Google Play billing: purchased " + sku);
			GooglePurchase purchase = new GooglePurchase(sku);
			Engine.NextFrame(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
		}
	}

	public static void consumeProduct(string sku)
	{
		owned.Remove(sku);
	}
}

public static class GoogleIABManager
{
#pragma warning disable CS0067 // declared for the game's handlers; this stand-in never raises it
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore CS0067
	public static event Action billingSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
	internal static void RaisePurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
}

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased = 0 }

	internal GooglePurchase(string productId)
	{
		this.productId = productId;
		developerPayload = string.Empty;
		purchaseState = GooglePurchaseState.Purchased;
	}

	public string productId { get; }
	public string developerPayload { get; }
	public GooglePurchaseState purchaseState { get; }
}

// Never made by this stand-in: it has no sku details to give.
public class GoogleSkuInfo
{
	public string productId { get; }
	public string price { get; }
}
