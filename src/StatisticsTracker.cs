/*
 * Keeps the game's statistics in static fields. These are per-game counters that GameStart zeroes,
 * overall and career totals loaded from GamePrefs at GameStart and written back in GameFinished,
 * and the coin balance kept under chestKey. Game code calls the static event methods as things
 * happen. GameFinished then pays out coins, saves the totals and, under the live prefs header,
 * sends a per-game report through Lumos. The constructor only stores the world and calls
 * GameStart, and the instance Update times how long the store is open.
 */
using System;
using UnityEngine;

public class StatisticsTracker
{
	public static int totalFishLost;
	public static int totalBubblesCaught;
	public static int totalCrabs;
	public static int totalSharks;
	public static int totalBoats;
	public static int totalDashes;
	public static int totalSpawns;
	public static int totalSharksScared;
	public static int totalNetsDestroyed;
	public static int totalCrabsPsyched;
	public static int totalBubblesConsumed;
	public static int score;
	public static int gameCoins;
	public static int achvCoins;
	public static float aliveTime;
	
	public static int fishLostToCrabs;
	public static int fishLostToSharks;
	public static int fishLostToNets;
	
	public static int phaleWhaleKills;
	public static int mitosisSpawns;
	public static int sharksDenied;
	public static int crabsDenied;
	
	/// <summary>
	/// Current run of consecutive caught bubbles; BubbleLost resets it, and highestBubbleChain
	/// keeps the game's best.
	/// </summary>
	public static int bubbleChain = 0;
	
	public static int highestBubbleChain;
	
	//renamed from bubblecount - much clearer what it does - this is the number of bubbles per game which translates to the number of bubble coins paid out at the end of the game
	public static int bubbleCoins;
	
	public static int overallBubbles;
	public static int overallFishLost;
	
	/// <summary>
	/// The coin balance lives under this GamePrefs key, shared by AddCurrency, GetCurrency and
	/// RemoveCurrency.
	/// </summary>
	public const string chestKey = "Chest";
	public const int gpgChestKey = 1337;
	
	private const string overallBubblesKey = "overallbubbles";
	private const string overallFishLostKey = "overallfishlost";
	
	private World world;
	
	public StatisticsTracker (World refWorld)
	{
		world = refWorld;
		GameStart ();
	}
	
	/// <summary>
	/// Resets the per-game counters and the payout flag for a new game. Overall and career totals
	/// are reloaded from GamePrefs, so they carry on from the saved values.
	/// </summary>
	public static void GameStart ()
	{
		totalFishLost = 0;
		totalBubblesCaught = 0;
		totalCrabs = 0;
		totalSharks = 0;
		totalBoats = 0;		
		aliveTime = 0.0f;
		score = 0;
		bubbleCoins = 0;
		bubbleChain = 0;
		highestBubbleChain = 0;
		gameCoins = 0;
		achvCoins = 0;
		totalDashes = 0;
		totalSpawns = 0;
		totalSharksScared = 0;
		totalNetsDestroyed = 0;
		totalCrabsPsyched = 0;
		totalBubblesConsumed = 0;
		hasPaidGameCoins = false;
		sharksDenied = 0;
		fishLostToCrabs = 0;
		fishLostToSharks = 0;
		fishLostToNets = 0;
		crabsDenied = 0;
		phaleWhaleKills = 0;
		mitosisSpawns = 0;
		pearlEffectiveUse = 0;
		pearlUsed = false;

		overallBubbles = GamePrefs.GetInt (overallBubblesKey, 0);
		overallFishLost = GamePrefs.GetInt (overallFishLostKey, 0);
		
		// Career counters loaded here are raised live by the special-mode event methods and saved
		// as they stand in GameFinished.
		careerDashes = GamePrefs.GetBestInt (careerDashesKey);
		careerDarwinSpawns = GamePrefs.GetBestInt (careerDarwinSpawnsKey);
		careerSharksScared = GamePrefs.GetBestInt (careerSharksScaredKey);
		careerNetsDestroyed = GamePrefs.GetBestInt (careerNetsDestroyedKey);
		careerCrabsPsyched = GamePrefs.GetBestInt (careerCrabsPsychedKey);
		careerBubblesConsumed = GamePrefs.GetBestInt (careerBubblesConsumedKey);
		careerGames = GamePrefs.GetBestInt (careerGamesKey);

		storeOpen = false;
		timeStoreOpen = 0.0f;
	}
	
	
	//Total stats
	public static string careerFishLostKey = "careerFishLost";
	public static string careerBubblesCaughtKey = "careerBubblesCaught";
	public static string careerBubbleChainKey = "careerBubbleChain";
	public static string careerCrabsKey = "careerCrabs";
	public static string careerSharksKey = "careerSharks";
	public static string careerBoatsKey = "careerBoats";
	public static string careerCoinsKey = "careerCoins";
	public static string careerPlayTimeKey = "careerPlayTime";

