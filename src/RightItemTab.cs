/*
 * On click, records the click with AttentionManager, hides the "GUI-Icon-Attention" child and
 * switches the store to its item tab. On enable, that child's visibility comes from
 * ShowPreserverKey. The StoreManager is looked up by object name at Start, and again on click if
 * it is still unset.
 */
using UnityEngine;

public class RightItemTab : MonoBehaviour {

    private StoreManager storeManager;
	
	void Start () {
        GetStore();
	}
	
	void OnClick () {
        if (storeManager == null)
        {
            GetStore();
        }
        AttentionManager.PreserverClicked();
        
        Transform attention = transform.Find("GUI-Icon-Attention");
            if (attention != null)
            {
                attention.gameObject.SetActiveRecursively(false);
            }
		storeManager.ItemTabSelected();
	}

    private void GetStore()
    {
        GameObject storeGO = GameObject.Find("GUI-Panel-Store(Clone)");
        storeManager = storeGO.GetComponent<StoreManager>();
    }
	
	
	
	void OnEnable() {
		Transform attention = transform.Find("GUI-Icon-Attention");
		if (attention != null)
		{
			attention.gameObject.SetActiveRecursively(AttentionManager.ShowPreserverKey());
		}
	}

}
