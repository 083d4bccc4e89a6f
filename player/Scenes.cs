// The host's part: registers the game's scenes, each built in code from the game's own components and
// wired as the scene would wire them, and the assets the scripts load.
using System;
using System.Linq;
using UnityEngine;
using Theme = galaxyThemeManager.galaxyTheme;

static partial class Scenes
{
	/// <summary>The galaxies in the menu's order, with their theme and level names (scene "LVL_" + name).</summary>
	internal static readonly (string name, Theme theme, string[] levels)[] Galaxies =
	{
		("Hello World", Theme.HELLOWORLD, Twenty("S")),
		("High Grounds", Theme.HIGHGROUNDS, Twenty("H")),
		("Earth", Theme.EARTH, Twenty("E")),
		("Core", Theme.CORE, Twenty("C")),
		("Tr0n", Theme.TRON, Twenty("T")),
	};

	/// <summary>A galaxy's 20 level names, as the menu's level selection (20 slots) counts them.</summary>
	static string[] Twenty(string prefix) => Enumerable.Range(0, 20).Select(i => prefix + "_" + i.ToString("00")).ToArray();

	/// <summary>Registers every scene in build order, then lets each part of the player build its own.</summary>
	internal static void Register()
	{
		Engine.RegisterScene("start", Boot);
		Engine.RegisterScene("MAIN", () => { });
		Engine.RegisterScene("lvl1_start", () => { });
		foreach (var g in Galaxies)
			foreach (string level in g.levels) Engine.RegisterScene("LVL_" + level, () => { });
		Resources.assets["eyes"] = new TextAsset("eyes", new byte[0]);
		Resources.assets["eyesSD"] = new TextAsset("eyesSD", new byte[0]);
		RegisterLevels();
		RegisterMenu();
		RegisterTutorials();
		RegisterAfterLevel();
		RegisterComponents();
	}

	static partial void RegisterLevels();
	static partial void RegisterMenu();
	static partial void RegisterTutorials();
	static partial void RegisterAfterLevel();
	static partial void RegisterComponents();

	/// <summary>A new object with the given components, under the given parent.</summary>
	internal static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	internal static T Add<T>(string name, Transform parent = null) where T : Component => Obj(name, parent, typeof(T)).GetComponent<T>();

	/// <summary>A new object at its parent's origin (Obj keeps the world position, as Unity does).</summary>
	static GameObject Place(string name, Transform parent, params Type[] components) => At(Obj(name, parent, components), Vector3.zero);
	static T Put<T>(string name, Transform parent = null) where T : Component => Place(name, parent, typeof(T)).GetComponent<T>();
	static GameObject At(GameObject go, Vector3 p) { go.transform.localPosition = p; return go; }
	static GameObject Off(GameObject go) { go.SetActive(false); return go; }
	static Texture2D Tex(string name = "") => new Texture2D(1, 1) { name = name };
	static Material Mat(string name, string shader = "Diffuse") => new Material(name) { shader = Shader.Find(shader) };
	static GameObject Rend(GameObject go, Material m)
	{
		(go.renderer ?? go.AddComponent<MeshRenderer>()).sharedMaterial = m;
		return go;
	}
	/// <summary>A mesh placeholder with a plain material (named after the object unless given).</summary>
	static GameObject Mesh(string name, Transform parent, string material = null) => Rend(Place(name, parent), new Material(material ?? name));
	static UILabel Label(string name, Transform p, string text = "") { var l = Put<UILabel>(name, p); l.text = text; return l; }

	/// <summary>The object's Animation (added if missing), given these clips.</summary>
	static Animation Anim(GameObject go, params (string name, float length, WrapMode wrap)[] clips)
	{
		Animation a = go.animation ?? go.AddComponent<Animation>();
		foreach (var c in clips) a.AddClip(new AnimationClip(c.name, c.length, c.wrap));
		return a;
	}

	/// <summary>A tween that waits to be started, optionally sending a message to the receiver when it ends.</summary>
	static T Tw<T>(GameObject go, float duration = 1f, GameObject receiver = null, string finished = null) where T : UITweener
	{
		var t = go.AddComponent<T>();
		t.enabled = false;
		t.duration = duration;
		t.eventReceiver = receiver;
		t.callWhenFinished = finished;
		return t;
	}

	static TweenAlpha Fade(GameObject go, float from, float to, float duration = 1f, GameObject receiver = null, string finished = null)
	{
		var t = Tw<TweenAlpha>(go, duration, receiver, finished);
		t.from = from; t.to = to;
		return t;
	}

	/// <summary>The boot scene: build settings, the intro movie and the services that persist.</summary>
	static void Boot()
	{
		Add<gameINFO>("gameINFO").payModel = Program.freemium ? gameINFO.paymentModel.FREEMIUM : gameINFO.paymentModel.PREMIUM;
		Obj("GameStart", null, typeof(nwGameStart));
		Obj("CrashReporter", null, typeof(CrashReporter), typeof(nwCrashReporterStart));
		Obj("eyeTextureBuffer", null, typeof(eyeTextureBuffer));
		Obj("AdManager", null, typeof(nwAdManager));
		Obj("nwAnalytics", null, typeof(nwAnalytics));
	}
}
