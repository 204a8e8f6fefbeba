// Stand-in for prime31's Twitter plug-in for Android (TwitterAndroid, TwitterManager); the real service is not available here.
using System;
using UnityEngine;

public static class TwitterAndroid
{
	static bool loggedIn;

	/// <summary>
	/// Both keys are ignored and no account is needed: the login dialog always succeeds and nothing
	/// is ever sent to Twitter.
	/// </summary>
	public static void init(string consumerKey, string consumerSecret) { }

	public static bool isLoggedIn()
	{
		return loggedIn;
	}

	// The login dialog signs the local user in.
	public static void showLoginDialog()
	{
		Engine.Log("Twitter: login dialog");
		Engine.NextFrame(() =>
		{
			loggedIn = true;
			TwitterManager.RaiseLoginSucceeded("local-user");
		});
	}

	public static void postStatusUpdate(string update)
	{
		if (!loggedIn)
		{
			Engine.Log("Twitter: not logged in, status not posted: " + update);
			Engine.NextFrame(() => TwitterManager.RaiseRequestDidFail("not logged in"));
			return;
		}
		Engine.Log("Twitter: posted status: " + update);
		Engine.NextFrame(() => TwitterManager.RaiseRequestDidFinish(update));
	}

	public static void logout()
	{
		loggedIn = false;
	}
}

public static class TwitterManager
{
#pragma warning disable CS0067 // declared for the game's handlers; this stand-in never raises it
	public static event Action<string> loginFailedEvent;
#pragma warning restore CS0067
	public static event Action<string> loginSucceededEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<object> requestDidFailEvent;

	internal static void RaiseLoginSucceeded(string user) { loginSucceededEvent?.Invoke(user); }
	internal static void RaiseRequestDidFinish(object result) { requestDidFinishEvent?.Invoke(result); }
	internal static void RaiseRequestDidFail(object error) { requestDidFailEvent?.Invoke(error); }
}
