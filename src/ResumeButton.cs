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
    /// Fires on select as well as deselect, resuming either way.
    /// </summary>
    void OnSelect(bool selected)
    {
        main.touchedUI = true;
        main.ResumeGame();
    }
}
