/*
 * Opens the info panel through the shared UI manager when clicked.
 */
using UnityEngine;

public class InfoButton : MonoBehaviour {
	void OnClick() {
		tfMain.uiManager.ShowInfoPanel();
	}
}
