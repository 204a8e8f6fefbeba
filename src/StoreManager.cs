/*
 * Runs the in-game store screen: a fish tab of six unlockable fish, an items tab of six consumable
 * items, and a popup of in-app purchase offers, plus three perk slots and three item slots that
 * hold the equipped ids. All ownership, counts, currency and slot contents live in GamePrefs and
 * other static managers; this component only reads them, writes slot and counter prefs, and keeps
 * the grids, slot sprites and slot buttons in step. Start must finish before OnEnable does
 * anything, and SetupIAP must come before SetupItems because AddIap writes into iapGrid. A slot
 * value of 0 means empty throughout.
 */
using UnityEngine;

public class StoreManager : MonoBehaviour {
	public const string PERK1 = "Perk1";
	public const string PERK2 = "Perk2";
	public const string PERK3 = "Perk3";
	public const string ITEM1 = "Item1";
	public const string ITEM2 = "Item2";
	public const string ITEM3 = "Item3";
	/// <summary>
	/// Pref key counting fish bought or unlocked; GetScaledCost uses it to price the next locked
	/// fish.
	/// </summary>
	public const string FISH_PURCHASE_COUNT = "fishPurchaseCount";

	private UILabel totalCoins;
	private ItemGrid fishGrid;
	private ItemGrid itemsGrid;
	private IAPGrid iapGrid;
	private GameObject iapPopup;

	private UISprite perk1Sprite, perk2Sprite, perk3Sprite,
	item1Sprite, item2Sprite, item3Sprite;

	private PerkButton perk1Button, perk2Button, perk3Button,
	item1Button, item2Button, item3Button;

	/// <summary>
	/// The left panel holds the fish tab and perk slots, the right panel the items tab and item
	/// slots; they slide in from opposite sides.
	/// </summary>
	Transform left, right;
	/// <summary>
	/// Unity calls OnEnable before Start on first activation, so OnEnable checks this flag to skip
	/// its refresh until the fields below are assigned.
	/// </summary>
	private bool setupFinished = false;
	private TweenPosition fishTabTween;
	private TweenPosition itemsTabTween;
	private TweenPosition fishListTween;
	private TweenPosition itemsListTween;
	/// <summary>
	/// At most one tab is normally open; these flags drive the toggles, the swap prompt in
	/// CanSetPerk and the tab restore in CloseIAP.
	/// </summary>
	private bool fishOpened = false;
	private bool itemsOpened = false;
	/// <summary>
	/// Tab and selected entry saved by ShowIAP so CloseIAP can reopen them.
	/// </summary>
	private ItemGrid previousGrid;
	private StoreItemButton previousItem;

	/// <summary>
	/// Shared scratch vector; every tab method overwrites it before use, so no value survives
	/// between calls.
	/// </summary>
	private Vector3 temp = new Vector3();

	void Start() {
        setupFinished = true;
		totalCoins = gameObject.transform.Find("Top").Find("TotalClams").GetComponent<UILabel>();

		// Takes the fish grid as the first ItemGrid found under this object and the items grid as
		// the second, so the hierarchy order must stay that way.
		ItemGrid[] itemGrids = gameObject.GetComponentsInChildren<ItemGrid>();
		itemsGrid = itemGrids[1];
		fishGrid = itemGrids[0];

		Transform bottom = gameObject.transform.Find("Bottom");
		left = bottom.Find("Left");
		right = bottom.Find("Right");

		perk1Sprite = left.Find("Perk1Sprite").GetComponent<UISprite>();
		perk2Sprite = left.Find("Perk2Sprite").GetComponent<UISprite>();
		perk3Sprite = left.Find("Perk3Sprite").GetComponent<UISprite>();
		perk1Button = left.Find("Perk1Slot").GetComponent<PerkButton>();
		perk2Button = left.Find("Perk2Slot").GetComponent<PerkButton>();
		perk3Button = left.Find("Perk3Slot").GetComponent<PerkButton>();
		item1Sprite = right.Find("Item1Sprite").GetComponent<UISprite>();
		item2Sprite = right.Find("Item2Sprite").GetComponent<UISprite>();
		item3Sprite = right.Find("Item3Sprite").GetComponent<UISprite>();
		item1Button = right.Find("Item1Slot").GetComponent<PerkButton>();
		item2Button = right.Find("Item2Slot").GetComponent<PerkButton>();
		item3Button = right.Find("Item3Slot").GetComponent<PerkButton>();
		fishTabTween = left.GetComponent<TweenPosition>();
		itemsTabTween = right.GetComponent<TweenPosition>();

		// A closed tab sits 200 units off screen and an open one at the edge, both shifted by the
		// camera offset; with an offset of 10 the fish tab goes from -210 (closed) to -10 (open),
		// and the items tab mirrors it at +210 and +10.
		temp = left.localPosition;
		temp.x = -200 - tfMain.cameraXOffset;
		left.localPosition = temp;
		fishTabTween.from = temp;
		temp.x = 0- tfMain.cameraXOffset;
		fishTabTween.to = temp;

		temp = right.localPosition;
		temp.x = 200 + tfMain.cameraXOffset;
		right.localPosition = temp;
		itemsTabTween.from = temp;
		temp.x = 0 + tfMain.cameraXOffset;
		itemsTabTween.to = temp;

		Transform fishList = left.Find("ItemPanel2");
		Transform itemsList = right.Find("ItemPanel2");

		fishListTween = fishList.GetComponent<TweenPosition>();
		itemsListTween = itemsList.GetComponent<TweenPosition>();
		// The tweens' finish messages (FishTweenOpened and the like) are sent to the list objects
		// themselves.
		fishListTween.eventReceiver = fishList.gameObject;
		itemsListTween.eventReceiver = itemsList.gameObject;

		// Lists start in their closed spot (±100); OpenFishTab and OpenItemsTab slide them to ±64.
		temp = fishListTween.gameObject.transform.localPosition;
		temp.x = -100;
		fishListTween.gameObject.transform.localPosition = temp;
		temp = itemsListTween.gameObject.transform.localPosition;
		temp.x = 100;
		itemsListTween.gameObject.transform.localPosition = temp;
    
		// Both open flags are still false here, so this opens the fish tab and the close call on
		// the items tab does nothing.
		FishTabSelected();

		SetupIAP();
		SetupItems();

		// Perk slot sprites are hidden when the slot pref is 0; filled slots get their icon
		// through GetPreferenced during SetupItems.
		if (GamePrefs.GetInt(PERK1, 0) == 0) perk1Sprite.gameObject.SetActiveRecursively(false);
		if (GamePrefs.GetInt(PERK2, 0) == 0) perk2Sprite.gameObject.SetActiveRecursively(false);
		if (GamePrefs.GetInt(PERK3, 0) == 0) perk3Sprite.gameObject.SetActiveRecursively(false);
		UpdatePref(GamePrefs.GetInt(ITEM1, 0), item1Sprite);
		UpdatePref(GamePrefs.GetInt(ITEM2, 0), item2Sprite);
		UpdatePref(GamePrefs.GetInt(ITEM3, 0), item3Sprite);
	}

