/*
 * Pauses the game through tfMain on click, and also when Unity reports OnApplicationPause(true);
 * unpausing does nothing here.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour {

    private tfMain main;

	void Awake () {
        main = Camera.mainCamera.GetComponent<tfMain>();
	}

    void OnPress(bool down)
    {
        main.touchedUI = true;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            main.PauseGame();
        }
    }

    void OnClick()
    {
        main.touchedUI = true;
        main.PauseGame();
    }
}
