/*
 * Covers the store screen, buying and equipping fish and items, item and perk use during rounds,
 * and the fish and item price tables. Store writes a prefs file, restarts Play with the given
 * arguments and opens the store from the main menu. The World property, Tile, Active, Within and
 * DoubleTap are lookups and steering helpers the tests share. Many tests start a new Play in the
 * middle, and World is read again on each access, so it always points at the current one.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
	// A start on prefs lines of our own ("i key=value"), with the store opened from the main menu.
	static Play Store(string prefs, params string[] args)
	{
		Play play = new Play();
		// Every prefs file begins with firstrun=1. A ';' in the argument becomes a line break, so
		// "i Chest=5000;i Perk1=1" gives two pref lines.
		File.WriteAllText(play.prefs, "i firstrun=1\n" + prefs.Replace(";", "\n") + "\n");
		// Thirty frames reach the main menu, and the forty after the click let the store open.
		play.Start(args).Run("frames 30", "click StoreButton", "frames 40");
		return play;
	}

	/// <summary>
	/// This is read on each access rather than cached, so it follows the latest Store or Start.
	/// </summary>
	static World World { get { return Camera.mainCamera.GetComponent<tfMain>().world; } }

	static StoreItemButton Tile(int itemId)
	{
		// Linq's First throws if no active tile has this item id.
		return Engine.AllActive<StoreItemButton>().First(b => b.itemId == itemId);
	}

	static bool Active(string name) { return GameObject.Find(name) != null; }

	// Runs frames one by one until the condition holds, at most the given count.
	static bool Within(Play play, int frames, Func<bool> condition)
	{
		// The condition is checked before each frame. The final check decides the result, so with
		// a frame count of 0 the condition is only tested once.
		for (int i = 0; i < frames && !condition(); i++) play.Run("frames 1");
		return condition();
	}

	// A double tap on the screen pixel that shows this world point.
	static void DoubleTap(Play play, Vector2 world)
	{
		Camera camera = Camera.mainCamera;
		// An orthographic camera spans 2 * orthographicSize world units over Screen.height pixels.
		// For example, a size of 240 on a 480-pixel-high screen gives one unit per pixel.
		float unitsPerPixel = 2f * camera.orthographicSize / Screen.height;
		Vector3 centre = camera.transform.position;
		// Offsets from the camera centre are scaled into pixels around the screen middle. The
		// invariant format keeps a dot as the decimal separator whatever the culture.
		string tap = FormattableString.Invariant($"tap {Screen.width / 2f + (world.x - centre.x) / unitsPerPixel} {Screen.height / 2f + (world.y - centre.y) / unitsPerPixel}");
		// The same tap is sent twice with one frame between, which makes a double tap.
		play.Run(tap, "frames 1", tap);
	}

	[Fact]
	public void StoreListsFishAndItemsSwitchesTabsRunsADemoAndGoesBack()
	{
		Play play = Store("i Chest=5000");
		string screen = play.Run("show");
		Assert.Contains("Top/TotalClams \"5000\"", screen);
		// Six fish tiles and six item tiles each print one name line.
		Assert.Equal(6, screen.Split('\n').Count(l => l.Contains("Shop-Fish 2(Clone)/Bottom/Name")));
		Assert.Equal(6, screen.Split('\n').Count(l => l.Contains("Shop-Item 1(Clone)/Bottom/Name")));
		Transform left = GameObject.Find("Left").transform, right = GameObject.Find("Right").transform;
		play.Run("click RightItemTab", "frames 40");
		// The item tab slides Left to -200 minus the camera offset and Right to the offset. The
		// fish tab on the next line puts them back.
		Assert.Equal((-200 - tfMain.cameraXOffset, tfMain.cameraXOffset), (left.localPosition.x, right.localPosition.x));
		play.Run("click LeftFishTab", "frames 40");
		Assert.Equal((-tfMain.cameraXOffset, 200 + tfMain.cameraXOffset), (left.localPosition.x, right.localPosition.x));
		Assert.Contains("Fish_Blimp opened", play.Run("click StoreItemButton"));
		// Clicking the first tile runs a demo, and the demo's puffer must inflate within 300
		// frames.
		Assert.True(Within(play, 300, () => World.activeSchool.puffer != null && World.activeSchool.puffer.inflated));
		screen = play.Run("click StoreBackButton", "frames 5", "show");
		Assert.Contains("GUI-Panel-MainMenu(Clone)", screen);
		Assert.Contains("mode: BackgroundMode", screen);
		Assert.Contains("mode: StoreMode", play.Run("click StoreButton", "frames 5", "show"));
		// Escape leaves the store just as the back button does.
		Assert.Contains("mode: BackgroundMode", play.Run("key Escape", "frames 5", "show"));
	}

	[Fact]
	public void UnlockingAFishTakesItsPriceEquipsItAndRaisesTheNextPrice()
	{
		Play play = Store("i Chest=5000");
		play.Run("click StoreItemButton 2", "frames 70", "click BuyUnlockButton", "frames 40");
		// The first fish costs 1000, so 5000 drops to 4000. The fish is unlocked at level 1,
		// counted as one purchase and equipped in Perk1.
		Assert.Equal((4000, 1, 1, 1), (GamePrefs.GetInt("Chest"), GamePrefs.GetInt("SpeedLevel"), GamePrefs.GetInt("fishPurchaseCount"), GamePrefs.GetInt("Perk1")));
		Assert.Contains("TotalClams \"4000\"", play.Run("show"));
		Transform flash = Tile(1).transform;
		Assert.False(flash.Find("Unlock").gameObject.active);
		Assert.True(flash.Find("Equip").gameObject.active);
		Assert.Equal("1", flash.Find("Bottom/Count").GetComponent<UILabel>().text);
		// After one purchase, the next locked fish shows the second price, 4000.
		Assert.Equal("4000", Tile(6).transform.Find("Cost").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ReopenedTilesPacksAndRowsShowTheirPartsAgain()
	{
		Play play = Store("i Chest=5000");
		// Clicking the same tile three times opens, closes and reopens it. The IAP list and
		// achievement list below repeat the same pattern.
		play.Run("click StoreItemButton 2", "frames 70", "click StoreItemButton 2", "frames 70", "click StoreItemButton 2", "frames 70");
		Assert.True(Tile(1).transform.Find("Unlock").gameObject.active);
		play.Run("click GetCash", "frames 30", "click IAPListButton 5", "frames 60", "click IAPListButton 5", "frames 60", "click IAPListButton 5", "frames 60");
		Assert.True(Engine.AllActive<IAPListButton>()[4].transform.Find("Buy").gameObject.active);
		play.Start().Run("frames 5", "click AchievementsButton", "frames 2", "click AchievementListButton 3", "frames 40", "click AchievementListButton 3", "frames 40", "click AchievementListButton 3", "frames 40");
		Assert.True(Engine.AllActive<AchievementListButton>()[2].transform.Find("Description").GetComponent<UILabel>().enabled);
	}

	[Fact]
	public void SuckerFishAndStoreBackActWhenSelectedNotWhenDeselected()
	{
		Play play = Store("");
		play.Run("click SuckerFishButton");
		Assert.True(Within(play, 60, () => World.enabledBubbles.Count > 0));
		Bubble bubble = World.enabledBubbles[0];
		// Deselecting, which is OnSelect false, must neither pop the bubble nor leave store mode.
		play.Run("send SuckerFishButton OnSelect false", "send StoreBackButton OnSelect false", "frames 1");
		Assert.False(bubble.popped);
		Assert.IsType<StoreMode>(tfMain.currentMode);
	}

	[Fact]
	public void TooFewCoinsShowsThePromptWhoseNoClosesItAndYesOpensTheCoinShop()
	{
		// The static flag is reset so that the final check reflects only this test's Yes.
		GetCash.IAPOpen = false;
		Play play = Store("i Chest=500");
		play.Run("click StoreItemButton 2", "frames 70", "click BuyUnlockButton", "frames 2");
		Assert.True(Active("GUI-Prompt-IAP-InsufficientFunds(Clone)"));
		// Nothing is taken and nothing is unlocked when funds are short.
		Assert.Equal((500, 0), (GamePrefs.GetInt("Chest"), GamePrefs.GetInt("SpeedLevel")));
		play.Run("click InsufficientFundsNo", "frames 2");
		Assert.False(Active("GUI-Prompt-IAP-InsufficientFunds(Clone)"));
		play.Run("click BuyUnlockButton", "frames 2", "click InsufficientFundsYes", "frames 40");
		Assert.False(Active("GUI-Prompt-IAP-InsufficientFunds(Clone)"));
		Assert.True(GetCash.IAPOpen && Active("GUI-Panel-IAP"));
	}

	[Fact]
	public void BuyingAnItemRaisesItsCountTakesItsPriceAndEquipsIt()
	{
		Play play = Store("i Chest=5000;i Item1=1002;i 1002Count=1");
		play.Run("click RightItemTab", "frames 40", "click StoreItemButton 8", "frames 70", "click BuyUnlockButton", "frames 5");
		// Item 1003 costs 2000, so 5000 drops to 3000. It goes into Item2 because Item1 already
		// holds 1002.
		Assert.Equal((1, 3000, 1003), (GamePrefs.GetInt("1003Count"), GamePrefs.GetInt("Chest"), GamePrefs.GetInt("Item2")));
		Assert.Equal("1", Tile(1003).transform.Find("Bottom/Count").GetComponent<UILabel>().text);
	}

	[Fact]
	public void EquipCheckboxFillsAFreeSlotAndWithThreeEquippedOffersTheSwap()
	{
		// All three perk slots are full (1, 6, 5), and fish 4 is owned through PiranhaLevel, so
		// its checkbox offers a swap.
		Play play = Store("i SpeedLevel=1;i PufferLevel=1;i RainbowLevel=1;i PiranhaLevel=1;i Perk1=1;i Perk2=6;i Perk3=5");
		play.Run("click StoreItemButton 4", "frames 70", "click PerkCheckBox", "frames 2");
		Assert.True(Active("GUI-Prompt-Fish-Swapout(Clone)"));
		play.Run("click SwapClose", "frames 2");
		Assert.False(Active("GUI-Prompt-Fish-Swapout(Clone)"));
		Assert.Equal((1, 6, 5), (GamePrefs.GetInt("Perk1"), GamePrefs.GetInt("Perk2"), GamePrefs.GetInt("Perk3")));
		// Swap button 2 replaces the fish in Perk2 with 4. The checkbox then clears that slot to 0
		// and fills it again with 4.
		play.Run("click PerkCheckBox", "frames 2", "click SwapFishButton 2", "frames 2");
		Assert.False(Active("GUI-Prompt-Fish-Swapout(Clone)"));
		Assert.Equal(4, GamePrefs.GetInt("Perk2"));
		play.Run("click PerkCheckBox", "frames 2");
		Assert.Equal(0, GamePrefs.GetInt("Perk2"));
		play.Run("click PerkCheckBox", "frames 2");
		Assert.Equal(4, GamePrefs.GetInt("Perk2"));
		play.Run("click PerkButton 3", "frames 70");
		// The perk button for slot 3 selects fish 5, the one stored in Perk3.
		Assert.Equal(5, Engine.AllActive<ItemGrid>()[0].selectedItem.itemId);
	}

	[Fact]
	public void PlayFromTheStoreStartsARoundWithTheEquippedFish()
	{
		Play play = Store("i SpeedLevel=1;i PufferLevel=1;i Perk1=1;i Perk3=6");
		Assert.Contains("mode: SpecialMode", play.Run("click StorePlayButton", "frames 30", "show"));
		// Type 0 fish are left out, so only the equipped fish 1 and 6 remain.
		Assert.Equal(new[] { 1, 6 }, World.activeSchool.fishies.Select(f => f.type).Where(t => t != 0).OrderBy(t => t));
	}

	[Fact]
	public void ItemsAreUsedAfterTheFirstTapAndEachUseSpendsOne()
	{
		Play play = Store("i Item1=1000;i Item2=1001;i Item3=1002;i 1000Count=1;i 1001Count=2");
		play.Run("click StorePlayButton", "frames 60");
		Transform tray = GameObject.Find("ItemSlideOut").transform;
		float open = tray.localPosition.x;
		play.Run("click HudItemButton", "frames 40");
		Assert.NotEqual(open, tray.localPosition.x);
		play.Run("click HudItemButton", "frames 40", "click HudUseItem 1", "frames 2");
		// Before the first tap on the screen, using an item closes the tray but spends nothing and
		// turns nothing on.
		Assert.Equal((open, 1, false), (tray.localPosition.x, GamePrefs.GetInt("1000Count"), World.phaleWhale.active));
		play.Run("tap 400 200", "frames 5", "click HudUseItem 1", "click HudUseItem 2", "click HudUseItem 3", "frames 5");
		Assert.True(World.phaleWhale.active && World.petunias.active && World.protesterBoat.active);
		// After the tap, 1000's last use clears its slot Item1, and 1001 goes from 2 down to 1.
		Assert.Equal((0, 0, 1, 0), (GamePrefs.GetInt("1000Count"), GamePrefs.GetInt("Item1"), GamePrefs.GetInt("1001Count"), GamePrefs.GetInt("1002Count")));
		play = Store("i Item1=1002;i Item2=1003;i Item3=1004;i 1002Count=1;i 1003Count=1;i 1004Count=1");
		play.Run("click StorePlayButton", "frames 60", "tap 400 200", "frames 5");
		int fish = World.enabledFish.Count;
		play.Run("click HudUseItem 1");
		// Item 1002 adds five fish to the world.
		Assert.Equal(fish + 5, World.enabledFish.Count);
		play.Run("click HudUseItem 2", "click HudUseItem 3", "frames 30");
		Assert.True(World.squid.active && World.starfishShield.active);
		play = Store("i Perk1=1;i SpeedLevel=1;i Item1=1005;i 1005Count=1");
		play.Run("click StorePlayButton", "frames 60", "tap 400 200", "frames 5");
		// The double tap spends the dash. Using item 1005 then plays SFX-Pearl and makes the dash
		// ready again.
		DoubleTap(play, new Vector2(750f, 350f));
		play.Run("frames 70");
		Assert.False(World.activeSchool.speedFish.dashReady);
		play.Run("click HudUseItem 1");
		Assert.Equal("SFX-Pearl", AudioSource.lastOneShot);
		Assert.True(World.activeSchool.speedFish.dashReady);
	}

	[Fact]
	public void EachSpecialFishUsesItsPerkInARound()
	{
		// Unlocks one fish at level 1, equips it in Perk1, passes the seed argument and starts a
		// round with one tap.
		Play Round(int fish, string level, string seed = "1")
		{
			Play round = Store("i " + level + "=1;i Perk1=" + fish, "--seed", seed);
			round.Run("click StorePlayButton", "frames 60", "tap 400 200", "frames 20");
			return round;
		}
		Play play = Round(1, "SpeedLevel");
		DoubleTap(play, new Vector2(750f, 350f));
		Assert.Equal(5, World.activeSchool.speedFish.state);
		play = Round(6, "PufferLevel");
		DoubleTap(play, World.activeSchool.puffer.position);
		Assert.True(World.activeSchool.puffer.inflated);
		play = Round(4, "PiranhaLevel", "7");
		// Waits for a net below y 330, then double taps it until it is destroyed.
		Assert.True(Within(play, 900, () => World.enabledNets.Any(n => n.position.y < 330)));
		Net net = World.enabledNets[0];
		DoubleTap(play, net.position);
		Assert.True(Within(play, 60, () => net.state == Net.DESTROYED));
		play = Round(5, "RainbowLevel");
		// Only crabs between x 100 and 700 are tapped.
		Assert.True(Within(play, 900, () => World.enabledCrabs.Any(c => c.position.x > 100 && c.position.x < 700)));
		Crab crab = World.enabledCrabs.First(c => c.position.x > 100 && c.position.x < 700);
		DoubleTap(play, crab.position);
		Assert.True(Within(play, 30, () => crab.state == Crab.HAPPY));
		play = Round(2, "SuckerLevel");
		Assert.True(Within(play, 600, () => World.enabledBubbles.Any(b => b.suctionApplied)));
		play = Round(3, "MitosisLevel");
		int school = World.activeSchool.fishies.Count;
		// Mitosis must grow the school within 260 frames.
		Assert.True(Within(play, 260, () => World.activeSchool.fishies.Count > school));
	}

	[Fact]
	public void ThePearlDemoDashLastsAndLeavesTheNextRoundsDashWhole()
	{
		Play play = Store("i SpeedLevel=1;i Perk1=1");
		play.Run("click StoreItemButton 12"); // the pearl's demo
		School school = World.activeSchool;
		Assert.True(Within(play, 300, () => school.speedFish != null && school.speedFish.state == Fish.DASH));
		play.Run("frames 10");
		Assert.Equal(Fish.DASH, school.speedFish.state);
		// During the demo dash the school's maxSpeed is above 200, and the dash ends within the
		// following 60 frames.
		Assert.True(school.maxSpeed > 200);
		Assert.True(Within(play, 60, () => school.speedFish.state != Fish.DASH));
		play.Run("click StorePlayButton", "frames 60", "tap 400 200", "frames 20");
		// In the round after the demo, the dash becomes ready again and a double tap puts the
		// school into DASH.
		Assert.True(Within(play, 300, () => school.speedFish.dashReady));
		DoubleTap(play, new Vector2(750f, 350f));
		play.Run("frames 30");
		Assert.Equal(Fish.DASH, school.state);
	}

	[Fact]
	public void TheSuckerLoopStopsOnceNoBubbleIsSucked()
	{
		Play play = Store("i SuckerLevel=1;i Perk1=2", "--seed", "7");
		play.Run("click StorePlayButton", "frames 60", "tap 400 200", "frames 20");
		// The school swept from side to side, so bubbles pass in and out of the suction radius.
		int quiet = 0, sucked = 0;
		for (int i = 0; i < 400; i++)
		{
			// Every 30th step taps, alternating sides: step 0 taps (100, 100), step 30 taps (700,
			// 300), step 60 taps (100, 100). All other steps run one frame.
			play.Run(i % 30 > 0 ? "frames 1" : i % 60 > 0 ? "tap 700 300" : "tap 100 100");
			// quiet counts consecutive frames with no sucked, unpopped bubble. sucked counts the
			// frames that do have one.
			quiet = World.enabledBubbles.Any(b => b.suctionApplied && b.state != Bubble.POP) ? 0 : quiet + 1;
			sucked += quiet == 0 ? 1 : 0;
			// After more than 30 quiet frames, the suction loop clip must not be playing on the
			// main camera.
			Assert.False(quiet > 30 && play.host.mainCamera.GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip.name == "SFX-Sucking-Air-Loop"));
		}
		Assert.True(sucked > 0);
	}

	[Fact]
	public void FishPriceRisesWithEachFishBoughtAndOwnedFishAreNotSold()
	{
		new Play();
		// The price of id 0 follows fishPurchaseCount: 0 gives 1000, 1 gives 4000, 2 to 5 give
		// 8000, and 6 gives 0. Id 1 costs 0 at every count.
		int[] prices = { 1000, 4000, 8000, 8000, 8000, 8000, 0 };
		for (int bought = 0; bought < prices.Length; bought++)
		{
			GamePrefs.SetInt("fishPurchaseCount", bought);
			Assert.Equal(prices[bought], StoreManager.GetScaledCost(0));
			Assert.Equal(0, StoreManager.GetScaledCost(1));
		}
	}

	[Fact]
	public void ItemsCostTheirPricesAndNoneLeftCannotBeUsed()
	{
		new Play();
		// Each item id's price, matched position by position. Id 6 is not an item and costs 0.
		Assert.Equal(new[] { 2000, 1000, 1000, 2000, 1500, 1000, 0 }, new[] { 1000, 1001, 1002, 1003, 1004, 1005, 6 }.Select(ItemManager.GetCost));
		GamePrefs.SetInt("1003Count", 1);
		// With a count of 1, the first CanUse succeeds and spends it. The second fails, leaving
		// the count at 0.
		Assert.True(ItemManager.CanUse(1003));
		Assert.False(ItemManager.CanUse(1003));
		Assert.Equal(0, ItemManager.GetCount(1003));
	}

	[Fact]
	public void FullSlotsOfferTheSwapOnlyForAnOwnedFishOrItemNotYetEquipped()
	{
		Store("i PiranhaLevel=1;i Perk1=1;i Perk2=6;i Perk3=5;i Item1=1000;i Item2=1001;i Item3=1002;i 1003Count=1");
		StoreManager store = GameObject.Find("GUI-Panel-Store(Clone)").GetComponent<StoreManager>();
		// Owned but not equipped: fish 4 through PiranhaLevel and item 1003 through its count.
		// Each is refused but opens the swap prompt, which RemoveSwap closes before the next one.
		foreach (int owned in new[] { 4, 1003 })
		{
			Assert.False(store.CanSetPerk(owned));
			Assert.True(Active("GUI-Prompt-Fish-Swapout(Clone)"));
			tfMain.uiManager.RemoveSwap();
		}
		// Fish 2 and item 1004 are not owned, while 1 and 1000 are already equipped. None of them
		// opens the prompt or changes a slot.
		foreach (int refused in new[] { 2, 1004, 1, 1000 })
			Assert.False(store.CanSetPerk(refused) || Active("GUI-Prompt-Fish-Swapout(Clone)"));
		Assert.Equal((1, 6, 5, 1002), (GamePrefs.GetInt("Perk1"), GamePrefs.GetInt("Perk2"), GamePrefs.GetInt("Perk3"), GamePrefs.GetInt("Item3")));
		// Freeing fish 6 empties Perk2, so fish 4 can now go straight into it.
		store.RemovePerk(6);
		Assert.True(store.CanSetPerk(4));
		Assert.Equal(4, GamePrefs.GetInt("Perk2"));
	}
}