	//power ups
	public static string careerDashesKey = "careerDashes";
	public static string careerDarwinSpawnsKey = "careerDarwinSpawn";
	public static string careerSharksScaredKey = "careerBlimpSharks";
	public static string careerNetsDestroyedKey = "careerNetsDestroyed";
	public static string careerCrabsPsychedKey = "careerCrabsPsyched";
	public static string careerBubblesConsumedKey = "careerBubblesConsumed";
	
	//Games played - important for seeing the spread of scores and determining how good a player someone is
	public static string careerGamesKey = "careerGames";

	public static int careerDashes;
	public static int careerDarwinSpawns;
	public static int careerSharksScared;
	public static int careerNetsDestroyed;
	public static int careerCrabsPsyched;
	public static int careerBubblesConsumed;
	public static int careerGames;
	
	public static void FishLostToShark ()
	{
		// Losing a fish to a shark also ends the current count of sharks denied.
		sharksDenied = 0;
		fishLostToSharks++;
		FishLost ();
	}
	
	public static void FishLostToNet ()
	{
		fishLostToNets++;
		FishLost ();
	}
	
	public static void FishLostToCrab ()
	{
		fishLostToCrabs++;
		FishLost ();
	}

	/// <summary>
	/// Each catch counts toward the game, the overall total and the chain. For example, after three
	/// catches, a loss and then two more catches, the chain is 2 and highestBubbleChain stays 3.
	/// </summary>
	public static void BubbleCaught ()
	{
		totalBubblesCaught++;
		overallBubbles++;
		bubbleChain++;

		if (bubbleChain > highestBubbleChain)
		{
			highestBubbleChain = bubbleChain;
		}
	}
	
	public static void FishLost ()
	{
		totalFishLost++;
		overallFishLost++;
	}
	
	public static void BubbleLost ()
	{
		bubbleChain = 0;
	}
	
	public static void AddCurrency (int amount)
	{
		// A missing key is created with the amount as the starting balance; otherwise the amount
		// is added to the stored balance.
		if (GamePrefs.HasKey (chestKey))
		{
			int chestAmount = GamePrefs.GetInt (chestKey);
			chestAmount += amount;
			GamePrefs.SetInt (chestKey, chestAmount);
		} 
		else 
		{
			GamePrefs.SetInt (chestKey, amount);
		}
		
		Lumos.Event ("Coins Total", amount);
	}
	
	public static int GetCurrency ()
	{
		return GamePrefs.GetInt (chestKey, 0);
	}
	
	/// <summary>
	/// Refuses any charge that would take the balance below zero. With 30 stored, removing 40
	/// returns false and nothing is saved or reported; with no key at all it also returns false.
	/// </summary>
	public static bool RemoveCurrency (int amount)
	{
		if (GamePrefs.HasKey (chestKey))
		{
			int chestAmount = GamePrefs.GetInt (chestKey);
			if (chestAmount - amount >= 0) 
			{
				chestAmount -= amount;
				GamePrefs.SetInt  (chestKey, chestAmount);
				
				// LUMOS - remove the currency from total statistic
				Lumos.Event ("Coins Spent", amount);
				Lumos.Event ("Coins Total", -amount);
				
				return true;
			} 
			return false;
		}
		return false;
	}
	
