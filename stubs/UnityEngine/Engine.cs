// Stand-in for the Unity engine (UnityEngine): objects, components, messages by name, the frame loop,
// simulated time, Invoke and coroutines. Plain: nothing is drawn. Engine is the host's entry, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string ownName;
		internal bool destroyed;
		public virtual string name { get => ownName; set => ownName = value; }
		/// <summary>
		/// Only a prefab registered through Engine.Prefab can be copied here; any other object
		/// fails the cast. Unity clones any object, scene objects included.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject go = ((Prefab)original).build();
			go.transform.position = position;
			go.transform.rotation = rotation;
			return go;
		}
		public static void Destroy(Object obj) {
			if (obj != null) Engine.doomed.Add(obj);
		}
	}

	class Prefab : Object { internal Func<GameObject> build; }

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> parts = new List<Component>();
		internal bool activeSelf = true, keep;
		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			parts.Add(transform);
			Engine.objects.Add(this);
		}
		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Switching off sends no OnDisable here; Unity calls OnDisable on each enabled script that
		/// leaves the active hierarchy.
		/// </summary>
		public void SetActive(bool on) {
			if (destroyed) throw new Exception("MissingReferenceException: the GameObject '" + name + "' has been destroyed");
			bool was = activeInHierarchy;
			activeSelf = on;
			if (!was && activeInHierarchy) Engine.Wake(transform);
		}
		public T GetComponent<T>() where T : Component => parts.OfType<T>().FirstOrDefault();
		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			parts.Add(c);
			if (activeInHierarchy && c is MonoBehaviour m) Engine.Wake(m);
			return c;
		}
		/// <summary>
		/// A method no script defines is skipped silently; Unity's default SendMessage logs an
		/// error when there is no receiver.
		/// </summary>
		public void SendMessage(string method, object arg = null) {
			foreach (var m in parts.OfType<MonoBehaviour>().ToList()) Engine.Send(m, method, arg);
		}
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object {
		public GameObject gameObject;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	/// <summary>
	/// enabled is a plain field, so changing it calls neither OnEnable nor OnDisable, unlike Unity.
	/// </summary>
	public class Behaviour : Component { public bool enabled = true; }

	public class Coroutine {
		internal MonoBehaviour owner;
		internal string method;
		internal IEnumerator body;
		internal int frame;
		internal bool done;
	}

	public class WaitForSeconds {
		internal float until;
		public WaitForSeconds(float seconds) { until = Time.time + seconds; }
	}

	public class WaitUntil {
		internal Func<bool> ready;
		public WaitUntil(Func<bool> predicate) { ready = predicate; }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);
		public void InvokeRepeating(string method, float time, float repeatRate) =>
			Engine.invokes.Add(new Engine.Timer { owner = this, method = method, due = Time.time + time, rate = repeatRate });
		public void CancelInvoke(string method) => Engine.invokes.RemoveAll(c => c.owner == this && c.method == method);
		public bool IsInvoking(string method) => Engine.invokes.Any(c => c.owner == this && c.method == method);
		public Coroutine StartCoroutine(string methodName, object value = null) {
			var routine = (IEnumerator)Engine.Call(this, Engine.Method(GetType(), methodName), value == null ? new object[0] : new[] { value });
			var c = new Coroutine { owner = this, method = methodName, body = routine };
			Engine.routines.Add(c);
			Engine.Advance(c);
			return c;
		}
		public void StopCoroutine(string methodName) {
			foreach (var c in Engine.routines.Where(c => c.owner == this && c.method == methodName)) c.done = true;
		}
	}

	public static class Time {
		public static float time;
		/// <summary>
		/// Fixed at 1/60 on every frame; in Unity it is the measured time of the last frame.
		/// </summary>
		public static float deltaTime => Engine.frameTime;
	}

	/// <summary>The host's entry: levels, prefabs, held keys, the frame loop. Not part of Unity.</summary>
	public static class Engine {
		internal class Timer { internal MonoBehaviour owner; internal string method; internal float due, rate; }
		public const float frameTime = 1f / 60;
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		public static bool quit;
		public static event Action everyFrame;
		internal static List<Object> doomed = new List<Object>();
		internal static List<Timer> invokes = new List<Timer>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static Dictionary<string, Prefab> prefabs = new Dictionary<string, Prefab>();
		internal static int? levelToLoad;
		static List<(float at, Action act)> later = new List<(float, Action)>();
		static int frame;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static void Prefab(string name, Func<GameObject> build) => prefabs[name] = new Prefab { name = name, build = build };

		/// <summary>Runs an action at the start of a later frame, as an answer from a server or a device.</summary>
		public static void Later(Action act, float delay = 0) => later.Add((Time.time + delay, act));

		/// <summary>Empties the scene and every stand-in's state, and opens a PlayerPrefs file.</summary>
		public static void Reset(string prefsFile) {
			foreach (var o in objects.SelectMany(g => g.parts.Append<Object>(g))) o.destroyed = true;
			objects.Clear(); doomed.Clear(); invokes.Clear(); routines.Clear(); later.Clear(); keys.Clear(); levelToLoad = null;
			Time.time = 0; quit = false;
			PlayerPrefs.Open(prefsFile);
			Physics.touching.Clear();
			CnControls.CnInputManager.axes.Clear();
			PhotonServer.Reset();
			IOSInAppPurchaseManager.Reset();
			AMN_Singleton<SA_AmazonBillingManager>.instance = new SA_AmazonBillingManager();
		}

		public static void Load(int level) {
			foreach (var g in objects.Where(g => !g.keep).ToList()) Kill(g);
			Application.loadedLevel = level;
			levels[level]();
		}

		public static void Run(float seconds) {
			for (int n = (int)Math.Round(seconds / frameTime); n > 0 && !quit; n--) Frame();
		}

		public static void Frame() {
			frame++;
			Time.time += frameTime;
			var due = later.Where(l => l.at <= Time.time).ToList();
			later.RemoveAll(due.Contains);
			foreach (var l in due) l.act();
			foreach (var m in Scripts(true)) if (!m.started) { m.started = true; Send(m, "Start"); }
			foreach (var m in Scripts(true)) if (m.started) Send(m, "Update");
			foreach (var c in invokes.ToList()) {
				if (!invokes.Contains(c) || c.due > Time.time) continue;
				if (c.owner.destroyed || c.rate < 0) invokes.Remove(c); else c.due += c.rate;
				if (!c.owner.destroyed) Send(c.owner, c.method);
			}
			foreach (var c in routines.ToList()) {
				if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) routines.Remove(c);
				else if (c.frame != frame && (c.body.Current is WaitForSeconds w ? w.until <= Time.time : !(c.body.Current is WaitUntil u) || u.ready())) Advance(c);
			}
			foreach (var m in Scripts(true)) Send(m, "LateUpdate");
			Physics.Triggers();
			everyFrame?.Invoke();
			foreach (var o in doomed.ToList()) Kill(o);
			doomed.Clear();
			if (levelToLoad is int level) {
				levelToLoad = null;
				Load(level);
			}
		}

		internal static void Advance(Coroutine c) {
			c.frame = frame;
			try {
				if (!c.body.MoveNext()) c.done = true;
			} catch (Exception e) {
				c.done = true;
				Debug.Log(e.GetType().Name + ": " + e.Message);
			}
		}

		/// <summary>Components of a type on active objects, in scene order.</summary>
		public static List<T> Live<T>() where T : Component =>
			objects.Where(g => g.activeInHierarchy).SelectMany(g => g.parts.OfType<T>()).ToList();

		static IEnumerable<MonoBehaviour> Scripts(bool enabledOnly) => Live<MonoBehaviour>().Where(m => !enabledOnly || m.enabled);

		/// <summary>Sends a callback by name to every script on an active object, as PUN does.</summary>
		public static void Broadcast(string method, params object[] args) {
			foreach (var m in Scripts(false)) Send(m, method, args);
		}

		internal static void Wake(MonoBehaviour m) {
			if (!m.awoken) { m.awoken = true; Send(m, "Awake"); }
			if (m.enabled) Send(m, "OnEnable");
		}

		internal static void Wake(Transform t) {
			if (!t.gameObject.activeSelf) return;
			foreach (var m in t.gameObject.parts.OfType<MonoBehaviour>().ToList()) Wake(m);
			foreach (Transform child in t) Wake(child);
		}

		static void Kill(Object o) {
			if (o is GameObject g) {
				foreach (Transform child in g.transform) Kill(child.gameObject);
				g.transform.SetParent(null);
				objects.Remove(g);
				foreach (var m in g.parts.OfType<MonoBehaviour>().Where(m => m.awoken).ToList()) Send(m, "OnDestroy");
				foreach (var p in g.parts) p.destroyed = true;
			} else if (o is Component c) {
				c.gameObject.parts.Remove(c);
			}
			o.destroyed = true;
		}

		internal static MethodInfo Method(Type type, string name) {
			if (!methods.TryGetValue((type, name), out var found)) {
				for (var t = type; found == null && t != null; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
				methods[(type, name)] = found;
			}
			return found;
		}

		/// <summary>Calls a script's method by name; one object[] parameter takes all the arguments. Errors are logged.</summary>
		internal static bool Send(MonoBehaviour target, string name, params object[] args) {
			var m = Method(target.GetType(), name);
			if (m == null) return false;
			var ps = m.GetParameters();
			if (ps.Length == 1 && ps[0].ParameterType == typeof(object[]) && !(args.Length == 1 && args[0] is object[])) args = new object[] { args };
			Call(target, m, ps.Length == 0 ? new object[0] : args);
			return true;
		}

		internal static object Call(MonoBehaviour target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + target.GetType().Name + "." + m.Name + ")");
				return null;
			}
		}
	}
}
