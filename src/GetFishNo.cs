/*
 * Dismisses the get-fish panel when this button is clicked and does nothing else.
 */
using UnityEngine;

public class GetFishNo : MonoBehaviour {
	void OnClick() {
		tfMain.uiManager.RemoveGetFishPanel();
	}
}
