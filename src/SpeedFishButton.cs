/*
 * Sets tfMain's touchedUI flag on press and on select, and calls LaunchSpeedFish on the static
 * storeMode on selection only.
 */
using UnityEngine;

public class SpeedFishButton : MonoBehaviour {

    private tfMain main;

	void Awake () {
        main = Camera.mainCamera.GetComponent<tfMain>();
	}

    void OnPress(bool down)
    {
        main.touchedUI = true;
    }

    void OnSelect(bool selected)
    {
        main.touchedUI = true;
        if (selected) tfMain.storeMode.LaunchSpeedFish();
    }
}
