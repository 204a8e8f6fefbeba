/*
 * Marks touches as UI input on press and click, and opens the achievement panel on click.
 */
using UnityEngine;

public class AchievementsButton : MonoBehaviour {
	tfMain main;
	void Awake () {
		main = Camera.mainCamera.GetComponent<tfMain>();
	}

	void OnPress(bool down) {
		main.touchedUI = true;
	}

	void OnClick () {
		main.touchedUI = true;
		tfMain.uiManager.ShowAchievementPanel(); 
	}
}