	private static bool hasPaidGameCoins;
	public static void GameFinished ()
	{
		// The flag, reset only in GameStart, counts and pays a game once, however it is left.
		if (hasPaidGameCoins) return;
		hasPaidGameCoins = true;
		careerGames++;
		int doubleCash = 0;
		// Bubble coins are folded into gameCoins before doubling. For example, 20 game coins and 5
		// bubble coins give 25, and with double cash 50 go into the chest.
		gameCoins += bubbleCoins;

		if (IAPManager.doubleCashEnabled) {
			doubleCash = gameCoins;
		}
		AddCurrency (gameCoins + doubleCash);
		// The saved playthrough count rises by one for each paid game.
		int playthrough = GamePrefs.GetInt ("Playthrough", 0);
		playthrough++;
		GamePrefs.SetInt ("Playthrough", playthrough);
		
		GamePrefs.SetInt (overallBubblesKey, overallBubbles);
		GamePrefs.SetInt (overallFishLostKey, overallFishLost);
		// The Lumos game report is sent only under the "live" prefs header.
		if (tfMain.prefsHeader.Equals ("live")) {
			GameOverReport ();
		}
		
		// Each call adds this game's value to the saved total; e.g. 3 crabs this game on a saved
		// 40 stores 43.
		UpdateCareerStat (1, careerGamesKey);
		UpdateCareerStat (totalCrabs, careerCrabsKey);
		UpdateCareerStat (totalSharks, careerSharksKey);
		UpdateCareerStat (totalBoats, careerBoatsKey);
		UpdateCareerStat (gameCoins,  careerCoinsKey);
		UpdateCareerStat (totalBubblesCaught, careerBubblesCaughtKey);
	 	UpdateCareerStat (aliveTime, careerPlayTimeKey);
	 	UpdateCareerStat (totalFishLost, careerFishLostKey);
		
		// These career counters already include this game's events, so they are stored directly
		// instead of added to.
		GamePrefs.SetInt (careerDashesKey, careerDashes);
		GamePrefs.SetInt (careerDarwinSpawnsKey, careerDarwinSpawns);
		GamePrefs.SetInt (careerSharksScaredKey, careerSharksScared);
		GamePrefs.SetInt (careerNetsDestroyedKey, careerNetsDestroyed);
		GamePrefs.SetInt (careerCrabsPsychedKey, careerCrabsPsyched);
		GamePrefs.SetInt (careerBubblesConsumedKey, careerBubblesConsumed);
		
		// The saved best chain is replaced only when this game beat it.
		if (highestBubbleChain > GamePrefs.GetBestInt (careerBubbleChainKey)) {
			GamePrefs.SetInt (careerBubbleChainKey, highestBubbleChain);
		}
		
		bubbleChain = 0;
		
	}
	
	// score to coins e.g. 999 = 10, 1010 = 11 etc
	public static int ScoreToCoins ()
	{
		// The integer score is divided as a float so any remainder rounds up; a score of 0 gives 0
		// and 1000 gives exactly 10.
		return Mathf.CeilToInt (score / 100f);
	}
	
	/// <summary>
	/// Achievement coins count in the game's tally and also go straight into the chest.
	/// </summary>
	public static void AddAchvCoins (int amount)
	{
		achvCoins += amount;
		AddCurrency (amount);
	}
	
	public static void GameOverReport ()
	{
		string time = System.DateTime.Now.ToString ("hh:mm:ss");
		string date = System.DateTime.Now.ToString ("MM/dd/yyyy");
		// LUMOS
		Lumos.Event ("Per Game: Score", score);
		Lumos.Event ("Per Game: Coins earned", gameCoins);
		Lumos.Event ("Coins Total", gameCoins);

		Lumos.Event ("Per Game: Alive Time", aliveTime);
		Lumos.Event ("Per Game: Bubbles Caught", totalBubblesCaught);
		// Darwin spawn counts are reported only when that fish is equipped.
		if (StoreManager.IsFishEquiped (ItemId.MitosisFish)) {
			Lumos.Event ("Per Game: Darwin Fish Spawned", mitosisSpawns);
		}
		Lumos.Event ("Per Game: Fish Lost: Total", totalFishLost);
		Lumos.Event ("Per Game: Fish Lost: Sharks", fishLostToSharks);
		Lumos.Event ("Per Game: Fish Lost: Nets", fishLostToNets);
		Lumos.Event ("Per Game: Fish Lost: Crabs", fishLostToCrabs);
		Lumos.Event ("Per Game: Highest Bubble Chain", highestBubbleChain); 
		
		// Each of the three perk slots read from GamePrefs is reported as an event named after its
		// item, or "None" for an unlisted id.
		Lumos.Event (GetItemName (GamePrefs.GetInt ("Perk1")));
		Lumos.Event (GetItemName (GamePrefs.GetInt ("Perk2")));
		Lumos.Event (GetItemName (GamePrefs.GetInt ("Perk3")));
	}

	public static int GetOverallBubbles ()
	{
		return GamePrefs.GetInt (overallBubblesKey, 0);
	}

	public static void SetOverallBubbles (int count)
	{
		GamePrefs.SetInt (overallBubblesKey, count);
	}

	public static int GetOverallFishLost ()
	{
		return GamePrefs.GetInt (overallFishLostKey, 0);
	}
	
	public static void SetOverallFishLost (int count)
	{
		GamePrefs.SetInt (overallFishLostKey, count);
	}
	
