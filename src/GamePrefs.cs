/*
 * Wraps PlayerPrefs so most reads and writes use keys prefixed with tfMain.prefsHeader, while the
 * Cloud getters read the bare key. Many accessors also record each distinct bare key in a list.
 * RestoreAllFromGPGCloud loads a fixed set of numeric Play Games cloud keys one at a time: each
 * success stores the value, drops the key from the queue and requests the next. The outcome is
 * posted through NotificationDispatcher on "cloudRestore" as 1 for success or -1 for failure.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GamePrefs 
{
	private static Dictionary<string, int> at;
	
	static List<string> keys = new List<string>();
	
	public static void SetInt(string key, int aValue)
	{
		StoreKey(key);
		PlayerPrefs.SetInt(tfMain.prefsHeader + key, aValue);
	}
	
	public static int GetBestInt(string key)
	{
		return PlayerPrefs.GetInt(tfMain.prefsHeader + key);
	}
	
	public static float GetBestFloat(string key)
	{
		return PlayerPrefs.GetFloat(tfMain.prefsHeader + key);
	}
	
	/// <summary>
	/// Unlike GetInt, this reads the bare key without the prefsHeader prefix.
	/// </summary>
	public static int GetCloudInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}
	
	public static void SetString(string key, string aValue)
	{
		StoreKey(key);
		PlayerPrefs.SetString(tfMain.prefsHeader + key, aValue);
	}
	
	public static string GetCloudString(string key, string defaultValue)
	{
		StoreKey(key);
		return PlayerPrefs.GetString(key, defaultValue);
	}
	
	public static void SetFloat(string key, float aValue)
	{
		StoreKey(key);
		PlayerPrefs.SetFloat(tfMain.prefsHeader + key, aValue);
	}
	
	public static float GetCloudFloat(string key, float defaultValue)
	{
		StoreKey(key);
		return PlayerPrefs.GetFloat(key, defaultValue);
	}
	
	
	
	public static int GetInt(string key) 
	{
		StoreKey(key);
		return PlayerPrefs.GetInt(tfMain.prefsHeader + key);
	}
	
	public static int GetInt(string key, int defaultValue) 
	{
		StoreKey(key);
		return PlayerPrefs.GetInt(tfMain.prefsHeader + key, defaultValue);
	}
	
	public static string GetString(string key) 
	{
		StoreKey(key);
		return PlayerPrefs.GetString(tfMain.prefsHeader + key);
	}
	
	public static string GetString(string key, string defaultValue) 
	{
		return PlayerPrefs.GetString(tfMain.prefsHeader + key, defaultValue);
	}
	
	public static float GetFloat(string key) 
	{
		StoreKey(key);
		return PlayerPrefs.GetFloat(tfMain.prefsHeader + key);
	}
	
	public static float GetFloat(string key, float defaultValue) 
	{
		StoreKey(key);
		return PlayerPrefs.GetFloat(tfMain.prefsHeader + key, defaultValue);
	}

	
	public static bool HasKey(string key) 
	{
		StoreKey(key);
		return PlayerPrefs.HasKey(tfMain.prefsHeader + key);
	}
	
	/// <summary>
	/// A linear search keeps each bare key only once, and the list only grows.
	/// </summary>
	private static void StoreKey(string key)
	{
		if (!keys.Contains(key))
		{
			keys.Add(key);
		}
	}
	
	/// <summary>
	/// PlayerPrefs.DeleteAll erases every stored preference, not only the prefixed keys.
	/// </summary>
	public static void DeleteAll() 
	{
		PlayerPrefs.DeleteAll();
	}
	
	/// <summary>
	/// Runs RestoreIntFromCloud over a fixed list of setting names.
	/// </summary>
	public static void RestoreAllFromCloud()
	{
		RestoreIntFromCloud("PiranhaLevel");
		RestoreIntFromCloud("MitosisLevel");
		RestoreIntFromCloud("PufferLevel");
		RestoreIntFromCloud("RainbowLevel");
		RestoreIntFromCloud("SuckerLevel");
		RestoreIntFromCloud("SpeedLevel");
		RestoreIntFromCloud("Chest");
		RestoreIntFromCloud(1000 + ItemManager.COUNT_KEY);
		RestoreIntFromCloud(1001 + ItemManager.COUNT_KEY);
		RestoreIntFromCloud(1002 + ItemManager.COUNT_KEY);
		RestoreIntFromCloud("doubleCash");
		RestoreIntFromCloud("fishUnlock");
	}
	
	static List<int> gpgKeys = new List<int>();
	
	/// <summary>
	/// The handlers are attached before the first request so the reply for gpgKeys[0] reaches
	/// GPGDataLoaded, which then drives the rest of the chain.
	/// </summary>
	public static void RestoreAllFromGPGCloud()
	{
		gpgKeys.Add(4);
		gpgKeys.Add(3);
		gpgKeys.Add(6);
		gpgKeys.Add(5);
		gpgKeys.Add(2);
		gpgKeys.Add(1);
		gpgKeys.Add(1337);
		gpgKeys.Add(1000);
		gpgKeys.Add(1005);
		gpgKeys.Add(1001);
		gpgKeys.Add(1002);
		gpgKeys.Add(1004);
		gpgKeys.Add(1003);
		gpgKeys.Add(1338);
		gpgKeys.Add(1339);
		GPGManager.loadCloudDataForKeyFailedEvent += GPGDataFailed;
		GPGManager.loadCloudDataForKeySucceededEvent += GPGDataLoaded;
		PlayGameServices.loadCloudDataForKey(gpgKeys[0], true);
	}
	
	/// <summary>
	/// Any single failed load stops the whole restore: the handlers are detached, -1 is posted and
	/// the pending queue is emptied.
	/// </summary>
	public static void GPGDataFailed(string result)
	{
		GPGManager.loadCloudDataForKeyFailedEvent -= GPGDataFailed;
		GPGManager.loadCloudDataForKeySucceededEvent -= GPGDataLoaded;
	
		NotificationDispatcher<int>.Post(-1, "cloudRestore");
	
		gpgKeys.Clear();
	}
	
	/// <summary>
	/// A value that maps to "none" or fails Int32.Parse is skipped silently, yet its key is still
	/// removed and the chain carries on. For example, key 4 with "3" stores 3 under PiranhaLevel
	/// and then requests key 3.
	/// </summary>
	public static void GPGDataLoaded(int key, string stringValue)
	{
		try
		{
			string tempKey = GetStringGPGKey(key);
			int value = Int32.Parse(stringValue);
			
			if (!tempKey.Equals("none"))
			{
				SetInt(tempKey, value);
			}
		}
		catch(Exception)
		{
		}
		
		if (gpgKeys.Count > 0)
		{	
			gpgKeys.Remove(key);
		}
		
		if (gpgKeys.Count > 0)
		{
			// Always requests the head of the queue, so keys load in the order they were added.
			PlayGameServices.loadCloudDataForKey(gpgKeys[0], true);
		}
		else
		{
			GPGManager.loadCloudDataForKeyFailedEvent -= GPGDataFailed;
			GPGManager.loadCloudDataForKeySucceededEvent -= GPGDataLoaded;

			NotificationDispatcher<int>.Post(1, "cloudRestore");			
		}
	}
	
	private static void RestoreIntFromCloud(string key)
	{
		PlayerPrefs.SetInt(tfMain.prefsHeader + key, GetBestInt(key));
	}
	
	private static void RestoreStringFromCloud(string key)
	{
		PlayerPrefs.SetString(tfMain.prefsHeader + key, GetCloudString(key, ""));
	}
	
	/// <summary>
	/// Maps setting names back to their numeric cloud ids and returns -1 for any other name.
	/// </summary>
	private static int GetIntGPGKey(string key)
	{
		switch(key)
		{
			case "PiranhaLevel":
				return 4;
			case "MitosisLevel":
				return 3;
			case "PufferLevel":
				return 6;
			case "RainbowLevel":
				return 5;
			case "SuckerLevel":
				return 2;
			case "SpeedLevel":
				return 1;
			case "Chest":
				return 1337;
			case "1000 + Count":
				return 1000;
			case "1005 + Count":
				return 1005;				
			case "1001 + Count":
				return 1001;
			case "1002 + Count":
				return 1002;
			case "1004 + Count":
				return 1004;
			case "1003 + Count":
				return 1003;
			case "doubleCash":
				return 1338;
			case "fishUnlock":
				return 1339;
			default :
				return -1;	
		}
	}
	
	/// <summary>
	/// Unknown ids yield "none", which GPGDataLoaded treats as nothing to store.
	/// </summary>
	private static string GetStringGPGKey(int key)
	{
		switch(key)
		{
			case 4:
				return "PiranhaLevel";
			case 3:
				return "MitosisLevel";
			case 6:
				return "PufferLevel";
			case 5:
				return "RainbowLevel";
			case 2:
				return "SuckerLevel";
			case 1:
				return "SpeedLevel";
			case 1337:
				return "Chest";
			case 1000:
				return 1000 + ItemManager.COUNT_KEY;
			case 1005:
				return 1005 + ItemManager.COUNT_KEY;
			case 1001:
				return 1001 + ItemManager.COUNT_KEY;
			case 1002:
				return 1002 + ItemManager.COUNT_KEY;
			case 1004:
				return 1004 + ItemManager.COUNT_KEY;
			case 1003:
				return 1003 + ItemManager.COUNT_KEY;
			case 1338:
				return "doubleCash";
			case 1339:
				return "fishUnlock";
			default :
				return "none";	
		}
	}
}
