using UnityEngine;

public class ChartBoostControl : MonoBehaviour {
	
	static string appId = "YOUR_CHARTBOOST_APP_ID";
	static string appSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";
	static string gameOverCountKey = "gameOverCount";
	const int ADS_PER_OVER = 3;
	static string collisionName = "ChartboostCollisionBox";
	
	void Start () {
		ChartBoostAndroid.init(appId, appSignature);
	}
	
	public static void GameOverAd() {
		// No ad while the game is not live, and the count is not advanced either.
		if( Camera.mainCamera.GetComponent<tfMain>().live ) { // don't show when the game is paused (for scavenger hunt, but could be used in other contexts as well)
			int gameOverCount = GamePrefs.GetInt(gameOverCountKey, 0);
			gameOverCount ++;
			// An ad is due every third game over; the counter resets only when one is actually
			// shown.
			if( gameOverCount == ADS_PER_OVER	) { // if we are at our threshold, display the interstitial advertisement
				// Buying either upgrade stops ads, and the count then keeps climbing past the
				// threshold so no later ad shows.
				if( !IAPManager.fishUnlockEnabled && !IAPManager.doubleCashEnabled ) {
					tfMain.uiManager.ShowChartboostPanel();
					// Handlers left from an earlier showing are taken off first, so each event fires once.
					ChartBoostAndroidManager.didFailToLoadInterstitialEvent -= InterstitialFailed;
					ChartBoostAndroidManager.didFinishInterstitialEvent -= InterstitialFinished;
					ChartBoostAndroidManager.didFailToLoadInterstitialEvent += InterstitialFailed;
		   			ChartBoostAndroidManager.didFinishInterstitialEvent	+= InterstitialFinished;
					ChartBoostAndroid.showInterstitial(null);
					gameOverCount = 0;
				}
			}
			
			GamePrefs.SetInt(gameOverCountKey, gameOverCount);
		}
	}
	
	/// <summary>
	/// Failed or finished, the overlay panel is removed either way.
	/// </summary>
	public static void InterstitialFailed(string result) {
		tfMain.uiManager.RemoveChartboostPanel();
	}
	
	public static void InterstitialFinished(string result) {
		tfMain.uiManager.RemoveChartboostPanel();
	}
}
