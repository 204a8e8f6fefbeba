/*
 * Drives the social features through the scripted Play harness: each test starts a Play, feeds Run
 * command strings (frames, click, tap, set, send, show), and checks the text it returns along with
 * GamePrefs and static game state. PlayUntilGameOver loops batches of frames until the game-over
 * panel's own line is printed. WithCloud writes key=value lines to a temp file and starts Play
 * with --cloud pointing at it. The tests cover the Play Games sign-in prompt, the leaderboard and
 * achievement buttons, Twitter and Facebook sharing, cloud restore and personal-best posting.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests
{
	/// <summary>
	/// The trailing newline makes Contains match only the panel's own printed line, not child lines
	/// such as "GUI-Panel-GameOver-Social(Clone)/Rank".
	/// </summary>
	const string GameOverPanel = "GUI-Panel-GameOver-Social(Clone)\n";
	const string SignInPrompt = "GUI-Prompt-GPG-Init(Clone)\n";

	// Runs frames until the game-over panel shows; returns what it printed.
	static string PlayUntilGameOver(Play play, string printed = "")
	{
		// Makes at most 60 batches of 100 frames, so 6000 frames in all. The caller's earlier
		// output is passed in as printed, so a panel that has already shown counts without running
		// more frames.
		for (int i = 0; i < 60 && !printed.Contains(GameOverPanel); i++) printed += play.Run("frames 100", "show");
		Assert.Contains(GameOverPanel, printed);
		return printed;
	}

	static Play WithCloud(params string[] lines)
	{
		// GetTempFileName creates an empty file, and WriteAllLines then puts one key=value pair on
		// each line.
		string cloud = Path.GetTempFileName();
		File.WriteAllLines(cloud, lines);
		return new Play("--cloud", cloud);
	}

	[Fact]
	public void SecondGameOverOffersSignInAndYesPostsTheScoreAndFillsTheRank()
	{
		Play play = new Play();
		play.Run("frames 30");
		// The first game over must not offer sign-in. The retry on the next line is the second
		// game, and that one does.
		Assert.DoesNotContain(SignInPrompt, PlayUntilGameOver(play, play.Run("click PlayButton", "frames 10", "tap 400 240")));
		Assert.Contains(SignInPrompt, PlayUntilGameOver(play, play.Run("click RetryButton", "frames 10", "tap 200 240")));
		// Answering yes stores useGPG as 1, submits the current Mode.score to the placeholder
		// leaderboard id and fills the panel's Rank label with "1".
		string printed = play.Run("click GPGInitYes", "frames 3", "show");
		Assert.Equal(1, GamePrefs.GetInt("useGPG"));
		Assert.Contains("Play Games: submitted score " + Mode.score + " to YOUR_GPG_LEADERBOARD_ID", printed);
		Assert.Contains("GUI-Panel-GameOver-Social(Clone)/Rank \"1\"", printed);
		Assert.DoesNotContain(SignInPrompt, printed);
	}

	[Fact]
	public void LeaderboardButtonsAskToSignInFirstThenOpenTheLists()
	{
		Play play = new Play();
		// Before sign-in, the button shows the Game Center leaderboard at once but asks before
		// opening the Play Games one. Answering yes then opens it.
		string printed = play.Run("frames 30", "click LeaderBoardsButton", "show");
		Assert.Contains(SignInPrompt, printed);
		Assert.Contains("Game Center: show leaderboard", printed);
		Assert.Contains("Play Games: show leaderboard YOUR_GPG_LEADERBOARD_ID", play.Run("click GPGInitYes", "frames 3"));
		Assert.Contains("Play Games: show leaderboards", play.Run("click GPGButton"));
		Assert.Contains("Play Games: show leaderboard YOUR_GPG_LEADERBOARD_ID", play.Run("click GameCenterButton"));
		// Setting isAchievements switches the same button to achievements. After the earlier yes,
		// no prompt appears.
		printed = play.Run("set LeaderBoardsButton isAchievements true", "click LeaderBoardsButton", "show");
		Assert.Contains("Play Games: show achievements", printed);
		Assert.Contains("Game Center: show achievements", printed);
		Assert.DoesNotContain(SignInPrompt, printed);
	}

	[Fact]
	public void ShareSignsInPostsTheScoreOnceAndLogoutSignsOut()
	{
		Play play = new Play();
		// Logging out first makes the first post open the Twitter login dialog.
		play.Run("frames 30", "set SocialLogoutButton twitter true", "click SocialLogoutButton", "set SocialPostButton twitter true");
		string tweet = "Twitter: posted status: I just scored " + StatisticsTracker.score + " in Tasty Fish!";
		string printed = play.Run("click SocialPostButton", "frames 3", "show");
		Assert.Contains("Twitter: login dialog", printed);
		Assert.Contains(tweet, printed);
		Assert.Contains("BottomLine \"Prompt_Tweeted\"", printed);
		printed = play.Run("click SocialPostButton", "frames 3");
		Assert.DoesNotContain("login dialog", printed);
		// A split into two pieces means the tweet text appears exactly once, so the second post
		// does not log in again and does not post twice.
		Assert.Equal(2, printed.Split(tweet).Length);

		play.Run("set SocialPostButton twitter false", "set SocialPostButton facebook true", "set SocialLogoutButton twitter false", "set SocialLogoutButton facebook true");
		string feed = "Facebook: feed dialog: ";
		for (int share = 0; share < 2; share++)
		{
			// Logging out before each share means every Facebook share logs in again, asking for
			// user_birthday, and opens exactly one feed dialog.
			printed = play.Run("click SocialLogoutButton", "click SocialPostButton", "frames 3");
			Assert.Contains("Facebook: login (user_birthday)", printed);
			Assert.Equal(2, printed.Split(feed).Length);
			Assert.Contains("caption=I just scored " + StatisticsTracker.score + " in Tasty Fish!", printed);
		}
	}

	[Fact]
	public void CloudRestoreWritesTheRestoredKeysAndShowsSuccess()
	{
		// Keys 1 to 6, 1337 and 1000 to 1005 map to the prefs checked at the end. For example, 1=2
		// becomes SpeedLevel 2, 1337=750 becomes Chest 750 and 1005=8 becomes 1005Count 8.
		Play play = WithCloud("1=2", "2=1", "3=3", "4=1", "5=2", "6=1", "1337=750", "1000=3", "1001=4", "1002=5", "1003=6", "1004=7", "1005=8");
		// Right after the click the processing prompt is up. Twenty frames later it is gone and
		// the result reads Success.
		Assert.Contains("GUI-Prompt-IAP-ProcessingRequest(Clone)", play.Run("frames 30", "click RestoreFromICloudButton", "show"));
		string printed = play.Run("frames 20", "show");
		Assert.Contains("TopLine \"Success\"", printed);
		Assert.DoesNotContain("ProcessingRequest", printed);
		Assert.DoesNotContain("Exception", printed);
		Assert.Equal(new[] { 2, 1, 3, 1, 2, 1, 750, 3, 8 }, new[] { "SpeedLevel", "SuckerLevel", "MitosisLevel", "PiranhaLevel", "RainbowLevel", "PufferLevel", "Chest", "1000Count", "1005Count" }.Select(key => GamePrefs.GetInt(key)));
	}

	[Fact]
	public void GameCenterSignsInAndReportsAtStart()
	{
		Assert.Contains("Game Center: report progress Achievement01 = 100", new Play().Run("frames 3"));
	}

	[Fact]
	public void ClassicModeRoundSteersAndEndsInGameOver()
	{
		Play play = new Play();
		play.Run("frames 30");
		// The world is fetched before the round starts so the same object can be checked after
		// game over.
		World world = Camera.mainCamera.GetComponent<tfMain>().world;
		string printed = play.Run("send tfMain StartGame", "frames 10", "tap 300 200", "frames 1", "show");
		Assert.Contains("mode: NormalMode", printed);
		Vector3 tapped = Camera.mainCamera.ScreenToWorldPoint(new Vector3(300, 200, 0));
		// The coordinates are compared as text, so the target must equal the world point under
		// pixel (300, 200) as printed.
		Assert.Equal(tapped.x + " " + tapped.y, world.target.x + " " + world.target.y);
		Assert.Contains(GameOverPanel, PlayUntilGameOver(play));
		Assert.Empty(world.enabledFish);
		Assert.True(Mode.score > 0);
	}

	[Fact]
	public void ClickSoundPlaysItsClip()
	{
		Play play = new Play();
		// Clearing the static first means the assertion only sees clips played by this test's
		// clicks.
		AudioSource.lastOneShot = null;
		Assert.Contains("last one-shot: IncomingTransmission", play.Run("frames 30", "click tfAudioClip", "frames 1", "click tfAudioClip", "show"));
	}

	[Fact]
	public void PostHighScoreKeepsTheBestAndOffersSignInOnlyWhileUnansweredFromTheSecondGame()
	{
		Play play = new Play();
		play.Run("frames 30");
		int posted = 0;
		// Records only the values sent with the "pb" context.
		NotificationListener<int> best = (value, context) => { if (context == "pb") posted = value; };
		NotificationDispatcher<int>.AddReceiver(best);
		// With careerGames at 1, posting 800 and then 500 keeps the best at 800, and no prompt is
		// shown.
		StatisticsTracker.careerGames = 1;
		SocialManager.PostHighScore(800);
		Assert.Equal(800, posted);
		SocialManager.PostHighScore(500);
		Assert.Equal(800, posted);
		Assert.Equal(800, SocialManager.GetPersonalBest());
		NotificationDispatcher<int>.RemoveReceiver(best);
		Assert.DoesNotContain(SignInPrompt, play.Run("show"));

		// From the second game a new best of 900 brings up the prompt. Answering no stores useGPG
		// as -1, and later posts no longer ask.
		StatisticsTracker.careerGames = 2;
		SocialManager.PostHighScore(900);
		Assert.Equal(900, SocialManager.GetPersonalBest());
		Assert.Contains(SignInPrompt, play.Run("show"));
		string printed = play.Run("click GPGInitNo", "show");
		Assert.DoesNotContain(SignInPrompt, printed);
		Assert.Equal(-1, GamePrefs.GetInt("useGPG"));
		SocialManager.PostHighScore(100);
		Assert.DoesNotContain(SignInPrompt, play.Run("show"));
	}

	[Fact]
	public void CloudRestoreStopsAtTheFirstMissingKey()
	{
		// The same list as the successful restore minus 1337. Keys 1 to 6, which come before it,
		// are written (MitosisLevel 3, SpeedLevel 2). Chest and 1000Count stay 0, and the result
		// reads Failed.
		Play play = WithCloud("1=2", "2=1", "3=3", "4=1", "5=2", "6=1", "1000=3", "1001=4", "1002=5", "1003=6", "1004=7", "1005=8");
		string printed = play.Run("frames 30", "click RestoreFromICloudButton", "frames 20", "show");
		Assert.Contains("TopLine \"Failed\"", printed);
		Assert.Equal(3, GamePrefs.GetInt("MitosisLevel"));
		Assert.Equal(2, GamePrefs.GetInt("SpeedLevel"));
		Assert.Equal(0, GamePrefs.GetInt("Chest"));
		Assert.Equal(0, GamePrefs.GetInt("1000Count"));
	}
}
