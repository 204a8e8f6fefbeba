/*
 * Dismisses the insufficient-funds prompt, then toggles the coin store through GetCash.
 */
using UnityEngine;

public class InsufficientFundsYes : MonoBehaviour {
	void OnClick() {
		tfMain.uiManager.RemoveNoFunds();
		GetCash.ManualOpenIAP();
	}
}
