// Stands in for the Unity engine core (objects, components, transforms, coroutines, time, application,
// player prefs, log): a plain stand-in, no renderer, no audio output. The host drives it (see Time.Step,
// MonoBehaviour.Broadcast and StepCoroutines, Input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;
		public virtual string name { get { return _name; } set { _name = value; } }

		/// <summary>
		/// Marks the object destroyed at once, where Unity delays destruction until after the
		/// current Update loop, so code later in the same frame still sees the object alive in
		/// Unity but null here.
		/// </summary>
		public static void Destroy(Object o) { if ((object)o != null) o.OnDestroyed(); }
		internal virtual void OnDestroyed() { destroyed = true; }

		public static T Instantiate<T>(T o) where T : Object { return (T)o.Clone(); }
		internal virtual Object Clone() { Object c = (Object)MemberwiseClone(); c.name = name + "(Clone)"; return c; }

		// a destroyed object compares equal to null, as in the engine
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }
	}

	public class GameObject : Object
	{
		// every live GameObject (prefabs loaded by Resources are not live until instantiated)
		public static readonly List<GameObject> live = new List<GameObject>();

		internal readonly List<Component> comps = new List<Component>();
		public Transform transform { get; private set; }
		public int layer;
		public bool activeSelf { get; private set; }

		public GameObject() : this("New Game Object", true) { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool isLive)
		{
			this.name = name;
			activeSelf = true;
			transform = new Transform();
			transform.go = this;
			comps.Add(transform);
			if (isLive) live.Add(this);
		}

		internal bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		/// <summary>
		/// Only sets the flag, so no OnEnable or OnDisable runs, which Unity would call.
		/// </summary>
		public void SetActive(bool v) { activeSelf = v; }
		public void SetActiveRecursively(bool v)
		{
			activeSelf = v;
			foreach (Transform c in transform.children) c.gameObject.SetActiveRecursively(v);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			// Unlike Unity, no Awake or OnEnable runs on the new component; it waits for the
			// host's Broadcast.
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t)
		{
			foreach (Component c in comps) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in comps) if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		// components of this object and its children that are active
		public T[] GetComponentsInChildren<T>()
		{
			List<T> l = new List<T>();
			Collect(l);
			return l.ToArray();
		}
		void Collect<T>(List<T> l)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in comps) if (!c.destroyed && c is T) l.Add((T)(object)c);
			foreach (Transform t in transform.children) t.gameObject.Collect(l);
		}

		// finds an active live object by name, or by path "a/b/c"
		public static GameObject Find(string name)
		{
			string[] p = name.Trim('/').Split('/');
			foreach (GameObject g in live) {
				if (g.name != p[p.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.transform;
				int i = p.Length - 1;
				while (i > 0 && t.parent != null && t.parent.name == p[i - 1]) { t = t.parent; i--; }
				if (i == 0 && (!name.StartsWith("/") || t.parent == null)) return g;
			}
			return null;
		}

		internal override void OnDestroyed()
		{
			if (destroyed) return;
			base.OnDestroyed();
			live.Remove(this);
			foreach (Transform t in transform.children.ToArray()) t.gameObject.OnDestroyed();
			foreach (Component c in comps) c.destroyed = true;
			transform.SetParent(null);
		}

		internal override Object Clone()
		{
			GameObject g = CloneTree(null);
			g.name = name + "(Clone)";
			return g;
		}
		GameObject CloneTree(Transform parent)
		{
			GameObject g = new GameObject(name, true);
			g.layer = layer; g.activeSelf = activeSelf;
			Transform t = g.transform;
			t.localPosition = transform.localPosition; t.localRotation = transform.localRotation; t.localScale = transform.localScale;
			if (parent != null) t.SetParent(parent, false);
			foreach (Component c in comps) {
				if (c is Transform) continue;
				// A shallow copy, so fields that point at objects in the original tree still point
				// there in the clone, where Unity remaps such references onto the copied objects.
				Component n = (Component)c.MemberwiseCopy();
				n.go = g;
				g.comps.Add(n);
			}
			foreach (Transform ch in transform.children) ch.gameObject.CloneTree(t);
			return g;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		internal object MemberwiseCopy() { return MemberwiseClone(); }
		internal override Object Clone() { return go.Clone(); }
		internal override void OnDestroyed()
		{
			if (this is Transform) { go.OnDestroyed(); return; }
			base.OnDestroyed();
			go.comps.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 wp = position; Quaternion wr = rotation;
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) { position = wp; rotation = wr; }
		}

		internal Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set {
				// the shortest turn taking the up axis onto value
				Vector3 v = value.normalized, a = Vector3.Cross(Vector3.up, v);
				float d = Vector3.Dot(Vector3.up, v);
				rotation = a.magnitude < 1e-6f ? (d > 0 ? Quaternion.identity : new Quaternion(1, 0, 0, 0))
					: Quaternion.AngleAxis((float)Math.Atan2(a.magnitude, d) * Mathf.Rad2Deg, a);
			}
		}

		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
		public void Rotate(Vector3 e) { localRotation = localRotation * Quaternion.Euler(e.x, e.y, e.z); }
		public void LookAt(Vector3 target)
		{
			Vector3 d = target - position;
			if (d.magnitude > 1e-5f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone = true;
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		// The coroutine runs to its first yield at once, as in the engine; StepCoroutines moves it on.
		public Coroutine StartCoroutine(IEnumerator e)
		{
			Coroutine c = new Coroutine();
			c.owner = this;
			c.stack.Push(e);
			running.Add(c);
			Advance(c);
			return c;
		}

		// Host: calls the named Unity message (Awake, Start, Update, LateUpdate: a method with no
		// arguments, public or not) on every enabled MonoBehaviour of every active live GameObject;
		// a message that returns IEnumerator is started as a coroutine.
		public static void Broadcast(string method)
		{
			foreach (GameObject g in GameObject.live.ToArray()) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.comps.ToArray()) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || b.destroyed || !b.enabled) continue;
					MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					if (m == null) continue;
					object r;
					try { r = m.Invoke(b, null); }
					catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
					if (r is IEnumerator) b.StartCoroutine((IEnumerator)r);
				}
			}
		}

		// Host: call once a frame, after Update (and after Time.Step), to move every waiting coroutine on.
		public static void StepCoroutines()
		{
			foreach (Coroutine c in running.ToArray()) {
				if (c.done) continue;
				// Only a destroyed owner ends a coroutine here, while Unity also stops coroutines
				// when the owner's GameObject is made inactive.
				if (c.owner.destroyed) { c.done = true; running.Remove(c); continue; }
				if (!Ready(c)) continue;
				Advance(c);
			}
		}

		// WWW and web requests finish at once here, so only timed waits and other coroutines hold
		static bool Ready(Coroutine c)
		{
			object w = c.wait;
			if (w is WaitForSeconds) return Time.time >= c.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		static void Advance(Coroutine c)
		{
			while (c.stack.Count > 0) {
				IEnumerator e = c.stack.Peek();
				if (!e.MoveNext()) { c.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.wait = y;
				if (y is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			c.done = true;
			running.Remove(c);
		}
	}

	public static class Debug
	{
		public static void Log(object m) { Console.WriteLine(m); }
		public static void LogWarning(object m) { Console.WriteLine("Warning: " + m); }
		public static void LogError(object m) { Console.Error.WriteLine("Error: " + m); }
	}

	public static class Time
	{
		public static float time, deltaTime, realtimeSinceStartup;
		public static float timeScale = 1;
		public static int frameCount;

		// Host: call once a frame before the game's Update with the frame's length in seconds.
		// realtimeSinceStartup also follows these steps, so runs are repeatable.
		public static void Step(float dt)
		{
			frameCount++;
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			Animation.StepAll(deltaTime);
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsWebPlayer = 5, WindowsEditor = 7, Android = 11 }

	public static class Application
	{
		// the keyboard path of the game (prefix null); the host may set another platform
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static readonly List<string> openedURLs = new List<string>();
		public static bool quitRequested;

		// GAME_DATA_PATH if set, else <temp>/game-data
		public static string persistentDataPath
		{
			get {
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Only records the URL, while Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { openedURLs.Add(url); }
		/// <summary>
		/// Only sets quitRequested, while Unity closes the player.
		/// </summary>
		public static void Quit() { quitRequested = true; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		/// <summary>
		/// A fixed value here, not the name of a real graphics device.
		/// </summary>
		public static string graphicsDeviceName { get { return "none"; } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> d;
		static string dPath;	// the file d was read from: a new data folder reads its own
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, string> D
		{
			get {
				if (d == null || dPath != FilePath) {
					d = new Dictionary<string, string>();
					dPath = FilePath;
					if (File.Exists(FilePath))
						foreach (string l in File.ReadAllLines(FilePath)) {
							int i = l.IndexOf('\t');
							if (i > 0) d[l.Substring(0, i)] = l.Substring(i + 1).Replace("\\n", "\n");
						}
				}
				return d;
			}
		}
		public static string GetString(string k, string def) { string v; return D.TryGetValue(k, out v) ? v : def; }
		/// <summary>
		/// Held in memory until Save is called, while Unity also writes the preferences out on
		/// quit, which this stub never does.
		/// </summary>
		public static void SetString(string k, string v) { D[k] = v; }
		public static void Save()
		{
			List<string> l = new List<string>();
			foreach (KeyValuePair<string, string> e in D) l.Add(e.Key + "\t" + e.Value.Replace("\n", "\\n"));
			File.WriteAllLines(FilePath, l);
		}
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		/// <summary>
		/// Both methods do nothing here, while Unity plays the movie and vibrates the device.
		/// </summary>
		public static void PlayFullScreenMovie(string path, Color bg, FullScreenMovieControlMode c, FullScreenMovieScalingMode s) { }
		public static void Vibrate() { }
	}
}
