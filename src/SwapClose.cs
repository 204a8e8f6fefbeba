/*
 * Closes the swap prompt through the UI manager when clicked.
 */
using UnityEngine;

public class SwapClose : MonoBehaviour {
	private void OnClick() {
		tfMain.uiManager.RemoveSwap();
	}
}
