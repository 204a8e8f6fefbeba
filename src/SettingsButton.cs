using UnityEngine;

public class SettingsButton : MonoBehaviour {

    private tfMain main;

	void Awake () {
        main = Camera.mainCamera.GetComponent<tfMain>();
	}

    void OnPress(bool down)
    {
        main.touchedUI = true;
    }

    /// <summary>
    /// Settings open through the static UI manager on any select change.
    /// </summary>
    void OnSelect(bool selected)
    {
        main.touchedUI = true;
        tfMain.uiManager.ShowSettings();
    }
}
