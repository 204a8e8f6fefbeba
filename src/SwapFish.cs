/*
 * Fills and handles a prompt that puts a new fish or item in place of one of three equipped ones.
 * Launch titles the prompt by the item's kind, reads the three equipped ids from GamePrefs and
 * gives each to a slot button. PerkSelected, called from a slot button, swaps the chosen id for
 * the new one and closes the prompt. Launch has to run before PerkSelected, because it stores the
 * incoming id in newItem.
 */
using UnityEngine;

public class SwapFish : MonoBehaviour {
	const string FISH_TITLE = "swap fish";
	const string FISH_INSTRUCTIONS = "select which fish to swap out";
	const string FISH_ICON = "GUI-Icon-Shop-Fish";
	
	const string ITEM_TITLE = "swap item";
	const string ITEM_INSTRUCTIONS = "select which item to swap out";
	const string ITEM_ICON = "GUI-Icon-Shop-Item";
	
	UILabel title;
	UILabel instructions;
	UISprite icon;
	
	UISprite swapSprite1;
	UISprite swapSprite2;
	UISprite swapSprite3;
	
	SwapFishButton button1;
	SwapFishButton button2;
	SwapFishButton button3;
	
	int perk1Id;
	int perk2Id;
	int perk3Id;
	
	StoreManager storeManager;
	
	/// <summary>
	/// Id passed to Launch; PerkSelected equips it in place of the chosen slot.
	/// </summary>
	int newItem;
	
	private void Start() {
		AssignFields();
	}
	
	private void AssignFields() {
		title = transform.FindChild("Middle").FindChild("selectFish").GetComponent<UILabel>();
		instructions = transform.FindChild("Middle").FindChild("instructions").GetComponent<UILabel>();
		icon = transform.FindChild("Middle").FindChild("swapIcon").GetComponent<UISprite>();
		
		swapSprite1 = transform.FindChild("Middle").FindChild("Swap1Sprite").GetComponent<UISprite>();
		swapSprite2 = transform.FindChild("Middle").FindChild("Swap2Sprite").GetComponent<UISprite>();
		swapSprite3 = transform.FindChild("Middle").FindChild("Swap3Sprite").GetComponent<UISprite>();
		
		button1 = transform.FindChild("Middle").FindChild("Swap1Slot").GetComponent<SwapFishButton>();
		button2 = transform.FindChild("Middle").FindChild("Swap2Slot").GetComponent<SwapFishButton>();
		button3 = transform.FindChild("Middle").FindChild("Swap3Slot").GetComponent<SwapFishButton>();
	}
	
	public void Launch(int itemId) {
		if (storeManager == null) {
			// The store manager is found lazily by its instantiated object's name, here and in
			// PerkSelected, so either method works when it runs first.
			storeManager = GameObject.Find("GUI-Panel-Store(Clone)").GetComponent<StoreManager>();
		}
		// Fills the fields here as well when Launch runs before Start.
		if (title == null) {
			AssignFields();
		}
		
		bool isFish = storeManager.IsFish(itemId);
		
		newItem = itemId;
		
		title.text = isFish ? FISH_TITLE : ITEM_TITLE;
		instructions.text = isFish ? FISH_INSTRUCTIONS : ITEM_INSTRUCTIONS;
		icon.spriteName = isFish ? FISH_ICON : ITEM_ICON;
		
		// Missing prefs read as 0. Item slots are read in reverse, so button1 shows Item3 and
		// button3 shows Item1.
		if (isFish) {
			perk1Id = GamePrefs.GetInt("Perk1", 0);
			perk2Id = GamePrefs.GetInt("Perk2", 0);
			perk3Id = GamePrefs.GetInt("Perk3", 0);
		} else {
			perk1Id = GamePrefs.GetInt("Item3", 0);
			perk2Id = GamePrefs.GetInt("Item2", 0);
			perk3Id = GamePrefs.GetInt("Item1", 0);
		}
		
		swapSprite1.spriteName = storeManager.GetSpriteName(perk1Id);
		swapSprite2.spriteName = storeManager.GetSpriteName(perk2Id);
		swapSprite3.spriteName = storeManager.GetSpriteName(perk3Id);
		
		button1.itemId = perk1Id;
		button2.itemId = perk2Id;
		button3.itemId = perk3Id;
	}
	
	public void PerkSelected(int itemId)
	{
		if (storeManager == null) {
			storeManager = GameObject.Find("GUI-Panel-Store(Clone)").GetComponent<StoreManager>();
		}
		// Removes the chosen perk, marks it unset, marks the new item set, then closes the prompt.
		storeManager.RemovePerk(itemId);
		storeManager.SetPerkManually(itemId, false);
		storeManager.SetPerkManually(newItem, true);
		tfMain.uiManager.RemoveSwap();
	}
}
