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
    /// Settings open through the static UI manager on selection, not on deselection.
    /// </summary>
    void OnSelect(bool selected)
    {
        main.touchedUI = true;
        if (selected) tfMain.uiManager.ShowSettings();
    }
}
