/*
 * Closes the get-fish panel and opens the store; both press and click mark the touch as taken by
 * UI on the main tfMain component.
 */
using UnityEngine;

public class GetFishYes : MonoBehaviour {
	private tfMain main;
	
	void Awake() {
		main = Camera.mainCamera.GetComponent<tfMain>();
	}
	
	void OnPress(bool down) {
		main.touchedUI = true;
	}
	
	void OnClick() {
		tfMain.uiManager.RemoveGetFishPanel();
		main.touchedUI = true;
		main.LaunchStore();
		
		AttentionManager.StoreClicked();
	}
}
