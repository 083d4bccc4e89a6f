// The host's part: registers the game's scenes, each built in code from the game's own components and
// wired as the scene would wire them, and the assets the scripts load.
using System;
using UnityEngine;

static partial class Scenes
{
	internal static void Register()
	{
		Engine.RegisterScene("start", Boot);
		Engine.RegisterScene("MAIN", () => { });
		Resources.assets["eyes"] = new TextAsset("eyes", new byte[0]);
		Resources.assets["eyesSD"] = new TextAsset("eyesSD", new byte[0]);
	}

	/// <summary>A new object with the given components, under the given parent.</summary>
	internal static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	internal static T Add<T>(string name, Transform parent = null) where T : Component => Obj(name, parent, typeof(T)).GetComponent<T>();

	/// <summary>The boot scene: build settings, the intro movie and the services that persist.</summary>
	static void Boot()
	{
		Obj("gameINFO", null, typeof(gameINFO));
		Obj("GameStart", null, typeof(nwGameStart));
		Obj("CrashReporter", null, typeof(CrashReporter), typeof(nwCrashReporterStart));
		Obj("eyeTextureBuffer", null, typeof(eyeTextureBuffer));
		Obj("AdManager", null, typeof(nwAdManager));
		Obj("nwAnalytics", null, typeof(nwAnalytics));
	}
}
