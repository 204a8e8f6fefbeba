/// <summary>
/// Tracks one-time attention markers for menu buttons in saved preferences. Each Show method
/// returns true until its Clicked method stores 1 under the matching key, and it stays false after
/// that. The store marker is also held back while the play marker still shows, so it appears only
/// after play has been clicked.
/// </summary>
public class AttentionManager {
	static string playKey = "attnPlay";
	static string replayKey = "attnReplay";
	static string storeKey = "attnStore";
	static string iapKey = "attnIap";
	static string preserverKey = "attnPreserver";
	
	public static bool ShowPlayAttn() { return GamePrefs.GetInt(playKey,0) == 0; }
	public static bool ShowReplayAttn() { return GamePrefs.GetInt(replayKey,0) == 0; }
	public static bool ShowStoreAttn() { return ShowPlayAttn() ? false : GamePrefs.GetInt(storeKey,0) == 0; }
	public static bool ShowIapAttn() { return GamePrefs.GetInt(iapKey,0) == 0; }
	public static bool ShowPreserverKey() { return GamePrefs.GetInt(preserverKey,0) == 0; }
	
	public static void PlayClicked() { GamePrefs.SetInt(playKey,1); }
	public static void StoreClicked() { GamePrefs.SetInt(storeKey,1); }
	public static void ReplayClicked() { GamePrefs.SetInt(replayKey,1); }
	public static void PreserverClicked() { GamePrefs.SetInt(preserverKey,1); }
	public static void IapClicked() { GamePrefs.SetInt(iapKey,1); }
}
