/*
 * On click, records the click with AttentionManager and calls StartSpecial on tfMain. On enable,
 * it finds its "Sprite (Play)" icon once and shows the attention marker if AttentionManager asks.
 * It then switches the icon to the larger game-over sprite when the store was opened from game
 * over, and to the play sprite otherwise.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour {

    private tfMain main;
    private bool setup = false;
	UISprite icon;

	void Awake () {
        main = Camera.mainCamera.GetComponent<tfMain>();
		setup = true;
	}
	
	void OnClick () {
        main.touchedUI = true;
		AttentionManager.PlayClicked();

			main.StartSpecial();
	}

	void OnEnable() {
        if (icon == null && transform != null)
        {
            Transform iconTrans = transform.FindChild("Sprite (Play)");
            if (iconTrans != null)
            {
                icon = iconTrans.GetComponent<UISprite>();
            }
        }


        Transform attention = transform.Find("GUI-Icon-Attention");
        if (attention != null)
        {
            attention.gameObject.SetActiveRecursively(AttentionManager.ShowPlayAttn());
        }
        
        if (icon != null)
		{
            // If uiManager is null, the icon keeps whatever sprite and scale it last had.
            if (tfMain.uiManager != null)
            {
                if (tfMain.uiManager.storeFromGameOver)
                {
                    icon.transform.localScale = new Vector3(60, 68, 1);
				    icon.spriteName = "GUI-Icon-General-GameOver";
                }else
                {
                    icon.transform.localScale = new Vector3(40, 45, 1);
                    icon.spriteName = "GUI-Icon-Shop-Button-Play";
                }
			}
			
		}
	}
}
