/*
 * Looks up the store manager on the scene object named StorePanel(Clone) at start; clicking does
 * nothing.
 */
using UnityEngine;

public class BuyButton : MonoBehaviour {

    StoreManager storeManager;

	void Start () {
        GameObject storePanel = GameObject.Find("StorePanel(Clone)");
        storeManager = storePanel.GetComponent<StoreManager>();
	}

	void OnClick () {
	}

}
