// Issue 8: the scenes' small components, each group on the player's menu and level scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;
using Object = UnityEngine.Object;

public class ComponentTests : IDisposable
{
	/// <summary>
	/// xUnit creates and disposes an instance for each test, so each test ends with the screen back
	/// at 1280×720 and 320 dpi, whatever size it set.
	/// </summary>
	public void Dispose() => SetScreen(1280, 720, 320);

	static void SetScreen(int w, int h, float dpi) { Screen.width = w; Screen.height = h; Screen.dpi = dpi; }

	/// <summary>
	/// Loads the scene on a fresh engine, then runs it for the given seconds, passed as a string
	/// like every command argument.
	/// </summary>
	static void Start(string scene, string wait)
	{
		Game.Start(scene);
		Game.Do("wait", wait);
	}

	/// <summary>The options screen, which shows once a video is ready to unlock something.</summary>
	static void ShowOptions()
	{
		// Keep this order: the ready message has to arrive before the options are asked for.
		Game.Do("send", "MENU", "vungleReady");
		Game.Do("send", "MENU", "SHOW_OPTIONS");
	}

	/// <summary>Finishes the level (key N: one star) and runs until the win screen shows.</summary>
	static void Win()
	{
		Game.Do("key", "N");
		// Runs 1/30 s frames for at most 10 s; the test fails here if the win screen never shows.
		Assert.True(Until(() => Shown("WIN UI")));
		// One more frame, so later checks see the win screen after an update, not on the frame it
		// appeared.
		Engine.Step(1 / 30f);
	}

	static UIWidget W(string name) => Go(name).GetComponent<UIWidget>();
	static void Near(float want, float got, float tol = 1e-3f) => Assert.InRange(got, want - tol, want + tol);
	static void Near(Vector3 want, Vector3 got, float tol = 1e-3f) => Assert.True(Vector3.Distance(want, got) < tol, $"want {want.x:F4} {want.y:F4} {want.z:F4} got {got.x:F4} {got.y:F4} {got.z:F4}");

	[Fact]
	public void ScreenFitSizesMenuAndLevelToThePhone()
	{
		// Portrait phone: a diagonal of sqrt(480² + 800²) ≈ 933 px, about 3.9 inches at 240 dpi.
		SetScreen(480, 800, 240);
		Start("MAIN", "1.2");
		Assert.False(Shown("tablet"));
		Assert.True(Shown("phone"));
		Near(new Vector3(480, 800, 1), Go("BG").transform.localScale);
		Near(-177.5f, Go("sun").transform.localPosition.x);
		Near(new Vector3(0.42f, 0.42f, 1), Go("logo").transform.localScale);
		Near(216, Go("optionsButton").transform.localPosition.x);
		Near(70, Go("DRAG").GetComponent<UIDraggablePanel>().momentumAmount);
		Transform card = Engine.objects.Where(g => g.name == "galaxy" && g.activeInHierarchy).ElementAt(1).transform;
		Near(2, card.position.x);
		// 0.7 + 0.5 / 3 ≈ 0.867.
		Near(0.7f + 0.5f / 3, card.localScale.y);
		// The logo's dpiScaler is expected to be gone once the menu settles.
		Assert.Null(Go("logo").GetComponent<dpiScaler>());

		Start("LVL_T_00", "0.1");
		Near(new Vector3(480, 800, 1), Go("TOUCH AREA").GetComponent<BoxCollider>().size);
		Near(7f / 6, Go("PAUSE BUTTON").transform.localScale.x);
		Near(0.6f, Go("ROTATION ARROWS").transform.localScale.x);
		Near(0.98f, Go("TIMER").transform.localScale.x);
		Assert.InRange(Camera.main.fieldOfView, 44.5f, 45); // rotationHighlighter, started first, eases back to 40
		Assert.False(Shown("overrideFOV"));
		// Kept to check that LVL_S_05 puts the camera one unit further along z.
		float z = Camera.main.transform.localPosition.z;
		Start("LVL_S_05", "0.1");
		Near(40, Camera.main.fieldOfView);
		Near(z + 1, Camera.main.transform.localPosition.z);
		NoErrors();
	}

