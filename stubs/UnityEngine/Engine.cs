// Stand-in for the engine: the player's frame loop, levels, life cycle, messages, invokes and
// coroutines, plus Application, Time, Screen, Debug and WWW. Levels are built by code that the
// start registers, not loaded from scene files; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Host")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
	/// <summary>The engine player: what the start drives.</summary>
	internal static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<GameObject> assets = new List<GameObject>();
		internal static readonly List<string> levelNames = new List<string>();
		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static readonly List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<(MonoBehaviour script, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object target, float due)> doomed = new List<(Object, float)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool assetMode, loading;
		static string levelToLoad;
		internal static int levelIndex, sceneViews, frames;
		internal static bool quitRequested, quit;

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public object wait;
			public int frame;
		}

		internal static void AddLevel(string name, Action build)
		{
			levels[name] = build;
			levelNames.Add(name);
		}

		/// <summary>Game objects made inside build are prefabs: outside the scene, with no life cycle.</summary>
		internal static void Assets(Action build)
		{
			assetMode = true;
			try { build(); }
			finally { assetMode = false; }
		}

		internal static void Track(GameObject go)
		{
			go.asset = assetMode;
			(assetMode ? assets : scene).Add(go);
		}

		internal static void Added(Component c)
		{
			if (c is NetworkView view && !c.gameObject.asset)
				view.SceneView(loading ? (levelIndex + 1) * 1000 + ++sceneViews : 0);
			if (c is MonoBehaviour script && !c.gameObject.asset)
			{
				if (loading)
					toAwake.Add(script);
				else
					Awake(new[] { script });
			}
		}

		static void Awake(IEnumerable<MonoBehaviour> scripts)
		{
			List<MonoBehaviour> list = scripts.ToList();
			foreach (MonoBehaviour s in list)
				if (!s.awoken && Object.Alive(s))
				{
					s.awoken = true;
					Call(s, "Awake");
				}
		}

		internal static Type TypeByName(string name) => AppDomain.CurrentDomain.GetAssemblies()
			.Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).First(t => t != null);

		// ---- levels and frames

		internal static void LoadLevel(string name) => levelToLoad = name;

		static void Load(string name)
		{
			foreach (GameObject go in scene.Where(g => g.transform.parent == null && !g.keep).ToList())
				DestroyNow(go);
			levelIndex = levelNames.IndexOf(name);
			sceneViews = 0;
			loading = true;
			try { levels[name](); }
			finally { loading = false; }
			Application.loadedLevelName = name;
			List<MonoBehaviour> fresh = toAwake.ToList();
			toAwake.Clear();
			Awake(fresh);
		}

		/// <summary>The first level, built at once.</summary>
		internal static void Start(string level) => Load(level);

		/// <summary>One frame of the player, in the engine's order.</summary>
		internal static void Step(float deltaTime)
		{
			frames++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Debug.lines.Clear();
			Network.Poll();
			foreach (MonoBehaviour s in Scripts(false).Where(s => !s.started))
			{
				s.started = true;
				Call(s, "Start");
			}
			// FixedUpdate runs once per frame with that frame's deltaTime, whereas Unity runs it
			// on its fixed timestep, zero or more times per frame.
			Each("FixedUpdate");
			Physics.Step(deltaTime);
			Each("Update");
			foreach (var inv in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
			{
				invokes.Remove(inv);
				if (Object.Alive(inv.script))
					Call(inv.script, inv.method);
			}
			// A coroutine started in this frame goes on in the next one.
			foreach (Routine r in routines.Where(r => r.frame < frames).ToList())
				Resume(r);
			Each("LateUpdate");
			Network.Tick();
			GUI.Begin();
			Each("OnGUI");
			GUI.End();
			foreach (var d in doomed.Where(d => d.due <= Time.time).ToList())
			{
				doomed.Remove(d);
				DestroyNow(d.target);
			}
			if (levelToLoad != null)
			{
				string name = levelToLoad;
				levelToLoad = null;
				Load(name);
			}
			if (quitRequested && !quit)
			{
				Broadcast("OnApplicationQuit");
				quit = true;
			}
			Input.EndFrame();
		}

		/// <summary>Runs frames at real-time pace until Application.Quit, calling beforeFrame first in each.</summary>
		internal static void Run(Action beforeFrame)
		{
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			while (!quit)
			{
				double now = clock.Elapsed.TotalSeconds;
				beforeFrame();
				Step((float)Math.Min(now - last, 0.1));
				last = now;
				double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
				double rest = frame - (clock.Elapsed.TotalSeconds - now);
				if (rest > 0)
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(rest));
			}
		}

		/// <summary>Live, enabled scripts of active objects, in creation order.</summary>
		static IEnumerable<MonoBehaviour> Scripts(bool startedOnly) => scene.Where(g => g.activeInHierarchy).ToList()
			.SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
			.Where(s => s.enabled && s.awoken && (s.started || !startedOnly)).ToList();

		static void Each(string method)
		{
			foreach (MonoBehaviour s in Scripts(true))
				if (Object.Alive(s) && s.enabled)
					Call(s, method);
		}

		/// <summary>Sends an engine callback to every script of every active object.</summary>
		internal static void Broadcast(string method, params object[] args)
		{
			foreach (GameObject go in scene.Where(g => g.activeInHierarchy).ToList())
				Send(go, method, args, false);
		}

		// ---- messages

		static MethodInfo Method(Type type, string name, int argc)
		{
			if (!methods.TryGetValue((type, name, argc), out MethodInfo m))
			{
				MethodInfo[] all = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.Name == name).ToArray();
				m = all.FirstOrDefault(x => x.GetParameters().Length == argc)
					?? all.FirstOrDefault(x => x.GetParameters().Length == argc + 1 && x.GetParameters().Last().ParameterType == typeof(NetworkMessageInfo))
					?? all.FirstOrDefault(x => x.GetParameters().Length == 0);
				methods[(type, name, argc)] = m;
			}
			return m;
		}

		/// <summary>Calls the method if the script has it, with or without the arguments; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour script, string name, object[] args = null, NetworkMessageInfo info = default)
		{
			args = args ?? new object[0];
			MethodInfo m = Method(script.GetType(), name, args.Length);
			if (m == null)
				return false;
			int count = m.GetParameters().Length;
			object[] actual = count == 0 ? new object[0] : count == args.Length ? args : args.Concat(new object[] { info }).ToArray();
			try
			{
				if (m.Invoke(script, actual) is IEnumerator routine)
					StartCoroutine(script, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + script.GetType().Name + "." + name + "\n" + e.InnerException.StackTrace);
			}
			return true;
		}

		internal static bool Send(GameObject go, string method, object[] args, bool require)
		{
			bool found = false;
			foreach (MonoBehaviour s in go.components.OfType<MonoBehaviour>().ToList())
				if (Object.Alive(s))
					found |= Call(s, method, args);
			if (!found && require)
				Debug.Log("SendMessage " + method + " has no receiver!");
			return found;
		}

		internal static void Invoke(MonoBehaviour script, string method, float time) => invokes.Add((script, method, Time.time + time));

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body, frame = frames };
			routines.Add(r);
			Resume(r);
		}

		static void Resume(Routine r)
		{
			if (!Object.Alive(r.owner) || !r.owner.gameObject.activeInHierarchy)
			{
				routines.Remove(r);
				return;
			}
			// Only a pending WWW holds a coroutine back; any other yielded value, a timed wait
			// included, resumes it on the next frame, whereas Unity waits out a WaitForSeconds
			// before resuming.
			if (r.wait is WWW www && !www.isDone)
				return;
			try
			{
				if (r.body.MoveNext())
				{
					r.wait = r.body.Current;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.Log(e.GetType().Name + ": " + e.Message + " in coroutine of " + r.owner.GetType().Name + "\n" + e.StackTrace);
			}
			routines.Remove(r);
		}

		// ---- cloning and destroying

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasAssetMode = assetMode;
			assetMode = false;
			GameObject copy = CloneTree(source, map);
			assetMode = wasAssetMode;
			copy.name = source.name + "(Clone)";
			copy.transform.position = position ?? source.transform.position;
			copy.transform.rotation = rotation ?? source.transform.rotation;
			object Remap(object v) => v is Object o && map.TryGetValue(o, out Object m) ? m : v;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c)
					((Component)pair.Value).CopyFrom(c, Remap);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is MonoBehaviour c)
					CopyScript(c, (MonoBehaviour)pair.Value, Remap);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is NetworkView view)
					view.SceneView(0);
			Awake(map.Values.OfType<MonoBehaviour>());
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Where(c => !(c is Transform) && Object.Alive(c)))
			{
				Component made = (Component)Activator.CreateInstance(c.GetType());
				made.holder = copy;
				copy.components.Add(made);
				map[c] = made;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.parent = copy.transform;
				childCopy.transform.localPosition = child.localPosition;
				childCopy.transform.localRotation = child.localRotation;
			}
			return copy;
		}

		/// <summary>A script's public fields are copied, as the engine serializes them; private ones keep their initial values.</summary>
		static void CopyScript(MonoBehaviour source, MonoBehaviour copy, Func<object, object> remap)
		{
			copy.enabled = source.enabled;
			foreach (FieldInfo f in source.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.DeclaringType.Assembly == typeof(Engine).Assembly)
					continue;
				// Values that are not engine objects, such as plain class instances, end up shared
				// between the source and the clone, and arrays get a shallow copy with remapped
				// elements; Unity instead gives the clone its own copies of serializable fields.
				object v = f.GetValue(source);
				if (v is Array a)
				{
					Array b = (Array)a.Clone();
					for (int i = 0; i < b.Length; i++)
						b.SetValue(remap(b.GetValue(i)), i);
					v = b;
				}
				f.SetValue(copy, remap(v));
			}
		}

		internal static void Destroy(Object target, float t)
		{
			if (Object.Alive(target))
				doomed.Add((target, Time.time + t));
		}

		internal static void DestroyNow(Object target)
		{
			if (!Object.Alive(target))
				return;
			if (target is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList())
					DestroyNow(child.gameObject);
				// Components are only marked destroyed and receive no OnDisable or OnDestroy,
				// unlike Unity, which sends both to a destroyed script.
				foreach (Component c in go.components)
					c.destroyed = true;
				go.transform.parent?.children.Remove(go.transform);
				scene.Remove(go);
				assets.Remove(go);
			}
			else if (target is Component c && !(c is Transform))
				c.gameObject.components.Remove(c);
			target.destroyed = true;
		}

		/// <summary>Clears every object, level and queue, for a fresh start in the same process.</summary>
		internal static void Reset()
		{
			foreach (GameObject go in scene.Concat(assets).ToList())
				DestroyNow(go);
			levels.Clear();
			levelNames.Clear();
			toAwake.Clear();
			routines.Clear();
			invokes.Clear();
			doomed.Clear();
			levelToLoad = null;
			quitRequested = quit = false;
			Time.time = 0;
			Input.Clear();
			Physics.Reset();
			Network.Reset();
		}
	}

	public static class Application
	{
		public static string dataPath { get; internal set; } = ".";
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static bool runInBackground;
		public static int targetFrameRate = -1;

		/// <summary>At the end of the frame, all but the kept objects go and the level is built.</summary>
		public static void LoadLevel(string name) => Engine.LoadLevel(name);

		/// <summary>OnApplicationQuit runs at the end of the frame, then the player stops.</summary>
		public static void Quit() => Engine.quitRequested = true;

		/// <summary>Nothing is rendered, so the file holds a blank image.</summary>
		public static void CaptureScreenshot(string filename) => File.WriteAllBytes(Path.Combine(dataPath, filename),
			Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="));
	}

	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
	}

	public static class Screen
	{
		public static bool showCursor = true;
		/// <summary>
		/// A fixed height here, with no width, whereas Unity reports the real window's pixel size.
		/// </summary>
		public static int height = 600;
	}

	public static class Debug
	{
		internal static readonly List<(Vector3 from, Vector3 to)> lines = new List<(Vector3, Vector3)>();

		public static void Log(object message) => Console.WriteLine(message);

		/// <summary>Nothing is drawn; the lines of the current frame are kept.</summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) => lines.Add((start, end));
	}

	public static class Gizmos
	{
		internal static readonly List<string> drawn = new List<string>();
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to) => drawn.Add("line " + from + " " + to);

		public static void DrawWireSphere(Vector3 center, float radius) => drawn.Add("sphere " + center + " " + radius);
	}

	/// <summary>Fetches only from this machine; any other address ends at once with error set.</summary>
	public sealed class WWW
	{
		public string data;
		public string error;
		volatile bool done;

		public WWW(string url)
		{
			Uri uri = new Uri(url);
			if (!uri.IsLoopback)
			{
				error = "Could not resolve host: " + uri.Host;
				done = true;
				return;
			}
			new HttpClient().GetStringAsync(uri).ContinueWith(t =>
			{
				if (t.IsCompletedSuccessfully)
					data = t.Result;
				else
					error = t.Exception.InnerException.Message;
				done = true;
			});
		}

		public bool isDone => done;
	}
}
