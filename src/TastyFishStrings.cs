/*
 * Holds the game's localization keys as string constants, grouped by fish, items, descriptions,
 * store purchases, statistics and prompts. Two static helpers resolve keys through the
 * Localization singleton. GetStringArray builds one key per index by appending the index to a
 * prefix, and Get resolves a single key. Both helpers catch lookup exceptions, so callers receive
 * fallback text instead of an error.
 */
using UnityEngine;

public class TastyFishStrings : MonoBehaviour
{

	#region fish
   //----------------------
   // Buy/Unlock
   //----------------------
   public const string BUY = "Text_Buy";
   public const string UNLOCK = "Text_Unlock";

   //----------------------
   // Fish Type
   //----------------------
   public const string BLIMP = "Fish_Blimp";
   public const string FLASH = "Fish_Flash";
   public const string HOOVER = "Fish_Hoover";
   public const string DARWIN = "Fish_Darwin";
   public const string SPARKLES = "Fish_Sparkles";
   public const string NIBBLES = "Fish_Nibbles";

   //----------------------
   // Item
   //----------------------
   public const string PHALE = "Item_Phale";
   public const string ACTIVISTS = "Item_Activists";
   public const string FISH_DROP = "Item_FishDrop";
   public const string SQUID = "Item_Squid";
   public const string STARFISH = "Item_Starfish";
   public const string PEARL = "Item_Pearl";
   #endregion

	#region description
   #region World Description
   //----------------------
   // World Description
   //----------------------
	public const string DESC_FLASH = "Description_Flash";
	public const string DESC_HOOVER = "Description_Hoover";
	public const string DESC_DARWIN = "Description_Darwin";
	public const string DESC_SPARKLES = "Description_Sparkles";
	public const string DESC_BLIMP = "Description_Blimp";
	public const string DESC_NIBBLES = "Description_Nibbles";
	public const string DESC_PHALE = "Description_Phale";
	public const string DESC_ACTIVISTS = "Description_Activists";
	public const string DESC_FISHDROP = "Description_FishDrop";
	public const string DESC_SQUID = "Description_Squid";
	public const string DESC_STARFISH = "Description_Starfish";
	public const string DESC_PEARL = "Description_Pearl";
   #endregion
	
	#region IAP Description
   //----------------------
   // IAP Description
   //----------------------
   public const string IAP_FRY = "Iap_Fry";
   public const string IAP_GUPPY = "Iap_Guppy";
   public const string IAP_ANCHOVY = "Iap_Anchovy";
   public const string IAP_CARP = "Iap_Carp";
   public const string IAP_COD = "Iap_Cod";
   public const string IAP_CLAM = "Iap_Clam";
   public const string IAP_FISH_TANK = "Iap_FishTank";
   
   public const string IAP_DESC_FRY = "IapDec_Fry";
   public const string IAP_DESC_GUPPY = "IapDec_Guppy";
   public const string IAP_DESC_ANCHOVY = "IapDec_Anchovy";
   public const string IAP_DESC_CARP = "IapDec_Carp";
   public const string IAP_DESC_COD = "IapDec_Cod";
   public const string IAP_DESC_CLAM = "IapDec_Clam";
   public const string IAP_DESC_FISH_TANK = "IapDec_FishTank";
   #endregion
   
   #region Achievement Array
   //--------------------------
   // Achievement Array
   //--------------------------
   public const string ARRAY_ACHV_NAME = "Achv_Name_";
   public const string ARRAY_ACHV_DESC = "Achv_Desc_";
   

   #endregion
   #endregion

   #region Stats Tracker
   //--------------------------
   // Stats Tracker
   //--------------------------
   public const string STATS_EARNED = "Stats_Earned";
   public const string STATS_COINS = "Stats_Coins";
   public const string STATS_CLAM = "Stats_Clam";
   public const string STATS_ALIVE = "Stats_Alive";
   public const string STATS_LOST = "Stats_Lost";
   public const string STATS_FISH = "Stats_Fish";
   public const string STATS_BEST_CHAIN = "Stats_BestChain";
   public const string STATS_CAREER = "Stats_Career";
   public const string STATS_HIGHEST_CHAIN = "Stats_HighestChain";
   public const string STATS_PLAYTIME = "Stats_PlayTime";
   public const string STATS_FISH_LOST = "Stats_FishLost";
   public const string STATS_BUBBLES_CAUGHT = "Stats_BubblesCaught";
   public const string STATS_COINS_EARNED = "Stats_CoinsEarned";
   #endregion

	#region GameOver Prefab
   //--------------------------
   // GameOver Panel
   //--------------------------
   public const string GAME_OVER_SCORE = "GameOver_Score";
   #endregion

	#region Prompt
   //--------------------------
   // Prompt
   //--------------------------
   public const string PROMPT_LOGIN = "Prompt_Login";
   public const string PROMPT_FAILED = "Prompt_Failed";
   public const string PROMPT_TWEET = "Prompt_Tweet";
   public const string PROMPT_SCORE = "Prompt_Score";
   public const string PROMPT_TWEETED = "Prompt_Tweeted";
   public const string PROMPT_TIMED = "Prompt_Timed";
   public const string PROMPT_OUT = "Prompt_Out";
   public const string PROMPT_RESTORE = "Prompt_Restore";
   public const string PROMPT_SUCCESSFUL = "Prompt_Successful";
   public const string PROMPT_TRANSACTION = "Prompt_Transaction";
   public const string PROMPT_FAILED_TO = "Prompt_FailedTo";
   public const string PROMPT_CONNECT = "Prompt_Connect";
   public const string PROMPT_CANCELLED = "Prompt_Cancelled";
   #endregion

   /// <summary>
   /// Start and Update are empty; the class is used through its constants and static methods.
   /// </summary>
   void Start()
   {
   }

   #region Util
   //Get an indexed array of localized strings.
   public static string[] GetStringArray(string id, int limit)
   {
	  // The result always has exactly limit entries. A limit of 0 returns an empty array without
	  // any lookup, and a negative limit throws here.
	  string[] array = new string[limit];
	  // The instance is read once for the whole loop. If it is null, every Get call below throws
	  // inside the try, and every entry gets the fallback text.
	  Localization localization = Localization.instance;

	  for (int i=0; i<limit; i++)
	  {
		 try
		 {
		 // The index is concatenated as text, so the prefix Achv_Desc_ with i = 12 looks up
		 // Achv_Desc_12.
		 array[i] = localization.Get(id + i);
		 }
		 catch (System.Exception)
		 {
			// A failed lookup affects only its own slot; the loop goes on to the next index.
			array[i] = "damn";
		 }
	  }

	  return array;

   }

   //Get a localized string.
   public static string Get(string id)
   {
	  // The instance is fetched inside the try here, so any exception, including one from reaching
	  // the singleton, ends in the empty-string return.
	  try
	  {
	  Localization localization = Localization.instance;
	  return localization.Get(id);
	  }
	  catch (System.Exception)
	  {
		 // Any failure yields empty text, so a label bound to a failing key shows blank.
		 return string.Empty;
	  }
   }
	#endregion
   void Update()
   {
   
   }
}
