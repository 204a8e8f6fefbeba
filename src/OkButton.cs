/*
 * Only sets tfMain's touchedUI flag, on press and on select.
 */
using UnityEngine;

public class OkButton : MonoBehaviour {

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
    }
}
