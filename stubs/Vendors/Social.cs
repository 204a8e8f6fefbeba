// Stand-in for Unity's Social API and UnityEngine.SocialPlatforms (Game Center); no social platform is available here.
using System;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Unity's IUserProfile exposes userName, id and more; this one declares no members, so a
	/// profile carries no data.
	/// </summary>
	public interface IUserProfile { }

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement { }

	public interface IScore
	{
		long value { get; }
	}

	public struct Range
	{
		public int from;
		public int count;
	}
}

namespace UnityEngine
{
	// Callbacks answer on the next frame, like the real platform.
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				Engine.NextFrame(() => callback?.Invoke(true));
			}
		}

		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Engine.NextFrame(() => callback?.Invoke(new IAchievement[0]));
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Engine.Log("Game Center: report progress " + achievementID + " = " + progress.ToString(CultureInfo.InvariantCulture));
			Engine.NextFrame(() => callback?.Invoke(true));
		}

		public static void ShowLeaderboardUI()
		{
			Engine.Log("Game Center: show leaderboard");
		}

		public static void ShowAchievementsUI()
		{
			Engine.Log("Game Center: show achievements");
		}
	}
}
