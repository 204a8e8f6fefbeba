/*
 * Checks a fresh start: the main menu, background mode and menu music, and a first-run gift of one
 * item 1002 placed in Item1.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheMenuAndGivesTheFirstRunGiftOnce()
	{
		Play play = new Play();
		string screen = play.Run("frames 30", "show");
		Assert.Contains("GUI-Panel-MainMenu(Clone)", screen);
		Assert.Contains("mode: BackgroundMode", screen);
		Assert.Contains("Track-Menu-Theme", screen);
		Assert.Equal(1, GamePrefs.GetInt("1002Count"));
		Assert.Equal(1002, GamePrefs.GetInt("Item1"));
		// Restarting on the saved prefs must leave 1002Count at 1.
		play.Start().Run("frames 5");
		Assert.Equal(1, GamePrefs.GetInt("1002Count"));
	}
}
