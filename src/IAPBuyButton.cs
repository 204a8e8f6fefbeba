/*
 * Starts a purchase for the iapId of the IAPListButton on its parent when clicked.
 */
using UnityEngine;

public class IAPBuyButton : MonoBehaviour {
	private IAPListButton parentButton;
	
	void Start() {
		parentButton = gameObject.transform.parent.gameObject.GetComponent<IAPListButton>();
	}
	
	void OnClick() {
		IAPManager.Purchase(parentButton.iapId);
	}
}
