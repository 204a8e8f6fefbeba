/*
 * Starts restoring earlier in-app purchases through IAPManager when clicked.
 */
using UnityEngine;

public class RestorePurchases : MonoBehaviour {

	public RestorePurchases () {
	}
	
	void OnClick() {
		IAPManager.RestorePurchases();
	}

}
