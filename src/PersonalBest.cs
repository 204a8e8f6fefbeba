/*
 * Shows SocialManager's personal best whenever enabled. While enabled, it also listens for int
 * notifications and replaces the text with any score sent under the "pb" context.
 */
using UnityEngine;

public class PersonalBest : MonoBehaviour {

	public UILabel scoreLabel;
	public tfMain main;

	void Awake () {
		scoreLabel = this.GetComponent<UILabel>();
		main = Camera.mainCamera.GetComponent<tfMain>();
	}

	void OnEnable() {
		scoreLabel.text = ""+SocialManager.GetPersonalBest();
		NotificationDispatcher<int>.AddReceiver(DisplayBestScoreData);
	}

	void OnDisable() {
		// Removing the receiver on disable stops a hidden label from being updated.
		NotificationDispatcher<int>.RemoveReceiver(DisplayBestScoreData);
	}

	//Works together with SocialManager (specifically, with GetBest())
	private void DisplayBestScoreData(int score, string ctx){
		if (ctx.Equals("pb")) {
			scoreLabel.text = ""+score;
		}
	}
}