	/// <summary>
	/// True if the id sits in any of the three item slots; perk slots are not checked.
	/// </summary>
	public static bool IsItemEquiped(int itemId) {
		return GamePrefs.GetInt(ITEM1) == itemId ||
			GamePrefs.GetInt(ITEM2) == itemId ||
				GamePrefs.GetInt(ITEM3) == itemId;
	}

	/// <summary>
	/// Same check as IsItemEquiped, but over the three perk slots.
	/// </summary>
	public static bool IsFishEquiped(int itemId) {
		return GamePrefs.GetInt(PERK1) == itemId ||
			GamePrefs.GetInt(PERK2) == itemId ||
				GamePrefs.GetInt(PERK3) == itemId;
	}

	private void SetupIAP() {
		iapPopup = GameObject.Find("GUI-Panel-IAP");
		iapGrid = iapPopup.GetComponentInChildren<IAPGrid>();
		// Finds the popup while it is still active, since GameObject.Find skips inactive objects,
		// then hides it until ShowIAP.
		iapPopup.SetActiveRecursively(false);
	}

	void OnEnable() {
		if(setupFinished) {
		// Repeats the slot refresh from Start each time the store is shown again, since purchases
		// and slot changes may have happened elsewhere.
		if (GamePrefs.GetInt(PERK1, 0) == 0) perk1Sprite.gameObject.SetActiveRecursively(false);
		if (GamePrefs.GetInt(PERK2, 0) == 0) perk2Sprite.gameObject.SetActiveRecursively(false);
		if (GamePrefs.GetInt(PERK3, 0) == 0) perk3Sprite.gameObject.SetActiveRecursively(false);
		
		UpdateListItems();
		UpdatePref(GamePrefs.GetInt(ITEM1, 0), item1Sprite);
		UpdatePref(GamePrefs.GetInt(ITEM2, 0), item2Sprite);
		UpdatePref(GamePrefs.GetInt(ITEM3, 0), item3Sprite);

		UpdateIAPs();
		// Keeps the IAP popup closed when the store reopens with a tab already open.
		if (fishOpened || itemsOpened) iapPopup.SetActiveRecursively(false);
		}
	}

	private void UpdateIAPs() {
		// Greys out IAP entries 2004 and 2005 once IAPManager reports the matching flag as
		// enabled.
		if (IAPManager.doubleCashEnabled) DisableIAP(2004);
		if (IAPManager.fishUnlockEnabled) DisableIAP(2005);
	}

	/// <summary>
	/// Hides an item slot sprite when the slot is empty or the player holds none of that item;
	/// otherwise shows it and marks the grid entry as equipped with its current count.
	/// </summary>
	private void UpdatePref(int itemId, UISprite sprite) {
		if (itemId == 0 || ItemManager.GetCount(itemId) == 0) {
			sprite.gameObject.SetActiveRecursively(false);
			return;
		}

		sprite.gameObject.SetActiveRecursively(true);
		itemsGrid.UpdateItem(itemId, GetLevel(itemId), true);
	}

