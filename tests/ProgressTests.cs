// Achievements, statistics, sound settings, credits and the developer options, through the host's scene and commands.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own Play, so the prefs file is new. Results are read from shared statics:
/// AchievementManager.achievements, StatisticsTracker and GamePrefs. Achievement indices used here:
/// 0 is two minutes alive, 1 is five minutes and 4 is Survivor!.
/// </summary>
public class ProgressTests
{
	// Runs frames until the text shows on screen (or the frames run out), and returns the screen.
	static string RunUntil(Play play, string text, int frames = 6000)
	{
		string screen = "";
		// i grows by 100 because each pass runs 100 frames, so the default allows 60 passes. The
		// returned screen is the last one shown, with or without the text. An empty text is
		// contained at once, so then nothing runs and "" comes back.
		for (int i = 0; i < frames && !screen.Contains(text); i += 100) screen = play.Run("frames 100", "show");
		return screen;
	}

	static World WorldOf(Play play) { return play.host.mainCamera.GetComponent<World>(); }

	/// <summary>
	/// Five frames for the menu to appear, ten after Play for the round to set up. The closing tap
	/// ends the tutorial finger.
	/// </summary>
	static void StartRound(Play play) { play.Run("frames 5", "click PlayButton", "frames 10", "tap 400 200"); }

	[Fact]
	public void AchievementPanelListsOneRowEachOpensARowAndClearsTheBadge()
	{
		Play play = new Play();
		// The badge count is written after the first start. The game only shows it once it starts
		// again on the same prefs file.
		GamePrefs.SetInt("NewAchievements", 2);
		Assert.Contains("AchievementsButton/NewAchievements/Label \"2\"", play.Start().Run("frames 5", "show"));

		string panel = play.Run("click AchievementsButton", "frames 2", "show");
		AchievementListButton[] rows = Engine.AllActive<AchievementListButton>();
		// One row per achievement, five in all, matching the five flags in
		// AchievementManager.achievements.
		Assert.Equal(5, rows.Length);
		Assert.Contains("/Title \"Achv_Name_4\"", panel);
		Assert.Contains("/Description \"Achv_Desc_4\"", panel);
		Assert.Contains("/Amount/Amount \"500\"", panel);
		// Counts occurrences: splitting on the text gives one more piece than there are matches,
		// so two full progress bars give three pieces.
		Assert.Equal(2, panel.Split("ProgressBar/ProgressFull").Length - 1);
		Assert.Contains("AchievementCount \"0/5\"", panel);
		Assert.Contains("AchievementCostCount \"0/2500\"", panel);
		// Opening the panel clears the badge count in prefs.
		Assert.Equal(0, GamePrefs.GetInt("NewAchievements"));

		// Rows are numbered from 1 in the command, so row 3 is rows[2]. Forty frames let its
		// opening finish.
		play.Run("click AchievementListButton 3", "frames 40");
		Assert.True(rows[2].open);
		Assert.False(rows[0].open);

		// Back returns to the main menu, and the badge is gone because its count is now 0.
		string menu = play.Run("click BackButton", "frames 2", "show");
		Assert.Contains("GUI-Panel-MainMenu(Clone)", menu);
		Assert.DoesNotContain("GUI-Panel-Achievement", menu);
		Assert.DoesNotContain("NewAchievements", menu);
	}

	[Fact]
	public void TwoMinutesAliveEarnsItsAchievementsOnceDuringTheRound()
	{
		Play play = new Play();
		StartRound(play);
		// Half a second short of two minutes, so the next 30 frames cross the mark during the
		// round.
		string round = play.Run("set World time 119.5", "frames 30", "show");
		Assert.Contains("AchievementDropDown/Title \"Achv_Name_0\"", round);
		Assert.Contains("AchievementDropDown/Reward \"500\"", round);
		Assert.True(Engine.AllActive<AchievementDropDown>()[0].transform.localPosition.y < 300f);
		// No fish was lost yet, so Survivor! comes with it; five minutes does not.
		Assert.Equal(new[] { true, false, false, false, true }, AchievementManager.achievements);
		// Two achievements of 500 coins each are paid into the chest at once: 500 + 500 = 1000.
		Assert.Equal(1000, GamePrefs.GetInt("Chest"));
		Assert.Equal(2, GamePrefs.GetInt("NewAchievements"));

		// The game-over panel is expected to leave out both achievements already earned and still
		// show the five-minute one.
		string gameOver = RunUntil(play, "GUI-Panel-GameOver-Social(Clone)/");
		Assert.DoesNotContain("Stayed alive for 2 minutes!", gameOver);
		Assert.DoesNotContain("Survivor!", gameOver);
		Assert.Contains("Stayed alive for 5 minutes!", gameOver);
		int chest = GamePrefs.GetInt("Chest");
		// The chest holds the 1000 already paid plus the round's coins, which are paid at game
		// over.
		Assert.Equal(1000 + StatisticsTracker.gameCoins, chest);

		string menu = play.Run("click MainMenuButton", "frames 2", "show");
		Assert.Contains("AchievementsButton/NewAchievements/Label \"2\"", menu);
		// Going back to the menu pays nothing again, and the badge count of 2 is still there.
		Assert.Equal(chest, GamePrefs.GetInt("Chest"));
	}

