/*
 * Marks presses on this button as UI input in tfMain, and resumes the game from its select event.
 */
using UnityEngine;

public class ResumeButton : MonoBehaviour {

    private tfMain main;

	void Awake () {
        main = Camera.mainCamera.GetComponent<tfMain>();
	}

    void OnPress(bool down)
    {
        main.touchedUI = true;
    }

    /// <summary>
    /// Resumes on selection, not on deselection.
    /// </summary>
    void OnSelect(bool selected)
    {
        main.touchedUI = true;
        if (selected) main.ResumeGame();
    }
}