	[Fact]
	public void TabletByScreenInchesAndDefaultsForAnUnknownDpi()
	{
		// 1024×768 at 132 dpi has a 1280 px diagonal, about 9.7 inches; 800×480 has the phone's
		// 933 px diagonal but dpi 0, and both must count as a tablet.
		foreach (float dpi in new[] { 132f, 0f })
		{
			SetScreen(dpi > 0 ? 1024 : 800, dpi > 0 ? 768 : 480, dpi);
			Start("MAIN", "1.1");
			Assert.True(Shown("tablet"));
			Assert.False(Shown("phone"));
			if (dpi > 0) continue;
			Near(800 / 300f * 35, Go("DRAG").GetComponent<UIDraggablePanel>().momentumAmount);
			Start("LVL_S_05", "0.1");
			Near(1.1f, Go("TIMER").transform.localScale.x);
			// (8 − 480 / 126) / 4 ≈ (8 − 3.81) / 4 ≈ 1.048.
			Near((8 - 480 / 126f) / 4, Go("PAUSE BUTTON").transform.localScale.x);
		}
		NoErrors();
	}

	[Fact]
	public void MotionSpinsWigglesAndBobsFromTheStart()
	{
		Start("MAIN", "1");
		float t = Time.time;
		// Near compares raw angles, so a spin of 10 degrees per second matches only while 10t
		// stays under 360.
		Near(10 * t, Go("planet").transform.localEulerAngles.z);
		Near(new Vector3(Mathf.Sin(t) * 5, Mathf.Cos(t) * 5, 0), Go("menuChar").transform.localPosition);
		for (int c = 0; c < 3; c++)
			Near(Mathf.Sin(t * 2 + c / 10f) * 10, Go("title").transform.GetChild(c).localPosition.y);
		// Going through Quaternion.Euler gives the same 0–360 form that localEulerAngles reports.
		Near(Quaternion.Euler(Mathf.Sin(t / 2), Mathf.Cos(t / 2), 0).eulerAngles, Go("Camera").transform.localEulerAngles);

		Start("LVL_S_05", "1");
		t = Time.time;
		Assert.All(Engine.objects.Where(g => g.name == "star"), s => Near(90 * t, s.transform.localEulerAngles.y));
		Near(Vector3.one * (1 + Mathf.Sin(t * 2) * 0.1f), Go("portalGlow").transform.localScale);
		NoErrors();
	}