	/// <summary>
	/// Refreshes every fish entry's text, price and level, then each item entry's owned count;
	/// GetPreferenced also re-applies slot icons and button ids as a side effect.
	/// </summary>
	private void UpdateListItems() {
		UpdateListItem(ItemId.SpeedFish);
		UpdateListItem(ItemId.SuctionFish);
		UpdateListItem(ItemId.MitosisFish);
		UpdateListItem(ItemId.PufferFish);
		UpdateListItem(ItemId.PiranhaFish);
		UpdateListItem(ItemId.RainbowFish);

		itemsGrid.UpdateItem(ItemId.Phale, ItemManager.GetCount(ItemId.Phale), GetPreferenced(ItemId.Phale));
		itemsGrid.UpdateItem(ItemId.ProtestorBoat, ItemManager.GetCount(ItemId.ProtestorBoat), GetPreferenced(ItemId.ProtestorBoat));
		itemsGrid.UpdateItem(ItemId.MysteryFish, ItemManager.GetCount(ItemId.MysteryFish), GetPreferenced(ItemId.MysteryFish));
		itemsGrid.UpdateItem(ItemId.Squid, ItemManager.GetCount(ItemId.Squid), GetPreferenced(ItemId.Squid));
		itemsGrid.UpdateItem(ItemId.Starfish, ItemManager.GetCount(ItemId.Starfish), GetPreferenced(ItemId.Starfish));
		itemsGrid.UpdateItem(ItemId.Pearl, ItemManager.GetCount(ItemId.Pearl), GetPreferenced(ItemId.Pearl));
	}

	private void UpdateListItem(int itemId) {
		// Fish entries play their sound only once the fish is owned (store level above 0).
		bool playSound = !(GetLevel(itemId) == 0);
		fishGrid.UpdateOnEnable(itemId, GetItemDescription(itemId), GetBuyText(itemId), GetCost(itemId), GetLevel(itemId), playSound);
	}

	/// <summary>
	/// Builds the grids once; the order of calls here is the order the entries are added to each
	/// grid.
	/// </summary>
	private void SetupItems() {
		AddFish(ItemId.PufferFish);
		AddFish(ItemId.SpeedFish);
		AddFish(ItemId.RainbowFish);
		AddFish(ItemId.PiranhaFish);
		AddFish(ItemId.SuctionFish);
		AddFish(ItemId.MitosisFish);

		AddItem(ItemId.Starfish);
		AddItem(ItemId.Squid);
		AddItem(ItemId.Phale);
		AddItem(ItemId.ProtestorBoat);
		AddItem(ItemId.MysteryFish);
		AddItem(ItemId.Pearl);

		AddIap(2004);
		AddIap(2005);
		AddIap(2006);
		AddIap(2000);
		AddIap(2001);
		AddIap(2002);
		AddIap(2003);
	}

	/// <summary>
	/// Gathers every display value for one fish and adds it to the fish grid; GetPreferenced also
	/// fills the matching slot icon if the fish is equipped.
	/// </summary>
	private void AddFish(int itemId) {
		bool playSound = !(GetLevel (itemId) == 0);
		fishGrid.AddItem(this,
			itemId,
			GetSpriteName(itemId),
			GetItemName(itemId),
			GetItemDescription(itemId),
			GetBuyText(itemId),
			GetCost(itemId),
			GetLevel(itemId),
			GetPreferenced(itemId),
			playSound);
	}

	/// <summary>
	/// Same as AddFish for the items grid, without the sound flag.
	/// </summary>
	private void AddItem(int itemId) {
		itemsGrid.AddItem(this,
			itemId,
			GetSpriteName(itemId),
			GetItemName(itemId),
			GetItemDescription(itemId),
			GetBuyText(itemId),
			GetCost(itemId),
			GetLevel(itemId),
			GetPreferenced(itemId));
	}

	private void AddIap(int itemId) {
		string spriteName = IAPManager.GetSpriteName(itemId);
		string iapName = IAPManager.GetName(itemId);
		string iapDesc = IAPManager.GetDescription(itemId);
		string iapCoins = IAPManager.GetCoins(itemId);
		string iapPrice = IAPManager.GetPrice(itemId);
		iapGrid.AddItem(this, itemId, spriteName, iapName, iapDesc, iapCoins, iapPrice);
	}

	/// <summary>
	/// A fish counts as purchased at store level above 0, any other item once its owned count is
	/// above 0.
	/// </summary>
	public static bool IsPurchased(int itemId) {
		return GetLevel(itemId) != 0; 
	}

	public static bool PlayerHasPurchasedFish() {
		return IsPurchased(ItemId.SpeedFish) ||
			IsPurchased(ItemId.MitosisFish) ||
				IsPurchased(ItemId.PiranhaFish) ||
				IsPurchased(ItemId.RainbowFish) ||
				IsPurchased(ItemId.SuctionFish) ||
				IsPurchased(ItemId.PufferFish);
	}

	/// <summary>
	/// Called from store UI to launch the chosen fish or item in the store scene via DeployFish.
	/// </summary>
	public void DeploySelected(int itemId) {
		DeployFish(itemId); 
	}

	public void Remove() {
		tfMain.storeMode.RemoveFish();
	}

