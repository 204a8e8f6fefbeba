/*
 * On click, sets touchedUI, reports the click to AttentionManager and starts special play. On
 * enable, shows its attention icon child, if there is one, when AttentionManager says to.
 */
using UnityEngine;

public class StorePlayButton : MonoBehaviour {
	private tfMain main;
	private bool setup;
	
	private void Awake() {
		main = Camera.mainCamera.GetComponent<tfMain>();
		setup = true;
	}
	
	private void OnClick() {
		main.touchedUI = true;
		AttentionManager.PlayClicked();
		main.StartSpecial();
	}
	
	private void OnEnable()
	{
		Transform attention = this.transform.Find("GUI-Icon-Attention");	
		if (attention != null)
		{
			attention.gameObject.SetActiveRecursively(AttentionManager.ShowPlayAttn());
		}
	}
}
