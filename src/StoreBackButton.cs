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
    /// Closes the store on any select change, not only on selection.
    /// </summary>
    void OnSelect(bool selected)
    {
        main.touchedUI = true;
        main.CloseStore();
    }
}
