/// <summary>
/// The five achievements, by index: 0 stay alive 2 minutes in a round, 1 stay alive 5 minutes, 2 a
/// fish jumps out of the water, 3 the school's last fish are lost together in one net, 4 Survivor!.
/// Rules are checked only while a round runs; each is earned once and its flag kept in GamePrefs.
/// </summary>
public class AchievementManager {

	private const int COUNT = 5;
	// The code names no coin amounts, so every achievement pays the same.
	private const int REWARD = 500;
	// Seconds to stay alive for achievements 0 and 1, the two with a progress bar.
	private static readonly float[] ALIVE_TIMES = {120f, 300f};
	// Placeholders: ids in the style of GameCenter's "Achievement01" and SocialManager's YOUR_GPG_... ids, and an icon.
	private const string GAME_CENTER_ID = "Achievement0", GPG_ID = "YOUR_GPG_ACHIEVEMENT_ID_", SPRITE = "GUI-Icon-Achievement";
	private const string EARNED_KEY = "achievement", BEST_TIME_KEY = "achievementBestTime", NEW_KEY = "NewAchievements";

	public static bool[] achievements = new bool[COUNT];
	// longest round so far, for the progress bars
	private static float bestTime;
	// the whole school sits in one net; set each frame of a round
	private static bool schoolInOneNet;

	public AchievementGrid grid;
	public AchievementDropDown dropDown;
	private World world;

	public AchievementManager(World refWorld) {
		world = refWorld;
		for (int i=0; i<COUNT; i++) {
			achievements[i] = GamePrefs.GetInt(EARNED_KEY + i, 0) == 1;
		}
		bestTime = GamePrefs.GetFloat(BEST_TIME_KEY, 0f);
	}

	public static void Reset() {
		schoolInOneNet = false;
	}

	public void GameStart() {
		if (dropDown != null) dropDown.Reset();
	}

	public void Update(float delta) {
		// A round runs in special mode from the tap that ends its tutorial until its last fish is gone.
		if (!tfMain.specialModeActive || !tfMain.currentMode.tutorialFinished || world.enabledFish.Count == 0) return;

		schoolInOneNet = false;
		foreach (Net net in world.enabledNets) {
			if (net.school.fishies.Count == world.enabledFish.Count) schoolInOneNet = true;
		}
		foreach (Fish fish in world.activeSchool.fishies) {
			// Rising above the surface; fish dropped from the sky only ever fall.
			if (fish.position.y > World.SEA_HEIGHT && fish.velocity.y > 0) Earn(2);
		}
		CheckTime(world.time);
	}

	/// <summary>
	/// Runs again when a finished round is left, so it only earns what is not yet earned.
	/// </summary>
	public void GameOver() {
		if (!tfMain.specialModeActive) return;

		if (schoolInOneNet && world.enabledFish.Count == 0) Earn(3);
		CheckTime(StatisticsTracker.aliveTime);
		GamePrefs.SetFloat(BEST_TIME_KEY, bestTime);
	}

	private void CheckTime(float time) {
		if (time > bestTime) bestTime = time;
		if (time >= ALIVE_TIMES[0]) Earn(0);
		if (time >= ALIVE_TIMES[1]) Earn(1);
		// Survivor!: stay alive 2 minutes in a round without losing a single fish.
		if (time >= ALIVE_TIMES[0] && StatisticsTracker.totalFishLost == 0) Earn(4);
	}

	private void Earn(int id) {
		if (achievements[id]) return;

		achievements[id] = true;
		GamePrefs.SetInt(EARNED_KEY + id, 1);
		GamePrefs.SetInt(NEW_KEY, GamePrefs.GetInt(NEW_KEY, 0) + 1);
		if (dropDown != null) dropDown.Deploy(TastyFishStrings.GetStringArray(TastyFishStrings.ARRAY_ACHV_NAME, COUNT)[id], REWARD, SPRITE);
		if (grid != null) grid.EarnItem(id);
		StatisticsTracker.AddAchvCoins(REWARD);
		SocialManager.CompleteAchievement(GAME_CENTER_ID + (id + 1));
		SocialManager.CompleteGPGAchievement(GPG_ID + (id + 1));
	}

	public void SetGrid(AchievementGrid grid) {
		this.grid = grid;
		string[] names = TastyFishStrings.GetStringArray(TastyFishStrings.ARRAY_ACHV_NAME, COUNT);
		string[] descriptions = TastyFishStrings.GetStringArray(TastyFishStrings.ARRAY_ACHV_DESC, COUNT);
		for (int i=0; i<COUNT; i++) {
			if (i < ALIVE_TIMES.Length) {
				grid.AddItem(names[i], descriptions[i], REWARD, SPRITE, achievements[i], i, GetProgress(i));
			} else {
				grid.AddItem(names[i], descriptions[i], REWARD, SPRITE, achievements[i], i, true);
			}
		}
	}

	// percentage 0-100
	public static double GetProgress(int id) {
		if (achievements[id]) return 100;
		return id < ALIVE_TIMES.Length ? bestTime / ALIVE_TIMES[id] * 100 : 0;
	}

	public string GetCount() {
		return Earned() + "/" + COUNT;
	}

	public string GetCostCount() {
		return Earned() * REWARD + "/" + COUNT * REWARD;
	}

	private static int Earned() {
		int count = 0;
		foreach (bool earned in achievements) {
			if (earned) count++;
		}
		return count;
	}

	public void SyncGPGAchievements() {
		for (int i=0; i<COUNT; i++) {
			if (achievements[i]) SocialManager.CompleteGPGAchievement(GPG_ID + (i + 1));
		}
	}
}
