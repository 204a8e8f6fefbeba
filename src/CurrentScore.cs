/*
 * Each time the label is enabled, it shows the localized score caption, a colon and the current
 * score from StatisticsTracker.
 */
using UnityEngine;

public class CurrentScore : MonoBehaviour {
	public UILabel scoreLabel;
	
	void Awake () {
		scoreLabel = this.GetComponent<UILabel>();
	}

	void OnEnable () {
		string scoreStatement = TastyFishStrings.Get("GameOver_Score")+": ";
		scoreStatement += StatisticsTracker.score;
		scoreLabel.text = scoreStatement;
	}
}
