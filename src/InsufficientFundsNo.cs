/*
 * Dismisses the insufficient-funds prompt when clicked and does nothing else.
 */
using UnityEngine;

public class InsufficientFundsNo : MonoBehaviour {
	void OnClick() {
		tfMain.uiManager.RemoveNoFunds();
	}
}