	[Fact]
	public void FadesAndBlinksRunTheirCourse()
	{
		Start("MAIN", "0.3");
		float t = Time.time;
		// sin(3t) + 1 runs from 0 to 2; the expected alpha is not clamped.
		Near(Mathf.Sin(t * 3) + 1, W("tapToStart").alpha);
		Near((Mathf.Sin(t * 2) + 1) / 5, W("loading").alpha);
		Near(0, Go("popupPanel").GetComponent<UIPanel>().alpha);
		Near(0.64f / 1.5f + 0.01f, W("galaxyArrowLeft").alpha);
		Near(0.01f, W("galaxyArrowRight").alpha);
		// The volume tracks Time.time, a fade-in that rises by one per second.
		Near(t, Go("music").GetComponent<AudioSource>().volume);
		Game.Do("send", "lockButton", "set_Alpha");
		Near(0.5f, W("lockButton").alpha);
		// The press moves the button from between 1 and 20 up to 100.
		Assert.InRange(Go("achievements").transform.localPosition.y, 1, 20);
		Game.Do("press", "achievements");
		Near(100, Go("achievements").transform.localPosition.y);

		Game.Do("wait", "0.5");
		Assert.False(Shown("Transition"));
		ShowOptions();
		Game.Do("wait", "0.3");
		// 0.3 s after the options open, the tint alpha is near sin(0.3π) ≈ 0.81.
		Near(Mathf.Sin(0.3f * Mathf.PI), Go("Transition").renderer.material.GetColor("_TintColor").a, 0.1f);
		Game.Do("wait", "2");
		Assert.False(Shown("Transition"));
		// Once the fade-in ends, its component is gone and the volume has settled between 0.5 and
		// 0.54.
		Assert.Null(Go("music").GetComponent<nwSoundFadeIn>());
		Assert.InRange(Go("music").GetComponent<AudioSource>().volume, 0.5f, 0.54f);

		Start("LVL_S_05", "0.3");
		Near((Mathf.Sin(Time.time * 5) + 1) / 2, W("pointer").color.g);
		Near(0, W("levelName").alpha);
		Game.Do("wait", "1.5");
		Near(1, W("levelName").alpha);
		Near(1, W("levelNumber").alpha);
		// The REC label must keep blinking while the pause menu is open.
		Game.Do("send", "USER INTERFACE", "startRecord");
		Game.Do("send", "USER INTERFACE", "pauseMenu");
		Game.Do("wait", "2.6");
		// The clamp saturates at 0 and 1, so the range check that follows makes sure the blink is
		// caught mid-fade.
		Near(Mathf.Clamp01((1 + Mathf.Sin(Time.time)) * 5), W("REC").alpha);
		Assert.InRange(W("REC").alpha, 0.01f, 0.99f);
		Assert.False(Go("levelName").GetComponent<nwSimpleFadeIn>().enabled);
		var line = Go("guideLine").GetComponent<LineRenderer>();
		Near(0.5f, line.startColor.a);
		Assert.Equal(8, line.positions.Count);
		Near(Go("LEVEL").transform.TransformPoint(new Vector3(2, 0, 0)), line.transform.TransformPoint(line.positions[8]));
		Game.Do("wait", "3");
		Assert.False(Shown("guideLine"));

		Win();
		UIWidget bling = Go("WIN STAR1").transform.GetChild(0).GetComponent<UIWidget>();
		// The first child of the first win star brightens past half, then is destroyed within 0.5
		// s.
		Assert.True(Until(() => bling.alpha > 0.5f));
		Game.Do("wait", "0.5");
		// This uses == rather than Assert.Null because UnityEngine.Object's equality treats a
		// destroyed object as null, though the reference itself is not null.
		Assert.True(bling == null);
		NoErrors();
	}

