/*
 * On click, asks the store to select itemId, finding the StoreManager by object name on the first
 * click.
 */
using UnityEngine;

public class PerkButton : MonoBehaviour {

    private StoreManager storeManager;
    public int itemId;

	void OnClick() {

		if (storeManager == null)
		{
			storeManager = GameObject.Find("GUI-Panel-Store(Clone)").GetComponent<StoreManager>();
		}
        storeManager.ManualSelect(itemId);
	}
	
}
