/*
 * Every press counts as a UI touch; the sucker fish is launched through the store mode only when
 * the button becomes selected.
 */
using UnityEngine;

public class SuckerFishButton : MonoBehaviour {
	private tfMain main;
	
	private void Awake() {
		main = Camera.mainCamera.GetComponent<tfMain>();
	}
	
	private void OnPress(bool down) {
		main.touchedUI = true;
	}
	
	private void OnSelect(bool selected) {
		main.touchedUI = true;
		if (selected) tfMain.storeMode.LaunchSuckerFish();
	}
}
