// Stand-in for the Unity engine's player loop and scene manager: the host (player/, tests/) registers
// scenes and assets, loads a scene and steps frames; scripts receive their messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Plugins")]
[assembly: InternalsVisibleTo("Player")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<string> sceneOrder = new List<string>();
		internal static readonly List<string> log = new List<string>();
		internal static readonly List<string> errors = new List<string>();
		internal static Action<string> sceneLoaded;
		internal static bool buildingAsset;
		static List<GameObject> building;
		static string pendingLoad;
		internal static int frame;

		/// <summary>Host side: registers a scene builder in build order.</summary>
		internal static void RegisterScene(string name, Action build) { if (!scenes.ContainsKey(name)) sceneOrder.Add(name); scenes[name] = build; }

		/// <summary>Host side: builds a prefab asset, kept out of the scene and never awoken.</summary>
		internal static GameObject Prefab(Func<GameObject> build)
		{
			buildingAsset = true;
			try { return build(); } finally { buildingAsset = false; }
		}

		/// <summary>Host side: forgets every object, pref, asset and log, as a fresh start of the game.</summary>
		internal static void Reset()
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); destroyQueue.Clear(); routines.Clear(); loads.Clear(); scenes.Clear(); sceneOrder.Clear();
			log.Clear(); errors.Clear(); Resources.assets.Clear(); PlayerPrefs.prefs.Clear(); Application.openedUrls.Clear();
			Application.quitRequested = false; Social.Reset(); Application.loadedLevel = -1; Application.loadedLevelName = "";
			pendingLoad = null; building = null; frame = 0; Time.Reset(); Input.EndFrame(); Input.mouseHeld = false;
		}

		internal static void LoadNow(string name)
		{
			pendingLoad = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.transform.root.gameObject.keepOnLoad) DestroyNow(go);
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			Time.levelLoadTime = Time.time;
			building = new List<GameObject>();
			List<GameObject> built = building;
			try { scenes[name](); }
			finally { building = null; }
			foreach (GameObject go in built) Refresh(go);
			sceneLoaded?.Invoke(name);
		}

		internal static bool RequestLoad(string name)
		{
			if (name == null || !scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return false; }
			pendingLoad = name;
			return true;
		}

		/// <summary>Host side: runs frames for the given seconds of unscaled time.</summary>
		internal static void Run(float seconds, float dt = 1f / 30f)
		{
			for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt);
		}

		internal static void Step(float dt)
		{
			frame++;
			Time.Advance(dt);
			var live = new List<Behaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) if (c is Behaviour b && b.isLive) live.Add(b);
			foreach (Behaviour b in live)
				if (b is MonoBehaviour && !b.started && b.isLive) { b.started = true; Call(b, "Start"); }
			// FixedUpdate, and Physics.Step after it, run exactly once per stepped frame, whatever
			// dt is; Unity runs FixedUpdate zero or more times a frame on its fixed timestep.
			Each(live, "FixedUpdate");
			Physics.Step();
			Each(live, "Update");
			RunRoutines(false);
			foreach (Behaviour b in live)
				if (b is MonoBehaviour m && !m.destroyed)
					foreach (var inv in m.invokes.Where(i => i.time <= Time.time).ToList())
					{
						m.invokes.Remove(inv);
						Call(m, inv.method);
					}
			foreach (Behaviour b in live) if (b.isLive) b.EngineUpdate();
			Each(live, "LateUpdate");
			RunRoutines(true);
			FlushDestroy();
			Input.EndFrame();
			foreach (AsyncOperation op in loads.ToArray())
			{
				if (op.progress < 0.9f) op.progress = 0.9f;
				else if (op.allowSceneActivation) { loads.Remove(op); op.progress = 1f; op.isDone = true; LoadNow(op.scene); }
			}
			if (pendingLoad != null) LoadNow(pendingLoad);
		}

		static void Each(List<Behaviour> live, string message)
		{
			foreach (Behaviour b in live) if (b is MonoBehaviour && b.started && b.isLive) Call(b, message);
		}

		static void FlushDestroy()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o.destroyed) continue;
				if (o is GameObject go) DestroyNow(go);
				else if (o is Component c) DestroyComponent(c);
				else o.destroyed = true;
			}
		}

		static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			go.transform.parent?.children.Remove(go.transform);
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Behaviour b)
			{
				if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
				if (b.awoken) Call(b, "OnDestroy");
			}
			if (c is MonoBehaviour m) m.StopAllCoroutines();
			c.destroyed = true;
			if (!(c is Transform)) c.gameObject.components.Remove(c);
		}

		/// <summary>Runs Awake, OnEnable and OnDisable as a tree's activation has changed.</summary>
		internal static void Refresh(GameObject go)
		{
			if (building != null && !go.isAsset) { if (!building.Contains(go)) building.Add(go); return; }
			bool act = go.activeInHierarchy && !go.isAsset && !go.destroyed;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is Behaviour b) || c.destroyed) continue;
				if (act && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
				bool on = act && b.enabled && !b.destroyed;
				if (on && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
				else if (!on && b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
				if (!act && b is MonoBehaviour m) m.StopAllCoroutines();
			}
			foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type k = t; k != null && m == null; k = k.BaseType)
				m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return methods[(t, name)] = m;
		}

		/// <summary>Sends a message to one component, as the engine does: by name, private or public.</summary>
		internal static object Call(Component c, string method, params object[] args)
		{
			MethodInfo m = FindMethod(c.GetType(), method);
			if (m == null) return null;
			int n = m.GetParameters().Length;
			object[] a = n == args.Length ? args : n == 0 ? null : args.Concat(new object[n]).Take(n).ToArray();
			try
			{
				object r = m.Invoke(c, a);
				if (r is IEnumerator e && c is MonoBehaviour mb) return StartRoutine(mb, e, null);
				return r;
			}
			catch (TargetInvocationException ex) { Exception(ex.InnerException); return null; }
		}

		/// <summary>Sends a message to every script on the object (the host's UI touches and buttons).</summary>
		internal static void Broadcast(GameObject go, string method, params object[] args)
		{
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Call(c, method, args);
		}

		internal static void Exception(Exception ex)
		{
			string s = ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace;
			errors.Add(s); log.Add(s);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, name = name };
			c.stack.Push(routine);
			owner.routines.Add(c);
			routines.Add(c);
			Resume(c);
			return c;
		}

		static void Resume(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Exception(ex); c.done = true; break; }
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = y;
				c.frame = frame;
				if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
				return;
			}
			c.owner.routines.Remove(c);
			routines.Remove(c);
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done || c.owner.destroyed) { c.done = true; routines.Remove(c); c.owner.routines.Remove(c); continue; }
				if ((c.wait is WaitForEndOfFrame) != endOfFrame) continue;
				bool ready = c.wait switch
				{
					WaitForEndOfFrame _ => true,
					WaitForSeconds _ => Time.time >= c.until,
					WWW w => w.isDone,
					AsyncOperation op => op.isDone,
					Coroutine other => other.done,
					_ => c.frame < frame,
				};
				if (ready) Resume(c);
			}
		}

		/// <summary>Instantiate: clones a GameObject tree with its components and field values, pointing
		/// references into the original tree at the copies.</summary>
		internal static Object Clone(Object original)
		{
			if (!original) return null;
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) { Object copy = original.Copy(); copy.destroyed = false; return copy; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool wasAsset = buildingAsset;
			buildingAsset = false;
			GameObject root = CloneTree(src, null, map);
			buildingAsset = wasAsset;
			foreach (object o in map.Values) if (o is Component c && !(c is Transform)) Remap(c, map);
			Refresh(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			// Each copy keeps its source's name, including the root, where Unity's Instantiate
			// adds "(Clone)" to the root's name.
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			map[src] = go;
			map[src.transform] = go.transform;
			go.SetActiveQuiet(src.activeSelf);
			Transform t = go.transform;
			if (parent != null) { t.AttachTo(parent); }
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)c.Copy();
				copy.destroyed = false;
				copy.OnCloned();
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, t, map);
			return go;
		}

		static void Remap(Component c, Dictionary<object, object> map)
		{
			// References are remapped in every instance field a script type declares, private and
			// unserialized ones included, whereas Unity's Instantiate carries over only serialized
			// fields and leaves the rest at their defaults.
			for (Type k = c.GetType(); k != null && k.Assembly != typeof(Engine).Assembly; k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object o && map.TryGetValue(o, out object to)) f.SetValue(c, to);
					else if (v is Array a)
					{
						var na = (Array)a.Clone();
						for (int i = 0; i < na.Length; i++)
							if (na.GetValue(i) is Object e && map.TryGetValue(e, out object te)) na.SetValue(te, i);
						f.SetValue(c, na);
					}
					else if (v is IList list && v.GetType().IsGenericType && f.FieldType == v.GetType())
					{
						var nl = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out object te) ? te : e);
						f.SetValue(c, nl);
					}
				}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string name;
		internal bool done;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
	}
	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		internal bool isDone;
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
	public sealed class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }
}
