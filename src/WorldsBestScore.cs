/*
 * Shows "?" each time it is enabled, until a score array arrives through the notification
 * dispatcher. It then shows the first score's value truncated to an int.
 */
using UnityEngine;

public class WorldsBestScore : MonoBehaviour {

	public int offset;
	public UILabel scoreLabel;
	public int count = 5;
	
	void Awake () {
		scoreLabel = this.GetComponent<UILabel>();
	}

	void OnEnable() {
		scoreLabel.text = "?";
		NotificationDispatcher<UnityEngine.SocialPlatforms.IScore[]>.AddReceiver(DisplayScores);
	}

	void OnDisable() {
		NotificationDispatcher<UnityEngine.SocialPlatforms.IScore[]>.RemoveReceiver(DisplayScores);
	}

		private void DisplayScores(UnityEngine.SocialPlatforms.IScore[] scores, string ctx) {
		// A null or empty array leaves the "?" or the previous value in place.
		if (scores == null || scores.Length == 0) {
			return;
		}

		scoreLabel.text = ""+(int)scores[0].value;//score is best out of array cause scores are sorted in SocialManager
	}
}
