/*
 * Sends the game's scores, achievements and share posts to Play Game Services, Unity's Social API,
 * Twitter and Facebook, and keeps the player's personal best in GamePrefs. The value stored under
 * USE_GPG_KEY picks each GPG path. When it equals USE_GPG, calls go straight to PlayGameServices.
 * Otherwise an opt-in panel may be shown, and postInitMode remembers the action to replay once
 * authentication succeeds. A GPG score submission runs as a chain of events: submit, then load
 * scores, then broadcast the player's formatted rank. Twitter posts are watched by Update, which
 * gives up on them after PROCESSING_TIMEOUT seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SocialManager : MonoBehaviour {
	/// <summary>
	/// Stored under USE_GPG_KEY after a GPG login succeeds; GPG_NOT_SET (0) and DONT_USE_GPG (-1)
	/// are the other stored values.
	/// </summary>
	public const int USE_GPG = 1;
	public const string USE_GPG_KEY = "useGPG";
	
	// GPG
	public const string GPG_LEADERBOARD_ID = "YOUR_GPG_LEADERBOARD_ID";
	
	private static UnityEngine.SocialPlatforms.Range scoreRange;
	
	/// <summary>
	/// Gates the Social.ReportProgress calls in CompleteAchievement and UpdateProgress; Start
	/// resets it to false.
	/// </summary>
	static bool ready;
	public static bool useTweetSheet = false;

	private const string liveLeaderboardId = "TastyFish_HighScores";
	private const string betaLeaderboardId = "TasyFishBeta_HighScores";
	/// <summary>
	/// Chosen in Start from tfMain.live; the GPG calls below use GPG_LEADERBOARD_ID instead.
	/// </summary>
	private static string leaderboardId = liveLeaderboardId;
	
	// persistent keys
	static string personalBestKey = "PersonalBest";
	
	/// <summary>
	/// Record which network the current share request targets; the Initiate methods set one and
	/// clear the other, and LoginCancelled clears both.
	/// </summary>
	static bool facebook = false;
	static bool twitter = false;
	
	/// <summary>
	/// Seconds, compared in Update against processingTimer, which grows by Time.deltaTime each
	/// frame.
	/// </summary>
	const int PROCESSING_TIMEOUT = 5;
	const string TWITTER_KEY = "YOUR_TWITTER_KEY";
	const string TWITTER_SECRET = "YOUR_TWITTER_SECRET";
	
	const string FACEBOOK_KEY = "YOUR_FACEBOOK_APP_ID";
	
	/// <summary>
	/// True from the moment a tweet is sent until its result event arrives or Update times it out.
	/// </summary>
	static bool processing = false;
	static float processingTimer = 0;
	
	// USE_GPG options for the DB
	const int GPG_NOT_SET = 0;
	const int DONT_USE_GPG = -1;
	
	// GPG post-setup actions
	const int INIT_SCORE = 1;
	const int INIT_LEADERBOARD = 2;
	const int INIT_ACHIEVEMENTS = 3;
	const int INIT_SHOW_LEADERBOARDS = 4;
	/// <summary>
	/// Holds one of the INIT_* actions while the GPG opt-in panel is up; the auth-success handlers
	/// replay it and reset it to 0, so 0 means nothing is pending.
	/// </summary>
	static int postInitMode = 0;
	
	static bool initDone = false;
	/// <summary>
	/// Score held for submission when postInitMode is INIT_SCORE; PostHighScore zeroes it first.
	/// </summary>
	static int gpgScore = 0; //hack to get score on login success 	
	
	/// <summary>
	/// Needs a tfMain on the main camera. The GPG handlers are hooked and the plugin is started
	/// only when the player has already opted in; if that login fails, GPGInitAuthFailed retries
	/// with an explicit authenticate.
	/// </summary>
	void Start () {
		leaderboardId = Camera.mainCamera.GetComponent<tfMain>().live ? liveLeaderboardId : betaLeaderboardId;
		
		ready = false;
		
		scoreRange.from = 1;
		scoreRange.count = 2;
		
		if(GamePrefs.GetBestInt(USE_GPG_KEY) == USE_GPG) {
			GPGManager.authenticationSucceededEvent += GPGInitAuthSucceeded;
			GPGManager.authenticationFailedEvent += GPGInitAuthFailed;
			//not sure why, but using the constant triggers failure from jar.. I believe this is an issue with GPG binding but not certain.
			PlayGameServices.init("",true,true,true);
		}
	}
	
	/// <summary>
	/// When opted in, opens the all-time GPG leaderboard; otherwise it records INIT_LEADERBOARD so
	/// that a successful login from the panel opens it. Unity's Social leaderboard UI is requested
	/// on both paths.
	/// </summary>
	public void ShowHighScores() {
		if (GamePrefs.GetBestInt(USE_GPG_KEY) == USE_GPG) {
			PlayGameServices.showLeaderboard(GPG_LEADERBOARD_ID, GPGLeaderboardTimeScope.AllTime);
		} else {
			postInitMode = INIT_LEADERBOARD;
			tfMain.uiManager.ShowGPGInitPanel();
		}
		
		Social.ShowLeaderboardUI();
	}
	
	/// <summary>
	/// Same pattern as ShowHighScores, replaying INIT_SHOW_LEADERBOARDS after the opt-in.
	/// </summary>
	public void ShowLeaderboards() {
		if (GamePrefs.GetBestInt(USE_GPG_KEY) == USE_GPG) {
			PlayGameServices.showLeaderboards();
		} else {
			postInitMode = INIT_SHOW_LEADERBOARDS;
			tfMain.uiManager.ShowGPGInitPanel();
		}
	}
	
	public void ShowAchievements() {
		if (GamePrefs.GetBestInt(USE_GPG_KEY) == USE_GPG) {
			PlayGameServices.showAchievements();
		} else {
			postInitMode = INIT_ACHIEVEMENTS;
			tfMain.uiManager.ShowGPGInitPanel();
		}
		
		Social.ShowAchievementsUI();
	}

	public static void GameOver(int score) {
		PostHighScore(score);
	}
	
	/// <summary>
	/// Keeps the larger of the new score and the stored best, broadcasts it under "pb", then either
	/// submits to GPG or offers the opt-in. Example: with a stored best of 120, a score of 90
	/// broadcasts 120 and saves nothing, while a score of 150 saves and broadcasts 150. The panel
	/// is offered only when no choice is stored and career games exceed 1.
	/// </summary>
	public static void PostHighScore(int score) {
		// personal best present
		gpgScore = 0;
		
		int pb = GamePrefs.GetInt(personalBestKey, 0);
		if (score > pb) {
			pb = score;
			GamePrefs.SetInt(personalBestKey, pb);
		}
		
		NotificationDispatcher<int>.Post(pb, "pb");
		
		int useGPG = GamePrefs.GetBestInt(USE_GPG_KEY);
		if (useGPG == USE_GPG) {
			GPGPostScore(score);
		} else if (useGPG == GPG_NOT_SET && StatisticsTracker.careerGames > 1) {
			postInitMode = INIT_SCORE;
			gpgScore = score;
			tfMain.uiManager.ShowGPGInitPanel();
		}
	}
	
	public static int GetPersonalBest() {
		return GamePrefs.GetInt(personalBestKey, 0);
	}
	
	public static void FinishedPostHighScore(bool result) {
	}
	
	/// <summary>
	/// Reports 100 percent progress through Unity's Social API.
	/// </summary>
	public static void CompleteAchievement(string id) {
		if (ready) {
			Social.ReportProgress(id, 100.0, null);
		}
	}
	
	public static void CompleteGPGAchievement(string id) {
		if(GamePrefs.GetBestInt(USE_GPG_KEY) == USE_GPG) {
			PlayGameServices.unlockAchievement(id, true);
		}
	}
	
	public static void UpdateGPGProgress(string id, int progress) {
		if(GamePrefs.GetBestInt(USE_GPG_KEY) == USE_GPG) {
			PlayGameServices.incrementAchievement(id, progress);
		}
	}
	
	/// <summary>
	/// Also increments the GPG achievement by the progress truncated to an int, so 2.9 adds 2.
	/// </summary>
	public static void UpdateProgress(string id, double progress) {
		if (ready) {
			Social.ReportProgress(id, progress, null);
		}
		
		if(GamePrefs.GetBestInt(USE_GPG_KEY) == USE_GPG) {
			PlayGameServices.incrementAchievement(id, (int)progress);
		}
		
	}
	
	//##### SOCIAL #####
	public static void InitiateTwitter() {
		// If not logged in, it shows the login dialog and waits for the login events; otherwise it
		// posts at once.
		twitter = true;
		facebook = false;
		TwitterAndroid.init(TWITTER_KEY, TWITTER_SECRET);
		
		if (!TwitterAndroid.isLoggedIn()) {
			TwitterAndroid.showLoginDialog();
			TwitterManager.loginSucceededEvent += TwitterLoginSucceeded;
			TwitterManager.loginFailedEvent += TwitterLoginFailed;
		} else {
			TwitterPost();
		}
	}
	
	/// <summary>
	/// Without a valid session, it subscribes to the login events and then asks for the
	/// user_birthday read permission; with a session, it goes straight to the feed dialog.
	/// </summary>
	public static void InitiateFacebook() {
		twitter = false;
		facebook = true;
		FacebookAndroid.init(true);
		
		if (!FacebookAndroid.isSessionValid()) {
			FacebookManager.loginFailedEvent += FacebookLoginFailed;
			FacebookManager.sessionOpenedEvent += FacebookLoginSucceeded;
			FacebookAndroid.loginWithReadPermissions(new string[] {"user_birthday"});
			
		} else {
			FacebookLoginSucceeded();
		}
		initDone = true;
	}
	
	public static void FacebookLoginSucceeded() {
		FacebookManager.sessionOpenedEvent -= FacebookLoginSucceeded;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("app_id", FACEBOOK_KEY);
		parameters.Add("link", "https://www.facebook.com/pages/Tasty-Fish/000000000000000");
		parameters.Add("picture", "http://games.studio.example/TastyFish/icon512x512.png");
		parameters.Add("name", "Tasty Fish");
		parameters.Add("caption", "I just scored " + StatisticsTracker.score + " in Tasty Fish!");
		parameters.Add("description", string.Empty);
			
		FacebookAndroid.showDialog("feed", parameters);
	}
	
	public static void FacebookComposerFinished(bool result) {
		FacebookManager.facebookComposerCompletedEvent -= FacebookComposerFinished;
	}
	
	public static void FacebookLoginFailed(string result) {
		FacebookManager.loginFailedEvent -= FacebookLoginFailed;
	}

	public static void LoginUser(string username, string password) {
	}
	
	/// <summary>
	/// Clears both share targets and removes the login UI.
	/// </summary>
	public static void LoginCancelled() {
		twitter = false;
		facebook = false;
		tfMain.uiManager.RemoveSocialLogin();
	}
	
	/// <summary>
	/// Resets the timeout, drops this handler and reports a failed login to the player.
	/// </summary>
	public static void TwitterLoginFailed(string result) {
		processingTimer = 0;
		TwitterManager.loginFailedEvent -= TwitterLoginFailed;
		tfMain.uiManager.RemoveLoading();
		tfMain.uiManager.ShowSocialTransactionOutcome(TastyFishStrings.Get("Prompt_Login"), TastyFishStrings.Get("Prompt_Failed"));
	}
	
	/// <summary>
	/// Drops only its own handler, clears the loading UI, then posts the tweet.
	/// </summary>
	public static void TwitterLoginSucceeded(string result) {
		processingTimer = 0;
		TwitterManager.loginSucceededEvent -= TwitterLoginSucceeded;
		tfMain.uiManager.RemoveLoading();
		TwitterPost();
	}
	
	/// <summary>
	/// Does nothing when not logged in. After sending, it hooks both result events and starts the
	/// timeout that Update checks.
	/// </summary>
	public static void TwitterPost() {
		string tweetable = "I just scored " + StatisticsTracker.score + " in Tasty Fish! #TastyFish ";
		
		if (TwitterAndroid.isLoggedIn()) {
			TwitterAndroid.postStatusUpdate(tweetable + "https://www.facebook.com/pages/Tasty-Fish/000000000000000");
			TwitterManager.requestDidFinishEvent += TwitterPostSucceeded;
			TwitterManager.requestDidFailEvent += TwitterPostFailed;
			processingTimer = 0;
			processing = true;
		}
	}
	
	public static void TwitterPostFailed(object result) {
		processing = false;
		tfMain.uiManager.RemoveLoading();
		tfMain.uiManager.ShowSocialTransactionOutcome(TastyFishStrings.Get("Prompt_Tweet"), TastyFishStrings.Get("Prompt_Failed"));
		TwitterManager.requestDidFailEvent -= TwitterPostFailed;
	}
	
	public static void TwitterPostSucceeded(object result) {
		processing = false;
		TwitterManager.requestDidFinishEvent -= TwitterPostSucceeded;
		tfMain.uiManager.RemoveLoading();
		tfMain.uiManager.ShowSocialTransactionOutcome(TastyFishStrings.Get("Prompt_Score"), TastyFishStrings.Get("Prompt_Tweeted"));
	}
	
	/// <summary>
	/// Any exception thrown by the logout is caught and dropped, so callers never see it.
	/// </summary>
	public static void TwitterLogout() {
		try {
			if (TwitterAndroid.isLoggedIn()) {
				TwitterAndroid.logout();
			}
		} catch(Exception e) {
			// TwitterAndroid and GPG are having an issue.
		}
	}
	
	public static void FacebookLogout() {
		FacebookAndroid.logout();
	}
	
	/// <summary>
	/// Once processing has run for more than PROCESSING_TIMEOUT seconds, it removes the loading UI,
	/// shows a timed-out outcome and unhooks every Twitter handler, so a late reply does nothing.
	/// </summary>
	void Update() {
		if (processing) { // don't want to leave them hanging forever, give the ability to leave and try again later
			processingTimer += Time.deltaTime;
			if (processingTimer > PROCESSING_TIMEOUT) {
					tfMain.uiManager.RemoveLoading();
					tfMain.uiManager.ShowSocialTransactionOutcome(TastyFishStrings.Get("Prompt_Timed"), TastyFishStrings.Get("Prompt_Out"));
					TwitterManager.loginSucceededEvent -= TwitterLoginSucceeded;
					TwitterManager.loginFailedEvent -= TwitterLoginFailed;
					TwitterManager.requestDidFinishEvent -= TwitterPostSucceeded;
					TwitterManager.requestDidFailEvent -= TwitterPostFailed;
					processing = false;
					processingTimer = 0;					
			}
		}
	}
	
	//##### GPG #####
	
	public static void FirstTimeGPGInit() {
		
		// Both handlers are hooked before init and authenticate, so the result event cannot fire
		// before they are attached.
		GPGManager.authenticationSucceededEvent += GPGInitAuthSucceeded;
		GPGManager.authenticationFailedEvent += GPGInitAuthFailed;
		
			PlayGameServices.init("YOUR_SERVER_CLIENT_ID",true,true,true);
		
		PlayGameServices.authenticate();
	}
	
	/// <summary>
	/// Stores the opt-in, unhooks both first-time handlers and syncs achievements through the
	/// AchievementManager on tfMain. It then replays the pending action. The panel is removed only
	/// if an action was pending, and the mode is reset to 0.
	/// </summary>
	public static void GPGInitAuthSucceeded(string result) {
		GamePrefs.SetInt(USE_GPG_KEY, USE_GPG);
		GPGManager.authenticationSucceededEvent -= GPGInitAuthSucceeded;
		GPGManager.authenticationFailedEvent -= GPGInitAuthFailed;

		AchievementManager achievementManager = Camera.mainCamera.GetComponent<tfMain>().achievementManager;
		achievementManager.SyncGPGAchievements();
		
		if (postInitMode == INIT_SCORE) {
			GPGPostScore(gpgScore);
		} else if (postInitMode == INIT_LEADERBOARD) {
			PlayGameServices.showLeaderboard(GPG_LEADERBOARD_ID, GPGLeaderboardTimeScope.AllTime);
		} else if (postInitMode == INIT_ACHIEVEMENTS) {
			PlayGameServices.showAchievements();
		} else if (postInitMode == INIT_SHOW_LEADERBOARDS) {
			PlayGameServices.showLeaderboards();
		}
		
		if (postInitMode != 0) {
			tfMain.uiManager.RemoveGPGInitPanel();
		}
		postInitMode = 0;
	}
	
	/// <summary>
	/// Swaps to the GPGAuth handlers and authenticates once more.
	/// </summary>
	public static void GPGInitAuthFailed(string result) {
		GPGManager.authenticationSucceededEvent -= GPGInitAuthSucceeded;
		GPGManager.authenticationFailedEvent -= GPGInitAuthFailed;
		
		GPGManager.authenticationSucceededEvent += GPGAuthSucceeded;
		GPGManager.authenticationFailedEvent += GPGAuthFailed;
		PlayGameServices.authenticate();
	}
	
	/// <summary>
	/// Same replay as GPGInitAuthSucceeded, but without unhooking handlers or syncing achievements.
	/// </summary>
	public static void GPGAuthSucceeded(string result) {
		GamePrefs.SetInt(USE_GPG_KEY, USE_GPG);
		
		if (postInitMode == INIT_SCORE) {
			GPGPostScore(gpgScore);
		} else if (postInitMode == INIT_LEADERBOARD) {
			PlayGameServices.showLeaderboard(GPG_LEADERBOARD_ID, GPGLeaderboardTimeScope.AllTime);
		} else if (postInitMode == INIT_ACHIEVEMENTS) {
			PlayGameServices.showAchievements();
		} else if (postInitMode == INIT_SHOW_LEADERBOARDS) {
			PlayGameServices.showLeaderboards();
		}
		
		if (postInitMode != 0) {
			tfMain.uiManager.RemoveGPGInitPanel();
		}
		postInitMode = 0;
	}
	
	public static void GPGAuthFailed(string result) {
		// what can we do if they don't select yes :<
		// i guess nothing
	}
	
	/// <summary>
	/// After submitting, it waits for the success event, which goes on to load the all-time scores.
	/// </summary>
	public static void GPGPostScore(int score) {
		PlayGameServices.submitScore(GPG_LEADERBOARD_ID, score);
		GPGManager.submitScoreSucceededEvent += GPGPostScoreSucceeded;
	}
	
	public static void GPGPostScoreSucceeded(string result, Dictionary<string, object> playerInfo) {
		GPGManager.submitScoreSucceededEvent -= GPGPostScoreSucceeded;
		GPGManager.loadScoresSucceededEvent += GPGLoadedScoresSuccessfully;
		PlayGameServices.loadScoresForLeaderboard(GPG_LEADERBOARD_ID, GPGLeaderboardTimeScope.AllTime, true, true);
	}
	
	/// <summary>
	/// Finds the local player's entry by player id and broadcasts its formatted rank under "rank";
	/// if the player is not in the list, nothing is broadcast.
	/// </summary>
	public static void GPGLoadedScoresSuccessfully(List<GPGScore> scores) {
		GPGManager.loadScoresSucceededEvent -= GPGLoadedScoresSuccessfully;
		
		string playerID = PlayGameServices.getLocalPlayerInfo().playerId;
		
		foreach(GPGScore score in scores) {
			if(score.playerId.Equals(playerID)) {
				NotificationDispatcher<string>.Post(score.formattedRank, "rank");
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Stores the opt-out, which stops PostHighScore from offering the panel again, and closes the
	/// panel.
	/// </summary>
	public static void DisableGPG() {
		GamePrefs.SetInt(USE_GPG_KEY, DONT_USE_GPG);
		tfMain.uiManager.RemoveGPGInitPanel();
	}
}
