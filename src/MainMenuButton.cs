/*
 * Sets tfMain's touchedUI flag on press and on select, and ends the game through tfMain on
 * selection.
 */
using UnityEngine;

public class MainMenuButton : MonoBehaviour {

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
        if (selected) main.EndGame();
    }
}
