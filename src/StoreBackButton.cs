using UnityEngine;

public class StoreBackButton : MonoBehaviour {

    private tfMain main;

	void Awake () {
        main = Camera.mainCamera.GetComponent<tfMain>();
	}

    void OnPress(bool down)
    {
        main.touchedUI = true;
    }

    /// <summary>
    /// Closes the store on selection, not on deselection.
    /// </summary>
    void OnSelect(bool selected)
    {
        main.touchedUI = true;
        if (selected) main.CloseStore();
    }
}