	// lumos training helper methods
	public static string GetItemName (int itemId)
	{
		// Maps an item id to the label used in Lumos events; ids not listed give "None".
		switch (itemId) 
		{
			case ItemId.SpeedFish:
				return "Flash";
			case ItemId.SuctionFish:
				return "Hoover";
			case ItemId.MitosisFish:
				return "Darwin";
			case ItemId.RainbowFish:
				return "Sparkles";
			case ItemId.PufferFish:
				return "Blimp";
			case ItemId.PiranhaFish:
				return "Nibbles";
			default:
				return "None";
		}
	}
	
	public static void ReportConsumableUsed (int itemId)
	{
		string itemName;
		switch (itemId) 
		{
		case ItemId.MysteryFish:
			itemName = "Fish drop";
			break;
		case ItemId.Phale:
			itemName = "Phale Whale";
			break;
		case ItemId.ProtestorBoat:
			itemName = "Activists";
			break;
		case ItemId.Squid:
			itemName = "Squid";
			break;
		case ItemId.Pearl:
			itemName = "Instant Cooldown";
			break;
		case ItemId.Starfish:
			itemName = "Starfish Shield";
			break;
		default:
			itemName = "None";
			break;
		}
		
		// The event name joins a fixed prefix to the item's label, which is "None" for ids not
		// listed.
		Lumos.Event ("Consumable Used: " + itemName);
	}

	/// <summary>
	/// Power-up counters count only while special mode is active, and each one bumps both the game
	/// total and the career total.
	/// </summary>
	public static void Dashed ()
	{
		if (tfMain.specialModeActive) {
			totalDashes++;
			careerDashes++;
		}
	}
	
	public static void DarwinSpawn ()
	{
		if (tfMain.specialModeActive) {
			totalSpawns++;
			careerDarwinSpawns++;
		}
	}

	public static void SharkScared ()
	{
		if (tfMain.specialModeActive) {
			totalSharksScared++;
			careerSharksScared++;
		}
	}

	public static void NetDestroyed ()
	{
		if (tfMain.specialModeActive) {
			totalNetsDestroyed++;
			careerNetsDestroyed++;
		}
	}

	public static void CrabPsyched ()
	{
		if (tfMain.specialModeActive) {
			totalCrabsPsyched++;
			careerCrabsPsyched++;
		}
	}

	public static void BubbleConsumed ()
	{
		if (tfMain.specialModeActive) {
			totalBubblesConsumed++;
			careerBubblesConsumed++;
		}
	}

	public static void RecordOneTimeEvent (string eventName)
	{
		// The GamePrefs value under the event name marks the event as sent, so each name is
		// reported only once per saved preferences; RecordEvent has no such guard.
		if (GamePrefs.GetInt (eventName, 0) == 0)
		{
			GamePrefs.SetInt (eventName, 1);
			Lumos.Event ("One Time Event: " + eventName, false);
		}
	}

	public static void RecordEvent (string eventName)
	{
		Lumos.Event ("On Going Event: " + eventName, true);
	}
	
	public static void RecordLumosEvent (string eventName, int eventValue)
	{
		Lumos.Event (eventName, eventValue);
	}

	private static bool storeOpen;
	private static float timeStoreOpen;
	/// <summary>
	/// Adds frame time only between StoreOpened and StoreClosed; StoreClosed reports the total and
	/// resets it.
	/// </summary>
	public void Update (float delta)
	{
		if (storeOpen)
		{
			timeStoreOpen += delta;
		}
	}

	public static void StoreOpened ()
	{
		storeOpen = true;
		timeStoreOpen = 0;
	}

	public static void StoreClosed ()
	{
		Lumos.Event ("Time Store is Open", timeStoreOpen);
		storeOpen = false;
		timeStoreOpen = 0;
	}
	
	/// <summary>
	/// Adds the game value to what GetBestInt returns for the key and saves the sum; the float
	/// overload does the same for play time.
	/// </summary>
	private static void UpdateCareerStat (int gameValue, string key)
	{
		int total = GamePrefs.GetBestInt(key) + gameValue;
		GamePrefs.SetInt(key, total);
	}

	private static void UpdateCareerStat (float gameValue, string key)
	{
		float total = GamePrefs.GetBestFloat (key) + gameValue;
		GamePrefs.SetFloat (key, total);
	}
	
	/// <summary>
	/// Per-game pearl figures, reset in GameStart.
	/// </summary>
	public static int pearlEffectiveUse;
	public static bool pearlUsed;
}
