// Stand-in for NGUI's NGUITools and Localization (NGUI is not available here).
using System.Linq;
using UnityEngine;

public static class NGUITools {
	// The active, enabled components of type T in the scene.
	public static T[] FindActive<T>() where T : Component {
		return Engine.AllActive<T>().ToArray();
	}
}

// There is no localization asset here, so no key has a text: Get gives back the key itself.
public class Localization {
	public static Localization instance { get; } = new Localization();

	public string Get(string key) {
		return key;
	}
}
