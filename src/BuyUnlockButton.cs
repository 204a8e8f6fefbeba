/*
 * Forwards every click as a purchase to the StoreItemButton on the parent object, which is found
 * once at start.
 */
using UnityEngine;

public class BuyUnlockButton : MonoBehaviour {

	StoreItemButton parentButton;

	void Start () {
		parentButton = gameObject.transform.parent.gameObject.GetComponent<StoreItemButton>();
	}

	void OnClick() {
		//always purchase on click
		parentButton.Purchase();
	}

}
