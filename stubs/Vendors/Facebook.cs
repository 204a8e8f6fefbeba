// Stand-in for prime31's Facebook plug-in for Android (FacebookAndroid, FacebookManager); the real service is not available here.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FacebookAndroid
{
	static bool sessionOpen;

	public static void init(bool printKeyHash) { }

	public static bool isSessionValid()
	{
		return sessionOpen;
	}

	// Login opens a session for the local user.
	public static void loginWithReadPermissions(string[] permissions)
	{
		Engine.Log("Facebook: login (" + string.Join(", ", permissions) + ")");
		Engine.NextFrame(() =>
		{
			sessionOpen = true;
			FacebookManager.RaiseSessionOpened();
		});
	}

	/// <summary>
	/// Only prints the dialog type and parameters; no dialog appears and no completion event is
	/// raised.
	/// </summary>
	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> p in parameters) pairs.Add(p.Key + "=" + p.Value);
		Engine.Log("Facebook: " + dialogType + " dialog: " + string.Join(", ", pairs));
	}

	public static void logout()
	{
		sessionOpen = false;
	}
}

public static class FacebookManager
{
#pragma warning disable CS0067 // declared for the game's handlers; this stand-in never raises it
	public static event Action<string> loginFailedEvent;
	public static event Action<bool> facebookComposerCompletedEvent;
#pragma warning restore CS0067
	public static event Action sessionOpenedEvent;

	internal static void RaiseSessionOpened() { sessionOpenedEvent?.Invoke(); }
}
