using UnityEngine;

public class BuyButton : MonoBehaviour {

    StoreManager storeManager;

	void Start () {
        // Needs a store panel clone in the scene when this starts; clicking it does nothing.
        GameObject temp = GameObject.Find("StorePanel(Clone)");
        storeManager = temp.GetComponent<StoreManager>();
	}

	void OnClick () {
	}

}
