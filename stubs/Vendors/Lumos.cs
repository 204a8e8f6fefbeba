// Stand-in for the Lumos analytics plug-in; nothing is sent, each event is printed.
using System.Globalization;
using UnityEngine;

public static class Lumos
{
	public static void Event(string eventName)
	{
		Engine.Log("Lumos event: " + eventName);
	}

	public static void Event(string eventName, bool repeatable)
	{
		Engine.Log("Lumos event: " + eventName + (repeatable ? " (repeatable)" : " (once)"));
	}

	public static void Event(string eventName, float value)
	{
		Engine.Log("Lumos event: " + eventName + " = " + value.ToString(CultureInfo.InvariantCulture));
	}
}
