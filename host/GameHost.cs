// The start: does the engine's part that the missing scene would do. It builds the scene objects the game
// looks up, runs frames at 1/30 s, and turns typed commands into touches, keys and NGUI's UI messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Commands that move time (frames, tap, drag, key) run frames through Frame, while click, send and
/// set act at once between frames, leaving Time unchanged.
/// </summary>
public class GameHost
{
	public const float FrameTime = 1f / 30f;
	public GameObject anchor, mainCamera;
	public bool quit;

	// Options: --live, --developer, --fresh, --screen WxH, --seed N, --prefs PATH, --cloud PATH.
	public GameHost(params string[] args)
	{
		// The scene, the queue, the quit request and the clock are reset first, so a second host
		// in the same process starts like the first.
		Engine.Clear();
		Application.quitRequested = false;
		Time.timeScale = 1f;
		Time.time = 0f;
		string[] screen = Option(args, "--screen", "800x480").Split('x');
		Screen.width = int.Parse(screen[0]);
		Screen.height = int.Parse(screen[1]);
		UnityEngine.Random.seed = int.Parse(Option(args, "--seed", "1"));
		PlayerPrefs.Load(Option(args, "--prefs", "playerprefs.txt"));
		PlayGameServices.CloudDataPath = Option(args, "--cloud", null);

		// Each object starts inactive so that adding components wakes nothing; Awake and OnEnable
		// wait for activation, when every component already exists.
		GameObject uiRoot = Inactive("UI Root (2D)", null);
		uiRoot.AddComponent<UIRoot>();
		anchor = Inactive("Anchor", uiRoot);
		GameObject social = Inactive("SocialManager", null);
		social.AddComponent<SocialManager>();
		Engine.Placeholder("GUI-Panel-IAP").transform.parent = anchor.transform;

		mainCamera = Inactive("Main Camera", null);
		// With orthographicSize 240 and a 480-pixel height, one pixel is one world unit, so screen
		// (0, 0) maps to world x = 400 + (0 - 400) × 1 = 0.
		mainCamera.transform.position = new Vector3(400f, 240f, -10f);
		Camera camera = mainCamera.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 240f;
		mainCamera.AddComponent<SoundManager>();
		tfMain main = mainCamera.AddComponent<tfMain>();
		main.live = args.Contains("--live");
		main.developerMode = args.Contains("--developer");
		main.freshStart = args.Contains("--fresh");
		mainCamera.AddComponent<IAPManager>();
		mainCamera.AddComponent<ChartBoostControl>();
		mainCamera.AddComponent<GameCenter>();

		// Activation wakes each object's components in the order they were added, parents before
		// children, so tfMain is awake before IAPManager; Start waits for the first Frame.
		foreach (GameObject o in new[] { uiRoot, social, mainCamera }) o.SetActiveRecursively(true);
	}

	static string Option(string[] args, string name, string otherwise)
	{
		int i = Array.IndexOf(args, name);
		// Gives the word after the flag, or otherwise when the flag is absent or last: {"--seed"}
		// alone gives "1".
		return i >= 0 && i + 1 < args.Length ? args[i + 1] : otherwise;
	}

	static GameObject Inactive(string name, GameObject parent)
	{
		GameObject o = new GameObject(name);
		if (parent != null) o.transform.parent = parent.transform;
		o.SetActiveRecursively(false);
		return o;
	}