	/// <summary>
	/// Maps each of the twelve store ids to its launch call on tfMain.storeMode; any other id does
	/// nothing.
	/// </summary>
	private void DeployFish(int itemId) {
		switch(itemId) {
		case ItemId.SpeedFish:
			tfMain.storeMode.LaunchSpeedFish();
			break;
		case ItemId.SuctionFish:
			tfMain.storeMode.LaunchSuckerFish();
			break;
		case ItemId.MitosisFish:
			tfMain.storeMode.LaunchMitosisFish();
			break;
		case ItemId.RainbowFish:
			tfMain.storeMode.LaunchRainbowFish();
			break;
		case ItemId.PufferFish:
			tfMain.storeMode.LaunchPufferFish();
			break;
		case ItemId.PiranhaFish:
			tfMain.storeMode.LaunchPiranhaFish();
			break;
		case ItemId.Phale:
			tfMain.storeMode.LaunchPhaleWhale();
			break;
		case ItemId.ProtestorBoat:
			tfMain.storeMode.LaunchProtesterBoat();
			break;
		case ItemId.MysteryFish:
			tfMain.storeMode.LaunchFishDrop();
			break;
		case ItemId.Squid:
			tfMain.storeMode.LaunchSquid();
			break;
		case ItemId.Starfish:
			tfMain.storeMode.LaunchStarfish();
			break;
		case ItemId.Pearl:
			tfMain.storeMode.LaunchPearl();
			break;
		}
	}
	
	/// <summary>
	/// Buys only when the price is positive and the player can afford it; an owned fish prices at 0
	/// and so always reaches ShowNoFunds.
	/// </summary>
	public void Purchase(int itemId) {
		int cost = GetCost(itemId);
		
		if (cost > 0 && StatisticsTracker.GetCurrency() >= cost) {
			// The upgrade runs before the currency is taken, then the label is refreshed from
			// StatisticsTracker rather than computed locally.
			UpgradeItem(itemId);
			StatisticsTracker.RemoveCurrency(cost);
			totalCoins.text = "" + StatisticsTracker.GetCurrency();
			if(IsFish(itemId)) {
				// Counts this fish purchase; once the count reaches 6 the checkCash pref is set to
				// 1, otherwise it is reset to 0.
				int counter = GamePrefs.GetInt(FISH_PURCHASE_COUNT) + 1;
				
				if(counter >= 6)
					GamePrefs.SetInt("checkCash", 1);
				else
					GamePrefs.SetInt("checkCash", 0);
				
				GamePrefs.SetInt(FISH_PURCHASE_COUNT, counter);
				// Every later fish price depends on the purchase count, so the other fish buttons
				// are repriced; buying the first fish moves each locked fish from 1000 to 4000.
				UpdateCosts(itemId);
				// CanSetPerk puts the newly bought fish into the first free perk slot and its
				// result tells the grid whether the fish is now equipped.
				fishGrid.UpdateItem(itemId,
									GetItemDescription(itemId),
									GetBuyText(itemId),
						            GetCost(itemId),
				                    GetLevel(itemId),
				                    CanSetPerk(itemId));
				CanSetPerk(itemId);
				// Fish purchases are logged as one-time events, item purchases as repeatable
				// events.
				StatisticsTracker.RecordOneTimeEvent(GetItemName(itemId) + " purchased");
			} else  {
				itemsGrid.UpdateItem(itemId, GetLevel(itemId), true);
				StatisticsTracker.RecordEvent(GetItemName(itemId) + " purchased");
			}
		}
		else {
			tfMain.uiManager.ShowNoFunds();
		}
	}
	
	/// <summary>
	/// Skips the fish just bought because the fishGrid.UpdateItem call that follows sets its entry
	/// in full.
	/// </summary>
	private void UpdateCosts(int itemId) {
		foreach(StoreItemButton button in fishGrid.buttons) {
			if(button.itemId != itemId) {
				button.UpdateCost(GetCost(button.itemId));
			}
		}
	}
	
	/// <summary>
	/// Unlocks without charging and increments the fish purchase count so later prices follow the
	/// same scale; UnlockItem ignores non-fish ids.
	/// </summary>
	public void FreePurchase(int itemId) {
		UnlockItem(itemId);
		if(IsFish(itemId)) {
			GamePrefs.SetInt(FISH_PURCHASE_COUNT, GamePrefs.GetInt(FISH_PURCHASE_COUNT) + 1);

			fishGrid.UpdateItem(itemId,
			                    GetItemDescription(itemId),
			                    GetBuyText(itemId),
			                    GetCost(itemId),
			                    GetLevel(itemId),
			                    CanSetPerk(itemId));
		} else {
			itemsGrid.UpdateItem(itemId, GetLevel(itemId), true);
		}
	}
	
	/// <summary>
	/// Adds currency and redraws the coin label from the tracker's total.
	/// </summary>
	public void AddCoins(int coins) {
		StatisticsTracker.AddCurrency(coins);
		totalCoins.text = "" + StatisticsTracker.GetCurrency();
	}

	/// <summary>
	/// Fish go through their own Upgrade; every other id gains one owned unit through ItemManager.
	/// </summary>
	private void UpgradeItem(int itemId) {
		switch(itemId) {
		case ItemId.SpeedFish:
			SpeedFish.Upgrade();
			break;
		case ItemId.SuctionFish:
			SuctionFish.Upgrade();
			break;
		case ItemId.MitosisFish:
			MitosisFish.Upgrade();
			break;
		case ItemId.RainbowFish:
			RainbowFish.Upgrade();
			break;
		case ItemId.PufferFish:
			PufferFish.Upgrade();
			break;
		case ItemId.PiranhaFish:
			PiranhaFish.Upgrade();
			break;
		default:
			ItemManager.AddCount(itemId);
			break;
		}
	}