	[Fact]
	public void EachAchievementFollowsItsRuleAndIsKeptAcrossARestart()
	{
		Play play = new Play();
		// Outside a round nothing is earned.
		play.Run("frames 5", "set World time 400", "frames 5");
		Assert.DoesNotContain(true, AchievementManager.achievements);

		StartRound(play);
		World world = WorldOf(play);
		Fish fish = world.activeSchool.fishies[0];
		// The fish sits above SEA_HEIGHT. Moving down, it does not earn achievement 2. The same
		// place while moving up earns it on the next frame.
		fish.position.y = World.SEA_HEIGHT + 20;
		fish.velocity.y = -50f;
		play.Run("frames 1");
		Assert.False(AchievementManager.achievements[2]);
		fish.position.y = World.SEA_HEIGHT + 20;
		fish.velocity.y = 50f;
		play.Run("frames 1");
		Assert.True(AchievementManager.achievements[2]);

		// A fish lost before the two minutes: no Survivor!.
		for (int i = 0; i < 100 && StatisticsTracker.totalFishLost == 0; i++) play.Run("frames 10");
		// The loop stopped at the first loss, and some fish must remain so that the round goes on.
		Assert.True(world.enabledFish.Count > 0);
		// 299.5 seconds crosses five minutes. Flags 0 to 2 are set, and Survivor! stays unset
		// because a fish was lost. Achievement 1's progress is capped at 100.
		play.Run("set World time 299.5", "frames 30");
		Assert.Equal(new[] { true, true, true, false, false }, AchievementManager.achievements);
		Assert.Equal(100, AchievementManager.GetProgress(1));

		// The school's last fish all in one net, then the net taken away.
		Net net = world.DeployNet();
		// Walks a copy of the list, since catching may change enabledFish while the loop runs.
		foreach (Fish caught in world.enabledFish.ToList()) net.CatchFish(caught);
		play.Run("frames 1");
		// Taking away the net with every remaining fish in it ends the round and earns achievement
		// 3.
		world.Remove(net);
		RunUntil(play, "GUI-Panel-GameOver-Social(Clone)/");
		Assert.True(AchievementManager.achievements[3]);
		// The panel was never opened, so the badge counts all four earned achievements.
		Assert.Equal(4, GamePrefs.GetInt("NewAchievements"));
		int chest = GamePrefs.GetInt("Chest");

		// A fresh start on the same prefs reads the earned flags back.
		play.Start();
		Assert.Equal(new[] { true, true, true, true, false }, AchievementManager.achievements);
		Assert.Contains("AchievementCount \"4/5\"", play.Run("frames 5", "click AchievementsButton", "frames 2", "show"));
		play.Run("click BackButton");
		StartRound(play);
		// Only Survivor! is new: no fish lost this time.
		play.Run("set World time 299.5", "frames 30");
		Assert.DoesNotContain(false, AchievementManager.achievements);
		// Survivor! alone adds 500 coins. The badge shows 1 because opening the panel after the
		// restart cleared it.
		Assert.Equal(chest + 500, GamePrefs.GetInt("Chest"));
		Assert.Equal(1, GamePrefs.GetInt("NewAchievements"));
	}

	[Fact]
	public void ProgressIsTheLongestRoundAsAPercentageKeptAcrossARestart()
	{
		Play play = new Play();
		StartRound(play);
		// The round starts its clock at 40 s. Game over comes before 120 s, so the best time lies
		// in between and no time achievement is earned.
		play.Run("set World time 40");
		RunUntil(play, "GUI-Panel-GameOver-Social(Clone)/");
		float best = GamePrefs.GetFloat("achievementBestTime");
		Assert.InRange(best, 40f, 119.9f);

		play.Start().Run("frames 5", "click AchievementsButton", "frames 2");
		// Progress is the best time over the target times 100. For example, a best of 60 s gives
		// 50 for 120 s and 20 for 300 s.
		Assert.Equal(best / 120f * 100f, AchievementManager.GetProgress(0), 3);
		Assert.Equal(best / 300f * 100f, AchievementManager.GetProgress(1), 3);
		// Achievement 2 has no partial progress, so it reads 0.
		Assert.Equal(0, AchievementManager.GetProgress(2));
		AchievementListButton row = Engine.AllActive<AchievementListButton>()[0];
		// The full bar is 720 wide, scaled by the fraction of 120 s reached. A best of 60 s gives
		// 360.
		Assert.Equal(best / 120f * 720f, row.transform.Find("ProgressBar/ProgressFull").localScale.x, 1);
	}

