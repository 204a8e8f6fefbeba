/*
 * On click, restarts the game through tfMain and then reports the replay to AttentionManager. On
 * enable, it shows or hides its "GUI-Icon-Attention" child according to ShowReplayAttn; press and
 * click both set touchedUI.
 */
using UnityEngine;

public class RetryButton : MonoBehaviour {

    private tfMain main;
    private bool setup = false;

	void Awake () {
        main = Camera.mainCamera.GetComponent<tfMain>();
	}

    void OnPress(bool down)
    {
        main.touchedUI = true;
    }
	
	void OnClick () {
        main.touchedUI = true;
        
        
        main.RetryGame();
			AttentionManager.ReplayClicked();

	}
    void OnEnable() {
		Transform attention = transform.Find("GUI-Icon-Attention");
		if (attention != null)
		{
			attention.gameObject.SetActiveRecursively(AttentionManager.ShowReplayAttn());
		}
	}

}