	private void UnlockItem(int itemId) {
		switch(itemId) {
		case ItemId.SpeedFish:
			SpeedFish.Unlock();
			break;
		case ItemId.SuctionFish:
			SuctionFish.Unlock();
			break;
		case ItemId.MitosisFish:
			MitosisFish.Unlock();
			break;
		case ItemId.RainbowFish:
			RainbowFish.Unlock();
			break;
		case ItemId.PufferFish:
			PufferFish.Unlock();
			break;
		case ItemId.PiranhaFish:
			PiranhaFish.Unlock();
			break;
		}
	}

	/// <summary>
	/// Fish prices come from GetScaledCost using the fish's store level, other items use
	/// ItemManager's fixed price; the final return 0 covers a fish id matched by IsFish but not by
	/// the switch.
	/// </summary>
	private int GetCost(int itemId) {
		if(IsFish(itemId)) {
			switch(itemId) {
			case ItemId.SpeedFish:
				return GetScaledCost(SpeedFish.GetLevelForStore());
			case ItemId.SuctionFish:
				return GetScaledCost(SuctionFish.GetLevelForStore());
			case ItemId.MitosisFish:
				return GetScaledCost(MitosisFish.GetLevelForStore());
			case ItemId.RainbowFish:
				return GetScaledCost(RainbowFish.GetLevelForStore());
			case ItemId.PufferFish:
				return GetScaledCost(PufferFish.GetLevelForStore());
			case ItemId.PiranhaFish:
				return GetScaledCost(PiranhaFish.GetLevelForStore());
			}
		}
		else {
			return ItemManager.GetCost(itemId);
		}

		return 0;
	}
	
	/// <summary>
	/// Any owned fish (level above 0) is free; a locked fish costs 1000 when no fish has been
	/// bought, 4000 after one, 8000 after two to five, and 0 once the count is six or more, which
	/// Purchase treats as unbuyable.
	/// </summary>
	public static int GetScaledCost(int level) {
		if(level > 0) return 0;
		
		switch (GamePrefs.GetInt(FISH_PURCHASE_COUNT)) {
		case 0:
			return 1000;
		case 1:
			return 4000;
		case 2:
			return 8000;
		case 3:
			return 8000;
		case 4:
			return 8000;
		case 5:
			return 8000;
		}
		
		return 0;
	}

	private int GetIapCost(int itemId) {
		return ItemManager.GetCost(itemId);
	}

	/// <summary>
	/// For fish this is the store level; for other items it is the owned count, so "level 0" means
	/// not owned in both cases.
	/// </summary>
	private static int GetLevel(int itemId) {
		switch(itemId) {
		case ItemId.SpeedFish:
			return SpeedFish.GetLevelForStore();
		case ItemId.SuctionFish:
			return SuctionFish.GetLevelForStore();
		case ItemId.MitosisFish:
			return MitosisFish.GetLevelForStore();
		case ItemId.RainbowFish:
			return RainbowFish.GetLevelForStore();
		case ItemId.PufferFish:
			return PufferFish.GetLevelForStore();
		case ItemId.PiranhaFish:
			return PiranhaFish.GetLevelForStore();
		default:
			return ItemManager.GetCount(itemId);
		}
	}

	/// <summary>
	/// Icon names used both by grid entries and by the slot sprites; unknown ids get an empty name.
	/// </summary>
	public string GetSpriteName(int itemId) {
		if(IsFish(itemId)) {
			switch(itemId) {
			case ItemId.SpeedFish:
				return "GUI-Icon-Shop-Fish-Speed";
			case ItemId.SuctionFish:
				return "GUI-Icon-Shop-Fish-Sucker";
			case ItemId.MitosisFish:
				return "GUI-Icon-Shop-Fish-Mitosis";
			case ItemId.RainbowFish:
				return "GUI-Icon-Shop-Fish-Rainbow";
			case ItemId.PufferFish:
				return "GUI-Icon-Shop-Fish-Puffer";
			case ItemId.PiranhaFish:
				return "GUI-Icon-Shop-Fish-Piranha";
			}
		}
		else {
			switch(itemId)  {
			case ItemId.Phale:
				return "GUI-Icon-Shop-Item-PhaleWhale";
			case ItemId.ProtestorBoat:
				return "GUI-Icon-Shop-Item-PeaceGreen1";
			case ItemId.MysteryFish:
				return "GUI-Icon-Shop-Item-Fishdrop";
			case ItemId.Squid:
				return "GUI-Icon-Shop-Item-Squid2";
			case ItemId.Starfish:
				return "GUI-Icon-Shop-Item-Starfish9";
			case ItemId.Pearl:
				return "GUI-Icon-Shop-Item-Pearl2";
			}
		}

		return "";
	}
	
	/// <summary>
	/// Display names come from TastyFishStrings by key; unknown ids give an empty string.
	/// </summary>
	private string GetItemName(int itemId) {
		if(IsFish(itemId)) {
			switch(itemId) {
			case ItemId.SpeedFish:
				return TastyFishStrings.Get("Fish_Flash");
			case ItemId.SuctionFish:
				return TastyFishStrings.Get("Fish_Hoover");
			case ItemId.MitosisFish:
				return TastyFishStrings.Get("Fish_Darwin");
			case ItemId.RainbowFish:
				return TastyFishStrings.Get("Fish_Sparkles");
			case ItemId.PufferFish:
				return TastyFishStrings.Get("Fish_Blimp");
			case ItemId.PiranhaFish:
				return TastyFishStrings.Get("Fish_Nibbles");
			}
		}
		else {
			switch(itemId) {
			case ItemId.Phale:
				return TastyFishStrings.Get("Item_Phale");
			case ItemId.ProtestorBoat:
				return TastyFishStrings.Get("Item_Activists");
			case ItemId.MysteryFish:
				return TastyFishStrings.Get("Item_FishDrop");
			case ItemId.Squid:
				return TastyFishStrings.Get("Item_Squid");
			case ItemId.Starfish:
				return TastyFishStrings.Get("Item_Starfish");
			case ItemId.Pearl:
				return TastyFishStrings.Get("Item_Pearl");
			}
		}
		return "";
	}

