/*
 * Toggles the in-app purchase store from a button and keeps one static open flag, which other
 * click handlers share through ManualOpenIAP. Start caches the store manager and this button's
 * coin sprite in static fields, so the static open and close methods depend on Start having run on
 * some instance first. Both directions are refused while IAPTween.animating is set. Each swaps the
 * button sprite between a coin icon and a close icon.
 */
using UnityEngine;

public class GetCash : MonoBehaviour {
	public static bool IAPOpen = false;

	private static StoreManager storeManager;
	private static UISprite sprite;
	
	void Start() {
		storeManager = GameObject.Find("GUI-Panel-Store(Clone)").GetComponent<StoreManager>();
		sprite = this.gameObject.transform.FindChild("CoinsSprite").GetComponent<UISprite>();
	}
	
	void OnClick() {
		AttentionManager.IapClicked();
		
		Transform attnIcon = transform.Find("GUI-Icon-Attention");
		if (attnIcon != null) attnIcon.gameObject.SetActiveRecursively(false);
		
		// A click during an animation does nothing here, though the attention icon above has
		// already been hidden.
		if (!IAPOpen && !IAPTween.animating) {
			OpenIAP();
		} else if (IAPOpen && !IAPTween.animating) {
			CloseIAP();
		}
	}
	
	public static void ManualOpenIAP() {
		if (!IAPOpen && !IAPTween.animating) {
			OpenIAP();
		} else if (IAPOpen && !IAPTween.animating) {
			CloseIAP();
		}
	}
	
	public static void CloseIAP() {
		// Closing is skipped, and IAPOpen stays true, when the store object is missing or
		// inactive.
		if (storeManager != null && storeManager.gameObject.active) {
			IAPOpen = false;
			storeManager.CloseIAP();
			sprite.spriteName = "GUI-Icon-Shop-Button-Coin";
		}
	}
	
	// opens the IAP, changes button art, sets button variables and fires a record
	// statistics event
	public static void OpenIAP() {
		IAPOpen = true;
		storeManager.ShowIAP();
		sprite.spriteName = "GUI-Icon-General-WhiteX";
		// record statistic event
		StatisticsTracker.RecordOneTimeEvent("IAP opened");
		StatisticsTracker.RecordEvent("IAP opened");
	}
	
	void OnEnable() {
		Transform attnIcon = transform.Find("GUI-Icon-Attention");
		// On each enable the attention icon is shown or hidden as AttentionManager decides.
		if (attnIcon != null) attnIcon.gameObject.SetActiveRecursively(AttentionManager.ShowIapAttn());
	}
}
