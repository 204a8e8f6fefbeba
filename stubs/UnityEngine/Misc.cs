// Stand-in for the Unity engine's static services: time, screen, device, input, logging and saved prefs (the Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // The host sets these each frame (see the shared contract).
    public static class Time
    {
        public static float deltaTime { get; set; } = 1f / 30f;     // scaled frame time
        public static float realDeltaTime { get; set; } = 1f / 30f; // stand-in only: unscaled frame time
        public static float time { get; set; }                       // scaled time since start
        public static float timeScale { get; set; } = 1f;            // the game sets it; 0 pauses
    }

    public static class Screen
    {
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 480;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum DeviceType
    {
        Handheld = 1,
    }

    public static class SystemInfo
    {
        // A phone game: the stand-in is always a handheld device.
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string deviceUniqueIdentifier { get; set; } = "stand-in-device";
    }

    public static class Application
    {
        public static bool runInBackground { get; set; }
        public static bool quitRequested; // read by the host
        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log(message == null ? "Null" : message.ToString());
        }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        Menu = 319,
    }

    // The host fills these in each frame.
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;
        public static bool[] mouseButtons = new bool[3];      // held this frame
        public static bool[] mouseButtonsDown = new bool[3];  // went down this frame
        public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(); // went down this frame

        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButton(int button) { return button >= 0 && button < mouseButtons.Length && mouseButtons[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < mouseButtonsDown.Length && mouseButtonsDown[button]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    // Returned by Resources.UnloadUnusedAssets; nothing reads it.
    public class AsyncOperation
    {
    }

    // Saved values. With a path they are kept in a file, one "marker key=value" line each
    // (marker i, f or s); the whole file is written whenever a value changes.
    public static class PlayerPrefs
    {
        public static string path; // null: memory only
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void Load(string filePath)
        {
            path = filePath;
            values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (line.Length < 2 || line[1] != ' ' || eq < 0) continue;
                string key = Unescape(line.Substring(2, eq - 2));
                string text = Unescape(line.Substring(eq + 1));
                switch (line[0])
                {
                    case 'i': values[key] = int.Parse(text, CultureInfo.InvariantCulture); break;
                    case 'f': values[key] = float.Parse(text, CultureInfo.InvariantCulture); break;
                    case 's': values[key] = text; break;
                }
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void SetInt(string key, int value) { values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { values[key] = value; Save(); }
        public static void SetString(string key, string value) { values[key] = value ?? ""; Save(); }

        public static void DeleteAll() { values.Clear(); Save(); }

        static void Save()
        {
            if (path == null) return;
            var sb = new StringBuilder();
            foreach (var kv in values)
            {
                char marker; string text;
                if (kv.Value is int) { marker = 'i'; text = ((int)kv.Value).ToString(CultureInfo.InvariantCulture); }
                else if (kv.Value is float) { marker = 'f'; text = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture); }
                else { marker = 's'; text = (string)kv.Value; }
                sb.Append(marker).Append(' ').Append(Escape(kv.Key)).Append('=').Append(Escape(text)).Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
        }

        // Keeps each entry on one line and keeps '=' out of keys and values.
        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e");
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 == s.Length) { sb.Append(c); continue; }
                char n = s[++i];
                sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n == 'e' ? '=' : n);
            }
            return sb.ToString();
        }
    }
}
