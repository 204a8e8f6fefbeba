/*
 * On click, shows zero on the TotalClams label and deletes all saved preferences.
 */
using UnityEngine;

public class ClearPrefs : MonoBehaviour {

	void OnClick () {
		UILabel label = GameObject.Find("TotalClams").GetComponent<UILabel>();
		label.text = "0";
		GamePrefs.DeleteAll();
	}
}
