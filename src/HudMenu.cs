/*
 * Runs a slide-out tray of three item buttons in the HUD. Each slot's item id comes from the
 * GamePrefs keys Item1 to Item3, where 0 means empty, and its count comes from ItemManager.
 * HudUseItem.Setup turns that id and count into either an active button or a used one. The tray
 * opens while any slot is still usable and closes once all three are used. Using an item runs from
 * a slot's click through UseItem to the current mode, which then greys out or removes that slot.
 */
using UnityEngine;

public class HudMenu : MonoBehaviour {
	private TweenPosition itemsPositionTween;
	private Vector3 temp  = new Vector3();
	
	/// <summary>
	/// Records whether the tween was last played forward; OpenItems and CloseItems test it so the
	/// tween is not replayed in the same direction.
	/// </summary>
	private bool itemsDisplayed;
	private HudUseItem item1;
	private HudUseItem item2;
	private HudUseItem item3;
	
	/// <summary>
	/// Reset and OnEnable skip their refresh until Start has run, because the slot references are
	/// fetched there.
	/// </summary>
	private bool setupFinished;
	
	private tfMain main;
	
	void Start() {
		main = Camera.mainCamera.GetComponent<tfMain>();
		
		setupFinished = true;
		
		Transform slideOutTransform = transform.FindChild("Top").FindChild("Right").FindChild("ItemSlideOut");
		
		itemsPositionTween = slideOutTransform.GetComponent<TweenPosition>();
		
		item1 = slideOutTransform.FindChild("Item1Button").GetComponent<HudUseItem>();
		item2 = slideOutTransform.FindChild("Item2Button").GetComponent<HudUseItem>();
		item3 = slideOutTransform.FindChild("Item3Button").GetComponent<HudUseItem>();
		
		SetupItem(GamePrefs.GetInt("Item1", 0), item1);
		SetupItem(GamePrefs.GetInt("Item2", 0), item2);
		SetupItem(GamePrefs.GetInt("Item3", 0), item3);
		
		temp = slideOutTransform.localPosition;
		
		itemsPositionTween.from = temp;
		// The forward target keeps y and z and moves x to -28 plus the camera offset; with an
		// offset of 10 the tray slides to x = -18.
		temp.x = -28f + tfMain.cameraXOffset;
		itemsPositionTween.to = temp;
		
		// The tray opens if even one slot has an item left, for example when only Item2 is set and
		// its count is 3.
		if (!item1.used || !item2.used || !item3.used) {
			OpenItems();
		}
		else {
			CloseItems();
		}
	}
	
	private void SetupItem(int itemId, HudUseItem item) {
		item.Setup(itemId, GetSpriteName(itemId), ItemManager.GetCount(itemId));
	}
	
	private string GetSpriteName(int itemId) {
		switch (itemId) {
		case ItemId.Phale: return "GUI-Icon-Shop-Item-PhaleWhale";
		case ItemId.ProtestorBoat: return "GUI-Icon-Shop-Item-PeaceGreen1";
		case ItemId.MysteryFish: return "GUI-Icon-Shop-Item-Fishdrop";
		case ItemId.Squid: return "GUI-Icon-Shop-Item-Squid2";
		case ItemId.Starfish: return "GUI-Icon-Shop-Item-Starfish9";
		case ItemId.Pearl: return "GUI-Icon-Shop-Item-Pearl2";
		// Unknown ids, including 0 for an empty slot, return an empty sprite name; Setup hides the
		// sprite for id 0 in any case.
		default: return string.Empty;
		}
	}
	
	public void Reset() {
		if (setupFinished) {
			SetupItem(GamePrefs.GetInt("Item1", 0), item1);
			SetupItem(GamePrefs.GetInt("Item2", 0), item2);
			SetupItem(GamePrefs.GetInt("Item3", 0), item3);
			
			if (!item1.used || !item2.used || !item3.used) {
				OpenItems();
			}
			else {
				CloseItems();
			}
		}
	}
	
	void OnEnable() {
		if (setupFinished) {
			SetupItem(GamePrefs.GetInt("Item1", 0), item1);
			SetupItem(GamePrefs.GetInt("Item2", 0), item2);
			SetupItem(GamePrefs.GetInt("Item3", 0), item3);
		}
	}
	
	/// <summary>
	/// Flips the tray whatever state the slots are in, unlike OpenItems and CloseItems, which only
	/// act when the state changes.
	/// </summary>
	public void ItemClicked() {
		if (itemsDisplayed) {
			itemsPositionTween.Play(false);
			itemsDisplayed = false;
		}
		else {
			itemsPositionTween.Play(true);
			itemsDisplayed = true;
		}
	}
	
	public void OpenItems() {
		if (!itemsDisplayed) {
			itemsPositionTween.Play(true);
			itemsDisplayed = true;
		}
	}
	
	public void CloseItems() {
		if (itemsDisplayed) {
			itemsPositionTween.Play(false);
			itemsDisplayed = false;
		}
	}
	
	public void UseItem(int itemId) {
		if (ItemManager.CanUse(itemId)) {
			// If the count is 0 or less at this point, the slot's GamePrefs key is cleared and its
			// sprite hidden before the mode uses the item; the slot is also disabled below.
			if (ItemManager.GetCount(itemId) <= 0) RemoveButton(itemId);
			
			tfMain.currentMode.UseItem(itemId);
			DisableButton(itemId);
		}
	}
	
	private void DisableButton(int itemId) {
		// Only the first slot holding this id is matched, so if two slots held the same id only
		// the earlier one is affected.
		if (item1.itemId == itemId) {
			item1.Disable();
		} else if (item2.itemId == itemId) {
			item2.Disable();
		} else if (item3.itemId == itemId) {
			item3.Disable();
		}
		// Closing once every slot is used mirrors the open rule in Start and Reset.
		if (item1.used && item2.used && item3.used) {
			CloseItems();
		}
	}
	
	/// <summary>
	/// Writing 0 to the key makes the slot come up empty on the next Setup, whether that runs from
	/// Reset, OnEnable or a new Start.
	/// </summary>
	private void RemoveButton(int itemId) {
		if (item1.itemId == itemId) {
			GamePrefs.SetInt("Item1", 0);
			item1.Remove();
		} else if (item2.itemId == itemId) {
			GamePrefs.SetInt("Item2", 0);
			item2.Remove();
		} else if (item3.itemId == itemId) {
			GamePrefs.SetInt("Item3", 0);
			item3.Remove();
		}
	}
}
