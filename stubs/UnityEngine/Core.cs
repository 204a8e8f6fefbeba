// Stand-in for the Unity engine's object model and frame loop (Unity cannot be had here): objects, components,
// the hierarchy, messages sent by name, prefabs loaded from Resources and the per-frame calls that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }
		internal bool destroyed;

		/// <summary>
		/// Unlike Unity, which clones any Object with all its components, this accepts only a
		/// GameObject and copies only its hierarchy and transforms; components come solely from the
		/// prefab's listed lines.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = (GameObject)original;
			GameObject copy = source.Copy(null);
			copy.name = source.name + "(Clone)";
			// A placeholder prefab's lines "path: Type Type" name the components its parts hold; all are made, then woken.
			List<Component> made = new List<Component>();
			foreach (string line in source.contents)
			{
				string[] parts = line.Split(':');
				Transform part = parts[0].Trim().Length == 0 ? copy.transform : copy.transform.Find(parts[0].Trim());
				foreach (string type in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
					made.Add(part.gameObject.AddComponent(Engine.Type(type), false));
			}
			foreach (Component c in made) if (c.owner.active) Engine.Wake(c);
			return copy;
		}

		public static void Destroy(Object obj)
		{
			if (obj == null) return;
			// Destruction is immediate here, while Unity defers it to the end of the frame.
			if (obj is GameObject go) go.DestroyAll();
			else if (obj is Component c) c.gameObject.RemoveComponent(c);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
			return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken, started;

		public GameObject gameObject { get { return owner; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public Transform transform { get { return owner.transform; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public void SendMessage(string methodName, object value = null) { owner.SendMessage(methodName, value); }
		internal virtual bool Runs { get { return false; } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (owner != null && owner.active && awoken) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}

		internal override bool Runs { get { return isEnabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		// The game starts no coroutine; it only stops one by name, which then has nothing to stop.
		public void StopCoroutine(string methodName) { }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		public WaitForSeconds(float seconds) { }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isActive = true;
		// Made from a placeholder prefab: the children and components its callers ask for are made on demand.
		internal bool blank;
		internal string[] contents = new string[0];
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = new Transform();
			transform.owner = this;
			if (inScene) Engine.objects.Add(this);
		}

		internal GameObject Copy(Transform parent)
		{
			GameObject copy = new GameObject(name) { blank = blank, isActive = parent == null || parent.gameObject.isActive };
			copy.transform.CopyFrom(transform, parent);
			foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform);
			return copy;
		}

		public bool active { get { return isActive && !destroyed; } }

		public static GameObject Find(string name)
		{
			// Only a whole-name match on an active object counts; Unity also reads a name
			// containing '/' as a path.
			return Engine.objects.FirstOrDefault(o => o.active && o.name == name);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) { return AddComponent(type, true); }

		internal Component AddComponent(Type type, bool wake)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			if (wake && active) Engine.Wake(c);
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			if (active && c.Runs && c.awoken) Engine.Call(c, "OnDisable");
			c.destroyed = true;
			components.Remove(c);
		}

		public T GetComponent<T>() where T : Component
		{
			if (typeof(T) == typeof(Transform)) return transform as T;
			T found = components.OfType<T>().FirstOrDefault();
			// A blank object makes a missing non-abstract component on request, where Unity
			// returns null.
			if (found == null && blank && !typeof(T).IsAbstract) found = (T)AddComponent(typeof(T));
			return found;
		}

		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() where T : Component
		{
			T found = GetComponentsInChildren<T>().FirstOrDefault();
			return found ?? GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			// Inactive descendants are included, unlike Unity's default, which skips them.
			return transform.Descendants().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
		}

		public void SetActiveRecursively(bool state)
		{
			List<GameObject> changed = transform.Descendants().Select(t => t.gameObject).Where(o => o.isActive != state && !o.destroyed).ToList();
			foreach (GameObject o in changed) o.isActive = state;
			foreach (GameObject o in changed)
				foreach (Component c in o.components.ToList())
					if (state) Engine.Wake(c);
					else if (c.Runs && c.awoken) Engine.Call(c, "OnDisable");
		}

		public void SendMessage(string methodName, object value = null)
		{
			// A message that no component answers is ignored silently; Unity's default logs an
			// error for a missing receiver.
			if (!active) return;
			foreach (Component c in components.ToList()) Engine.Call(c, methodName, value);
		}

		internal void DestroyAll()
		{
			if (destroyed) return;
			foreach (Transform t in transform.Descendants().Reverse())
			{
				foreach (Component c in t.gameObject.components.ToList()) t.gameObject.RemoveComponent(c);
				t.gameObject.destroyed = true;
				t.destroyed = true;
				Engine.objects.Remove(t.gameObject);
			}
			transform.parent = null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 local;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return local; } set { local = value; } }
		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
		public Vector3 eulerAngles { get; set; }
		public int childCount { get { return children.Count; } }

		public Vector3 position
		{
			// Parent scale and rotation are ignored, unlike in Unity: the world position is just
			// the sum of the local positions.
			get { return parentTransform == null ? local : parentTransform.position + local; }
			set { local = parentTransform == null ? value : value + -parentTransform.position; }
		}

		// Like Unity, a new parent keeps the object where it is in the world.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		internal void CopyFrom(Transform source, Transform parent)
		{
			parentTransform = parent;
			if (parent != null) parent.children.Add(this);
			local = source.local;
			localScale = source.localScale;
			eulerAngles = source.eulerAngles;
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = t.children.FirstOrDefault(c => c.gameObject.name == part);
				// On a blank object a missing child is made, where Unity returns null.
				if (next == null && t.gameObject.blank)
				{
					GameObject made = new GameObject(part) { blank = true, isActive = t.gameObject.isActive };
					made.transform.parent = t;
					made.transform.localPosition = new Vector3();
					next = made.transform;
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }
		public Transform GetChild(int index) { return children[index]; }
		public Vector3 InverseTransformPoint(Vector3 point) { return point + -position; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal IEnumerable<Transform> Descendants()
		{
			yield return this;
			foreach (Transform child in children.ToList())
				foreach (Transform t in child.Descendants()) yield return t;
		}
	}

	public static class Resources
	{
		// The art is missing: each name the game loads is a blank placeholder file whose ending gives its type.
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!loaded.TryGetValue(path, out Object asset))
			{
				string file = Path.Combine(root, path), name = Path.GetFileName(path);
				if (File.Exists(file + ".prefab"))
					asset = new GameObject(name, false) { blank = true, contents = File.ReadAllLines(file + ".prefab").Where(l => l.Contains(':')).ToArray() };
				else if (File.Exists(file + ".mat")) asset = new Material { name = name };
				else if (File.Exists(file + ".wav")) asset = new AudioClip { name = name };
				loaded[path] = asset;
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		/// <summary>
		/// Nothing is unloaded here; the operation returned does no work.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	// Stand-in only: the engine's side of the frame, driven by the host.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static List<Action> queue = new List<Action>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		public static Action<string> output = Console.WriteLine;

		public static void Log(string line) { output(line); }

		// Work that a plug-in answers later: it runs at the start of the next frame.
		public static void NextFrame(Action action) { queue.Add(action); }

		public static void Frame()
		{
			List<Action> due = queue;
			queue = new List<Action>();
			foreach (Action action in due) Run(action);
			List<Component> running = Running();
			foreach (Component c in running.Where(c => !c.started))
			{
				c.started = true;
				Call(c, "Start");
			}
			foreach (Component c in running) if (c.Runs && c.owner.active && !c.destroyed) Call(c, "Update");
		}

		public static T[] AllActive<T>() where T : Component { return Running().OfType<T>().ToArray(); }

		internal static Type Type(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
		}

		public static List<GameObject> AllObjects() { return objects.ToList(); }

		// A scene object standing for a missing prefab's part: what its callers ask of it is made on demand.
		public static GameObject Placeholder(string name) { return new GameObject(name) { blank = true }; }

		public static IEnumerable<GameObject> Roots() { return objects.Where(o => o.transform.parent == null).ToList(); }

		// Empties the scene, for a new start in the same process.
		public static void Clear()
		{
			foreach (GameObject o in Roots()) o.DestroyAll();
			queue.Clear();
		}

		static List<Component> Running()
		{
			return objects.Where(o => o.active).SelectMany(o => o.components).Where(c => c.Runs).ToList();
		}

		internal static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			if (c.Runs && c.owner.active && !c.destroyed) Call(c, "OnEnable");
		}

		// Like Unity, a message reaches the most-derived method of that name, of any visibility, and an
		// exception thrown in it is printed while the frame goes on.
		internal static void Call(Component c, string name, object value = null)
		{
			MethodInfo[] found = Lookup(c.GetType(), name);
			if (found.Length == 0) return;
			MethodInfo m = found.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? found[0];
			int count = m.GetParameters().Length;
			if (count > 1) return;
			Run(() => m.Invoke(c, count == 0 ? null : new[] { value }));
		}

		static MethodInfo[] Lookup(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo[] found))
			{
				found = new MethodInfo[0];
				for (Type t = type; t != null && found.Length == 0; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name).ToArray();
				methods[(type, name)] = found;
			}
			return found;
		}

		static void Run(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				string trace = string.Join("\n", (inner.StackTrace ?? "").Split('\n').TakeWhile(l => !l.Contains(" System.")));
				Log(inner.GetType().Name + ": " + inner.Message + "\n" + trace.TrimEnd());
			}
		}
	}
}
