/*
 * While enabled, listens for both int and string notifications and writes the title followed by
 * the value whenever the context is "rank"; other contexts are ignored.
 */
using UnityEngine;

public class RankingDisplayBehaviour : MonoBehaviour {

	public string title;
	public int offset;
	public UILabel rankingLabel;
	public int count = 5;
	
	void Awake () {
		rankingLabel = this.GetComponent<UILabel>();
		// Awake clears title, so any value set beforehand is dropped and the label shows only the
		// rank.
		title = string.Empty;
	}
	void OnEnable() {
		NotificationDispatcher<int>.AddReceiver(DisplayRank);
		NotificationDispatcher<string>.AddReceiver(DisplayRank);
	}

	void OnDisable() {
		NotificationDispatcher<int>.RemoveReceiver(DisplayRank);
		NotificationDispatcher<string>.RemoveReceiver(DisplayRank);
	}

	//Works together with SocialManager
	private void DisplayRank(int ranking, string ctx){
		if (ctx.Equals("rank")) {
			rankingLabel.text = title + ranking;
		}
	}

	//Works together with SocialManager
	private void DisplayRank(string formattedRanking, string ctx){
		if (ctx.Equals("rank")) {
			rankingLabel.text = title + formattedRanking;
		}
	}
}
