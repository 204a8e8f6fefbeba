/*
 * Drives the store through the host's commands: the coin shop opening and closing, its tiles
 * opening one at a time, unpaid and paid purchases, host sets that are refused, and restoring
 * purchases. Each test builds its own Play, so it has its own prefs file. OpenCoinShop resets the
 * shared shop statics before starting. BuyPaid turns GoogleIAB's payment acceptance on only for
 * the one purchase it makes. Tests that leave the shop open end by clicking GetCash, which closes
 * it again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
	/// <summary>
	/// All seven shop tiles share this path, so counting the show lines equal to it counts the
	/// tiles.
	/// </summary>
	const string Tile = "GUI-Panel-IAP/GUI-ListItem-Shop-Coins-Android 1(Clone)";

	// The store's coin shop, opened as a player does; the coin-shop flags are shared statics, so a
	// shop another test left open is counted closed, as on a new start.
	static Play OpenCoinShop()
	{
		GetCash.IAPOpen = false;
		IAPTween.animating = false;
		Play play = new Play();
		// Each step gets 30 frames so the store panel and the coin shop's slide-in can finish
		// before the next click.
		play.Run("frames 30", "click StoreButton", "frames 30", "click GetCash", "frames 30");
		return play;
	}

	static IAPListButton Pack(int iapId)
	{
		// Single throws unless exactly one active button has this id, so a missing or doubled pack
		// fails the test here.
		return Engine.AllActive<IAPListButton>().Single(b => b.iapId == iapId);
	}

	// Greyed out: no price, a tick, and the Buy button off or scaled down to nothing.
	static bool GreyedOut(IAPListButton pack)
	{
		// All three parts must hold. A Buy button that is still active only passes if its x scale
		// is exactly 0.
		return pack.transform.Find("Price").GetComponent<UILabel>().text == ""
			&& pack.transform.Find("Tick").GetComponent<UISprite>().alpha == 1f
			&& (!pack.transform.Find("Buy").gameObject.active || pack.transform.Find("Buy").localScale.x == 0f);
	}

	// Opens the Nth pack and buys it with the billing stand-in paying, up to the outcome prompt.
	static string BuyPaid(Play play, int n)
	{
		// The finally block turns payment acceptance back off even when a command throws, so later
		// tests start with unpaid purchases.
		GoogleIAB.AcceptPaymentsForTest(true);
		try { return play.Run("click IAPListButton " + n, "frames 30", "click IAPBuyButton " + n, "frames 2", "show"); }
		finally { GoogleIAB.AcceptPaymentsForTest(false); }
	}

	[Fact]
	public void CoinShopOpensWithItsPacksAndClosesAgain()
	{
		Play play = OpenCoinShop();
		Assert.True(IAPManager.productsReady);
		string screen = play.Run("show");
		// Splits the screen into lines and counts those that, trimmed, are exactly the tile path,
		// which gives seven packs.
		Assert.Equal(7, screen.Split('\n').Count(l => l.Trim() == Tile));
		Assert.Contains(Tile + "/Top/Name \"Iap_Fry\"", screen);
		Assert.Contains(Tile + "/Price \"USD 0.99\"", screen);
		// While the shop is open, the GetCash button shows the close icon. Clicking it again gives
		// back the coin icon checked just below.
		Assert.Contains("GetCash/CoinsSprite [GUI-Icon-General-WhiteX]", screen);
		screen = play.Run("click GetCash", "frames 30", "show");
		Assert.DoesNotContain("GUI-Panel-IAP", screen);
		Assert.Contains("GetCash/CoinsSprite [GUI-Icon-Shop-Button-Coin]", screen);
	}

	[Fact]
	public void ShopTilesAndAchievementRowsOpenOneAfterAnother()
	{
		Play play = OpenCoinShop();
		// Tiles are numbered from 1 in the click command, so tile 7 is tiles[6]. Opening it is
		// expected to close tile 5, which was opened before it.
		play.Run("click IAPListButton 5", "frames 60", "click IAPListButton 7", "frames 60");
		IAPListButton[] tiles = Engine.AllActive<IAPListButton>();
		Assert.True(tiles[6].open);
		Assert.False(tiles[4].open);
		// The same one-open-at-a-time rule for achievement rows. A fresh start on the same prefs
		// gives a clean menu.
		play.Start().Run("frames 5", "click AchievementsButton", "frames 2", "click AchievementListButton 3", "frames 40", "click AchievementListButton 1", "frames 40");
		AchievementListButton[] rows = Engine.AllActive<AchievementListButton>();
		Assert.True(rows[0].open);
		Assert.False(rows[2].open);
	}

	[Fact]
	public void UnpaidPurchaseIsRefusedAndTheChestKeepsItsCoins()
	{
		Play play = OpenCoinShop();
		int chest = GamePrefs.GetInt("Chest");
		// With payments off, the refusal is printed and the processing prompt is on screen in the
		// same step.
		string screen = play.Run("click IAPListButton 3", "frames 30", "click IAPBuyButton 3", "show");
		Assert.Contains("purchase of com.velnono.tastyfish.iap.coins.2k not paid", screen);
		Assert.Contains("GUI-Prompt-IAP-ProcessingRequest(Clone)", screen);
		// Two frames later the processing prompt is gone and the transaction outcome shows
		// failure.
		screen = play.Run("frames 2", "show");
		Assert.DoesNotContain("ProcessingRequest", screen);
		Assert.Contains("TopLine \"Prompt_Transaction\"", screen);
		Assert.Contains("BottomLine \"Prompt_Failed\"", screen);
		screen = play.Run("click CloseDialog", "frames 2", "show");
		Assert.DoesNotContain("TransactionOutcome", screen);
		Assert.Contains(Tile, screen);
		Assert.Equal(chest, GamePrefs.GetInt("Chest"));
		// Closes the shop so the static open flag is not left set.
		play.Run("click GetCash", "frames 30");
	}

	[Fact]
	public void TheHostsSetCannotPassAPurchaseCheck()
	{
		Play play = OpenCoinShop();
		// Both sets are refused and printed, so neither a desktop mode nor double cash can be
		// switched on from the host.
		string output = play.Run("set tfMain mobileMode false", "set IAPManager doubleCashEnabled true");
		Assert.Contains("set refused: tfMain.mobileMode", output);
		Assert.Contains("set refused: IAPManager.doubleCashEnabled", output);
		play.Run("click IAPListButton 6", "frames 30", "click IAPBuyButton 6", "frames 2");
		// Trying to buy pack 6 with payments off leaves the chest at its starting 0 and double
		// cash off.
		Assert.Equal(0, GamePrefs.GetInt("Chest"));
		Assert.False(IAPManager.doubleCashEnabled);
	}

	[Fact]
	public void RestoreWithNothingOwnedReportsSuccessAndGrantsNothing()
	{
		Play play = new Play();
		// Restore also shows the processing prompt first. Its outcome follows two frames later.
		string screen = play.Run("frames 30", "click RestorePurchases", "show");
		Assert.Contains("GUI-Prompt-IAP-ProcessingRequest(Clone)", screen);
		screen = play.Run("frames 2", "show");
		Assert.Contains("TopLine \"Prompt_Restore\"", screen);
		Assert.Contains("BottomLine \"Prompt_Successful\"", screen);
		Assert.DoesNotContain("ProcessingRequest", screen);
		// With nothing owned, the sum of the double-cash flag, the fish-unlock flag and the speed
		// fish level stays 0.
		Assert.Equal(0, GamePrefs.GetInt("doubleCash") + GamePrefs.GetInt("fishUnlock") + SpeedFish.GetLevelForStore());
		Assert.DoesNotContain("TransactionOutcome", play.Run("click CloseDialog", "show"));
	}

	[Fact]
	public void PaidCoinPackAddsItsCoinsToTheChest()
	{
		Play play = OpenCoinShop();
		string screen = BuyPaid(play, 3);
		Assert.Contains("purchased com.velnono.tastyfish.iap.coins.2k", screen);
		Assert.Contains("BottomLine \"Prompt_Successful\"", screen);
		// The first paid pack lands on a chest of 0, so the chest holds exactly the pack's 2000.
		Assert.Equal(2000, GamePrefs.GetInt("Chest"));
		Assert.Contains("TotalClams \"2000\"", screen);
		// Coin packs can be bought again, so pack 2006 keeps its price and Buy button.
		Assert.False(GreyedOut(Pack(2006)));
		play.Run("click CloseDialog", "click GetCash", "frames 30");
	}

	[Fact]
	public void PaidDoubleCoinsIsGreyedOutAndDoublesTheRoundsPayout()
	{
		Play play = OpenCoinShop();
		BuyPaid(play, 1);
		Assert.Equal(1, GamePrefs.GetInt("doubleCash"));
		Assert.True(GreyedOut(Pack(2004)));
		// Only the bought pack is greyed out. Pack 2005 stays buyable.
		Assert.False(GreyedOut(Pack(2005)));
		play.Run("click CloseDialog", "click GetCash", "frames 30");

		// After a restart the double-cash flag is read back from prefs and the pack is still
		// greyed out.
		play.Start().Run("frames 30", "click StoreButton", "frames 30", "click GetCash", "frames 30");
		Assert.True(IAPManager.doubleCashEnabled);
		Assert.True(GreyedOut(Pack(2004)));
		play.Run("click GetCash", "frames 30");

		play.Start().Run("frames 30", "click PlayButton", "frames 60");
		int chest = GamePrefs.GetInt("Chest");
		// Setting the round's coins to 40 makes the payout easy to check: leaving through the
		// pause menu should add 2 × 40 = 80 plus the achievement coins.
		StatisticsTracker.gameCoins = 40;
		play.Run("key Escape", "frames 5", "click MainMenuButton", "frames 5");
		Assert.Equal(chest + 2 * StatisticsTracker.gameCoins + StatisticsTracker.achvCoins, GamePrefs.GetInt("Chest"));
	}

	[Fact]
	public void PaidFishUnlockSetsEveryFishLevel()
	{
		Play play = OpenCoinShop();
		BuyPaid(play, 2);
		Assert.Equal(1, GamePrefs.GetInt("fishUnlock"));
		// All six fish store levels become 1 from one purchase. The purchase count rises to 6, one
		// per fish.
		Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new[] { SpeedFish.GetLevelForStore(), SuctionFish.GetLevelForStore(),
			MitosisFish.GetLevelForStore(), PufferFish.GetLevelForStore(), PiranhaFish.GetLevelForStore(), RainbowFish.GetLevelForStore() });
		Assert.Equal(6, GamePrefs.GetInt("fishPurchaseCount"));
		Assert.True(GreyedOut(Pack(2005)));
		play.Run("click CloseDialog", "click GetCash", "frames 30");
	}

	// The player bought Fish Unlock elsewhere: the billing stand-in owns it, and a restore grants it once.
	[Fact]
	public void RestoredPurchaseIsGrantedOnce()
	{
		const string sku = "com.velnono.tastyfish.iap.fishunlock";
		GoogleIAB.AcceptPaymentsForTest(true);
		try
		{
			// The product is bought before the game starts, so the new Play finds it already
			// owned.
			GoogleIAB.purchaseProduct(sku);
			Play play = OpenCoinShop();
			play.Run("click GetCash", "frames 30", "click RestorePurchases", "frames 2", "click CloseDialog");
			Assert.Equal(1, GamePrefs.GetInt("fishUnlock"));
			Assert.Equal(1, RainbowFish.GetLevelForStore());
			Assert.Equal(6, GamePrefs.GetInt("fishPurchaseCount"));
			// A second restore, and another after a restart, leave the purchase count at 6, so the
			// unlock is granted once.
			play.Run("click RestorePurchases", "frames 2", "click CloseDialog");
			play.Start().Run("frames 30", "click RestorePurchases", "frames 2", "click CloseDialog");
			Assert.Equal(6, GamePrefs.GetInt("fishPurchaseCount"));
		}
		finally
		{
			// Consumes the product again so later tests do not start out owning it.
			GoogleIAB.consumeProduct(sku);
			GoogleIAB.AcceptPaymentsForTest(false);
		}
	}
}