	public void Frame()
	{
		Time.realDeltaTime = FrameTime;
		// realDeltaTime stays 1/30 while deltaTime follows timeScale: at 0.5, Time.time grows 1/60
		// a frame, and unscaled tweens still step 1/30.
		Time.deltaTime = FrameTime * Time.timeScale;
		Time.time += Time.deltaTime;
		Engine.Frame();
		// Input is cleared after the frame, so a tap or key is seen by exactly one frame.
		Input.touches = new Touch[0];
		Input.keysDown.Clear();
		quit |= Application.quitRequested;
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count && !quit; i++) Frame();
	}

	// One command line; see the README for the list.
	public void Run(string line)
	{
		// Extra spaces are dropped, so "tap  10   20" gives three words; blank lines and lines
		// beginning with # do nothing.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		switch (w[0])
		{
			case "frames": Frames(int.Parse(w[1])); break;
			case "tap": Touch(TouchPhase.Began, w); break;
			case "drag": Touch(TouchPhase.Moved, w); break;
			case "key":
				Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
				Frame();
				break;
			case "click":
				// An optional third word picks the Nth match, counted from 1; the four messages
				// imitate NGUI's press, select, release and click, with no frame run.
				GameObject button = Target(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
				button.SendMessage("OnPress", true);
				button.SendMessage("OnSelect", true);
				button.SendMessage("OnPress", false);
				button.SendMessage("OnClick");
				break;
			// Without a fourth word the value is null, which Engine.Call matches to a method
			// taking no argument.
			case "send": Target(w[1], 1).SendMessage(w[2], w.Length > 3 ? Value(w[3]) : null); break;
			case "set":
				Component c = Target(w[1], 1).GetComponents<Component>().First(x => x.GetType().Name == w[1]);
				FieldInfo field = c.GetType().GetField(w[2]);
				// A purchase check stays in force: no static field, nor tfMain's or IAPManager's.
				if (field.IsStatic || c is tfMain || c is IAPManager) { Engine.Log("set refused: " + w[1] + "." + w[2]); break; }
				field.SetValue(c, Convert.ChangeType(Value(w[3]), field.FieldType, CultureInfo.InvariantCulture));
				break;
			case "show": Show(); break;
			default: Engine.Log("unknown command: " + line); break;
		}
	}

	void Touch(TouchPhase phase, string[] w)
	{
		Input.touches = new[] { new Touch { phase = phase, position = new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)) } };
		Frame();
	}

	static object Value(string text)
	{
		// The order decides the type: "1" is an int, not a float; "true" and "False" are bools;
		// anything else must parse as a float or this throws.
		if (bool.TryParse(text, out bool b)) return b;
		if (int.TryParse(text, out int i)) return i;
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	// The Nth active object holding a component of that type, or at that path; else a placeholder
	// button of that type under Anchor, as its prefab would hold it.
	GameObject Target(string name, int n)
	{
		Type type = new[] { typeof(tfMain).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
			.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
		// With a type, any component of it or of a derived type counts; without one, the name must
		// be the full path from the root, as "UI Root (2D)/Anchor/GUI-Panel-IAP".
		List<GameObject> found = Engine.AllObjects().Where(o => o.active &&
			(type != null ? o.GetComponents<Component>().Any(type.IsInstanceOfType) : Path(o) == name)).ToList();
		if (found.Count >= n) return found[n - 1];
		if (type == null) throw new ArgumentException("no object " + name);
		// The placeholder lies under the active Anchor, so AddComponent wakes the component at
		// once; later lookups find it, and its Start runs at the next frame.
		GameObject made = Engine.Placeholder(name);
		made.transform.parent = anchor.transform;
		made.AddComponent(type);
		return made;
	}

	static string Path(GameObject o)
	{
		return o.transform.parent == null ? o.name : Path(o.transform.parent.gameObject) + "/" + o.name;
	}

	// Prints the screen: the active UI, the mode, the score, the music, the last one-shot sound and the chest.
	public void Show()
	{
		foreach (Transform t in Under(anchor.transform))
		{
			// Only the first of labels, text meshes and sprites, in that order, is printed; with
			// none, text is null and the line shows just the path.
			string text = t.gameObject.GetComponents<UILabel>().Select(l => " \"" + l.text + "\"")
				.Concat(t.gameObject.GetComponents<tk2dTextMesh>().Select(l => " \"" + l.text + "\""))
				.Concat(t.gameObject.GetComponents<UISprite>().Select(s => " [" + s.spriteName + "]")).FirstOrDefault();
			// Drops the "UI Root (2D)/Anchor/" prefix.
			Engine.Log(Path(t.gameObject).Substring(Path(anchor).Length + 1) + text);
		}
		Engine.Log("mode: " + tfMain.currentMode.GetType().Name + "  score: " + Mode.score);
		Engine.Log("playing: " + string.Join(", ", mainCamera.GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name)));
		Engine.Log("last one-shot: " + AudioSource.lastOneShot);
		Engine.Log("Chest: " + GamePrefs.GetInt("Chest"));
	}

	static IEnumerable<Transform> Under(Transform t)
	{
		// An inactive child is skipped along with everything under it.
		foreach (Transform child in t)
			if (child.gameObject.active)
			{
				yield return child;
				foreach (Transform d in Under(child)) yield return d;
			}
	}
}
