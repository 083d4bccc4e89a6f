// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Objects live in the Engine's scene list; prefab assets stay out of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().Name + ")";
		internal Object Copy() => (Object)MemberwiseClone();

		/// <summary>Destroyed at the end of the frame.</summary>
		public static void Destroy(Object o) { if (o) Engine.destroyQueue.Add(o); }
		/// <summary>
		/// This stub marks the root of any object's hierarchy to be kept. Unity applies
		/// DontDestroyOnLoad only to root GameObjects or to components on them, and logs a warning
		/// for anything else.
		/// </summary>
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go) go.transform.root.gameObject.keepOnLoad = true;
		}
		public static Object[] FindObjectsOfType(Type t)
		{
			var list = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (t.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components)
					if (t.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) list.Add(c);
			}
			return list.ToArray();
		}
		public static Object Instantiate(Object original) => Engine.Clone(original);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad, isAsset;
		bool _active = true;
		internal string tag = "Untagged";
		public int layer;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.buildingAsset;
			if (!isAsset) Engine.objects.Add(this);
			transform = new Transform();
			Attach(transform);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public GameObject gameObject => this;
		public bool activeSelf => _active;
		internal bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal void SetActiveQuiet(bool value) => _active = value;
		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			Engine.Refresh(this);
		}

		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			Engine.Refresh(this);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type t)
		{
			if (destroyed) return null;
			foreach (Component c in components) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		internal T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component[] GetComponentsInChildren(Type t)
		{
			var list = new List<Component>();
			Collect(transform, t, list);
			return list.ToArray();
		}
		static void Collect(Transform tr, Type t, List<Component> list)
		{
			if (!tr.gameObject.activeInHierarchy) return;
			foreach (Component c in tr.gameObject.components) if (t.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			foreach (Transform ch in tr.children) Collect(ch, t, list);
		}

		/// <summary>Finds an active object by name, or by a path of names ("a/b").</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				int i = path.Length - 1;
				while (i > 0 && t.parent != null && t.parent.name == path[i - 1]) { t = t.parent; i--; }
				if (i == 0) return go;
			}
			return null;
		}

		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Animation animation => GetComponent<Animation>();
		public Collider collider => GetComponent<Collider>();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public Component GetComponent(Type t) => gameObject.GetComponent(t);
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		internal Component[] GetComponentsInChildren(Type t) => gameObject.GetComponentsInChildren(t);
		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Animation animation => GetComponent<Animation>();
		public Collider collider => GetComponent<Collider>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Light light => GetComponent<Light>();
		internal Camera camera => GetComponent<Camera>();

		/// <summary>Engine-side work of built-in components, once a frame while enabled.</summary>
		internal virtual void EngineUpdate() { }
		/// <summary>Gives a copy made by Instantiate its own engine state.</summary>
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool awoken, started, onEnabled;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; if (gameObject != null) Engine.Refresh(gameObject); }
		}
		internal override void OnCloned() { awoken = started = onEnabled = false; }
		internal bool isLive => _enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isAsset;
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> routines = new List<Coroutine>();
		internal List<(string method, float time)> invokes = new List<(string, float)>();
		internal override void OnCloned() { base.OnCloned(); routines = new List<Coroutine>(); invokes = new List<(string, float)>(); }

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, new object[m.GetParameters().Length]), methodName);
		}
		public void StopCoroutine(string methodName) { foreach (Coroutine c in routines) if (c.name == methodName) c.done = true; }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in routines) if (c.root == routine) c.done = true; }
		public void StopAllCoroutines() { foreach (Coroutine c in routines) c.done = true; }

		public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time));
		public void CancelInvoke() => invokes.Clear();
		public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.method == methodName);
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => _parent;
			set
			{
				Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
				position = p; rotation = r;
				Vector3 ps = _parent != null ? _parent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				Engine.Refresh(gameObject);
			}
		}

		internal void AttachTo(Transform p) { _parent = p; p.children.Add(this); }
		internal Transform root => _parent == null ? this : _parent.root;
		public int childCount => children.Count;
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here. Unity throws
		/// its own UnityException for a child index that is out of bounds.
		/// </summary>
		public Transform GetChild(int i) => children[i];

		internal Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 up => rotation.Rotate(Vector3.up);
		internal Vector3 forward => rotation.Rotate(Vector3.forward);

		public Vector3 TransformPoint(Vector3 p) => position + rotation.Rotate(Vector3.Scale(lossyScale, p));
		public Vector3 TransformDirection(Vector3 d) => rotation.Rotate(d);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rotation).Rotate(p - position), s = lossyScale;
			return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
		}
		static float Div(float a, float b) => b == 0f ? a : a / b;

		/// <summary>
		/// relativeTo is ignored, and the turn is always applied about the world axis before the
		/// current rotation. Space.World, the only value this stub defines, is also how Unity
		/// applies this overload.
		/// </summary>
		public void Rotate(Vector3 axis, float angle, Space relativeTo) => rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
		public void Translate(Vector3 v) => position += rotation.Rotate(v);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void LookAt(Vector3 target) { if ((target - position).sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(target - position, Vector3.up); }
		public void LookAt(Transform target) => LookAt(target.position);
	}

	public enum Space { World }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { internal Type type; public RequireComponent(Type t) { type = t; } }
	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
}
