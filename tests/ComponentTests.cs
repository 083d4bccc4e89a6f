using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ComponentTests : IDisposable
{
	public void Dispose() => SetScreen(1280, 720, 320);

	static void SetScreen(int w, int h, float dpi) { Screen.width = w; Screen.height = h; Screen.dpi = dpi; }

	/// <summary>A fresh game with the player's scenes, then a small scene built by the given builder.</summary>
	static void Load(Action build)
	{
		Engine.Reset();
		Scenes.Register();
		Engine.RegisterScene("test", build);
		Engine.LoadNow("test");
	}

	static Camera Cam(Vector3 pos)
	{
		var c = Scenes.Add<Camera>("Main Camera");
		c.tag = "MainCamera";
		c.transform.position = pos;
		return c;
	}

	static GameObject Go(string name) => GameObject.Find(name);
	static void Near(float want, float got) => Assert.InRange(got, want - 1e-3f, want + 1e-3f);
	static void Near(Vector3 want, Vector3 got) => Assert.True(Vector3.Distance(want, got) < 1e-3f, $"want {want.x:F4} {want.y:F4} {want.z:F4} got {got.x:F4} {got.y:F4} {got.z:F4}");

	[Fact]
	public void ScreenFitSizesMenuAndLevelToThePhone()
	{
		SetScreen(480, 800, 240);
		Camera cam = null;
		GameObject prefab = Engine.Prefab(() => new GameObject("galaxy"));
		Load(() =>
		{
			cam = Cam(new Vector3(0, 0, -10));
			Transform ui = Scenes.Obj("UI Root", null).transform;
			Scenes.AddMenuFit(ui, Scenes.Add<UIDraggablePanel>("galaxyDrag", ui), prefab);
			Scenes.AddLevelFit(ui, cam, 3, 40);
		});
		var galaxy = (GameObject)Object.Instantiate(prefab);
		galaxy.transform.position = new Vector3(2, 0, 0);
		Game.Do("wait", "0.1");

		Assert.Null(Go("tablet"));
		Assert.NotNull(Go("phone"));
		Near(new Vector3(480, 800, 1), Go("BG").transform.localScale);
		Near(-177.5f, Go("sun").transform.localPosition.x);
		Near(new Vector3(0.42f, 0.42f, 1), Go("logo").transform.localScale);
		Near(216, Go("optionsButton").transform.localPosition.x);
		Near(70, Go("galaxyDrag").GetComponent<UIDraggablePanel>().momentumAmount);
		Near(0.7f + 0.5f / 3, galaxy.transform.localScale.y);
		Near(new Vector3(480, 800, 1), Go("touchArea").GetComponent<BoxCollider>().size);
		Near(7f / 6, Go("pauseButton").transform.localScale.x);
		Near(0.6f, Go("starsHUD").transform.localScale.x);
		Near(0.98f, Go("timerHUD").transform.localScale.x);
		Near(-13, cam.transform.position.z);
		Near(40, cam.fieldOfView);
		Assert.Null(Go("overrideFOV"));
		Assert.Null(Go("logo").GetComponent<dpiScaler>());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TabletByScreenInchesAndDefaultsForAnUnknownDpi()
	{
		foreach (float dpi in new[] { 132f, 0f })
		{
			SetScreen(dpi > 0 ? 1024 : 800, dpi > 0 ? 768 : 480, dpi);
			Load(() =>
			{
				Transform ui = Scenes.Obj("UI Root", null).transform;
				Scenes.AddMenuFit(ui, Scenes.Add<UIDraggablePanel>("galaxyDrag", ui), Engine.Prefab(() => new GameObject("galaxy")));
				Scenes.AddLevelFit(ui, Cam(Vector3.zero), 0, 0);
			});
			Game.Do("wait", "0.1");
			Assert.NotNull(Go("tablet"));
			Assert.Null(Go("phone"));
			if (dpi > 0) continue;
			Near(800 / 300f * 35, Go("galaxyDrag").GetComponent<UIDraggablePanel>().momentumAmount);
			Near(1.1f, Go("timerHUD").transform.localScale.x);
			Near((8 - 480 / 126f) / 4, Go("pauseButton").transform.localScale.x);
		}
	}

	[Fact]
	public void MotionSpinsWigglesAndBobsFromTheStart()
	{
		Camera cam = null;
		Load(() =>
		{
			cam = Cam(Vector3.zero);
			Scenes.AddMenuMotion(Scenes.Obj("UI Root", null).transform, cam);
			Scenes.AddLevelMotion(Scenes.Obj("star", null), Scenes.Obj("portalGlow", null));
		});
		Game.Do("wait", "1");
		float t = Time.time;
		Near(10 * t, Go("planet").transform.localEulerAngles.z);
		Near(new Vector3(Mathf.Sin(t) * 5, Mathf.Cos(t) * 5, 0), Go("floatingChar").transform.localPosition);
		for (int c = 0; c < 3; c++)
			Near(Mathf.Sin(t * 2 + c / 10f) * 10, Go("title").transform.GetChild(c).localPosition.y);
		Near(Quaternion.Euler(Mathf.Sin(t / 2), Mathf.Cos(t / 2), 0).eulerAngles, cam.transform.localEulerAngles);
		Near(90 * t, Go("star").transform.localEulerAngles.y);
		Near(Vector3.one * (1 + Mathf.Sin(t * 2) * 0.1f), Go("portalGlow").transform.localScale);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void FadesAndBlinksRunTheirCourse()
	{
		transitionFX fx = null;
		Load(() =>
		{
			Transform ui = Scenes.Obj("UI Root", null).transform;
			Transform drag = Scenes.Obj("galaxyDrag", ui).transform;
			drag.localPosition = new Vector3(-100, 0, 0);
			fx = Scenes.AddMenuFades(ui, drag, Scenes.Add<AudioSource>("music"));
			Scenes.AddLevelFades(ui);
			Scenes.AddStarBlings(new[] { Scenes.Obj("star1", ui).transform, Scenes.Obj("star2", ui).transform, Scenes.Obj("star3", ui).transform });
		});
		UIWidget W(string name) => Go(name).GetComponent<UIWidget>();
		Game.Do("wait", "0.3");
		float t = Time.time;
		Near(Mathf.Sin(t * 3) + 1, W("tapToStart").alpha);
		Near((Mathf.Sin(t * 2) + 1) / 5, W("loading").alpha);
		Near((Mathf.Sin(t * 5) + 1) / 2, W("pointer").color.g);
		Near(0, W("levelName").alpha);
		Near(0, Go("popupPanel").GetComponent<UIPanel>().alpha);
		Near(0.54f / 1.5f + 0.01f, W("arrowLeft").alpha);
		Near(0.01f, W("arrowRight").alpha);
		Near(Mathf.Sin((t - 1 / 30f) * Mathf.PI), fx.renderer.material.GetColor("_TintColor").a);
		Near(t, Go("music").GetComponent<AudioSource>().volume);
		Assert.Equal(0, Go("star3").transform.GetChild(0).GetComponent<UISprite>().alpha);

		Game.Do("send", "lockButton", "set_Alpha");
		Near(0.5f, W("lockButton").alpha);
		Assert.InRange(Go("achievements").transform.localPosition.y, 1, 20);
		Game.Do("press", "achievements");
		Near(100, Go("achievements").transform.localPosition.y);
		GameObject popup = Engine.objects.Find(g => g.name == "popup");
		popup.SetActive(true);
		Near(Vector3.zero, popup.transform.localScale);
		Game.Do("wait", "0.5");
		Near(Vector3.one * 0.5f, popup.transform.localScale);
		Game.Do("wait", "0.6");
		popup.SetActive(false);
		popup.SetActive(true);
		Near(Vector3.zero, popup.transform.localScale);

		Game.Do("wait", "1.5");
		Assert.False(fx.gameObject.activeSelf);
		Assert.Null(Go("music").GetComponent<nwSoundFadeIn>());
		Assert.InRange(Go("music").GetComponent<AudioSource>().volume, 0.5f, 0.54f);
		Assert.Null(Go("bling"));
		Near(1, W("levelName").alpha);
		Near(1, Go("levelNumber").GetComponent<UILabel>().alpha);
		Assert.False(Go("levelName").GetComponent<nwSimpleFadeIn>().enabled);

		Game.Do("wait", "1.2");
		Near(Mathf.Clamp01((1 + Mathf.Sin(Time.time)) * 5), W("rec").alpha);
		Assert.InRange(W("rec").alpha, 0.01f, 0.99f);
		var line = Go("guideLine").GetComponent<LineRenderer>();
		Near(0.5f, line.startColor.a);
		Assert.Equal(8, line.positions.Count);
		Near(new Vector3(2, 0, 0), line.positions[8]);
		Game.Do("wait", "3");
		Assert.Null(Go("guideLine"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LightsAndMaterialsAnimateAndAssign()
	{
		GameObject prefab = Engine.Prefab(() => new GameObject("galaxy"));
		Renderer menuChar = null, body = null;
		GameObject[] blocks = null;
		Color ambient = new Color(0.2f, 0.3f, 0.4f);
		Load(() =>
		{
			Transform level = Scenes.Obj("LEVEL", null).transform;
			Scenes.AddLevelLights(level, galaxyThemeManager.galaxyTheme.HELLOWORLD, ambient);
			body = Scenes.Add<SkinnedMeshRenderer>("qub_character", Scenes.Obj("CHARACTER", Scenes.Obj("CHARACTER_SYSTEM", null).transform).transform);
			body.sharedMaterial = new Material("body");
			blocks = new[] { "b0", "b1", "b2", "b3" }.Select(n => Scenes.Obj(n, level, typeof(MeshRenderer))).ToArray();
			Scenes.AddTronMaterials(level, blocks);
			Transform ui = Scenes.Obj("UI Root", null).transform;
			menuChar = Scenes.Add<SkinnedMeshRenderer>("menuChar", ui);
			Scenes.AddMenuMaterials(ui, prefab, menuChar);
			Scenes.AddQubEnd(ui);
		});
		var galaxy = (GameObject)Object.Instantiate(prefab);
		Game.Do("wait", "0.2");
		float t = Time.time;
		Assert.NotNull(Go("mobileLight"));
		Assert.All(new[] { "key", "fill" }, n => Assert.Equal(LightShadows.None, Go(n).GetComponent<Light>().shadows));
		Assert.Equal(ambient, RenderSettings.ambientLight);
		Assert.False(Go("ambient").GetComponent<galaxyLight_HW>().enabled);
		Color orb = Go("orbLight").GetComponent<Light>().color;
		Near((Mathf.Sin(t * 5) + 1) / 3, orb.r);
		Near((Mathf.Cos(t * 5) + 1.5f) / 4, orb.g);
		Near(1 + Mathf.Sin(t * 3) * 0.5f, Go("flickerLight").GetComponent<Light>().intensity);
		Near(new Vector3(0.15f * t, 0.6f * t, 0), Go("flow").GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_AnimTex"));
		var tron = Go("tronMaterials").GetComponent<tronMaterialAnimator>().tronMaterials;
		int f = Engine.frame;
		Vector3 step = new Vector3(0.003f, 0.002f, 0);
		Near(step * (4 * f - 3), tron[0].GetTextureOffset("_AnimTex"));
		Near(-step * (4 * f), tron[3].GetTextureOffset("_AnimTex"));
		Near(-step * (4 * f - 4), body.sharedMaterial.GetTextureOffset("_AnimTex"));

		Renderer bg = Go("spaceBG").GetComponent<Renderer>();
		Assert.Equal("space", bg.sharedMaterial.mainTexture.name);
		Assert.Equal("bg (Instance)", bg.sharedMaterial.name);
		Renderer glow = galaxy.transform.GetChild(0).GetComponent<Renderer>();
		Assert.Equal(2001, glow.sharedMaterial.renderQueue);
		galaxy.SetActive(false);
		galaxy.SetActive(true);
		Assert.Equal(2001, glow.sharedMaterial.renderQueue);
		Assert.Equal(new[] { "body", "face" }, menuChar.sharedMaterials.Select(m => m.name));
		Assert.NotNull(Go("qubEnd").GetComponent<Renderer>().sharedMaterial.mainTexture);
		Assert.Null(Go("qubEnd").GetComponent<qubEndTextureLoad>());

		Game.Do("wait", "0.4");
		Assert.Equal(new[] { "tron_blue", "tron_cyan", "tron_purple", "tron_blue" }, blocks.Select(b => b.renderer.sharedMaterial.name));
		Assert.Equal(0f, blocks[0].renderer.sharedMaterial.GetFloat("_Alpha"));
		Assert.Null(Go("tronMaterials").GetComponent<tronMaterialAssign>());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LifetimeAndLayoutMoveHideAndShowOnTime()
	{
		Camera cam = null;
		GameObject galaxies = null, levelMain = null, chr = null;
		AudioSource woosh = null;
		UILabel score = null;
		Load(() =>
		{
			cam = Cam(Vector3.zero);
			levelMain = Scenes.Obj("LEVEL MAIN", null);
			chr = Scenes.Obj("CHARACTER_SYSTEM", null);
			chr.transform.position = new Vector3(1, 2, 3);
			Scenes.AddLevelLayout(Scenes.Obj("LEVEL", levelMain.transform).transform);
			Transform ui = Scenes.Obj("UI Root", null).transform;
			galaxies = Scenes.Obj("galaxies", ui);
			woosh = Scenes.Add<AudioSource>("woosh", ui);
			woosh.clip = new AudioClip("woosh", 1);
			Scenes.AddMenuLayout(ui, galaxies, woosh);
			score = Scenes.Add<UILabel>("score", ui);
			Scenes.AddWinLayout(ui, score);
		});
		Assert.False(galaxies.activeSelf);
		Near(new Vector3(0, -2000, 0), Go("levelSelection").transform.localPosition);
		Assert.Same(cam.transform, Go("sky").transform.parent);
		Assert.Same(levelMain.transform, Go("decor").transform.parent);

		Game.Do("wait", "0.2");
		score.text = "1234";
		Assert.Null(Go("scoreShadow"));
		Assert.Same(chr.transform, Go("trail").transform.parent);
		Near(chr.transform.position, Go("trail").transform.position);
		Assert.Same(Go("medalSlot").transform, Go("medal").transform.parent);
		Near(new Vector3(50, 20, 0), Go("medal").transform.position);
		Near(new Vector3(50, 30, 0), Go("medalShine").transform.position);

		Game.Do("wait", "0.4");
		var title = Go("titleAnim").GetComponent<Animation>();
		Assert.Equal(new[] { "titleIn" }, title.Playing);
		Assert.Equal(1f, title["titleIn"].speed);
		Assert.Null(Go("title").GetComponent<nwAnimDelay>());
		Assert.Equal("1234", Go("scoreShadow").GetComponent<UILabel>().text);

		Game.Do("wait", "0.5");
		Assert.True(galaxies.activeSelf);
		Assert.True(woosh.isPlaying);
		Assert.DoesNotContain(Engine.objects, g => g.name == "poof");
		Game.Do("send", "reminder", "hide");
		Assert.Null(Go("reminder"));
		GameObject oc = Engine.objects.Find(g => g.name == "optionsChar");
		oc.SetActive(true);
		Assert.Equal(new[] { "idle" }, oc.GetComponent<Animation>().Playing);
		Assert.Equal(WrapMode.Loop, oc.GetComponent<Animation>().wrapMode);

		Game.Do("wait", "2");
		Assert.Null(Go("startHint"));
		var ch = Go("menuChar").GetComponent<Animation>();
		Assert.Equal(new[] { "idle" }, ch.Playing);
		Near(ch["idle"].time - Time.deltaTime, Go("shadowAnim").GetComponent<Animation>()["shadowIdle"].time);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void MusicButtonPlaysTheNextTrackOnEachRelease()
	{
		AudioSource music = null;
		Load(() => Scenes.AddMusicButton(Scenes.Obj("OPTIONS", null).transform, music = Scenes.Add<AudioSource>("music")));
		foreach (string track in new[] { "track1", "track2", "track3", "track1" })
		{
			Game.Do("press", "musicButton");
			Assert.Equal(track, music.clip.name);
			Assert.True(music.isPlaying);
		}
		Assert.Equal(4, music.plays);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void InertPartsDoNothingAndSelfRemoversLeave()
	{
		Type[] inert = { typeof(nwCinematicIntro), typeof(initLEVEL), typeof(platformCollider), typeof(nwChartBoost), typeof(levelAO), typeof(nwGuideArrowAnim) };
		GameObject target = null;
		Load(() =>
		{
			foreach (Type t in inert) Scenes.Obj(t.Name, null, t);
			Scenes.Obj("levelInfo", null, typeof(nwLevelInfo));
			Scenes.Obj("showVungleAD", null, typeof(showVungleAD));
			Scenes.Obj("overrideCamFollow", null, typeof(overrideCamFollow));
			target = Scenes.Obj("target", null);
			var dbg = Scenes.Add<s_23Debug>("s_23Debug");
			dbg.obj_rot = dbg.obj_pos = new[] { target };
			dbg.rot = dbg.pos = new[] { new Vector3(0, 45, 0) };
			Scenes.Obj("vungle1", null, typeof(nwVUNGLE));
			Scenes.Obj("vungle2", null, typeof(nwVUNGLE));
		});
		Game.Do("wait", "2");
		foreach (Type t in inert) Assert.NotNull(Go(t.Name).GetComponent(t));
		Assert.Null(Go("levelInfo").GetComponent<nwLevelInfo>());
		foreach (string n in new[] { "showVungleAD", "overrideCamFollow", "s_23Debug", "vungle2" }) Assert.Null(Go(n));
		Near(Vector3.zero, target.transform.position);
		Near(Vector3.zero, target.transform.eulerAngles);
		Engine.LoadNow("test");
		Game.Do("wait", "0.1");
		Assert.Single(Object.FindObjectsOfType(typeof(nwVUNGLE)));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void FacersTurnTowardCameraAndTarget()
	{
		Camera cam = null;
		GameObject level = null, target = null;
		Load(() =>
		{
			cam = Cam(new Vector3(0, 0, -10));
			level = Scenes.Obj("LEVEL", null);
			target = Scenes.Obj("target", null);
			target.transform.position = new Vector3(2, 0, 0);
			Scenes.AddFacers(level.transform, target.transform);
			Go("halo").transform.position = new Vector3(5, 0, 0);
			Go("moonDecal").transform.position = new Vector3(0, 5, 0);
			Go("spot").transform.position = new Vector3(0, 3, 0);
		});
		float Off(string name, Vector3 to) => Quaternion.Angle(Go(name).transform.rotation, Quaternion.LookRotation(to - Go(name).transform.position));
		Game.Do("wait", "0.03");
		Assert.InRange(Off("halo", cam.transform.position), 60, 150);
		Game.Do("wait", "1");
		Assert.InRange(Off("halo", cam.transform.position), 0, 0.5f);
		Assert.Same(level.transform, Go("moonDecal").transform.parent);
		Assert.InRange(Off("moonDecal", cam.transform.position), 0, 0.1f);
		Assert.InRange(Off("spot", target.transform.position), 0, 0.1f);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void FaceAnimatorLoopsIdleAndReturnsToItAfterOtherRanges()
	{
		var face = new Material("face");
		Load(() => Scenes.AddFaceAnimator(Scenes.Obj("_MAIN SCRIPT", null)).targetMaterial = face);
		var seen = new System.Collections.Generic.List<int>();
		void Play(float seconds)
		{
			seen.Clear();
			for (float t = 0; t < seconds; t += 1 / 30f)
			{
				Engine.Step(1 / 30f);
				Vector2 o = face.GetTextureOffset("_MainTex");
				int i = (15 - Mathf.RoundToInt(o.y * 16)) * 16 + Mathf.RoundToInt(o.x * 16) + 1;
				if (seen.Count == 0 || seen[seen.Count - 1] != i) seen.Add(i);
			}
		}
		Play(9);
		Assert.Equal(Enumerable.Range(1, 64).Concat(new[] { 1, 2 }), seen.Take(66));
		Game.Do("send", "_MAIN SCRIPT", "setAnimation", "idle_look");
		Play(4);
		Assert.Equal(Enumerable.Range(70, 27).Concat(new[] { 1, 2 }), seen.Take(29));
		int last = seen[seen.Count - 1];
		Game.Do("send", "_MAIN SCRIPT", "setAnimation", "none");
		Play(0.5f);
		Assert.InRange(seen[0], last, last + 2);
		Assert.Empty(Engine.errors);
	}
}