	[Fact]
	public void GameOverShowsTheRoundAndTheCareerStatistics()
	{
		Play play = new Play();
		StartRound(play);
		string first = RunUntil(play, "GUI-Panel-GameOver-Social(Clone)/");
		Assert.Contains("Stats_Lost " + StatisticsTracker.totalFishLost + " Stats_Fish", first);
		Assert.Contains("Stats_Earned " + StatisticsTracker.gameCoins + " Stats_Coins", first);
		Assert.Contains("TotalCoins \"" + GamePrefs.GetInt("Chest") + "\"", first);
		// Career totals are in prefs after the first round, and one game has been counted.
		int firstLost = GamePrefs.GetInt("careerFishLost"), firstCoins = GamePrefs.GetInt("careerCoins");
		Assert.Equal(1, GamePrefs.GetInt("careerGames"));

		// Retry starts a second round, and the tap ends its tutorial.
		play.Run("click RetryButton", "frames 10", "tap 300 250");
		string second = RunUntil(play, "GUI-Panel-GameOver-Social(Clone)/");
		play.Run("click MainMenuButton", "frames 1");
		// Career totals are the first round's values plus the second round's.
		Assert.Equal(firstLost + StatisticsTracker.totalFishLost, GamePrefs.GetInt("careerFishLost"));
		Assert.Equal(firstCoins + StatisticsTracker.gameCoins, GamePrefs.GetInt("careerCoins"));
		Assert.Equal(2, GamePrefs.GetInt("careerGames"));
		// The second game-over screen was captured before leaving, yet it already shows the career
		// totals read afterwards. So they are written by game over.
		Assert.Contains("Stats_FishLost: " + GamePrefs.GetInt("careerFishLost"), second);
		Assert.Contains("Stats_PlayTime: " + GamePrefs.GetBestFloat("careerPlayTime"), second);
		Assert.Contains("Stats_CoinsEarned: " + GamePrefs.GetInt("careerCoins"), second);
		Assert.Contains("TotalCoins \"" + GamePrefs.GetInt("Chest") + "\"", second);
	}

	[Fact]
	public void SoundSettingsMuteAndSetVolumesAndComeBackOnTheNextStart()
	{
		Play play = new Play();
		Assert.Contains("GUI-Panel-Settings(Clone)/SoundSlider", play.Run("frames 5", "click SettingsButton", "frames 1", "show"));
		// Both mute checkboxes on mute all five sources listed below.
		play.Run("send SoundMute OnActivate true", "send MusicMute OnActivate true");
		// ambient, music, effects, music loop, sucker loop
		AudioSource[] sources = play.host.mainCamera.GetComponents<AudioSource>();
		Assert.All(sources, s => Assert.True(s.mute));

		// No SoundMute false is sent, so the slider change itself is expected to lift the effects
		// mute.
		play.Run("send SoundSlider OnSliderChange 0.3", "send MusicMute OnActivate false", "send MusicSlider OnSliderChange 0.5");
		Assert.All(sources, s => Assert.False(s.mute));
		Assert.Equal(0.3f, sources[2].volume);
		Assert.Equal(0.5f, sources[1].volume);
		play.Run("send MusicMute OnActivate true");
		Assert.Contains("GUI-Panel-MainMenu(Clone)", play.Run("click BackButton", "frames 1", "show"));

		// After a restart, music and the music loop come back muted with volume 0.5. The effects
		// come back at 0.3.
		play.Start().Run("frames 2", "click SettingsButton");
		sources = play.host.mainCamera.GetComponents<AudioSource>();
		Assert.True(sources[1].mute && sources[3].mute);
		Assert.Equal(0.5f, sources[1].volume);
		Assert.False(sources[2].mute || sources[0].mute);
		Assert.Equal(0.3f, sources[2].volume);
		Assert.True(Engine.AllActive<MusicMute>()[0].GetComponent<UICheckbox>().isChecked);
		Assert.False(Engine.AllActive<SoundMute>()[0].GetComponent<UICheckbox>().isChecked);
		// The music slider reads 0 while music is muted, even though 0.5 is kept as its volume.
		Assert.Equal(0f, Engine.AllActive<MusicSlider>()[0].GetComponent<UISlider>().sliderValue);
		Assert.Equal(0.3f, Engine.AllActive<SoundSlider>()[0].GetComponent<UISlider>().sliderValue);
	}

