// Stand-in for the Unity 4 engine (UnityEngine.dll): the player loop and the engine's services.
// Engine is the stand-in's own door for the host (../../example): scenes, prefabs and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<Routine> routines = new List<Routine>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool loading;
		static int cloning;
		static string pendingLevel;
		/// <summary>The scene builders by name; LoadLevel of any other name changes nothing.</summary>
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string sceneName;
		public static bool quit;

		public class Invocation { public string method; public float at, repeat; }
		class Routine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public object wait; public float until; public bool done; }

		/// <summary>A new start of the program: time from 0 at the scale 1.</summary>
		public static void Reset()
		{
			Time.time = Time.deltaTime = 0;
			Time.timeScale = 1;
			quit = false;
		}

		/// <summary>Destroys the scene's objects and builds the named one; as Unity's scene load, Awake and
		/// OnEnable run once all of it stands.</summary>
		public static void LoadScene(string name)
		{
			foreach (var g in objects.ToArray()) if (g.transform.parent == null && g.activeInHierarchy) Deactivate(g);
			foreach (var g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
			objects = new List<GameObject>();
			routines = new List<Routine>();
			touching.Clear();
			sceneName = name;
			Console.WriteLine("Scene loaded: " + name);
			loading = true;
			try { scenes[name](); }
			finally { loading = false; }
			foreach (var g in objects.ToArray()) if (g.transform.parent == null && g.activeInHierarchy) Activate(g);
		}

		/// <summary>Makes a built object and its children a prefab: an asset out of the scene, which only
		/// Instantiate brings in.</summary>
		public static T Prefab<T>(T o) where T : Object
		{
			var g = o as GameObject ?? ((Component)(Object)o).gameObject;
			void Mark(GameObject x) { x.isPrefab = true; objects.Remove(x); foreach (Transform t in x.transform) Mark(t.gameObject); }
			Mark(g);
			return o;
		}

		public static void Frame(float dt)
		{
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			for (int pass = 0; pass < 10; pass++)
			{
				var fresh = Behaviours().Where(m => !m.started).ToList();
				if (fresh.Count == 0) break;
				foreach (var m in fresh) if (Ready(m) && !m.started) { m.started = true; Send(m, "Start"); }
			}
			// Physics moves once a frame by the scaled frame delta here, and no FixedUpdate is
			// ever sent, unlike Unity, which steps physics and sends FixedUpdate at fixedDeltaTime
			// intervals.
			StepPhysics();
			Each("Update");
			foreach (var r in routines.ToArray()) if (!r.done && Waited(r)) Step(r);
			routines.RemoveAll(r => r.done);
			foreach (var m in Behaviours(true))
				foreach (var i in m.invokes.ToArray())
					if (Time.time >= i.at && m.invokes.Contains(i))
					{
						if (i.repeat > 0) i.at += i.repeat; else m.invokes.Remove(i);
						Send(m, i.method);
					}
			foreach (var a in Active<Animation>()) if (a.enabled) a.Advance(Time.deltaTime);
			Each("LateUpdate");
			foreach (var cam in Active<Camera>().Where(c => c.enabled).ToList())
				foreach (var msg in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
					foreach (var m in cam.gameObject.components.OfType<MonoBehaviour>().ToList()) if (Ready(m)) Send(m, msg);
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				if (scenes.ContainsKey(level)) LoadScene(level);
				else Console.WriteLine("LoadLevel: there is no scene " + level);
			}
		}

		internal static void LoadLevel(string name) => pendingLevel = name;

		internal static void Quit()
		{
			Console.WriteLine("Application.Quit");
			foreach (var m in Behaviours()) Send(m, "OnApplicationQuit");
			quit = true;
		}

		static bool Ready(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;
		static void Each(string message) { foreach (var m in Behaviours().Where(m => m.started)) if (Ready(m)) Send(m, message); }
		static IEnumerable<MonoBehaviour> Behaviours(bool disabledToo = false) =>
			Active<MonoBehaviour>().Where(m => disabledToo || m.enabled).ToList();
		static IEnumerable<T> Active<T>() where T : Component =>
			objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());
		internal static IEnumerable<Collider> Colliders() => Active<Collider>().Where(c => c.enabled);
		internal static GameObject Find(Predicate<GameObject> p) => objects.Find(g => g.activeInHierarchy && p(g));
		internal static bool Live(GameObject g) => !g.isPrefab && !g.destroyed && !loading && cloning == 0;

		/// <summary>Every object of the scene, for the host's look-ups.</summary>
		public static IEnumerable<GameObject> Objects => objects.ToArray();

		internal static void Register(GameObject g)
		{
			if (!g.isPrefab) objects.Add(g);
		}

		internal static void Added(Component c)
		{
			if (Live(c.gameObject) && c.gameObject.activeInHierarchy) Awaken(c);
		}

		static void Awaken(Component c)
		{
			if (c is MonoBehaviour m)
			{
				if (!m.awoken) { m.awoken = true; Send(m, "Awake"); }
				if (m.enabled && m.gameObject.activeInHierarchy) Send(m, "OnEnable");
			}
			else if (!(c is Behaviour b) || b.enabled) c.Enabled();
		}

		static void Activate(GameObject g)
		{
			foreach (var c in g.components.ToArray()) if (g.activeInHierarchy) Awaken(c);
			foreach (Transform t in g.transform) if (t.gameObject.activeInHierarchy) Activate(t.gameObject);
		}

		static void Deactivate(GameObject g)
		{
			foreach (var m in g.components.OfType<MonoBehaviour>().ToArray())
			{
				if (m.enabled && m.awoken) Send(m, "OnDisable");
				routines.ForEach(r => r.done |= r.owner == m);
			}
			foreach (Transform t in g.transform) if (t.gameObject.activeSelf) Deactivate(t.gameObject);
		}

		internal static void SetActive(GameObject g, bool value)
		{
			if (g.active == value) return;
			bool was = g.activeInHierarchy;
			g.active = value;
			if (!Live(g)) return;
			bool now = g.activeInHierarchy;
			if (!was && now) Activate(g);
			else if (was && !now) Deactivate(g);
		}

		internal static void SendEnable(Behaviour b, bool on)
		{
			if (b is MonoBehaviour m) { if (m.awoken) Send(m, on ? "OnEnable" : "OnDisable"); }
			else if (on) b.Enabled();
		}

		static void Send(MonoBehaviour m, string name, params object[] args)
		{
			var key = (m.GetType(), name);
			if (!methods.TryGetValue(key, out var mi))
			{
				for (Type t = m.GetType(); mi == null && t != null; t = t.BaseType)
					mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= args.Length);
				methods[key] = mi;
			}
			if (mi == null) return;
			try { mi.Invoke(m, mi.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static void SendToObject(GameObject g, string name, object arg)
		{
			foreach (var m in g.components.OfType<MonoBehaviour>().ToArray())
				if (g.activeInHierarchy && !m.destroyed) Send(m, name, arg);
		}

		// ---- Instantiate: the tree is copied, serialized fields with it, references into the tree
		// pointing at the copies.
		internal static Object Clone(Object original, Tuple<Vector3, Quaternion> pose)
		{
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject root;
			cloning++;
			try
			{
				root = CopyTree(src, map);
				root.name = src.name + "(Clone)";
				foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
				root.transform.localPosition = pose?.Item1 ?? src.transform.position;
				root.transform.localRotation = pose?.Item2 ?? src.transform.rotation;
				root.transform.localScale = src.transform.lossyScale;
			}
			finally { cloning--; }
			if (Live(root) && root.activeInHierarchy) Activate(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, active = src.active };
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (var c in src.components.Skip(1))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = g;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform t in src.transform)
			{
				var child = CopyTree(t.gameObject, map);
				child.transform.parentT = g.transform;
				g.transform.children.Add(child.transform);
			}
			return g;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Engine).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized) continue;
					if (!engine && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serialized(f.FieldType))) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
			dst.Cloned();
		}

		static bool Serialized(Type t) =>
			t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsValueType && t.Namespace == "UnityEngine") || (t.IsArray && Serialized(t.GetElementType()));

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			return v;
		}

		// ---- Physics: gravity and velocities move bodies, a body that sinks from above into a static
		// collider, or overlaps it least along y with its centre above, rests on its top; overlapping
		// boxes where one has a rigidbody send trigger and collision messages.
		static void StepPhysics()
		{
			var cols = Colliders().ToList();
			var ground = cols.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
			foreach (var rb in Active<Rigidbody>().ToList())
			{
				if (rb.useGravity) rb.velocity += Vector3.up * (-9.81f * Time.deltaTime);
				var body = cols.Where(c => !c.isTrigger && c.attachedRigidbody == rb).Select(c => (c, c.bounds.min.y)).ToList();
				rb.transform.position += rb.velocity * Time.deltaTime;
				float lift = 0;
				foreach (var (c, bottom) in body)
					foreach (var g in ground)
					{
						Bounds bc = c.bounds, bg = g.bounds;
						if (Overlap(bc, bg) && (bottom >= bg.max.y - 0.01f || Contact(g, bc, bg).contacts[0].normal.y > 0)) lift = Math.Max(lift, bg.max.y - bc.min.y);
					}
				if (lift <= 0) continue;
				rb.transform.position += Vector3.up * lift;
				if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
			}
			var index = new Dictionary<Collider, int>();
			for (int i = 0; i < cols.Count; i++) index[cols[i]] = i;
			var now = new HashSet<(Collider, Collider)>();
			foreach (var a in cols.Where(c => c.attachedRigidbody != null).ToList())
				foreach (var b in cols)
				{
					Rigidbody ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
					if (a == b || ra == rbb || (rbb != null && index[b] < index[a])) continue;
					if (!a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
					Bounds ba = a.bounds, bb = b.bounds;
					if (!Overlap(ba, bb)) continue;
					bool enter = !touching.Contains((a, b));
					now.Add((a, b));
					if (a.isTrigger || b.isTrigger)
					{
						if (!enter) continue;
						SendToObject(a.gameObject, "OnTriggerEnter", b);
						SendToObject(b.gameObject, "OnTriggerEnter", a);
						continue;
					}
					foreach (var msg in enter ? new[] { "OnCollisionEnter", "OnCollisionStay" } : new[] { "OnCollisionStay" })
					{
						SendToObject(a.gameObject, msg, Contact(b, ba, bb));
						SendToObject(b.gameObject, msg, Contact(a, bb, ba));
					}
				}
			touching = now;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			for (int i = 0; i < 3; i++) if (!(a.min[i] < b.max[i] && b.min[i] < a.max[i])) return false;
			return true;
		}

		/// <summary>One contact at the middle of the overlap; its normal lies along the axis of least
		/// overlap and points from the other collider toward this one.</summary>
		static Collision Contact(Collider other, Bounds bm, Bounds bo)
		{
			float[] depth = new float[3];
			for (int i = 0; i < 3; i++) depth[i] = Math.Min(bm.max[i], bo.max[i]) - Math.Max(bm.min[i], bo.min[i]);
			int axis = Array.IndexOf(depth, depth.Min());
			float sign = bm.center[axis] >= bo.center[axis] ? 1 : -1;
			var n = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
			var lo = new Vector3(Math.Max(bm.min.x, bo.min.x), Math.Max(bm.min.y, bo.min.y), Math.Max(bm.min.z, bo.min.z));
			var hi = new Vector3(Math.Min(bm.max.x, bo.max.x), Math.Min(bm.max.y, bo.max.y), Math.Min(bm.max.z, bo.max.z));
			var cp = new ContactPoint { point = (lo + hi) * 0.5f, normal = n, otherCollider = other };
			return new Collision { collider = other, contacts = new[] { cp } };
		}

		// ---- Coroutines: the first step runs at once; then each waits for a frame, scaled seconds,
		// a finished WWW, or a nested routine.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
		{
			var r = new Routine { owner = owner };
			r.stack.Push(e);
			Step(r);
			if (!r.done) routines.Add(r);
			return new Coroutine { done = () => r.done };
		}

		static bool Waited(Routine r)
		{
			if (!r.owner.gameObject.activeInHierarchy || r.owner.destroyed) { r.done = true; return false; }
			switch (r.wait)
			{
				case WaitForSeconds _: return Time.time >= r.until;
				case WWW w: w.Wait(); return true;
				case Coroutine c: return c.done();
				default: return true;
			}
		}

		static void Step(Routine r)
		{
			while (true)
			{
				var top = r.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); r.done = true; return; }
				if (!moved)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { r.done = true; return; }
					continue;
				}
				if (top.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
				r.wait = top.Current;
				if (r.wait is WaitForSeconds s) r.until = Time.time + s.seconds;
				return;
			}
		}
	}

	public class YieldInstruction { }
	public class Coroutine : YieldInstruction { internal Func<bool> done; }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale = 1, fixedDeltaTime = 0.02f;
	}

	public enum KeyCode { None = 0, Space = 32, Escape = 27, RightArrow = 275, LeftArrow = 276 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public Vector2 position; public TouchPhase phase; }

	/// <summary>Fed by the host: what is held, and what went down in this frame.</summary>
	public static class Input
	{
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		public static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int i) => touches[i];
		public static bool GetKey(KeyCode k) => held.Contains(k);
		public static bool GetKeyDown(KeyCode k) => down.Contains(k);
		public static bool GetMouseButton(int b) => mouse[b];
		public static bool GetMouseButtonDown(int b) => mouseDown[b];
		public static bool GetMouseButtonUp(int b) => mouseUp[b];
	}

	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard current;
		public string text;
		public static bool visible => current != null;
		public static TouchScreenKeyboard Open(string text) => current = new TouchScreenKeyboard { text = text };
		/// <summary>The host types into the open keyboard and closes it.</summary>
		public static bool Type(string text)
		{
			if (current == null) return false;
			current.text = text;
			current = null;
			return true;
		}
	}

	/// <summary>
	/// These sizes stay fixed unless the host sets them, unlike Unity, where width and height
	/// report the real screen or window size in pixels.
	/// </summary>
	public static class Screen { public static int width = 800, height = 480; }

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static void LoadLevel(string name) => Engine.LoadLevel(name);
		public static void Quit() => Engine.Quit();
		/// <summary>
		/// Only prints the address, unlike Unity, which opens it in the system browser; tests read
		/// this printed line to see that a link was opened.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		/// <summary>
		/// Prints the type, the message and at most three stack lines, unlike Unity, which logs the
		/// whole stack trace.
		/// </summary>
		public static void LogException(Exception e) =>
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", (e.StackTrace ?? "").Split('\n').Take(3)));
		/// <summary>
		/// DrawLine and DrawRay draw nothing here, unlike Unity, which draws the line in the
		/// editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	/// <summary>Kept in a text file, one Key=Value a line; its path is the setting PLAYER_PREFS.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> data;
		static string loadedFrom;
		static string Path => Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "PlayerPrefs.txt";
		static Dictionary<string, string> Data
		{
			get
			{
				if (data != null && loadedFrom == Path) return data;
				loadedFrom = Path;
				data = new Dictionary<string, string>();
				if (File.Exists(Path))
					foreach (var line in File.ReadAllLines(Path))
						if (line.IndexOf('=') > 0) data[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
				return data;
			}
		}
		public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;
		/// <summary>
		/// Keys here are untyped text, so a number stored with SetString comes back from GetInt,
		/// unlike Unity, which keeps int and string prefs apart and gives the default for the wrong
		/// type.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
		public static void SetInt(string key, int value) => SetString(key, value.ToString());
		public static void SetString(string key, string value)
		{
			Data[key] = value;
			// Every set rewrites the whole file at once, unlike Unity, which holds changes in
			// memory until PlayerPrefs.Save or quit.
			File.WriteAllLines(Path, data.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Resources
	{
		public static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		public static Object Load(string path, Type type) =>
			registered.TryGetValue(path, out var o) && type.IsInstanceOfType(o) ? o : null;
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
	}

	/// <summary>Real HTTP through System.Net.Http; a form makes it a POST.</summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task task;
		public string text = "", error;
		public WWW(string url) { task = Fetch(() => client.GetAsync(url)); }
		public WWW(string url, WWWForm form) { task = Fetch(() => client.PostAsync(url, new FormUrlEncodedContent(form.fields))); }
		internal void Wait() { try { task.Wait(); } catch (AggregateException) { } }

		async Task Fetch(Func<Task<HttpResponseMessage>> send)
		{
			try
			{
				var response = await send().ConfigureAwait(false);
				text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; }
		}
	}
}
