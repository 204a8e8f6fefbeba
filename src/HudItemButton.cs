/*
 * Sends clicks to the HudMenu three parents up to toggle the item slide-out, and flags presses and
 * clicks as UI touches on tfMain.
 */
using UnityEngine;

public class HudItemButton : MonoBehaviour {
	private HudMenu hudMenu;
	private tfMain main;
	
	void Awake() {
		main = Camera.mainCamera.GetComponent<tfMain>();
	}
	
	void Start() {
		hudMenu = this.gameObject.transform.parent.parent.parent.GetComponent<HudMenu>();
	}
	
	void OnPress(bool down) {
		main.touchedUI = true;
	}
	
	void OnClick() {
		main.touchedUI = true;
		hudMenu.ItemClicked();
	}
}
