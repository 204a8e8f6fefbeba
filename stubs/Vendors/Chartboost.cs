// Stand-in for the Chartboost ad plug-in for Android (ChartBoostAndroid, ChartBoostAndroidManager); no ad network is available here.
using System;
using UnityEngine;

public static class ChartBoostAndroid
{
	public static void init(string appId, string appSignature) { }

	// Prints that an ad shows; it is over by the next frame.
	public static void showInterstitial(string location)
	{
		Engine.Log("Chartboost: interstitial ad shows" + (location != null ? " at " + location : ""));
		Engine.NextFrame(() => ChartBoostAndroidManager.RaiseDidFinishInterstitial(location));
	}
}

public static class ChartBoostAndroidManager
{
#pragma warning disable CS0067 // declared for the game's handlers; this stand-in never raises it
	public static event Action<string> didFailToLoadInterstitialEvent;
#pragma warning restore CS0067
	public static event Action<string> didFinishInterstitialEvent;

	internal static void RaiseDidFinishInterstitial(string location) { didFinishInterstitialEvent?.Invoke(location); }
}