	[Fact]
	public void LightsAndMaterialsAnimateAndAssign()
	{
		Start("LVL_S_05", "0.2");
		float t = Time.time;
		Assert.True(Shown("mobileLight"));
		Assert.All(new[] { "light1", "light2" }, n => Assert.Equal(LightShadows.None, Go(n).GetComponent<Light>().shadows));
		Assert.False(Go("ambient").GetComponent<galaxyLight_HW>().enabled);
		Color orb = Go("orbLight").GetComponent<Light>().color;
		// Both channels cycle at five radians per second: red over 0–0.67 and green over
		// 0.125–0.625.
		Near((Mathf.Sin(t * 5) + 1) / 3, orb.r);
		Near((Mathf.Cos(t * 5) + 1.5f) / 4, orb.g);
		Near(1 + Mathf.Sin(t * 3) * 0.5f, Go("flickerLight").GetComponent<Light>().intensity);
		Near(new Vector3(0.15f * t, 0.6f * t, 0), Go("flow").GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_AnimTex"));
		Win();
		// After the win, the end block has its texture and the loader has removed itself.
		Assert.NotNull(Go("qubEnd").GetComponent<Renderer>().sharedMaterial.mainTexture);
		Assert.Null(Go("qubEnd").GetComponent<qubEndTextureLoad>());

		Start("LVL_T_00", "0.2");
		var tron = Go("tronMaterials").GetComponent<tronMaterialAnimator>().tronMaterials;
		// The offsets count steps of (0.003, 0.002): at frame 10, tron[0] has taken 37 steps to
		// (0.111, 0.074), tron[3] has taken −40 and the character's first material −36.
		int f = Engine.frame;
		Vector3 step = new Vector3(0.003f, 0.002f, 0);
		Near(step * (4 * f - 3), tron[0].GetTextureOffset("_AnimTex"));
		Near(-step * (4 * f), tron[3].GetTextureOffset("_AnimTex"));
		Near(-step * (4 * f - 4), Main.charScript.characterMesh.renderer.sharedMaterials[0].GetTextureOffset("_AnimTex"));
		Game.Do("wait", "0.4");
		GameObject[] blocks = Engine.objects.Where(g => g.name == "block").ToArray();
		// The first four blocks get their materials in this order and start at alpha 0; the
		// assigner then removes itself.
		Assert.Equal(new[] { "tron_blue", "tron_cyan", "tron_purple", "tron_blue" }, blocks.Take(4).Select(b => b.renderer.sharedMaterial.name));
		Assert.Equal(0f, blocks[0].renderer.sharedMaterial.GetFloat("_Alpha"));
		Assert.Null(Go("tronMaterials").GetComponent<tronMaterialAssign>());
		Game.Do("wait", "2.4");
		// After A, D and W the character counts as occluded, and at least one of the first three
		// tron materials shows above half alpha.
		Keys("ADW");
		Assert.True(Main.characterOccluded);
		Assert.Contains(tron.Take(3), m => m.GetFloat("_Alpha") > 0.5f);
		Keys("S");
		NoErrors();

		Start("MAIN", "1.2");
		Renderer bg = Go("spaceBG").GetComponent<Renderer>();
		Assert.Equal("space", bg.sharedMaterial.mainTexture.name);
		Assert.Equal("bg (Instance)", bg.sharedMaterial.name);
		Renderer glow = Engine.objects.Last(g => g.name == "glow").renderer;
		Assert.Equal(2001, glow.sharedMaterial.renderQueue);
		glow.transform.parent.gameObject.SetActive(false);
		glow.transform.parent.gameObject.SetActive(true);
		Assert.Equal(2001, glow.sharedMaterial.renderQueue);
		Assert.Equal(new[] { "body", "face" }, Go("menuChar").renderer.sharedMaterials.Select(m => m.name));
		NoErrors();
	}

	[Fact]
	public void LifetimeAndLayoutMoveHideAndShowOnTime()
	{
		// With no wait, the galaxies are still inactive and the level list is parked 2000 units
		// below.
		Game.Start("MAIN");
		GameObject galaxies = Go("GalaxyDrag");
		Assert.False(galaxies.activeSelf);
		Near(new Vector3(0, -2000, 0), Go("levelList").transform.localPosition);
		Game.Do("wait", "0.6");
		var title = Go("titleAnim").GetComponent<Animation>();
		Assert.Equal(new[] { "titleIn" }, title.Playing);
		Assert.Equal(1f, title["titleIn"].speed);
		Assert.Null(Go("titleDelay").GetComponent<nwAnimDelay>());
		Game.Do("wait", "0.5");
		Assert.True(galaxies.activeSelf);
		Assert.True(Go("GalaxyDelay").audio.isPlaying);
		Game.Do("send", "GC_Reminder", "hide");
		Assert.False(Shown("GC_Reminder"));
		Game.Do("wait", "2");
		var ch = Go("menuChar").GetComponent<Animation>();
		Assert.Equal(new[] { "idle" }, ch.Playing);
		// The shadow's idle runs exactly one frame behind the character's.
		Near(ch["idle"].time - Time.deltaTime, Go("shadowAnim").GetComponent<Animation>()["shadowIdle"].time);
		ShowOptions();
		var oc = Go("optionsIdleChar").GetComponent<Animation>();
		Assert.Equal(new[] { "idle" }, oc.Playing);
		Assert.Equal(WrapMode.Loop, oc.wrapMode);

		Game.Start("LVL_S_05");
		Assert.Same(Camera.main.transform, Go("sky").transform.parent);
		Assert.Same(Go("LEVEL MAIN").transform, Go("decor").transform.parent);
		Game.Do("wait", "1.2");
		Transform chr = Go("CHARACTER_SYSTEM").transform;
		Assert.Same(chr, Go("trail").transform.parent);
		Near(chr.position, Go("trail").transform.position);
		Assert.DoesNotContain(Engine.objects, g => g.name == "poof");
		Game.Do("wait", "2");
		Assert.False(Shown("startHint"));
		Win();
		Assert.False(Shown("PRAISE SHADOW"));
		Game.Do("wait", "0.6");
		// 0.6 s after the win, the medal and shine sit on their slots and the shadow copies the
		// praise: Good, for the one star that Win gives.
		Assert.Same(Go("medalSlot").transform, Go("medal").transform.parent);
		Near(Go("medalSlot").transform.position, Go("medal").transform.position);
		Near(Go("shineSlot").transform.position, Go("medalShine").transform.position);
		Assert.Equal(Go("PRAISE").GetComponent<UILabel>().text, Go("PRAISE SHADOW").GetComponent<UILabel>().text);
		Assert.Equal("Good", Go("PRAISE SHADOW").GetComponent<UILabel>().text);
		NoErrors();
	}

	[Fact]
	public void MusicButtonPlaysTheNextTrackOnEachRelease()
	{
		Start("MAIN", "1");
		ShowOptions();
		AudioSource music = Go("music").audio;
		// Four presses cycle through the three tracks and wrap back to the first; each press
		// starts playback, four plays in all.
		foreach (string track in new[] { "track1", "track2", "track3", "track1" })
		{
			Game.Do("press", "musicButton");
			Assert.Equal(track, music.clip.name);
			Assert.True(music.isPlaying);
		}
		Assert.Equal(4, music.plays);
		NoErrors();
	}

	/// <summary>A fresh game with the player's scenes, then a small scene built by the given builder.</summary>
	static void Load(Action build)
	{
		// Reset clears all state; the player's scenes are registered again and the test scene is
		// added beside them, then it loads at once.
		Engine.Reset();
		Scenes.Register();
		Engine.RegisterScene("test", build);
		Engine.LoadNow("test");
	}

	[Fact]
	public void InertPartsDoNothingAndSelfRemoversLeave()
	{
		// These components are expected to stay attached and do nothing over two seconds.
		Type[] inert = { typeof(nwCinematicIntro), typeof(initLEVEL), typeof(platformCollider), typeof(nwChartBoost), typeof(levelAO), typeof(nwGuideArrowAnim) };
		GameObject target = null;
		Load(() =>
		{
			foreach (Type t in inert) Scenes.Obj(t.Name, null, t);
			Scenes.Obj("levelInfo", null, typeof(nwLevelInfo));
			Scenes.Obj("showVungleAD", null, typeof(showVungleAD));
			Scenes.Obj("overrideCamFollow", null, typeof(overrideCamFollow));
			target = Scenes.Obj("target", null);
			// Both debug lists aim at the target with (0, 45, 0), yet the target must stay at the
			// origin, unrotated.
			var dbg = Scenes.Add<s_23Debug>("s_23Debug");
			dbg.obj_rot = dbg.obj_pos = new[] { target };
			dbg.rot = dbg.pos = new[] { new Vector3(0, 45, 0) };
			// There are two copies: the second goes, and after a reload only one nwVUNGLE remains.
			Scenes.Obj("vungle1", null, typeof(nwVUNGLE));
			Scenes.Obj("vungle2", null, typeof(nwVUNGLE));
		});
		Game.Do("wait", "2");
		foreach (Type t in inert) Assert.NotNull(Go(t.Name).GetComponent(t));
		Assert.Null(Go("levelInfo").GetComponent<nwLevelInfo>());
		foreach (string n in new[] { "showVungleAD", "overrideCamFollow", "s_23Debug", "vungle2" }) Assert.False(Shown(n));
		Near(Vector3.zero, target.transform.position);
		Near(Vector3.zero, target.transform.eulerAngles);
		Engine.LoadNow("test");
		Game.Do("wait", "0.1");
		Assert.Single(Object.FindObjectsOfType(typeof(nwVUNGLE)));
		NoErrors();
	}

	/// <summary>
	/// Gives the degrees between t's rotation and one looking from t toward the point with world
	/// up; 0 means it is aimed straight at the point.
	/// </summary>
	static float Aim(Transform t, Vector3 at) => Quaternion.Angle(t.rotation, Quaternion.LookRotation(at - t.position));

	/// <summary>Group 2 on a level: the camera rig, the level centre and the camera's aim follow the
	/// character; the blob shadow stays under her and fades after a move; the backdrop follows; the
	/// portal's rays stand up after a tilt; the halo, moon decal and spot turn toward their targets.</summary>
	[Fact]
	public void LevelCameraAndShadowFollowTheCharacter()
	{
		Start("LVL_S_05", "3");
		Transform chr = Go("CHARACTER_SYSTEM").transform, rig = Go("CAMERA").transform, centre = Go("_LEVELCENTER").transform, shadow = Go("blobShadow").transform, cam = Camera.main.transform;
		Assert.InRange(rig.position.y, 0.01f, 0.3f);
		// The blob shadow sits 0.37 below the character, within 0.05, as a child of LEVEL.
		Near(chr.position - new Vector3(0, 0.37f, 0), shadow.position, 0.05f);
		Assert.Same(Go("LEVEL").transform, shadow.parent);
		Color Shade() => shadow.renderer.sharedMaterial.GetColor("_Color");
		Near(1, Shade().a);
		// A step dims the shadow to between 0.2 and 0.9; a second later it is full again and back
		// under the character.
		Game.Do("key", "A");
		Assert.InRange(Shade().a, 0.2f, 0.9f);
		Game.Do("wait", "1");
		Near(1, Shade().a, 0.05f);
		Near(chr.position - new Vector3(0, 0.37f, 0), shadow.position, 0.05f);
		Game.Do("key", "A");
		Game.Do("wait", "3");
		Vector3 c = centre.position;
		// The centre trails the character: it is past 0.2 in x yet short of the character.
		Assert.True(c.x > 0.2f && c.x < chr.position.x, "centre " + c);
		Assert.InRange(Aim(cam, centre.position), 0, 2);
		Near(chr.position / 5, Go("backdrop").transform.position, 0.3f);
		Assert.InRange(Aim(Go("halo").transform, cam.position), 0, 1);
		Assert.InRange(Aim(Go("spot").transform, chr.position), 0, 0.1f);
		Assert.Same(Go("LEVEL").transform, Go("moonDecal").transform.parent);
		Assert.InRange(Aim(Go("moonDecal").transform, cam.position), 0, 0.5f);

		Transform rays = Go("portalRays").transform;
		Vector3 s = Camera.main.WorldToScreenPoint(chr.position);
		// A 400 px downward drag that starts 200 px right of and 150 px above the character on
		// screen; S writes the numbers in the invariant culture.
		Game.Do("drag", S(s.x + 200), S(s.y + 150), S(s.x + 200), S(s.y - 250));
		Game.Do("wait", "1");
		// The level turns 90 degrees, compared after rounding to one decimal place; the rays then
		// point straight up.
		Assert.Equal(90f, Quaternion.Angle(Main.levelContainer.transform.rotation, Quaternion.identity), 1);
		Near(Vector3.up, rays.forward, 0.01f);
		NoErrors();
	}

	/// <summary>Group 7 on a level: the face sheet plays idle on the face material and other ranges return
	/// to it; the idle clip's face_idle event restarts the face; at the win the clone in the win screen
	/// plays fallWin with the star count, with the end face, then idles.</summary>
	[Fact]
	public void TheFaceAnimatesAndTheWinCharacterPlaysItsWin()
	{
		Game.Start("LVL_S_05");
		// A fixed seed makes the scripts' random draws repeat from run to run.
		UnityEngine.Random.InitState(3);
		var seen = new List<int>();
		Material face = null;
		// Steps 1/30 s frames and records the face frame each time it differs from the last one
		// recorded.
		void Play(float seconds)
		{
			seen.Clear();
			for (float t = 0; t < seconds; t += 1 / 30f)
			{
				Engine.Step(1 / 30f);
				face = Main.charScript.characterFaceMaterial;
				Vector2 o = face.GetTextureOffset("_MainTex");
				// A 16 by 16 sheet, numbered from 1 at the top left: offset (0.125, 0.875) gives
				// row 15 − 14 = 1 and column 2, so frame 1 × 16 + 2 + 1 = 19.
				int i = (15 - Mathf.RoundToInt(o.y * 16)) * 16 + Mathf.RoundToInt(o.x * 16) + 1;
				if (seen.Count == 0 || seen[seen.Count - 1] != i) seen.Add(i);
			}
		}
		Play(1.6f);
		Assert.Equal(Enumerable.Range(1, 14), seen.SkipWhile(i => i != 1).Take(14));
		Assert.Contains(Go("CHARACTER").GetComponent<faceAnimPlayer>().faceAnimator, Go("_MAIN SCRIPT").components);
		Play(0.5f);
		Assert.Equal("idle1", Main.charScript.charAnimations.Playing.Single());
		Assert.Equal(new[] { 1, 2, 3 }, seen.SkipWhile(i => i != 1).Take(3));
		Game.Do("send", "_MAIN SCRIPT", "setAnimation", "idle_look");
		Play(4);
		// idle_look plays frames 70 to 96, then returns to frames 1 and 2.
		Assert.Equal(Enumerable.Range(70, 27).Concat(new[] { 1, 2 }), seen.SkipWhile(i => i != 70).Take(29));

		Keys("AAWWDSDW");
		Transform holder = Go("char_holder").transform;
		GameObject clone = holder.GetChild(0).gameObject;
		Assert.Equal("CHARACTER", clone.name);
		Assert.Equal(11, clone.layer);
		Renderer body = clone.transform.GetChild(0).renderer;
		Animation anim = clone.animation;
		Assert.True(Until(() => Shown("WIN UI 3D")));
		Game.Do("wait", "0.2");
		// 0.2 s after the 3D win screen shows, the body is still hidden; 0.3 s later fallWin3
		// plays with the body shown, the character's materials on it and a face frame from 90 to
		// 95.
		Assert.False(body.enabled);
		Play(0.3f);
		Assert.Equal("fallWin3", anim.Playing.Single());
		Assert.True(body.enabled);
		Assert.Equal(Main.charMaterials, body.sharedMaterials);
		Assert.InRange(seen.Last(), 90, 95);
		Game.Do("wait", "2.4");
		Assert.Equal("idle", anim.Playing.Single());
		Assert.Equal(WrapMode.Loop, anim.wrapMode);
		NoErrors();

		// A body mesh without child transforms, as a skinned mesh usually comes, is found as well.
		Game.Start("LVL_S_05");
		Go("Antenna1").transform.parent = Go("CHARACTER").transform;
		Win();
		Game.Do("wait", "0.5");
		// The body is again the clone's first child, shown with the character's materials.
		body = Go("char_holder").transform.GetChild(0).GetChild(0).renderer;
		Assert.True(body.enabled);
		Assert.Equal(Main.charMaterials, body.sharedMaterials);
		NoErrors();
	}
}
