/*
 * On click, switches the store to its fish tab. The StoreManager is looked up on the object
 * "GUI-Panel-Store(Clone)" at Start, and again on click if it is still unset.
 */
using UnityEngine;

public class LeftFishTab : MonoBehaviour {

    private StoreManager storeManager;
	
	void Start () {
        GetStore();
	}
	
	void OnClick () {
        if (storeManager == null)
        {
            GetStore();
        }
        storeManager.FishTabSelected();
	}

    private void GetStore()
    {
        GameObject storeGO = GameObject.Find("GUI-Panel-Store(Clone)");
        storeManager = storeGO.GetComponent<StoreManager>();
    }
}
