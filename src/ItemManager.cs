/*
 * Holds the prices and the persisted stock counts for the consumable items 1000 to 1005; each
 * count lives in GamePrefs under a key built from the item id.
 */
using UnityEngine;

public class ItemManager {
	
	public const int PHALE_WHALE = 1000;
	public const int PROTESTERS = 1001;
	public const int FISH_DROP = 1002;
	public const int SQUID = 1003;
	public const int STARFISH_SHIELD = 1004;
	public const int PEARL = 1005;
	
	public static string COUNT_KEY = "Count";
	
	public const string PHALE_WHALE_COUNT_KEY = "1000 + Count";
	public const string PROTESTERS_COUNT_KEY = "1001 + Count";
	public const string FISH_DROP_COUNT_KEY = "1002 + Count";
	public const string SQUID_COUNT_KEY = "1003 + Count";
	public const string STARFISH_SHIELD_COUNT_KEY = "1004 + Count";
	public const string PEARL_COUNT_KEY = "1005 + Count";
		
	public static int GetCost(int itemId) {
		switch (itemId) {
			case PHALE_WHALE:
				return 2000;
			case PROTESTERS:
				return 1000;
			case FISH_DROP:
				return 1000;
			case SQUID:
				return 2000;
			case STARFISH_SHIELD:
				return 1500;
			case PEARL:
				return 1000;
			default:
				return 0;
		}
	}
	
	public static int GetCount(int itemId) {
		// The key is the id followed by COUNT_KEY, so SQUID gives "1003Count". A missing key reads
		// as 0.
		return GamePrefs.GetInt(itemId+COUNT_KEY, 0);
	}
	
	public static void AddCount(int itemId) {
		int count = GamePrefs.GetInt(itemId+COUNT_KEY, 0);
		count++;
		GamePrefs.SetInt(itemId+COUNT_KEY, count);
	}
	
	/// <summary>
	/// Checks and consumes in one step. With a count of 2 it stores 1 and returns true; at 0 it
	/// returns false without writing.
	/// </summary>
	public static bool CanUse(int itemId) {
		int count = GamePrefs.GetInt(itemId+COUNT_KEY, 0);
		if (count > 0) {
			count--;
			GamePrefs.SetInt(itemId+COUNT_KEY, count);

			return true;
		}
		
		return false;
	}
}
