/*
 * Only sets tfMain's touchedUI flag, on press and on select; it triggers nothing else.
 */
using UnityEngine;

public class ScoreloopTest : MonoBehaviour {

    private tfMain main;

	void Awake () {
        main = Camera.mainCamera.GetComponent<tfMain>();
	}

    void OnPress(bool down)
    {
        main.touchedUI = true;
    }
	
	void OnSelect (bool selected) 
    {
        main.touchedUI = true;
	}
}