	[Fact]
	public void FocusWithNoFadeOutKeepsTheSoundAndAMutedChannelLetsTheFadeOutEnd()
	{
		Play play = new Play();
		AudioSource[] sources = play.host.mainCamera.GetComponents<AudioSource>();
		// Gaining focus with no fade-out before it leaves the sound on. So does a pause and resume
		// followed by focus.
		play.Run("frames 5", "send SoundManager OnApplicationFocus true", "frames 30");
		Assert.False(sources[1].mute || sources[2].mute);
		play.Run("send SoundManager OnApplicationPause true", "frames 30", "send SoundManager OnApplicationPause false", "frames 30", "send SoundManager OnApplicationFocus true", "frames 30");
		Assert.False(sources[1].mute || sources[2].mute);
		Assert.Equal(0, GamePrefs.GetInt("SoundMute"));

		// Losing focus fades sound out until effects are muted, and running in the background
		// stays off.
		play.Run("click SettingsButton", "send MusicMute OnActivate true", "send SoundManager OnApplicationFocus false", "frames 30");
		Assert.True(sources[2].mute);
		Assert.False(Application.runInBackground);
		// Focus back restores effects, while music stays muted by its setting.
		play.Run("send SoundManager OnApplicationFocus true", "frames 30");
		Assert.False(sources[2].mute);
		Assert.True(sources[1].mute);

		// Pausing and quitting mid-fade mutes effects but leaves the saved mute at 0 and the saved
		// volume above 0.5. The fade is not written to prefs.
		play.Run("send SoundManager OnApplicationPause true", "frames 30", "send SoundManager OnApplicationQuit");
		Assert.True(sources[2].mute);
		Assert.Equal(0, GamePrefs.GetInt("SoundMute"));
		Assert.True(GamePrefs.GetFloat("SoundVolume") > 0.5f);
	}

	[Fact]
	public void AnOpenedRowSlidesItsBackgroundDownFromItsPlaceAndBack()
	{
		Play play = new Play();
		play.Run("frames 5", "click AchievementsButton", "frames 2");
		Transform background = Engine.AllActive<AchievementListButton>()[2].transform.Find("Background");
		// The background starts at y 20 before the row opens. It slides from there to -31 and back
		// to 20, with no jump to a fixed place.
		background.localPosition = new Vector3(0f, 20f, 0f);
		play.Run("click AchievementListButton 3", "frames 1");
		Assert.True(background.localPosition.y > 0f);
		play.Run("frames 40");
		Assert.Equal(-31f, background.localPosition.y, 2);
		play.Run("click AchievementListButton 3", "frames 40");
		Assert.Equal(20f, background.localPosition.y, 2);
	}

	[Fact]
	public void CreditsScrollAndWrapAndBackReturns()
	{
		Play play = new Play();
		play.Run("frames 5", "click InfoButton", "frames 1");
		ScrollingCredits credits = Engine.AllActive<ScrollingCredits>()[0];
		float start = credits.transform.localPosition.y;
		play.Run("frames 30");
		// Thirty frames move the credits up 10 units.
		Assert.Equal(start + 10f, credits.transform.localPosition.y, 2);
		// The clip range moves the opposite way, -y - 140, so the visible window stays put while
		// the text scrolls.
		Assert.Equal(-credits.transform.localPosition.y - 140f, credits.GetComponent<UIPanel>().clipRange.y, 2);
		// Lowering yMax to 5 makes the credits pass it at once and wrap to their low start, below
		// -990.
		play.Run("set ScrollingCredits yMax 5", "frames 2");
		Assert.True(credits.transform.localPosition.y < -990f);
		string menu = play.Run("click BackButton", "frames 1", "show");
		Assert.Contains("GUI-Panel-MainMenu(Clone)", menu);
		Assert.DoesNotContain("GUI-Panel-Credits", menu);
	}

	[Fact]
	public void DeveloperOptionsFillTheChestAndWipeThePrefs()
	{
		// The developer flag shows the beta menu and fills the chest with 100000.
		Play play = new Play("--developer");
		string beta = play.Run("frames 5", "show");
		Assert.Contains("GUI-Panel-MainMenu-Beta(Clone)/TotalClams \"100000\"", beta);
		Assert.Contains("Chest: 100000", beta);
		// ClearPrefs sets the chest and first-run flag to 0.
		Assert.Contains("TotalClams \"0\"", play.Run("click ClearPrefs", "show"));
		Assert.Equal(0, GamePrefs.GetInt("Chest"));
		Assert.Equal(0, GamePrefs.GetInt("firstrun"));

		// A restart after the wipe sets 1002Count to 1.
		play.Start().Run("frames 2");
		Assert.Equal(1, GamePrefs.GetInt("1002Count"));
		GamePrefs.SetInt("Chest", 777);
		// --fresh wipes the chest written as 777 back to 0 and sets 1002Count to 1 again.
		play.Start("--fresh").Run("frames 2");
		Assert.Equal(0, GamePrefs.GetInt("Chest"));
		Assert.Equal(1, GamePrefs.GetInt("1002Count"));
	}
}
