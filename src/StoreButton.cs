/*
 * On click, opens the store through tfMain and then reports the click to AttentionManager. On
 * enable, its "GUI-Icon-Attention" child is shown or hidden according to ShowStoreAttn; press also
 * sets touchedUI.
 */
using UnityEngine;

public class StoreButton : MonoBehaviour {

    private tfMain main;

	void Awake () {
        main = Camera.mainCamera.GetComponent<tfMain>();
	}

    void OnPress(bool down)
    {
        main.touchedUI = true;
    }
	
	void OnClick () {
        main.touchedUI = true;
        main.LaunchStore();
	AttentionManager.StoreClicked();
	}
	
	
	void OnEnable() {
		Transform attention = transform.Find("GUI-Icon-Attention");
		if (attention != null)
		{
			attention.gameObject.SetActiveRecursively(AttentionManager.ShowStoreAttn());
		}
	}

}
