/*
 * Connects the game's store to Google Play billing. Item ids 2000 to 2006 are mapped to display
 * names, icons, coin amounts, store product ids and prices. Completed purchases and restores
 * become coins, GamePrefs flags and StoreManager updates. Each billing call is asynchronous, so a
 * request first subscribes static handlers to GoogleIABManager events, and the reply handlers
 * remove those subscriptions again. The price chain runs BillingSupported, then
 * AndroidQueryInventoryPricesSucceeded or its failure handler, and reports the outcome through
 * productListReceived; Update ends it with a false result after PRODUCT_TIMEOUT seconds. All state
 * is static, and Purchase reads main without a null check, so Start or GetProductInfo must run
 * before any purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Wraps the Google Play in app billing service.
// Start() calls GetProductInfo(), which initializes the billing service and
// requests the product prices. Until the product list has arrived, prices
// fall back to hard coded values. Outside mobile mode, purchases are granted directly.
public class IAPManager : MonoBehaviour {

	/// <summary>
	/// Raised with true when the price query succeeds, and with false when billing is unsupported,
	/// the query fails or Update hits the timeout. It is null-checked before each raise because an
	/// event with no subscribers is null.
	/// </summary>
	public static event Action<bool> productListReceived;
	/// <summary>
	/// Compared against productTimer, which Update advances by Time.deltaTime while gettingProducts
	/// is set.
	/// </summary>
	private const int PRODUCT_TIMEOUT = 60; //seconds

	/// <summary>
	/// Item ids shared with the store UI. GetProductID and GetItemId translate between these and
	/// the Google Play product strings, and 0 is used for no item.
	/// </summary>
	public const int GUPPY_PACK = 2000;
	public const int ANCHOVY_PACK = 2001;
	public const int CARP_PACK = 2002;
	public const int COD_PACK = 2003;
	public const int DOUBLE_CASH = 2004;
	public const int FISH_UNLOCK = 2005;
	public const int FRY_PACK = 2006;
	
	/// <summary>
	/// GamePrefs keys that hold 1 once the matching one-time item is owned. Start, IsPurchased and
	/// both grant paths read or write them.
	/// </summary>
	public const string doubleCashKey = "doubleCash";
	public const string fishUnlockKey = "fishUnlock";
	
	public const int gpgDoubleCashKey = 1338;
	public const int gpgFishUnlockKey = 1339;
		
	/// <summary>
	/// productsReady means the price query finished, or is not needed outside mobile mode.
	/// gettingProducts is true only while a query is pending, and it drives the timeout in Update.
	/// </summary>
	public static bool productsReady = false;
	public static bool gettingProducts = false;
	
	/// <summary>
	/// In-memory copies of the persisted unlock flags. Start loads them, and they are set again
	/// whenever the item is bought or restored.
	/// </summary>
	public static bool	doubleCashEnabled = false;
	public static bool 	fishUnlockEnabled = false;
		
	private static tfMain main;
	
	/// <summary>
	/// Set when RestorePurchases is called before the product list is ready, so the price success
	/// handler can run the restore afterwards.
	/// </summary>
	private static bool queueRestorePurchase = false;
	/// <summary>
	/// Gates PurchaseSuccessful, so a success event only grants an item while a purchase opened by
	/// Purchase is pending.
	/// </summary>
	private static bool inPurchaseState = false;
	
	/// <summary>
	/// The seven product ids passed to queryInventory. They match the strings GetProductID builds
	/// and GetItemId parses, so a change has to be made in all three places.
	/// </summary>
	private static string[] productIdentifiers = new string[7]
	{
		"com.velnono.tastyfish.iap.coins.2k",
		"com.velnono.tastyfish.iap.coins.10k",
		"com.velnono.tastyfish.iap.coins.25k",
		"com.velnono.tastyfish.iap.coins.50k",
		"com.velnono.tastyfish.iap.coins.100k",
		"com.velnono.tastyfish.iap.doublecoins",
		"com.velnono.tastyfish.iap.fishunlock"
	};
	
	/// <summary>
	/// Item id of the purchase in progress; the completion, failure and timeout paths reset it to
	/// 0.
	/// </summary>
	private static int currentPurchase = 0;
	private static float productTimer = 0f;
	
	//Android
	private static string GoogleIABKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	// Android uses this
	private static List<GoogleSkuInfo> googleSkus;
	
	/// <summary>
	/// Returns the localized display name for an item id. Unknown ids give an empty string, as they
	/// also do in GetDescription, GetSpriteName and GetCoins.
	/// </summary>
	public static string GetName(int itemId) {
		switch (itemId) {
			case FRY_PACK:
				return TastyFishStrings.Get("Iap_Fry");
			case GUPPY_PACK:
				return TastyFishStrings.Get("Iap_Guppy");
			case ANCHOVY_PACK:
				return TastyFishStrings.Get("Iap_Anchovy");
			case CARP_PACK:
				return TastyFishStrings.Get("Iap_Carp");
			case COD_PACK:
				return TastyFishStrings.Get("Iap_Cod");
			case DOUBLE_CASH:
				return TastyFishStrings.Get("Iap_Clam");
			case FISH_UNLOCK:
				return TastyFishStrings.Get("Iap_FishTank");
			default:
				return string.Empty;
		}
	}
	
	public static string GetDescription(int itemId) {
		switch (itemId) {
			case FRY_PACK:
				return TastyFishStrings.Get("IapDec_Fry");
			case GUPPY_PACK:
				return TastyFishStrings.Get("IapDec_Guppy");
			case ANCHOVY_PACK:
				return TastyFishStrings.Get("IapDec_Anchovy");
			case CARP_PACK:
				return TastyFishStrings.Get("IapDec_Carp");
			case COD_PACK:
				return TastyFishStrings.Get("IapDec_Cod");
			case DOUBLE_CASH:
				return TastyFishStrings.Get("IapDec_Clam");
			case FISH_UNLOCK:
				return TastyFishStrings.Get("IapDec_FishTank");
			default:
				return string.Empty;
		}
	}
	
	public static string GetSpriteName(int itemId) {
		switch (itemId) {
			case FRY_PACK:
				return "GUI-Icon-Cash-CoinStack-1";
			case GUPPY_PACK:
				return "GUI-Icon-Cash-CoinStack-3";
			case ANCHOVY_PACK:
				return "GUI-Icon-Cash-CoinStack-4";
			case CARP_PACK:
				return "GUI-Icon-Cash-CoinPile-2";
			case COD_PACK:
				return "GUI-Icon-Cash-CoinPile-3";
			case DOUBLE_CASH:
				return "GUI-Icon-IAP-CoinClam-0";
			case FISH_UNLOCK:
				return "GUI-Icon-IAP-FishTank-5";
			default:
				return string.Empty;
		}
	}
	
	/// <summary>
	/// Returns display text, not a number: the coin amount with a thousands separator for packs, or
	/// a short label for the two unlocks.
	/// </summary>
	public static string GetCoins(int itemId) {
		switch (itemId) {
			case FRY_PACK:
				return "2,000";
			case GUPPY_PACK:
				return "10,000";
			case ANCHOVY_PACK:
				return "25,000";
			case CARP_PACK:
				return "50,000";
			case COD_PACK:
				return "100,000";
			case DOUBLE_CASH:
				return "x2";
			case FISH_UNLOCK:
				return "all";
			default:
				return string.Empty;
		}
	}
	
	/// <summary>
	/// Builds the store product id by appending a suffix to the common prefix. An id outside 2000
	/// to 2006 returns the bare prefix, which matches no SKU, so GetPrice then falls through to its
	/// default.
	/// </summary>
	private static string GetProductID(int itemId) {
		string productId = "com.velnono.tastyfish.iap.";
		switch (itemId) {
			case FRY_PACK:
				productId += "coins.2k";
				break;
			case GUPPY_PACK:
				productId += "coins.10k";
				break;
			case ANCHOVY_PACK:
				productId += "coins.25k";
				break;
			case CARP_PACK:
				productId += "coins.50k";
				break;
			case COD_PACK:
				productId += "coins.100k";
				break;
			case DOUBLE_CASH:
				productId += "doublecoins";
				break;
			case FISH_UNLOCK:
				productId += "fishunlock";
				break;
		}

		return productId;
	}
		
	/// <summary>
	/// Applies a completed purchase. Coin packs credit the StoreManager on the open store panel,
	/// while the two unlocks store their flag, set the static flag and disable their store entry.
	/// An id of 0 from GetItemId matches no case and grants nothing.
	/// </summary>
	private static void FinishedPurchase(int iapId) {
		// Uses GameObject.Find because UIManager is destroyed when iap is opened
		StoreManager sm = GameObject.Find("GUI-Panel-Store(Clone)").GetComponent<StoreManager>();
	
		// Determine product type (coin pack or nonconsumable), proceed with award based on product type.
		switch (iapId) {
			case FRY_PACK:
				sm.AddCoins(GUPPY_PACK);
				StatisticsTracker.RecordEvent("IAP: 2k Purchased");
				break;
				
			case GUPPY_PACK:
				sm.AddCoins(10000);
				StatisticsTracker.RecordEvent("IAP: 10k Purchased");
				break;
			
			case ANCHOVY_PACK:
				sm.AddCoins(25000);
				StatisticsTracker.RecordEvent("IAP: 25k Purchased");
				break;
				
			case CARP_PACK:
				sm.AddCoins(50000);
				StatisticsTracker.RecordEvent("IAP: 50k Purchased");
				break;
				
			case COD_PACK:
				sm.AddCoins(100000);
				StatisticsTracker.RecordEvent("IAP: 100k Purchased");
				break;
				
			case DOUBLE_CASH:
				GamePrefs.SetInt(doubleCashKey, 1);
				doubleCashEnabled = true;
				StatisticsTracker.RecordOneTimeEvent("IAP: Double Coins Purchased");
				sm.DisableIAP(iapId);
				break;
				
			// Besides setting the flag, six FreePurchase calls grant store entries at no cost
			// before the tank offer is disabled.
			case FISH_UNLOCK:
				GamePrefs.SetInt(fishUnlockKey, 1);
				fishUnlockEnabled = true;
				StatisticsTracker.RecordOneTimeEvent("IAP: Fish Unlock Purchased");
				sm.FreePurchase(1);
				sm.FreePurchase(3);
				sm.FreePurchase(2);
				sm.FreePurchase(6);
				sm.FreePurchase(4);
				sm.FreePurchase(5);
				sm.DisableIAP(iapId);
				break;
		}
	}
	
	/// <summary>
	/// Only the two one-time items can be owned. Coin packs are consumed after purchase and always
	/// report false here, so their price stays visible.
	/// </summary>
	private static bool IsPurchased(int iapId) {
		if (iapId == DOUBLE_CASH) {
			return GamePrefs.GetBestInt(doubleCashKey) == 1;
		} else if (iapId == FISH_UNLOCK) {
			return (GamePrefs.GetBestInt(fishUnlockKey) == 1);
		}
		
		return false;
	}
	
	// Last thing we do when the user closes the threater panel
	public static void CloseTransactionOutcome() {
		tfMain.uiManager.RemovetransactionOutcome();
		
		if (!productsReady) {
			// no shopping left
			GetCash.CloseIAP();
		}
	}

	/// <summary>
	/// The reverse of GetProductID, applied to strings that come back from Google Play. An
	/// unrecognized product id gives 0.
	/// </summary>
	private static int GetItemId(string iapId) {
		if (iapId.Equals("com.velnono.tastyfish.iap.coins.2k")) {
			return FRY_PACK;
		} else if (iapId.Equals("com.velnono.tastyfish.iap.coins.10k")) {
			return GUPPY_PACK;
		} else if (iapId.Equals("com.velnono.tastyfish.iap.coins.25k")) {
			return ANCHOVY_PACK;
		} else if (iapId.Equals("com.velnono.tastyfish.iap.coins.50k")) {
			return CARP_PACK;
		} else if (iapId.Equals("com.velnono.tastyfish.iap.coins.100k")) {
			return COD_PACK;
		} else if (iapId.Equals("com.velnono.tastyfish.iap.doublecoins")) {
			return DOUBLE_CASH;
		} else if (iapId.Equals("com.velnono.tastyfish.iap.fishunlock")) {
			return FISH_UNLOCK;
		} else {
			return 0;
		}
	}
		
	/// <summary>
	/// Raises each of the six fish that is still below level 1 to level 1. Start calls it when the
	/// fish unlock flag is stored, which reapplies the unlock on every launch.
	/// </summary>
	void CheckFishUnlock() {
		if (PufferFish.GetLevelForStore() < 1)
			PufferFish.Unlock();
		
		if (SpeedFish.GetLevelForStore() < 1)
			SpeedFish.Unlock();
		
		if (MitosisFish.GetLevelForStore() < 1)
			MitosisFish.Unlock();
		
		if (PiranhaFish.GetLevelForStore() < 1)
			PiranhaFish.Unlock();
		
		if (RainbowFish.GetLevelForStore() < 1)
			RainbowFish.Unlock();
		
		if (SuctionFish.GetLevelForStore() < 1)
			SuctionFish.Unlock();
	}

	// IAP Initialization
	void Start() {
		// The tfMain on the main camera supplies mobileMode, which decides between billing and
		// direct grants.
		main = Camera.mainCamera.GetComponent<tfMain>();
	
		// Compared with 1, the value that the purchase and restore paths write.
		doubleCashEnabled = (1 == GamePrefs.GetBestInt (doubleCashKey));
		fishUnlockEnabled = (1 == GamePrefs.GetBestInt (fishUnlockKey));

		if (fishUnlockEnabled)
			CheckFishUnlock ();

		GetProductInfo();
	}
			
	//available always for showcasing to player
	public static string GetPrice(int itemId) {		
		// Lookup order: an owned item returns an empty string, then the cached SKU price in the
		// store's own formatting, then the fixed USD fallback. For example, CARP_PACK before the
		// SKU list arrives returns "USD 3.99".
		if (IsPurchased(itemId)) {
			return string.Empty;
		}
				
		// googleSkus stays null until AndroidQueryInventoryPricesSucceeded stores the list.
		if (googleSkus != null) {		
			foreach(GoogleSkuInfo sku in googleSkus) {					
				if(sku.productId.Equals(GetProductID(itemId))) {
					return sku.price;
				}
			}
		}
		
		// hard coded prices, our last resort
		switch(itemId) {
		case FRY_PACK:
			return "USD 0.99";
		case GUPPY_PACK:
			return "USD 1.99";
		case ANCHOVY_PACK:
			return "USD 2.99";
		case CARP_PACK:
			return "USD 3.99";
		case COD_PACK:
			return "USD 5.99";
		case DOUBLE_CASH:
			return "USD 1.99";
		case FISH_UNLOCK:
			return "USD 1.99";
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Records the item and, in mobile mode, shows the loading UI, opens the purchase state and
	/// subscribes to the result events before asking Google Play to buy.
	/// </summary>
	public static void Purchase(int iapId) {
		currentPurchase = iapId;
	
		if (main.mobileMode) {
			tfMain.uiManager.ShowLoading();		
			
			inPurchaseState = true;
			
			GoogleIABManager.purchaseSucceededEvent += PurchaseSuccessful;
			GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
			
			GoogleIAB.purchaseProduct(GetProductID(iapId));
		} else {
			FinishedPurchase(iapId);
		}
	}
			
	// Initialize the billing service and request the product list
	public static void GetProductInfo() {
		// main may still be null if this runs before this component's Start.
		if (main == null) {
			main = Camera.mainCamera.GetComponent<tfMain>();
		}
		
		// Mobile mode starts the asynchronous chain and resets the timer that Update checks.
		// Otherwise prices never come from the store, so productsReady is set at once.
		if (main.mobileMode) {
			GoogleIAB.init(GoogleIABKey);

			GoogleIABManager.billingSupportedEvent += BillingSupported;
			GoogleIABManager.billingNotSupportedEvent += BillingNotSupported;
			
			productTimer = 0f;
			productsReady = false;
			gettingProducts = true;
		} else {
			productsReady = true;
			gettingProducts = false;
		}
		
		// clear last purchase
		currentPurchase = 0;
	}
	
	/// <summary>
	/// Ends the price query with a false result. productsReady stays false, so GetPrice keeps its
	/// fallback prices and CloseTransactionOutcome closes the IAP screen.
	/// </summary>
	public static void BillingNotSupported(string error) {
		gettingProducts = false;
		
		if (productListReceived != null) {
			productListReceived(false);
		}
		currentPurchase = 0;
	}
	
	/// <summary>
	/// Billing is available, so the price query is sent with all seven ids. Its reply goes to
	/// AndroidQueryInventoryPricesSucceeded or AndroidQueryInventoryPricesFailed.
	/// </summary>
	public static void BillingSupported() { 
		GoogleIABManager.queryInventorySucceededEvent +=  AndroidQueryInventoryPricesSucceeded;		
		GoogleIABManager.queryInventoryFailedEvent +=  AndroidQueryInventoryPricesFailed;
		
		GoogleIAB.queryInventory( productIdentifiers );
	}
	
	/// <summary>
	/// Restores the one-time items by querying owned purchases. If the product list is not ready
	/// yet, it starts GetProductInfo and sets queueRestorePurchase so the price success handler
	/// calls back here.
	/// </summary>
	public static void RestorePurchases() {
		if (productsReady) {
			queueRestorePurchase = false;
		
			GoogleIABManager.queryInventorySucceededEvent += AndroidQueryInventorySucceeded;		
			GoogleIABManager.queryInventoryFailedEvent += AndroidQueryInventoryFailed;
			
			GoogleIAB.queryInventory( productIdentifiers );
			
			tfMain.uiManager.ShowLoading();
		} else {
			GetProductInfo();
			queueRestorePurchase = true;
		}
	}
	
	/// <summary>
	/// Has the same outcome as BillingNotSupported, and also detaches the price handler pair so a
	/// later inventory query from a restore or a failed purchase does not reach it.
	/// </summary>
	public static void AndroidQueryInventoryPricesFailed(string error) {
		gettingProducts = false;
		
		if (productListReceived != null) {
			productListReceived(false);
		}
		currentPurchase = 0;
		
		GoogleIABManager.queryInventoryFailedEvent -=  AndroidQueryInventoryPricesFailed;
		GoogleIABManager.queryInventorySucceededEvent -= AndroidQueryInventoryPricesSucceeded;
	}
	
	/// <summary>
	/// Caches the SKUs for GetPrice and clears gettingProducts so Update stops its timer. It runs a
	/// queued restore before announcing the list with true; the purchases list is not used here.
	/// </summary>
	public static void AndroidQueryInventoryPricesSucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		googleSkus = skus;
	
		gettingProducts = false;
						
		if (queueRestorePurchase) {
			RestorePurchases();
		}
		
		productsReady = true;
		
		if (productListReceived != null) {
			productListReceived(true);
		}
		
		currentPurchase = 0; // clear last purchase
	
		GoogleIABManager.queryInventoryFailedEvent -=  AndroidQueryInventoryPricesFailed;
		GoogleIABManager.queryInventorySucceededEvent -= AndroidQueryInventoryPricesSucceeded;
	}
	
	/// <summary>
	/// On restore failure, removes the loading UI, shows a failed outcome under the restore title
	/// and detaches both restore handlers.
	/// </summary>
	public static void AndroidQueryInventoryFailed(string error) {
		tfMain.uiManager.RemoveLoading();
		
		tfMain.uiManager.ShowIAPTransactionOutcome(TastyFishStrings.Get("Prompt_Restore"), TastyFishStrings.Get("Prompt_Failed"));
		
		GoogleIABManager.queryInventoryFailedEvent -=  AndroidQueryInventoryFailed;
		GoogleIABManager.queryInventorySucceededEvent -= AndroidQueryInventorySucceeded;
	}
	
	/// <summary>
	/// Grants each purchase in the Purchased state through FinishedRestorePurchase, then shows a
	/// successful outcome even when nothing was restored.
	/// </summary>
	public static void AndroidQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {		
		foreach (GooglePurchase purchase in purchases) {
			if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
				FinishedRestorePurchase(purchase);
			}
		}

		currentPurchase = 0; // clear last purchase
		
		tfMain.uiManager.RemoveLoading();
		
		tfMain.uiManager.ShowIAPTransactionOutcome(TastyFishStrings.Get("Prompt_Restore"), TastyFishStrings.Get("Prompt_Successful"));
		
		GoogleIABManager.queryInventoryFailedEvent -=  AndroidQueryInventoryFailed;
		GoogleIABManager.queryInventorySucceededEvent -= AndroidQueryInventorySucceeded;
	}
	
	/// <summary>
	/// Runs only while a purchase opened by Purchase is pending, so success events at other times
	/// grant nothing. The item to grant comes from the returned product id, not from
	/// currentPurchase.
	/// </summary>
	public static void PurchaseSuccessful(GooglePurchase purchase) {
		if (inPurchaseState) {
			try {
				string productId = purchase.productId;
				string developerPayload = purchase.developerPayload;

				// We have to consume product first because GPG does check for purchased items so it would have an already owned error.			
				GoogleIAB.consumeProduct(productId);
				
				inPurchaseState = false;
				
				GoogleIABManager.purchaseSucceededEvent -= PurchaseSuccessful;
						
				FinishedPurchase(GetItemId(productId));
	
				tfMain.uiManager.RemoveLoading();
				
				tfMain.uiManager.ShowIAPTransactionOutcome (TastyFishStrings.Get("Prompt_Transaction"), TastyFishStrings.Get("Prompt_Successful"));
				
				currentPurchase = 0;
			} catch (Exception) {
				// this should never happen, but we ned to protect against it anyway
			}
		}
	}
	
	/// <summary>
	/// Applies restored ownership for the two one-time items only, so coin packs in the list are
	/// ignored. Each check skips an item that is already enabled, so repeated restores do not run
	/// the unlock again. The store panel may not be open, which is why StoreManager is optional
	/// here.
	/// </summary>
	private static void FinishedRestorePurchase(GooglePurchase purchase) {
		string productId = purchase.productId;
		string developerPayload = purchase.developerPayload;
		
		StoreManager sm = null;
		
		if (GameObject.Find("GUI-Panel-Store(Clone)") != null) {
			sm = GameObject.Find("GUI-Panel-Store(Clone)").GetComponent<StoreManager>();
		}
		
		if (productId.Equals("com.velnono.tastyfish.iap.doublecoins") && !doubleCashEnabled) {
			GamePrefs.SetInt(doubleCashKey, 1);
			doubleCashEnabled = true;
			
			// Unlock our purchase if we are restoring without having purchase it first
			if (sm != null) {
				sm.DisableIAP(DOUBLE_CASH);
			}
		}
		
		if (productId.Equals("com.velnono.tastyfish.iap.fishunlock") && !fishUnlockEnabled) {
			fishUnlockEnabled = true;
			GamePrefs.SetInt(fishUnlockKey, 1);
			// MitosisFish.Unlock raises only level 0 to 1, so an existing upgrade there is kept.
			SpeedFish.Unlock();
			SuctionFish.Unlock();
			MitosisFish.Unlock();
			PufferFish.Unlock();
			PiranhaFish.Unlock();
			RainbowFish.Unlock();
			
			// Unlock our purchase if we are restoring without having purchase it first
			if (sm != null) {
				sm.FreePurchase(1);
				sm.FreePurchase(3);
				sm.FreePurchase(2);
				sm.FreePurchase(6);
				sm.FreePurchase(4);
				sm.FreePurchase(5);
				sm.DisableIAP(FISH_UNLOCK);
			}
		}
	}
	
	/// <summary>
	/// After a failed purchase, the inventory is queried so that purchases still held by the
	/// account, other than the two one-time items, get consumed by
	/// QueryInventoryConsumeCheckSuccessful.
	/// </summary>
	public static void PurchaseFailed(string iapId) {
		inPurchaseState = false;
		tfMain.uiManager.RemoveLoading();
		tfMain.uiManager.ShowIAPTransactionOutcome (TastyFishStrings.Get("Prompt_Transaction"), TastyFishStrings.Get("Prompt_Failed"));
		currentPurchase = 0; // clear last purchase
		GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
		
		GoogleIABManager.queryInventorySucceededEvent +=  QueryInventoryConsumeCheckSuccessful;		
		GoogleIABManager.queryInventoryFailedEvent +=  QueryIventoryConsumeCheckFailed;
		
		GoogleIAB.queryInventory( productIdentifiers );
	}
		
	public static void QueryIventoryConsumeCheckFailed(string error) {
		
	}
	
	/// <summary>
	/// Consumes every owned purchase that is not one of the two one-time items, including product
	/// ids that GetItemId maps to 0. Nothing is granted for these.
	/// </summary>
	public static void QueryInventoryConsumeCheckSuccessful(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		// we call this to only consume unknown IAPs
		GoogleIABManager.queryInventorySucceededEvent -=  QueryInventoryConsumeCheckSuccessful;
	
		foreach (GooglePurchase purchase in purchases) {
			if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
				int itemId = GetItemId(purchase.productId);
				
				if (itemId != FISH_UNLOCK && itemId != DOUBLE_CASH) {
					try {		
						GoogleIAB.consumeProduct(purchase.productId);
					} catch (Exception) {
						// this should never happen, but we ned to protect against it anyway
					}
				}
			}
		}
	}
	
	/// <summary>
	/// While a price query is pending, adds up frame time. Past 60 seconds it reports false,
	/// detaches the billing and price handlers and ends the pending state, so a reply that arrives
	/// later is not handled. productsReady is left false.
	/// </summary>
	void Update() {		
		if (gettingProducts) {
			productTimer += Time.deltaTime;
			
			if (productTimer > PRODUCT_TIMEOUT) {
								
				if (productListReceived != null) {
					productListReceived(false);
				}

				// remove listeners from billing supported, not supported
				GoogleIABManager.billingSupportedEvent -= BillingSupported;
				GoogleIABManager.billingNotSupportedEvent -= BillingNotSupported;
		
				// remove listeners from product pricing, since we have our list and are done with it
				GoogleIABManager.queryInventoryFailedEvent -= AndroidQueryInventoryPricesFailed;
				GoogleIABManager.queryInventorySucceededEvent -= AndroidQueryInventoryPricesSucceeded;
				
				gettingProducts = false;
				currentPurchase = 0;
			}
		}
	}
}
