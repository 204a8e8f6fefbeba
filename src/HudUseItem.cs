/*
 * One item slot in the HUD tray: Setup fills it from an id and a count, and a click asks the
 * ancestor HudMenu to use the item. A click while tfMain is paused is queued, and Update replays
 * it after unpausing, but only if a special mode is active at that time. The used flag starts as
 * true and blocks clicks until Setup finds a positive count.
 */
using UnityEngine;

public class HudUseItem : MonoBehaviour {
	public int itemId;
	
	private UISprite itemSprite;
	private UISprite backgroundSprite;
	
	public bool used = true;
	private bool useQueued;
	
	private Color activeColor = new Color(1f, 1f, 1f, 1f);
	private Color disabledColor = new Color(0.6f, 0.6f, 0.6f, 1f);
	private HudMenu hudMenu;
	
	private tfMain main;
	
	void Awake() {
		main = Camera.mainCamera.GetComponent<tfMain>();
		itemSprite = this.gameObject.transform.FindChild("ItemSprite").GetComponent<UISprite>();
		backgroundSprite = this.gameObject.transform.FindChild("Background").GetComponent<UISprite>();
		hudMenu = this.gameObject.transform.parent.parent.parent.parent.GetComponent<HudMenu>();
	}
	
	void OnPress(bool down) {
		main.touchedUI = true;
	}
	
	void OnClick() {
		main.touchedUI = true;
		// Id 0 means an empty slot; clicks are also ignored until the current mode's tutorial has
		// finished.
		if (itemId != 0 && !used && tfMain.currentMode.tutorialFinished) {
			if (main.paused) {
				useQueued = true;
			}
			else {
				hudMenu.UseItem(itemId);
			}
		}
	}
	
	public void Disable() {
		used = true;
		itemSprite.color = disabledColor;
		backgroundSprite.color = disabledColor;
	}
	
	public void Remove() {
		used = true;
		itemSprite.gameObject.SetActiveRecursively(false);
	}
	
	public void Setup(int itemId, string spriteName, int count) {
		this.itemId = itemId;
		// A missing id or a count of 0 or less leaves the slot used with its sprite hidden;
		// otherwise both colours return to full white, undoing Disable.
		if (itemId == 0 || count <= 0) {
			used = true;
			itemSprite.gameObject.SetActiveRecursively(false);
		}
		else {
			used = false;
			itemSprite.gameObject.SetActiveRecursively(true);
			itemSprite.spriteName = spriteName;
			itemSprite.color = activeColor;
			backgroundSprite.color = activeColor;
		}
	}
	
	void Update() {
		if (useQueued && !main.paused) {
			if (tfMain.specialModeActive) hudMenu.UseItem(itemId);
			useQueued = false;
		}
	}
	
	// reset stuff if any
	void OnEnable() {
		// A use queued before the object was disabled is dropped rather than fired later.
		useQueued = false;
	}
}
