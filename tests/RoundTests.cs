/*
 * Plays rounds through the host's commands and checks what they leave behind: the world's target
 * and school state, statics on Mode, StatisticsTracker and GamePrefs, and which panels exist,
 * found by their clone names. Helpers turn a world point into a screen touch, restart on a prefs
 * file written by the test, and run frame by frame until the game-over panel appears. Several
 * tests pass --seed so a round's course repeats. The --live flag is what lets ads count game
 * overs. A few tests call tfMain methods directly to check a rule without playing a round.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// A round from the menu to game over, pause, retry and leaving, and the rules they rest on.
public class RoundTests
{
	static World World(Play play) { return play.host.mainCamera.GetComponent<tfMain>().world; }

	/// <summary>
	/// GameObject.Find matches the instantiated name, so "(Clone)" is added to the panel name.
	/// </summary>
	static bool Showing(string panel) { return GameObject.Find(panel + "(Clone)") != null; }

	// A new start on a prefs file holding these lines.
	static Play WithPrefs(string lines, params string[] args)
	{
		// The first start creates the prefs file. It is then overwritten, and the next start reads
		// these lines.
		Play play = new Play();
		File.WriteAllText(play.prefs, lines);
		return play.Start(args);
	}

	// The tap (or drag) that lands on this world point.
	static string Touch(string kind, Vector2 point)
	{
		Camera camera = Camera.mainCamera;
		// World units per screen pixel: the orthographic view is 2 × orthographicSize tall. For
		// example, size 240 on a 480-pixel screen gives 1.
		float unitsPerPixel = 2f * camera.orthographicSize / Screen.height;
		Vector3 centre = camera.transform.position;
		// Offset from the camera centre in pixels, plus half the screen, so the camera's centre
		// lands mid-screen. Invariant formatting keeps '.' as the decimal mark.
		return FormattableString.Invariant($"{kind} {(point.x - centre.x) / unitsPerPixel + Screen.width / 2f} {(point.y - centre.y) / unitsPerPixel + Screen.height / 2f}");
	}

	// Runs the given command (the tap that ends the tutorial, while it is on), then frames until the game-over panel shows.
	static string ToGameOver(Play play, string tap)
	{
		string output = play.Run("frames 1", tap);
		// At most 4000 single frames. The assert below fails if the panel never showed.
		for (int i = 0; i < 4000 && !Showing("GUI-Panel-GameOver-Social"); i++) output += play.Run("frames 1");
		Assert.True(Showing("GUI-Panel-GameOver-Social"));
		return output;
	}

	[Fact]
	public void TapAndDragOnTheMenuSteerTheSchool()
	{
		Play play = new Play();
		World world = World(play);
		// A tap on the menu sets the target to its world point and puts the school in state 1.
		play.Run("frames 30", Touch("tap", new Vector2(100, 120)));
		Assert.Equal(new Vector2(100, 120), world.target);
		Assert.Equal(1, world.activeSchool.state);
		play.Run("frames 10", Touch("drag", new Vector2(700, 300)), "frames 90");
		Assert.Equal(new Vector2(700, 300), world.target);
		Assert.True(world.activeSchool.centre.x > 600);
		// Steering on the menu does not start a round.
		Assert.IsType<BackgroundMode>(tfMain.currentMode);
	}

	[Fact]
	public void ASecondFingerSteersToWhereItTouchesAndMoves()
	{
		Play play = new Play();
		World world = World(play);
		play.Run("frames 30");
		foreach ((TouchPhase phase, Vector3 second) in new[] { (TouchPhase.Began, new Vector3(600, 300, 0)), (TouchPhase.Moved, new Vector3(250, 150, 0)) })
		{
			// The first finger holds still while the second begins, then moves. The target is
			// expected to follow the second finger's world point each time.
			Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(100, 100) }, new Touch { phase = phase, position = new Vector2(second.x, second.y) } };
			// Calls Frame directly, since the touches are set by hand and not by a command.
			play.host.Frame();
			Vector3 touched = Camera.mainCamera.ScreenToWorldPoint(second);
			Assert.Equal(new Vector2(touched.x, touched.y), world.target);
		}
	}

	[Fact]
	public void PlayStartsARoundWithTheHudAndTheTutorialFinger()
	{
		Play play = new Play();
		World world = World(play);
		string screen = play.Run("frames 30", "click PlayButton", "frames 10", "show");
		Assert.Contains("mode: SpecialMode", screen);
		Assert.Contains("GUI-Prompt-StayAlive(Clone)", screen);
		Assert.Contains("Label(FishCount) \"20\"", screen);
		Assert.Contains("Item1Button/ItemSprite [GUI-Icon-Shop-Item-Fishdrop]", screen);
		play.Run("frames 120");
		Assert.True(world.finger.active);
		Assert.False(tfMain.currentMode.tutorialFinished);
		// The tap ends the tutorial finger, and scoring starts.
		screen += play.Run("tap 400 240", "frames 60", "show");
		Assert.False(world.finger.active);
		Assert.True(tfMain.currentMode.tutorialFinished);
		Assert.True(Mode.score > 0);
		Assert.Contains("Label(Score) \"" + Mode.score + "\"", screen);
		Assert.DoesNotContain("Exception", screen);
	}

	[Fact]
	public void DoubleTapDashesTheSchoolWithTheSpeedFish()
	{
		// Speed level 1 with perk 1 on, so a double tap can dash.
		Play play = WithPrefs("i SpeedLevel=1\ni Perk1=1\n");
		School school = World(play).activeSchool;
		// After 60 frames the next tap is a single tap and only steers.
		play.Run("frames 30", "click PlayButton", "frames 10", "tap 400 240", "frames 60", "tap 100 100");
		Assert.Equal(1, school.state);
		play.Run("tap 100 100");
		// A second tap at the same point straight away is a double tap, which gives dash state 5,
		// the electric dash sound and a spent dash.
		Assert.Equal(5, school.state);
		Assert.StartsWith("SFX-Dash-Electric", AudioSource.lastOneShot);
		Assert.False(school.speedFish.dashReady);
		play.Run("frames 60");
		// Sixty frames later the dash is over and the school is back in state 1.
		Assert.Equal(1, school.state);
	}

	[Fact]
	public void TapsAfterTheRoundClockIsResetAreNotTakenForADoubleTap()
	{
		Play play = new Play("--seed", "12");
		World world = World(play);
		play.Run("frames 20", "click PlayButton", "frames 150", "tap 300 150", "frames 60");
		Vector2 first = world.target;
		// A tap 22 pixels off the first is expected to move the target.
		play.Run("tap 322 172");
		Assert.NotEqual(first, world.target);
		ToGameOver(play, "frames 1");
		// After retry, the round clock starts over. A tap at the first tap's point must not pair
		// with the old tap's time as a double tap; it ends the tutorial instead.
		play.Run("click RetryButton", "frames 60", "tap 300 150");
		Assert.True(tfMain.currentMode.tutorialFinished);
	}

	[Fact]
	public void BubblesPayTheChainAndCoinsAndPredatorsCatchFish()
	{
		Play play = new Play();
		World world = World(play);
		string output = play.Run("frames 30", "click PlayButton", "frames 10", "tap 400 240");
		for (int i = 0; i < 300 && StatisticsTracker.bubbleCoins == 0; i++)
		{
			// Only coin bubbles above y 0 are dragged to. Otherwise a frame passes, at most 300
			// times.
			Bubble coin = world.enabledBubbles.FirstOrDefault(b => b.state == Bubble.COIN && b.position.y > 0);
			output += play.Run(coin == null ? "frames 1" : Touch("drag", coin.position), "frames 5");
		}
		output += play.Run("frames 30");
		Assert.True(StatisticsTracker.highestBubbleChain > 0);
		Assert.Contains("Label(Coin) \"" + StatisticsTracker.bubbleCoins + "\"", play.Run("show"));
		// The last prompt-text object is taken to be the loss counter that shows fish lost.
		GameObject lossCounter = Engine.AllObjects().Last(o => o.name == "Asset-Prompt-Text(Clone)");
		int before, after = world.activeSchool.fishies.Count;
		// Runs one frame at a time until the school shrinks. before - after is then how many fish
		// were lost in that frame.
		do
		{
			before = after;
			output += play.Run("frames 1");
			after = world.activeSchool.fishies.Count;
		} while (after >= before);
		string screen = play.Run("frames 1", "show");
		Assert.True(lossCounter.active);
		Assert.Equal("" + (before - after), lossCounter.GetComponentInChildren<tk2dTextMesh>().text);
		Assert.Contains("Label(FishCount) \"" + after + "\"", screen);
		output += ToGameOver(play, "frames 1");
		Assert.True(StatisticsTracker.totalSharks > 0 && StatisticsTracker.totalBoats > 0 && StatisticsTracker.totalCrabs > 0);
		Assert.True(StatisticsTracker.bubbleCoins >= 10);
		// The chest was empty, so at game over it holds the bubble coins plus the achievement
		// coins.
		Assert.Equal(StatisticsTracker.bubbleCoins + StatisticsTracker.achvCoins, GamePrefs.GetInt("Chest"));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void BoatsFromTheLeftComeOnScreenAndEveryBoatLeavesAfterGameOver()
	{
		Play play = new Play("--seed", "19");
		World world = World(play);
		play.Run("frames 30", "click PlayButton", "frames 1", "tap 400 240");
		List<Boat> before = new List<Boat>(), fromLeft = new List<Boat>();
		int leftSpawns = 0;
		for (int i = 0; i < 4000 && !Showing("GUI-Panel-GameOver-Social"); i++)
		{
			play.Run("frames 1");
			// A boat not seen last frame with x below 0 came in from the left. It is tracked until
			// it crosses x 0.
			foreach (Boat boat in world.enabledBoats.Except(before).Where(b => b.position.x < 0)) { fromLeft.Add(boat); leftSpawns++; }
			fromLeft.RemoveAll(boat => boat.position.x > 0);
			// A tracked boat must still be enabled, so no boat from the left is removed before
			// coming on screen.
			Assert.All(fromLeft, boat => Assert.Contains(boat, world.enabledBoats));
			before = world.enabledBoats.ToList();
		}
		Assert.True(leftSpawns > 0);
		play.Run("frames 300");
		// Three hundred frames after game over, no boat is left. No net is disabled twice.
		Assert.Empty(world.enabledBoats);
		Assert.Equal(world.disabledNets.Distinct().Count(), world.disabledNets.Count);
	}

	[Fact]
	public void GameOverShowsScoreBestRankAndPaysTheCoins()
	{
		// The Google Play flag is on with an old best of 100, which the round must beat.
		Play play = WithPrefs("i useGPG=1\ni PersonalBest=100\n");
		play.Run("frames 30", "click PlayButton");
		ToGameOver(play, "tap 400 240");
		string screen = play.Run("frames 3", "show");
		int score = Mode.score;
		Assert.True(score > 100);
		Assert.Contains("CurrentScore \"GameOver_Score: " + score + "\"", screen);
		Assert.Contains("PersonalBest \"" + score + "\"", screen);
		Assert.Contains("Rank \"1\"", screen);
		Assert.Equal(score, GamePrefs.GetInt("PersonalBest"));
		// A new best replaces PersonalBest, takes rank 1 and is stored in the top score slot.
		Assert.Equal(score, GamePrefs.GetInt("0HScore"));
		Assert.All(World(play).enabledBubbles, b => Assert.True(b.popped));
	}

	// Seed 1 ends with a popped coin bubble before a live one, seed 37 with a waiting shark before another.
	[Fact]
	public void GameOverPopsEveryBubbleAndSendsEverySharkAway()
	{
		// Each seed gives a known ending, as the comment above describes.
		foreach (string seed in new[] { "1", "37" })
		{
			Play play = new Play("--seed", seed);
			play.Run("frames 30", "click PlayButton", "frames 10");
			ToGameOver(play, "tap 400 240");
			Assert.All(World(play).enabledBubbles, b => Assert.True(b.popped));
			// Every remaining shark is sent off at GTFO_SPEED.
			Assert.All(World(play).enabledSharks, s => Assert.Equal(Shark.GTFO_SPEED, s.maxSpeed));
		}
	}

	[Fact]
	public void RetryStartsANewRoundAndMainMenuOrEscapeLeavesIt()
	{
		Play play = new Play();
		play.Run("frames 30", "click PlayButton");
		ToGameOver(play, "tap 400 240");
		string screen = play.Run("click RetryButton", "frames 1", "show");
		// Retry resets the score to 0 and the school to 20 fish.
		Assert.Contains("mode: SpecialMode  score: 0", screen);
		Assert.Contains("Label(FishCount) \"20\"", screen);
		Assert.False(Showing("GUI-Panel-GameOver-Social"));
		ToGameOver(play, "tap 200 150");
		screen = play.Run("click MainMenuButton", "frames 1", "show");
		Assert.Contains("GUI-Panel-MainMenu(Clone)", screen);
		Assert.Contains("mode: BackgroundMode", screen);
		Assert.Contains("Track-Menu-Theme", screen);
		play.Run("click PlayButton");
		ToGameOver(play, "tap 400 240");
		// Escape on the game-over panel also returns to the menu.
		Assert.Contains("mode: BackgroundMode", play.Run("key Escape", "show"));
		Assert.True(Showing("GUI-Panel-MainMenu"));
	}

	[Fact]
	public void PauseStopsTimeUntilResumedAndMainMenuEndsTheRound()
	{
		Play play = new Play();
		World world = World(play);
		play.Run("frames 30", "click PlayButton", "frames 1", "tap 400 240", "frames 30");
		// Three ways to pause and resume: the buttons, the Menu key twice and Escape twice.
		foreach (string[] pauseAndResume in new[] { new[] { "click PauseButton", "click ResumeButton" }, new[] { "key Menu", "key Menu" }, new[] { "key Escape", "key Escape" } })
		{
			play.Run(pauseAndResume[0]);
			float time = world.time;
			play.Run("frames 30");
			Assert.True(Showing("GUI-Panel-Pause"));
			// A time scale of 0 freezes world time until resume sets it back to 1.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(time, world.time);
			play.Run(pauseAndResume[1], "frames 30");
			Assert.False(Showing("GUI-Panel-Pause"));
			Assert.Equal(1f, Time.timeScale);
			Assert.True(world.time > time);
		}
		// Main menu from pause ends the round and puts the time scale back to 1.
		play.Run("click PauseButton", "click MainMenuButton", "frames 1");
		Assert.IsType<BackgroundMode>(tfMain.currentMode);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Showing("GUI-Panel-MainMenu"));
	}

	[Fact]
	public void BackResumeAndMainMenuActWhenSelectedNotWhenDeselected()
	{
		Play play = new Play();
		// Deselecting Back after it was used must not act again, so the game does not quit.
		play.Run("frames 30", "click SettingsButton", "frames 1", "click BackButton", "frames 1", "send BackButton OnSelect false", "frames 1");
		Assert.False(play.host.quit);
		play.Run("click PlayButton", "frames 1", "tap 400 240", "click PauseButton", "click ResumeButton", "send ResumeButton OnSelect false", "key Escape");
		Assert.True(Showing("GUI-Panel-Pause"));
		// Deselecting Main Menu after Play was clicked leaves the new round running.
		play.Run("click MainMenuButton", "frames 1", "click PlayButton", "frames 1", "send MainMenuButton OnSelect false", "frames 1");
		Assert.IsType<SpecialMode>(tfMain.currentMode);
	}

	[Fact]
	public void RetryFromPauseLeavesEscapeAndMenuPausingTheNewRound()
	{
		Play play = new Play();
		// Retry from pause must put the time scale back to 1, so that Escape and Menu pause and
		// resume the new round.
		string output = play.Run("frames 30", "click PlayButton", "frames 30", "tap 400 240", "frames 60", "click PauseButton", "click RetryButton", "frames 30");
		Assert.Equal(1f, Time.timeScale);
		foreach (string key in new[] { "key Escape", "key Menu" })
		{
			output += play.Run(key);
			Assert.Equal(0f, Time.timeScale);
			output += play.Run(key);
			Assert.Equal(1f, Time.timeScale);
		}
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void EscapeOnTheMainMenuQuits()
	{
		Play play = new Play();
		// Escape on the menu with nothing else open quits.
		play.Run("frames 5", "key Escape");
		Assert.True(play.host.quit);
	}

	[Fact]
	public void GetFishYesOpensTheStoreAfterGameOver()
	{
		// 1500 coins in the chest, enough for the prompt offering a fish at game over.
		Play play = WithPrefs("i Chest=1500\n");
		play.Run("frames 30", "click PlayButton");
		ToGameOver(play, "tap 400 240");
		Assert.True(Showing("GUI-Prompt-GetFish"));
		string screen = play.Run("click GetFishYes", "frames 1", "show");
		Assert.False(Showing("GUI-Prompt-GetFish"));
		Assert.Contains("mode: StoreMode", screen);
		Assert.Contains("GUI-Panel-Store(Clone)", screen);
	}

	[Fact]
	public void ALiveBuildShowsTheAdAtTheThirdGameOverUntilItFinishes()
	{
		// Two game overs are already counted, so this one is the third.
		Play play = WithPrefs("i livegameOverCount=2\n", "--live");
		play.Run("frames 30", "click PlayButton");
		string output = ToGameOver(play, "tap 400 240");
		Assert.Contains("Chartboost: interstitial ad shows", output);
		Assert.True(Showing("GUI-Prompt-Chartboost"));
		// The ad's prompt goes once it finishes, one frame later.
		play.Run("frames 1");
		Assert.False(Showing("GUI-Prompt-Chartboost"));
	}

	[Fact]
	public void ThePlayBadgeShowsUntilPlayIsClicked()
	{
		Play play = new Play();
		Assert.Contains("PlayButton/GUI-Icon-Attention", play.Run("frames 3", "show"));
		play.Run("click PlayButton");
		// Clicking Play once clears the badge for later starts.
		string screen = play.Start().Run("frames 3", "show");
		Assert.Contains("PlayButton", screen);
		Assert.DoesNotContain("GUI-Icon-Attention", screen);
	}

	[Fact]
	public void ADoubleTapIsTwoTapsWithin06SecondsAnd50Units()
	{
		tfMain main = new Play().host.mainCamera.GetComponent<tfMain>();
		// (30, 39) is about 49.2 units away in 0.59 s, so it counts. (30, 40) is exactly 50 away
		// and fails, as does a gap of 0.6 s.
		Assert.True(main.IsDoubleTap(new Vector2(0, 0), new Vector2(30, 39), 0f, 0.59f));
		Assert.False(main.IsDoubleTap(new Vector2(0, 0), new Vector2(30, 40), 0f, 0.1f));
		Assert.False(main.IsDoubleTap(new Vector2(0, 0), new Vector2(0, 0), 0f, 0.6f));
	}

	[Fact]
	public void AddScoreKeepsTheTenBestInOrder()
	{
		tfMain main = new Play().host.mainCamera.GetComponent<tfMain>();
		main.AddScore("", 50);
		Assert.Equal(50, GamePrefs.GetInt("0HScore"));
		Assert.Equal(0, GamePrefs.GetInt("9HScore"));
		foreach (int score in new[] { 30, 70, 10, 90, 20, 80, 40, 60, 100, 50 }) main.AddScore("", score);
		int[] slots = Enumerable.Range(0, 10).Select(i => GamePrefs.GetInt(i + "HScore")).ToArray();
		// Eleven scores go in, so the lowest, 10, drops out. The two 50s both stay, one after the
		// other.
		Assert.Equal(new[] { 100, 90, 80, 70, 60, 50, 50, 40, 30, 20 }, slots);
	}

	[Fact]
	public void BackClosesAnOpenPromptBeforeActingOnThePanelOnTop()
	{
		Play play = new Play();
		play.Run("frames 3");
		// Two prompts are opened on the menu. Escape closes them one at a time, newest first, and
		// only the third Escape quits.
		tfMain.uiManager.ShowGetFishPanel();
		tfMain.uiManager.ShowIAPTransactionOutcome("", "");
		play.Run("key Escape");
		Assert.False(Showing("GUI-Prompt-GetFish"));
		Assert.True(Showing("GUI-Prompt-IAP-TransactionOutcome"));
		play.Run("key Escape");
		Assert.False(Showing("GUI-Prompt-IAP-TransactionOutcome"));
		Assert.False(play.host.quit);
		play.Run("key Escape");
		Assert.True(play.host.quit);
	}

	[Fact]
	public void TheGetFishPromptShowsEveryFifthGameOverWhileTheChestBuysTheNextFish()
	{
		Play play = WithPrefs("i Chest=1001\n");
		tfMain main = play.host.mainCamera.GetComponent<tfMain>();
		bool[] shown = Enumerable.Range(0, 6).Select(i =>
		{
			// Each CheckCash counts as a game over. The prompt shows on calls 1 and 6, five calls
			// apart.
			main.CheckCash();
			bool showing = Showing("GUI-Prompt-GetFish");
			play.Run("click GetFishNo");
			return showing;
		}).ToArray();
		Assert.Equal(new[] { true, false, false, false, false, true }, shown);
		Assert.False(Showing("GUI-Prompt-GetFish"));
		// None of these prefs shows the prompt: a chest of 1000, 4000 after one fish bought, or
		// 9000 with all six fish bought.
		foreach (string prefs in new[] { "i Chest=1000\n", "i Chest=4000\ni fishPurchaseCount=1\n", "i Chest=9000\ni fishPurchaseCount=6\n" })
		{
			WithPrefs(prefs).host.mainCamera.GetComponent<tfMain>().CheckCash();
			Assert.False(Showing("GUI-Prompt-GetFish"));
		}
	}

	[Fact]
	public void AdsComeEveryThirdLiveGameOverOnly()
	{
		Play play = new Play("--live");
		play.Run("frames 1");
		for (int count = 1; count <= 3; count++)
		{
			ChartBoostControl.GameOverAd();
			Assert.Equal(count == 3, Showing("GUI-Prompt-Chartboost"));
			// The count runs 1, 2, 0, and the ad shows when it wraps on the third call.
			Assert.Equal(count % 3, GamePrefs.GetInt("gameOverCount"));
		}
		// Start with no arguments drops --live, so the ad neither shows nor counts.
		play.Start().Run("frames 1");
		ChartBoostControl.GameOverAd();
		Assert.False(Showing("GUI-Prompt-Chartboost"));
		Assert.Equal(0, GamePrefs.GetInt("gameOverCount"));
	}
}