	private string GetItemDescription(int itemId) {
		if(IsFish(itemId)) {
			switch(itemId) {
			case ItemId.SpeedFish:
				return TastyFishStrings.Get("Description_Flash");
			case ItemId.SuctionFish:
				return TastyFishStrings.Get("Description_Hoover");
			case ItemId.MitosisFish:
				return TastyFishStrings.Get("Description_Darwin");
			case ItemId.RainbowFish:
				return TastyFishStrings.Get("Description_Sparkles");
			case ItemId.PufferFish:
				return TastyFishStrings.Get("Description_Blimp");
			case ItemId.PiranhaFish:
				return TastyFishStrings.Get("Description_Nibbles");
			}
		}
		else {
			switch(itemId) {
			case ItemId.Phale:
				return TastyFishStrings.Get("Description_Phale");
			case ItemId.ProtestorBoat:
				return TastyFishStrings.Get("Description_Activists");
			case ItemId.MysteryFish:
				return TastyFishStrings.Get("Description_FishDrop");
			case ItemId.Squid:
				return TastyFishStrings.Get("Description_Squid");
			case ItemId.Starfish:
				return TastyFishStrings.Get("Description_Starfish");
			case ItemId.Pearl:
				return TastyFishStrings.Get("Description_Pearl");
			}
		}
		return "";
	}

	/// <summary>
	/// Items always show the buy label, locked fish show the unlock label, and owned fish show no
	/// button text.
	/// </summary>
	private string GetBuyText(int itemId) {
		if(!IsFish(itemId)) return TastyFishStrings.Get("Text_Buy");
		if(GetLevel(itemId) == 0) {
			return TastyFishStrings.Get("Text_Unlock");
		}
		return "";
	}

