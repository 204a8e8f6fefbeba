/*
 * Marks touches as UI input and, when the object becomes selected, asks the UI manager to go back.
 */
using UnityEngine;

public class BackButton : MonoBehaviour {

	tfMain main;

	void Awake () {
		main = Camera.mainCamera.GetComponent<tfMain>();
	}

	void OnPress(bool down) {
		main.touchedUI = true;
	}

	void OnSelect(bool selected) {
		main.touchedUI = true;
		if (selected) tfMain.uiManager.Back();

	}
}
