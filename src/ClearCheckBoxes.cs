/*
 * On Awake, caches the scene object named StorePanel(Clone), its store manager and this object's
 * checkbox; that panel must already exist by then.
 */
using UnityEngine;

public class ClearCheckBoxes : MonoBehaviour {

	GameObject storePanel;
	StoreManager storeManager;
	UICheckbox selectedFish;

	// Use this for initialization
	void Awake () {
		storePanel = GameObject.Find("StorePanel(Clone)");
		storeManager = storePanel.GetComponent<StoreManager>();
		selectedFish = this.gameObject.GetComponent<UICheckbox>();
	}
}
