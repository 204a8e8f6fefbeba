/*
 * Rebuilds the stats label each time it is enabled. Per-game figures from StatisticsTracker come
 * first, then career bests read from GamePrefs using StatisticsTracker's keys. Every line starts
 * with a localized caption.
 */
using UnityEngine;

public class GameStats : MonoBehaviour {
	public UILabel statsLabel;
	
	void Awake () {
		statsLabel = this.GetComponent<UILabel>();
	}
	void OnEnable () {
		string displayStats = string.Empty;
		
		// locals for alive time calculations
		int minutes = Mathf.FloorToInt(StatisticsTracker.aliveTime/60f);
		// For example, an aliveTime of 125.7 gives minutes 2 and seconds floor(5.7) = 5, shown as
		// "2 : 5"; seconds are not zero-padded.
		int seconds = Mathf.FloorToInt(StatisticsTracker.aliveTime - (minutes * 60));
		
		// earned section
		displayStats += TastyFishStrings.Get("Stats_Earned");
		displayStats += " "+StatisticsTracker.gameCoins+" "+TastyFishStrings.Get("Stats_Coins")+'\n';
		// With double cash on, an extra line repeats the same gameCoins value under the clam
		// caption.
		if (IAPManager.doubleCashEnabled) {
			displayStats += TastyFishStrings.Get("Stats_Clam")+" "+StatisticsTracker.gameCoins+" "+TastyFishStrings.Get("Stats_Coins")+'\n';
		}
		
		// alive section
		displayStats += TastyFishStrings.Get("Stats_Alive")+" "+minutes+" : "+seconds+'\n';
		
		// lost section
		displayStats += TastyFishStrings.Get("Stats_Lost")+" "+StatisticsTracker.totalFishLost+" "+TastyFishStrings.Get("Stats_Fish")+'\n';
		
		// best bubble chain section
		displayStats += TastyFishStrings.Get("Stats_BestChain")+" "+StatisticsTracker.highestBubbleChain+'\n'; 
		
		// gap
		displayStats += '\n';
		
		// career stats section
		displayStats += TastyFishStrings.Get("Stats_Career")+": \n\n";
		// Career lines put a colon after the caption, unlike the per-game lines; play time is
		// printed as a raw float.
		displayStats += TastyFishStrings.Get("Stats_HighestChain")+": "+GamePrefs.GetBestInt(StatisticsTracker.careerBubbleChainKey)+'\n';
		displayStats += TastyFishStrings.Get("Stats_PlayTime")+": "+GamePrefs.GetBestFloat(StatisticsTracker.careerPlayTimeKey)+'\n';
		displayStats += TastyFishStrings.Get("Stats_FishLost")+": "+GamePrefs.GetBestInt(StatisticsTracker.careerFishLostKey)+'\n';
		displayStats += TastyFishStrings.Get("Stats_BubblesCaught")+": "+GamePrefs.GetBestInt(StatisticsTracker.careerBubblesCaughtKey)+'\n';
		// The last line has no trailing newline.
		displayStats += TastyFishStrings.Get("Stats_CoinsEarned")+": "+GamePrefs.GetBestInt(StatisticsTracker.careerCoinsKey);

		//FINAL STATS ASSIGNMENT
		statsLabel.text = displayStats;
	}
}
