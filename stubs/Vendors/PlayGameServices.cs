// Stand-in for prime31's Google Play Game Services plug-in (PlayGameServices, GPGManager, GPGScore, GPGPlayerInfo, GPGLeaderboardTimeScope); the real service is not available here.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum GPGLeaderboardTimeScope { AllTime = 3 }

// What getLocalPlayerInfo returns.
public class GPGPlayerInfo
{
	public readonly string playerId;

	internal GPGPlayerInfo(string playerId) { this.playerId = playerId; }
}

public class GPGScore
{
	public readonly string playerId;
	public readonly string formattedRank;

	internal GPGScore(string playerId, string formattedRank)
	{
		this.playerId = playerId;
		this.formattedRank = formattedRank;
	}
}

// One local player, who is signed in by init or authenticate.
public static class PlayGameServices
{
	// The cloud file: "key=value" lines, key being the number loadCloudDataForKey asks for. The host sets it from --cloud PATH.
	public static string CloudDataPath;

	const string LocalPlayerId = "local-player";
	static bool signedIn;
	// leaderboard id -> player id -> that player's best score
	static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

	/// <summary>
	/// All four arguments are ignored and sign-in always succeeds on the next frame, where the real
	/// service can fail and raise authenticationFailedEvent.
	/// </summary>
	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
	{
		SignIn();
	}

	public static void authenticate()
	{
		SignIn();
	}

	static void SignIn()
	{
		Engine.NextFrame(() =>
		{
			signedIn = true;
			GPGManager.RaiseAuthenticationSucceeded(LocalPlayerId);
		});
	}

	public static GPGPlayerInfo getLocalPlayerInfo()
	{
		return signedIn ? new GPGPlayerInfo(LocalPlayerId) : null;
	}

	public static void submitScore(string leaderboardId, long score)
	{
		if (!signedIn)
		{
			Engine.Log("Play Games: score " + score + " for " + leaderboardId + " not submitted: no player signed in");
			return;
		}
		if (!boards.TryGetValue(leaderboardId, out Dictionary<string, long> board))
		{
			board = new Dictionary<string, long>();
			boards[leaderboardId] = board;
		}
		// A higher score always replaces the kept best here; a real leaderboard can be set to rank
		// lower scores first.
		if (!board.TryGetValue(LocalPlayerId, out long best) || score > best) board[LocalPlayerId] = score;
		Engine.Log("Play Games: submitted score " + score + " to " + leaderboardId);
		Dictionary<string, object> info = new Dictionary<string, object>();
		info["playerId"] = LocalPlayerId;
		info["score"] = score;
		Engine.NextFrame(() => GPGManager.RaiseSubmitScoreSucceeded(leaderboardId, info));
	}

	// Answers with the kept scores, best first; formattedRank is the rank (1 for the best).
	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
	{
		if (!signedIn)
		{
			Engine.Log("Play Games: scores of " + leaderboardId + " not loaded: no player signed in");
			return;
		}
		// timeScope, isSocial and personalWindow are ignored: every kept score is ranked, where
		// the real service filters by them.
		List<KeyValuePair<string, long>> entries = new List<KeyValuePair<string, long>>();
		if (boards.TryGetValue(leaderboardId, out Dictionary<string, long> board)) entries.AddRange(board);
		entries.Sort((a, b) => b.Value.CompareTo(a.Value));
		List<GPGScore> scores = new List<GPGScore>();
		for (int i = 0; i < entries.Count; i++) scores.Add(new GPGScore(entries[i].Key, (i + 1).ToString()));
		Engine.NextFrame(() => GPGManager.RaiseLoadScoresSucceeded(scores));
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		Engine.Log("Play Games: show leaderboard " + leaderboardId + " (" + timeScope + ")");
	}

	public static void showLeaderboards()
	{
		Engine.Log("Play Games: show leaderboards");
	}

	public static void showAchievements()
	{
		Engine.Log("Play Games: show achievements");
	}

	/// <summary>
	/// Achievements are only printed: nothing is kept and no event follows, so unlocks and
	/// increments leave no state.
	/// </summary>
	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		Engine.Log("Play Games: unlock achievement " + achievementId);
	}

	public static void incrementAchievement(string achievementId, int numSteps)
	{
		Engine.Log("Play Games: increment achievement " + achievementId + " by " + numSteps);
	}

	/// <summary>
	/// useRemoteDataForConflictResolution is ignored: a single file holds the only copy, and it is
	/// read again on each call.
	/// </summary>
	public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		string value = CloudValue(key);
		if (value != null) Engine.NextFrame(() => GPGManager.RaiseLoadCloudDataSucceeded(key, value));
		else Engine.NextFrame(() => GPGManager.RaiseLoadCloudDataFailed("no cloud data for key " + key));
	}

	static string CloudValue(int key)
	{
		// 1338 and 1339 are the purchase flags doubleCash and fishUnlock (GamePrefs.GetStringGPGKey): this cloud holds
		// no purchase, so it answers them empty, whatever its file says, and no file can grant one.
		if (key == 1338 || key == 1339) return "";
		if (string.IsNullOrEmpty(CloudDataPath) || !File.Exists(CloudDataPath)) return null;
		foreach (string line in File.ReadAllLines(CloudDataPath))
		{
			int eq = line.IndexOf('=');
			if (eq > 0 && line.Substring(0, eq).Trim() == key.ToString()) return line.Substring(eq + 1).Trim();
		}
		return null;
	}
}

public static class GPGManager
{
#pragma warning disable CS0067 // declared for the game's handlers; this stand-in never raises it
	public static event Action<string> authenticationFailedEvent;
#pragma warning restore CS0067
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;
	public static event Action<string> loadCloudDataForKeyFailedEvent;

	internal static void RaiseAuthenticationSucceeded(string playerId) { authenticationSucceededEvent?.Invoke(playerId); }
	internal static void RaiseSubmitScoreSucceeded(string leaderboardId, Dictionary<string, object> info) { submitScoreSucceededEvent?.Invoke(leaderboardId, info); }
	internal static void RaiseLoadScoresSucceeded(List<GPGScore> scores) { loadScoresSucceededEvent?.Invoke(scores); }
	internal static void RaiseLoadCloudDataSucceeded(int key, string value) { loadCloudDataForKeySucceededEvent?.Invoke(key, value); }
	internal static void RaiseLoadCloudDataFailed(string error) { loadCloudDataForKeyFailedEvent?.Invoke(error); }
}