	/// <summary>
	/// Returns whether the id occupies any slot, checking perk slots 1 to 3 then item slots 1 to 3
	/// and stopping at the first match; on a match it also sets that slot's icon and button id.
	/// </summary>
	private bool GetPreferenced(int itemId) {
		if(GamePrefs.GetInt(PERK1, 0) == itemId) {
			SetPreferenceIcon(itemId, 1);
			perk1Button.itemId = itemId;
			return true;
		}
		if(GamePrefs.GetInt(PERK2, 0) == itemId) {
			SetPreferenceIcon(itemId, 2);
			perk2Button.itemId = itemId;
			return true;
		}
		if(GamePrefs.GetInt(PERK3, 0) == itemId) {
			SetPreferenceIcon(itemId, 3);
			perk3Button.itemId = itemId;
			return true;
		}
		if(GamePrefs.GetInt(ITEM1, 0) == itemId) {
			SetPreferenceIcon(itemId, 4);
			item1Button.itemId = itemId;
			return true;
		}
		if(GamePrefs.GetInt(ITEM2, 0) == itemId) {
			SetPreferenceIcon(itemId, 5);
			item2Button.itemId = itemId;
			return true;
		}
		if(GamePrefs.GetInt(ITEM3, 0) == itemId) {
			SetPreferenceIcon(itemId, 6);
			item3Button.itemId = itemId;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Slots 1 to 3 are the perk sprites and 4 to 6 the item sprites; any other slot number is
	/// ignored.
	/// </summary>
	private void SetPreferenceIcon(int itemId, int slot) {
		switch(slot) {
		case 1:
			perk1Sprite.spriteName = GetSpriteName(itemId);
			break;
		case 2:
			perk2Sprite.spriteName = GetSpriteName(itemId);
			break;
		case 3:
			perk3Sprite.spriteName = GetSpriteName(itemId);
			break;
		case 4:
			item1Sprite.spriteName = GetSpriteName(itemId);
			break;
		case 5:
			item2Sprite.spriteName = GetSpriteName(itemId);
			break;
		case 6:
			item3Sprite.spriteName = GetSpriteName(itemId);
			break;
		}
	}

	/// <summary>
	/// Clears only the first slot holding the id, in the same order as GetPreferenced, and hides
	/// its sprite; an id in no slot changes nothing.
	/// </summary>
	public void RemovePerk(int itemId) {
		if(GamePrefs.GetInt(PERK1, 0) == itemId) {
			GamePrefs.SetInt(PERK1, 0);
			perk1Sprite.gameObject.SetActiveRecursively(false);
			perk1Button.itemId = 0;
		}
		else if(GamePrefs.GetInt(PERK2, 0) == itemId) {
			GamePrefs.SetInt(PERK2, 0);
			perk2Sprite.gameObject.SetActiveRecursively(false);
			perk2Button.itemId = 0;
		}
		else if(GamePrefs.GetInt(PERK3, 0) == itemId) {
			GamePrefs.SetInt(PERK3, 0);
			perk3Sprite.gameObject.SetActiveRecursively(false);
			perk3Button.itemId = 0;
		}
		else if(GamePrefs.GetInt(ITEM1, 0) == itemId) {
			GamePrefs.SetInt(ITEM1, 0);
			item1Sprite.gameObject.SetActiveRecursively(false);
			item1Button.itemId = 0;
		}
		else if(GamePrefs.GetInt(ITEM2, 0) == itemId) {
			GamePrefs.SetInt(ITEM2, 0);
			item2Sprite.gameObject.SetActiveRecursively(false);
			item2Button.itemId = 0;
		}
		else if(GamePrefs.GetInt(ITEM3, 0) == itemId) {
			GamePrefs.SetInt(ITEM3, 0);
			item3Sprite.gameObject.SetActiveRecursively(false);
			item3Button.itemId = 0;
		}
	}

	/// <summary>
	/// Tries to equip the id into the first empty slot of its kind and returns true if it did; an
	/// id already in any slot returns false.
	/// </summary>
	public bool CanSetPerk(int itemId) {
		if(PerkIsActive(itemId)) {
			return false;
		}
		
		if(IsFish(itemId)) {
			if(GamePrefs.GetInt(PERK1, 0) == 0) {
				GamePrefs.SetInt(PERK1, itemId);
				perk1Sprite.spriteName = GetSpriteName(itemId);
				perk1Sprite.gameObject.SetActiveRecursively(true);
				perk1Button.itemId = itemId;
				return true;
			}
			if(GamePrefs.GetInt(PERK2, 0) == 0) {
				GamePrefs.SetInt(PERK2, itemId);
				perk2Sprite.spriteName = GetSpriteName(itemId);
				perk2Sprite.gameObject.SetActiveRecursively(true);
				perk2Button.itemId = itemId;
				return true;
			}
			if(GamePrefs.GetInt(PERK3, 0) == 0) {
				GamePrefs.SetInt(PERK3, itemId);
				perk3Sprite.spriteName = GetSpriteName(itemId);
				perk3Sprite.gameObject.SetActiveRecursively(true);
				perk3Button.itemId = itemId;
				return true;
			}
		}
		else {
			// Items must be owned before they can take a slot; fish are checked for ownership only
			// in the swap branch below.
			if(GetLevel(itemId) > 0) {
				if(GamePrefs.GetInt(ITEM1, 0) == 0) {
					GamePrefs.SetInt(ITEM1, itemId);
					item1Sprite.spriteName = GetSpriteName(itemId);
					item1Sprite.gameObject.SetActiveRecursively(true);
					item1Button.itemId = itemId;
					return true;
				}
				if(GamePrefs.GetInt(ITEM2, 0) == 0) {
					GamePrefs.SetInt(ITEM2, itemId);
					item2Sprite.spriteName = GetSpriteName(itemId);
					item2Sprite.gameObject.SetActiveRecursively(true);
					item2Button.itemId = itemId;
					return true;
				}
				if(GamePrefs.GetInt(ITEM3, 0) == 0) {
					GamePrefs.SetInt(ITEM3, itemId);
					item3Sprite.spriteName = GetSpriteName(itemId);
					item3Sprite.gameObject.SetActiveRecursively(true);
					item3Button.itemId = itemId;
					return true;
				}
			}
		}

		// Reached when every matching slot is full or the item is not owned; for an owned id with
		// a tab open it asks the UI to offer a swap.
		if(GetLevel(itemId) > 0) {
			if(fishOpened || itemsOpened) {
				tfMain.uiManager.ShowSwap(itemId);
			}
		}
		return false;
	}
	
	/// <summary>
	/// The six fish ids are the ones with upgrade levels and perk slots; every other id is treated
	/// as an item.
	/// </summary>
	public bool IsFish(int itemId) {
		switch(itemId) {
		case ItemId.PufferFish:	
		case ItemId.PiranhaFish:
		case ItemId.MitosisFish:
		case ItemId.SuctionFish:
		case ItemId.SpeedFish:
		case ItemId.RainbowFish:
			return true;
		}
		return false;
	}

	private bool PerkIsActive(int itemId) {
		if(GamePrefs.GetInt(PERK1, 0) == itemId) return true;
		if(GamePrefs.GetInt(PERK2, 0) == itemId) return true;
		if(GamePrefs.GetInt(PERK3, 0) == itemId) return true;
		if(GamePrefs.GetInt(ITEM1, 0) == itemId) return true;
		if(GamePrefs.GetInt(ITEM2, 0) == itemId) return true;
		if(GamePrefs.GetInt(ITEM3, 0) == itemId) return true;
		return false;
	}
	
	/// <summary>
	/// Toggles between the tabs: a closed fish tab is opened and the items tab closed, an open one
	/// swaps to the items tab. Ignored while either grid is still animating its buttons.
	/// </summary>
	public void FishTabSelected() {
		if(!fishGrid.ButtonsAnimating() && !itemsGrid.ButtonsAnimating()) {
			if(!fishOpened) {
				OpenFishTab();
				CloseItemsTab();
			}
			else {
				OpenItemsTab();
				CloseFishTab();
			}
		}
	}

	/// <summary>
	/// Mirror of FishTabSelected for the items tab.
	/// </summary>
	public void ItemTabSelected() {
		if(!fishGrid.ButtonsAnimating() && !itemsGrid.ButtonsAnimating()) {
			if(!itemsOpened) {
				OpenItemsTab();
				CloseFishTab();
			}
			else {
				OpenFishTab();
				CloseItemsTab();
			}
		}
	}

	/// <summary>
	/// Tweens from wherever the panel is now, so a tab interrupted mid-slide moves smoothly; the
	/// flag guard makes repeat calls harmless.
	/// </summary>
	private void OpenFishTab() {
		if(!fishOpened) {
			fishOpened = true;
			fishTabTween.Reset();
			fishTabTween.from = left.localPosition;
			temp = left.localPosition;
			temp.x = 0- tfMain.cameraXOffset;
			fishTabTween.to = temp;
			fishTabTween.Play(true);

			fishListTween.Reset();
			temp = fishListTween.gameObject.transform.localPosition;
			fishListTween.from = temp;
			temp.x = -64;
			fishListTween.to = temp;
			fishListTween.Play(true);
			// Set after Play; the finish message goes to the fish list object set as eventReceiver
			// in Start.
			fishListTween.callWhenFinished = "FishTweenOpened";
		}
	}
	
	private void OpenItemsTab() {
		if(!itemsOpened) {
			itemsOpened = true;
			itemsTabTween.Reset();
			itemsTabTween.from = right.localPosition;
			temp = right.localPosition;
			temp.x = 0 + tfMain.cameraXOffset;
			itemsTabTween.to = temp;
			itemsTabTween.Play(true);

			itemsListTween.Reset();
			temp = itemsListTween.gameObject.transform.localPosition;
			itemsListTween.from = temp;
			temp.x = 64;
			itemsListTween.to = temp;
			itemsListTween.Play(true);
			itemsListTween.callWhenFinished = "ItemsTweenOpened";
		}
	}
	
	/// <summary>
	/// Collapses any expanded grid entry before sliding the panel back off screen and the list back
	/// to -100.
	/// </summary>
	private void CloseFishTab() {
		if(fishOpened) {
			fishGrid.CloseOpenItem();
			fishOpened = false;
			fishTabTween.Reset();
			temp = left.localPosition;
			fishTabTween.from = temp;
			temp.x = -200 - tfMain.cameraXOffset;
			fishTabTween.to = temp;
			fishTabTween.Play(true);

			fishListTween.Reset();
			temp = fishListTween.gameObject.transform.localPosition;
			fishListTween.from = temp;
			temp.x = -100;
			fishListTween.to = temp;
			fishListTween.Play(true);
			fishListTween.callWhenFinished = "FishTweenClosed";
		}
	}
	
	/// <summary>
	/// Mirror of CloseFishTab on the right side, ending at +200 and +100.
	/// </summary>
	private void CloseItemsTab() {
		if(itemsOpened) {
			itemsGrid.CloseOpenItem();
			itemsOpened = false;
			itemsTabTween.Reset();
			temp = right.localPosition;
			itemsTabTween.from = temp;
			temp.x = 200 + tfMain.cameraXOffset;
			itemsTabTween.to = temp;
			itemsTabTween.Play(true);

			itemsListTween.Reset();
			temp = itemsListTween.gameObject.transform.localPosition;
			itemsListTween.from = temp;
			temp.x = 100;
			itemsListTween.to = temp;
			itemsListTween.Play(true);
			itemsListTween.callWhenFinished = "ItemsTweenClosed";
		}
	}

	/// <summary>
	/// Saves which tab was open and its selected entry before closing both tabs, so CloseIAP can
	/// restore them; with no tab open both saved values are cleared.
	/// </summary>
	public void ShowIAP() {
		if(fishOpened) {
			previousGrid = fishGrid;
			previousItem = fishGrid.selectedItem;
		} else if (itemsOpened) {
			previousGrid = itemsGrid;
			previousItem = itemsGrid.selectedItem;
		} else {
			previousGrid = null;
			previousItem = null;
		}

		CloseFishTab();
		CloseItemsTab();
		iapPopup.GetComponent<IAPTween>().Open();
	}

	/// <summary>
	/// Reopens the saved tab and re-expands the saved entry; with nothing saved only the popup
	/// closes.
	/// </summary>
	public void CloseIAP() {
		iapPopup.GetComponent<IAPTween>().Close();
		if(previousGrid != null) {
			if(previousGrid == fishGrid) {
				OpenFishTab();
			} else {
				OpenItemsTab();
			}
			if(previousItem != null) {
				previousItem.Open();
			}
		}
	}

	public void DisableIAP(int iapId) {
		iapGrid.DisableItem(iapId);
	}

	/// <summary>
	/// The items tab wins if both flags are set; with no tab open nothing happens.
	/// </summary>
	public void ManualSelect(int itemId) {
		if(itemsOpened) {
			itemsGrid.ManuallyOpen(itemId);
		} else if (fishOpened) {
			fishGrid.ManuallyOpen(itemId);
		}
	}

	/// <summary>
	/// Only changes the grid entry's equipped flag; the slot prefs and slot sprites are left as
	/// they are.
	/// </summary>
	public void SetPerkManually(int itemId, bool preferenced) {
		if(IsFish(itemId)) {
			fishGrid.UpdateItem(itemId, preferenced);
		} else {
			itemsGrid.UpdateItem(itemId, preferenced);
		}
	}
}
