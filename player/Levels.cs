// The level scenes ("LVL_" + each level of the Galaxies table), built as the game's level scenes hold
// them: "USER INTERFACE" (first, so the achievement banner is set up before nwMAIN reports), "_MAIN SCRIPT",
// "CHARACTER_SYSTEM", "GALAXY_THEME_MANAGER", "LEVEL" (container, rotate dummy, "LEVEL MAIN" with the blocks
// and level objects of a layout), "_LEVELCENTER", "_LIGHTS", "CAMERA" and "2D Camera"; and the resources a
// level loads. Missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Theme = galaxyThemeManager.galaxyTheme;

static partial class Scenes
{
	/// <summary>Level layouts, a top view: W walks up a line, A left along it. Cells: '.' nothing, '#' floor
	/// block, '2' wall (two blocks high), 'u' floor under a ceiling block, 'S' start,
	/// '*' star, 'E' level end, 'w' switch (moves every 'g' gate up one), 'g' sunken gate, 'p' portal to
	/// 'q' (and back), 'b' springboard, 'm' moving platform (two cells along -z), 'h' hidden object, 'd'
	/// hole over the darwin trigger, 'c' crumbling block, 'L' lava block on the floor.</summary>
	internal static readonly Dictionary<string, string[]> LevelLayouts = new Dictionary<string, string[]>
	{
		["plain"] = new[] { "*#E#.", "##*2.", "*#S#2", "#.###", "#####" },
		["objects"] = new[] { "q..p...", "..hu..*", ".b#Sw*E", "...*d..", "...m...", ".......", ".....g." },
		["core"] = new[] { "#*E#", "#SL#", "#c##" },
	};

	/// <summary>
	/// "S_04" takes the objects layout, any name starting with "C_" (for example "C_01") takes
	/// core, and every other level takes plain; each result is a key of LevelLayouts.
	/// </summary>
	internal static string LevelLayoutOf(string level) => level == "S_04" ? "objects" : level.StartsWith("C_") ? "core" : "plain";

	static partial void RegisterLevels()
	{
		// One scene is registered per level of each galaxy, named "LVL_" plus the level, and built
		// only when that scene is loaded.
		foreach (var g in Galaxies)
			foreach (string l in g.levels)
			{
				// Locals copied per iteration so each registered lambda keeps its own level and
				// theme for the time it runs.
				string level = l;
				Theme theme = g.theme;
				Engine.RegisterScene("LVL_" + level, () => BuildLevel(level, theme));
			}
		Resources.assets["blobShadow"] = Engine.Prefab(() => Rend(Obj("blobShadow", null, typeof(nwShadowScript)), Mat("shadow")));
		Resources.assets["DUST_PREFAB"] = Engine.Prefab(() => new GameObject("DUST_PREFAB"));
	}

	/// <summary>Builds a level scene from its layout (by default the level's own), with the level's own mesh
	/// (the object named after the scene, which the disco copies; its collider is off).</summary>
	internal static Level BuildLevel(string levelName, Theme theme, string[] layout = null)
	{
		// An explicit layout wins; otherwise the lookup always succeeds, since LevelLayoutOf only
		// returns keys of LevelLayouts.
		var l = new Level(theme, layout ?? LevelLayouts[LevelLayoutOf(levelName)]);
		// This mesh is made after the constructor has run AddLevelComponents, so none of those
		// component builders can see it.
		Rend(Obj("LVL_" + levelName, l.levelMain.transform, typeof(MeshCollider)), Mat("levelMesh")).collider.enabled = false;
		return l;
	}

	/// <summary>A built level and its key objects, for the parts that build on it.</summary>
	internal sealed class Level
	{
		internal readonly nwMAIN main;
		internal readonly nwCharacter character;
		internal readonly nwGUI gui;
		internal readonly GameObject container, dummy, levelMain, camera;
		/// <summary>
		/// One material shared by every block, the lava, the moving platforms and the current
		/// theme's levelMaterial.
		/// </summary>
		readonly Material levelMat = Mat("level", "nw/CubeShader");
		/// <summary>The objects made for each layout cell kind, in layout order.</summary>
		internal readonly Dictionary<char, List<GameObject>> cells = new Dictionary<char, List<GameObject>>();

		/// <summary>
		/// Clips for the character's animation; with Anim below, the step clips last 0.3 s and all
		/// the others 1 s.
		/// </summary>
		static readonly string[] CharClips = "idle idle1 idle2 idle3 idle4 step1 step2 run jump_spring jump_start jump_fall portal fall fall2 level_end intro dance1 dance2 dance3 fallWin fallWin2 fallWin3".Split(' ');
		/// <summary>
		/// Achievement ids, used for the in-level achievement entries and for the "ach/" textures
		/// registered with the after-level screens.
		/// </summary>
		internal static readonly string[] Achievements = "darwin animal bang heisenberg boson bridge lightyear horizon singularity velocity traveller walker nucleo one infinity spacecadet redshift qgrav mverse voyager operator super hyper jackpot".Split(' ');

		static AudioSource Sound(GameObject go, string clip)
		{
			// An existing AudioSource is reused, so calling Sound twice on one object leaves only
			// the second clip.
			AudioSource a = go.audio ?? go.AddComponent<AudioSource>();
			a.clip = new AudioClip(clip, 0.5f);
			return a;
		}
		static Animation Anim(GameObject go, params string[] clips) => Scenes.Anim(go, clips.Select(c => (c, c.StartsWith("step") ? 0.3f : 1f, WrapMode.Default)).ToArray());
		static T Trigger<T>(GameObject go) where T : Collider
		{
			// Reuses a collider of that type if the object has one, then makes it a trigger either
			// way.
			T c = go.GetComponent<T>() ?? go.AddComponent<T>();
			c.isTrigger = true;
			return c;
		}

		/// <summary>
		/// The order matters: later steps read fields set by earlier ones, and AddLevelComponents
		/// comes last because it reads every field of this Level.
		/// </summary>
		internal Level(Theme theme, string[] layout)
		{
			int ti = (int)theme;
			// Five themes, index i; only the current theme's levelMaterial is the shared levelMat,
			// the others are new materials. For i = 2 the ambient light is (0.4, 0.3, 0.5) and the
			// timer colour (1, 0.4, 0).
			galaxyThemeIngame[] themes = Enumerable.Range(0, 5).Select(i => new galaxyThemeIngame
			{
				theme = (Theme)i, characterBody = Mat("body" + i), characterFace = Mat("face" + i),
				levelMaterial = i == ti ? levelMat : Mat("level" + i, "nw/CubeShader"),
				ambientLight = new Color(0.2f + i * 0.1f, 0.3f, 0.5f), arrowColor = new Color(1, 1, 1, 0.5f),
				arrowColorHighlight = new Color(0, 1, 0.2f * i, 1), timerColor = new Color(1, 0.2f * i, 0),
			}).ToArray();

			gui = BuildInterface();
			GameObject ms = Obj("_MAIN SCRIPT", null, typeof(nwMAIN));
			main = ms.GetComponent<nwMAIN>();
			main.currentTheme = theme;

			GameObject cs = Obj("CHARACTER_SYSTEM", null, typeof(nwCharacter), typeof(SphereCollider), typeof(CharacterController), typeof(Rigidbody), typeof(AudioSource));
			// Tagged "Player" and referenced by main.mainCharacter.
			cs.tag = "Player";
			main.mainCharacter = cs;
			character = cs.GetComponent<nwCharacter>();
			character.stepAudio = new AudioClip("step", 0.2f);
			character.fallAudio = new AudioClip("fall", 1f);
			character.fxMATS = new[] { Mat("charFX"), Mat("charFaceFX") };
			character.antennaAnim = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1), new Keyframe(1, 0));
			// Hierarchy: CHARACTER_SYSTEM > character_orient > CHARACTER (holds the clips) >
			// qub_character (the two-material renderer).
			GameObject fbx = Place("CHARACTER", Place("character_orient", cs.transform).transform);
			Anim(fbx, CharClips);
			GameObject qub = Place("qub_character", fbx.transform, typeof(SkinnedMeshRenderer));
			qub.renderer.sharedMaterials = new[] { Mat("qub_body"), Mat("qub_face") };
			// Antenna1 sits 0.85 above the body's origin and Antenna_E a further 0.2 above
			// Antenna1, both as local offsets.
			At(Place("Antenna_E", At(Place("Antenna1", qub.transform), new Vector3(0, 0.85f, 0)).transform), new Vector3(0, 0.2f, 0));
			// Every Transform that GetComponentsInChildren returns for the character system is
			// moved to layer 8.
			foreach (Component t in cs.GetComponentsInChildren(typeof(Transform))) t.gameObject.layer = 8;

			main.USER_INTERFACE = gui;
			Put<galaxyThemeManager>("GALAXY_THEME_MANAGER").themes = themes;

			GameObject level = Obj("LEVEL", null);
			container = Place("LEVEL CONTAINER", level.transform);
			dummy = Place("_rotateDummy", level.transform);
			levelMain = Place("LEVEL MAIN", container.transform);
			main.levelContainer = container;
			main._rotateDummy = dummy;
			// Centring: cx is half the longest row (integer division) and cz half the row count,
			// and cell (r, c) goes to x = cx - c, z = cz - r. In the 5 × 5 plain layout cx = cz =
			// 2, so the 'S' at row 2, column 2 lands at the origin.
			int cx = layout.Max(r => r.Length) / 2, cz = layout.Length / 2;
			for (int r = 0; r < layout.Length; r++)
				for (int c = 0; c < layout[r].Length; c++) Cell(layout[r][c], new Vector3(cx - c, 0, cz - r), cs);
			// Runs after every cell exists, so each switch gets every gate of the layout (an empty
			// array if there are none), each raised one unit.
			foreach (GameObject s in Of('w'))
				s.GetComponent<nwSwitch>().Objects2Switch = Of('g').Select(gt => new nwSwitch.switchObject { OBJ = gt, goalPositionRelative = Vector3.up }).ToArray();
			// Every 'p' (named "portal") leads to the first 'q' and every 'q' to the first 'p';
			// without a partner the destination is null.
			foreach (GameObject p in Of('p').Concat(Of('q')))
				p.GetComponent<nwPortal>().destinationPortal = Of(p.name == "portal" ? 'q' : 'p').FirstOrDefault()?.GetComponent<nwPortal>();

			Obj("_LEVELCENTER", null);
			Transform lights = Obj("_LIGHTS", null).transform;
			Put<Light>("light1", lights);
			Put<Light>("light2", lights).intensity = 0.5f;
			camera = Obj("CAMERA", null);
			main.cameraAnimations = Anim(camera, "cameraRES", "cameraOUT");
			Camera cam = Put<Camera>("Main Camera", camera.transform);
			cam.tag = "MainCamera";
			cam.fieldOfView = 40f;
			// The camera sits 14 units back along the rig's local -z, and the rig is pitched 35°
			// and turned 135°.
			cam.transform.localPosition = new Vector3(0, 0, -14);
			camera.transform.rotation = Quaternion.Euler(35, 135, 0);
			// Clearing only depth makes the 2D camera draw over what the main camera has drawn.
			Put<Camera>("2D Camera").clearFlags = CameraClearFlags.Depth;
			// Last, because the component builders read gui, main, character, container,
			// levelMain, camera and the cells.
			AddLevelComponents(this);
		}

		/// <summary>The objects made for a cell kind (none if the layout has none).</summary>
		internal List<GameObject> Of(char k) => cells.TryGetValue(k, out List<GameObject> l) ? l : new List<GameObject>();

		/// <summary>A block of the level's material at p in "LEVEL MAIN".</summary>
		internal GameObject Block(Vector3 p) => Rend(At(Place("block", levelMain.transform, typeof(BoxCollider)), p), levelMat);

		/// <summary>
		/// An object of the given components named name, in "LEVEL MAIN" at p.
		/// </summary>
		GameObject Thing(string name, Vector3 p, params Type[] types) => At(Place(name, levelMain.transform, types), p);

		void Cell(char k, Vector3 p, GameObject cs)
		{
			Vector3 up = Vector3.up;
			// These kinds stand on a floor block half a unit below the cell centre; 'g', 'm', 'd'
			// and '.' get no floor.
			if ("#2uS*EwpqbhcL".IndexOf(k) >= 0)
			{
				GameObject floor = Block(p - up * 0.5f);
				// Only the floor carries the Crumbling tag; 'c', like '#', leaves go null, so
				// neither is recorded in cells.
				if (k == 'c') floor.tag = "Crumbling";
			}
			GameObject go = null;
			switch (k)
			{
				// The wall's second block sits on top of the floor block, making the cell two
				// blocks high.
				case '2': go = Block(p + up * 0.5f); break;
				// At +1.5 the ceiling leaves one block of free space above the floor.
				case 'u': go = Block(p + up * 1.5f); break;
				// The gate sits at -1.5, one unit below the floor blocks at -0.5; a switch raises
				// it by exactly one, to floor level.
				case 'g': go = Block(p - up * 1.5f); break;
				// The start only moves the character onto the floor; nothing is recorded in cells.
				case 'S': cs.transform.position = p + up * 0.5f; break;
				case 'L':
					go = Rend(Thing("lava", p + up * 0.5f, typeof(MeshFilter), typeof(MeshCollider)), levelMat);
					// The filter and the collider share this one mesh object.
					var mesh = new Mesh { name = "lava", uv = new Vector2(0.9f, 0.1f) };
					go.GetComponent<MeshFilter>().mesh = mesh;
					go.GetComponent<MeshCollider>().sharedMesh = mesh;
					break;
				case '*':
					go = Thing("star", p + up * 0.5f, typeof(AudioSource), typeof(nwCollectable));
					go.tag = "CollectableItem";
					Trigger<SphereCollider>(go).radius = 0.4f;
					Sound(go, "star");
					var star = go.GetComponent<nwCollectable>();
					star.collectMesh = Rend(Place("starMesh", go.transform), Mat("star"));
					star.particlesCollect = Off(Place("collectFX", go.transform, typeof(ParticleSystem))).GetComponent<ParticleSystem>();
					star.particlesAfter = Off(Place("afterFX", go.transform, typeof(ParticleSystem))).GetComponent<ParticleSystem>();
					break;
				case 'E':
					// The level end stands at the cell centre itself, not raised like the star,
					// and is tagged "Finish".
					go = Thing("LEVEL_END", p, typeof(AudioSource), typeof(nwLevelEnd));
					go.tag = "Finish";
					Trigger<BoxCollider>(go);
					Anim(go, "portalStartAnim", "levelEndAnim");
					var end = go.GetComponent<nwLevelEnd>();
					end.portalOpenSound = new AudioClip("portalOpen", 1f);
					end.winSound = new AudioClip("win", 1f);
					end.inActiveSound = new AudioClip("inactive", 0.5f);
					end.activeColor = new Color(0, 0.6f, 1);
					end.inactiveColor = new Color(1, 0.2f, 0);
					end.cubeRend = Rend(Place("portalCube", go.transform), Mat("portalCube")).renderer;
					end.levelFloor = Rend(Place("portalFloor", go.transform), Mat("portalFloor")).renderer;
					end.particleSys = Rend(Place("portalFX", go.transform, typeof(ParticleSystem)), Mat("portalFX")).GetComponent<ParticleSystem>();
					Place("lvlEndLight", go.transform, typeof(Light));
					end.redTexture = Tex(); end.blueTexture = Tex(); end.redParticleTexture = Tex(); end.blueParticleTexture = Tex();
					end.floorActive = Tex(); end.floorInactive = Tex();
					break;
				case 'w':
					go = Thing("switch", p, typeof(nwSwitch));
					Trigger<BoxCollider>(go).size = new Vector3(0.8f, 0.4f, 0.8f);
					var sw = go.GetComponent<nwSwitch>();
					sw.switchBtn = Rend(Place("switchBtn", go.transform), Mat("switchBtn"));
					Sound(sw.switchBtn, "switch");
					// Empty for now; the real gate list is assigned once all cells are built.
					sw.Objects2Switch = new nwSwitch.switchObject[0];
					break;
				case 'p':
				case 'q':
					// Both portal kinds sit 0.2 below the cell centre; only the exit 'q' is turned
					// 90° by rotationOffset.
					go = Thing(k == 'p' ? "portal" : "portal_exit", p - up * 0.2f, typeof(nwPortal));
					go.tag = "Portal";
					Trigger<BoxCollider>(go);
					Sound(Place("portalSound", go.transform), "teleport");
					var portal = go.GetComponent<nwPortal>();
					portal.portalDirection = nwPortal.direction.up;
					if (k == 'q') portal.rotationOffset = new Vector3(0, 90, 0);
					break;
				case 'b':
					go = Thing("springboard", p - up * 0.2f, typeof(nwSpringBoard));
					go.tag = "Springboard";
					Trigger<BoxCollider>(go).size = new Vector3(0.8f, 0.6f, 0.8f);
					Sound(go, "spring");
					Anim(go, "springBoard");
					Place("springBase", go.transform);
					Rend(Place("springTop", go.transform), Mat("springTop"));
					go.GetComponent<nwSpringBoard>().springTextures = new Texture[] { Tex(), Tex(), Tex() };
					break;
				case 'm':
					// At -0.5 the platform is level with the floor blocks and travels 2 units
					// along -z.
					go = Thing("platform", p - up * 0.5f, typeof(nwMovingPlatform));
					var mp = go.GetComponent<nwMovingPlatform>();
					mp.direction = -Vector3.forward;
					mp.travelDistance = 2;
					Rend(Place("MovingPlatform", go.transform, typeof(BoxCollider)), levelMat);
					break;
				case 'h':
					go = Thing("hidden", p + up * 0.5f, typeof(nwSpecialObject));
					Trigger<SphereCollider>(go).radius = 0.4f;
					Sound(go, "hidden");
					go.GetComponent<nwSpecialObject>().SREND = Rend(Place("hiddenMesh", go.transform), Mat("hidden")).renderer;
					break;
				case 'd':
					// The darwin trigger lies 3 units below the cell, under the hole.
					go = Thing("darwin", p - up * 3f, typeof(darwin));
					Trigger<BoxCollider>(go);
					break;
			}
			// '.', '#', 'c', 'S' and any unknown character record nothing; other kinds are listed
			// in layout order.
			if (go == null) return;
			if (!cells.ContainsKey(k)) cells[k] = new List<GameObject>();
			cells[k].Add(go);
		}

		/// <summary>"USER INTERFACE": nwGUI with its HUD, pause menu, win screen, fades and achievements.</summary>
		static nwGUI BuildInterface()
		{
			// The interface stands at y = 500, above the level.
			GameObject ui = At(Obj("USER INTERFACE", null, typeof(nwGUI)), new Vector3(0, 500, 0));
			Transform u = ui.transform;
			nwGUI gui = ui.GetComponent<nwGUI>();
			gui.awardTextSound = new[] { new AudioClip("award1", 1f), new AudioClip("award2", 1f), new AudioClip("award3", 1f) };
			gui.music = Put<AudioSource>("music", u);
			gui.music.clip = new AudioClip("music", 120f);

			gui.gameUI = Put<UIPanel>("GAME UI", u);
			Transform g = gui.gameUI.transform;
			gui.ingameTimer = Put<UILabel>("TIMER", g);
			// Each of the three HUD stars has a glow that starts inactive; its activator switches
			// on the glow object and its scale tween.
			gui.stars = Enumerable.Range(1, 3).Select(i =>
			{
				GameObject s = Place("STAR" + i, g, typeof(UISprite), typeof(nwStarUI_Activator));
				var tween = Tw<TweenScale>(Off(Place("STAR GLOW" + i, s.transform, typeof(UISprite))));
				var act = s.GetComponent<nwStarUI_Activator>();
				act.objToActivate = new[] { tween.gameObject };
				act.scriptsToActivate = new UITweener[] { tween };
				return s.GetComponent<UISprite>();
			}).ToArray();
			gui.starsBG = Put<UISprite>("STARS BG", g);
			Transform lives = Place("LIVES", g).transform;
			gui.lives = Enumerable.Range(1, 3).Select(i => Put<UITexture>("LIFE" + i, lives)).ToArray();
			gui.pauseUI_Handle = Put<UISprite>("PAUSE BUTTON", g);
			gui.PHONEUI = Place("PHONE UI", g);
			gui.TABLETUI = Place("TABLET UI", g);
			gui.DPADUI = Place("DPAD UI", g);
			gui.arrowSprites = new[] { "TL", "TR", "BL", "BR" }.Select(n => Place("ARROW_" + n, gui.DPADUI.transform, typeof(UISprite), typeof(UIButtonColor), typeof(BoxCollider)).GetComponent<UISprite>()).ToArray();
			// The colliders follow the sprites' order TL, TR, BL, BR, so index i of each array is
			// the same arrow.
			gui.arrowColliders = gui.arrowSprites.Select(s => s.collider).ToArray();
			var highlighter = Put<rotationHighlighter>("ROTATION ARROWS", g);
			// Six rotation arrows, all children of the highlighter.
			highlighter.arrows = Enumerable.Range(0, 6).Select(i => (UIWidget)Put<UISprite>("ROT ARROW" + i, highlighter.transform)).ToArray();
			gui.rotationHighlighter = highlighter;
			var rot = Put<rotationToggle>("ROT TOGGLE", g);
			rot.icon = Put<UITexture>("ROT ICON", rot.transform);
			rot.tiptext = Put<UILabel>("ROT TIP", g);
			rot.icon_ss = Tex();
			rot.icon_sw = Tex();

			gui.portalTip = Fade(Off(Place("PORTAL TIP", u, typeof(UILabel))), 1f, 0f, 3f);
			gui.customText = Put<UILabel>("CUSTOM TEXT", u);
			Off(gui.customText.gameObject);
			gui.debugLabel = Put<UILabel>("DEBUG LABEL", u);
			gui.walkIndicator = Off(Rend(Place("WALK INDICATOR", u), Mat("walkIndicator")));
			gui.rec = Off(Put<UISprite>("REC", u).gameObject).GetComponent<UISprite>();
			gui.blackFade = Put<UIPanel>("BLACK FADE", u);
			gui.whiteFade = Put<UIPanel>("WHITE FADE", u);

			gui.pausePanel = Put<UIPanel>("PAUSE MENU", u);
			Transform pm = gui.pausePanel.transform;
			gui.pauseText = Label("PAUSE TEXT", pm, "PAUSE");
			gui.tipText = Put<UILabel>("TIP TEXT", pm);
			var sceneName = Put<nwSceneName>("LEVEL NAME", pm);
			sceneName.myLabel = sceneName.gameObject.AddComponent<UILabel>();
			gui.ctrlCFG_Pause = Put<UILabel>("CONTROLS", pm);
			gui.musicSprite = Put<UISprite>("MUSIC BUTTON", pm);
			gui.pauseSubMenu = Place("PAUSE SUBMENU", pm);
			gui.pauseTweener = Tw<TweenPosition>(Place("PAUSE SLIDE", pm));
			Put<goToMAIN_MENU>("MENU BUTTON", pm).menuActionType = goToMAIN_MENU.actionType.GALAXY_SELECTION;
			Put<goToMAIN_MENU>("LEVELS BUTTON", pm).menuActionType = goToMAIN_MENU.actionType.LEVEL_SELECTION;
			Put<everyPlayPauseMenu>("EVERYPLAY", pm).objList = new[] { Place("REC BUTTON", pm, typeof(UISprite)) };

			gui.winUI = Place("WIN UI", u);
			Transform w = gui.winUI.transform;
			gui.levelEndButtons = Place("WIN BUTTONS", w);
			gui.levelEndWinStars = Enumerable.Range(1, 3).Select(i => Place("WIN STAR" + i, w, typeof(UISprite))).ToArray();
			gui.LvlEndStars = Enumerable.Range(1, 3).Select(i => Put<UISprite>("END STAR" + i, w)).ToArray();
			gui.perfectRun = Place("PERFECT RUN", w);
			gui.perfectRun2 = Place("PERFECT RUN 2", w);
			gui.levelEndTimeInfo = Place("TIME INFO", w);
			gui.win_STEP2 = Place("WIN STEP2", w);
			// The praise object also carries an AudioSource, alongside its label.
			gui.praiseLabel = Place("PRAISE", w, typeof(UILabel), typeof(AudioSource)).GetComponent<UILabel>();
			gui.praiseTexts = new[] { "Good", "Great", "Excellent" };
			gui.juriPerfectRun = true;
			gui.timeWin = Put<UILabel>("TIME WIN LABEL", Off(Place("TIME WIN", w)).transform);
			gui.timeFail = Put<UILabel>("TIME FAIL LABEL", Off(Place("TIME FAIL", w)).transform);
			gui.timeTweenAnim = Tw<TweenPosition>(Place("TIME TWEEN", w));
			gui.winBG_Texture = Put<UITexture>("WIN BG", w);
			gui.galaxyObjectsToColor = new[] { gui.winBG_Texture };
			gui.galaxyColors = new[] { new Color(0.2f, 0.6f, 1f, 1f), new Color(0.4f, 1f, 0.4f, 1f), new Color(0.3f, 0.5f, 1f, 0.8f) };
			gui.starglowSprite = Put<UISprite>("WIN STAR GLOW", w);
			gui.EP_TEX = Put<UITexture>("EP TEX", w);
			gui.EP2_Buttons = Place("EP BUTTONS", w);
			gui.EveryPlayStep = Off(Place("EP STEP", w));
			Place("EP STEP ANIM", gui.EveryPlayStep.transform);

			// The slot machine keeps a reference back to nwGUI and shares its PERFECT RUN object.
			var slot = Put<slotScript>("CASINO", w);
			Transform c = slot.transform;
			slot.nwUI = gui;
			slot.reels = Enumerable.Range(1, 3).Select(i => Rend(Place("REEL" + i, c), Mat("reel"))).ToArray();
			slot.casinoParticles = Put<ParticleSystem>("CASINO FX", c);
			slot.reelLoopSound = new AudioClip("reelLoop", 1f);
			slot.reelStopSound = new AudioClip("reelStop", 0.2f);
			slot.winSound = new AudioClip("jackpot", 2f);
			slot.a = Put<AudioSource>("CASINO SOUND", c);
			slot.b = Put<AudioSource>("REEL SOUND", c);
			slot.casinoTexts = Place("CASINO TEXTS", c);
			slot.bigText = Label("CASINO TITLE", slot.casinoTexts.transform, "???");
			slot.anim = Anim(slot.bigText.gameObject, "casinoWin");
			slot.smallText = Label("CASINO HINT", slot.casinoTexts.transform, "Three alike win all stars").gameObject;
			slot.noSpinsLeft = Fade(Label("NO SPINS LEFT", c, "No spins left").gameObject, 1f, 0f);
			slot.fadeout = Put<nwSimpleFadeIn>("CASINO COVER", c);
			slot.fadeout.widgetsToFade = new UIWidget[] { slot.fadeout.gameObject.AddComponent<UISprite>() };
			// The cover's sprite starts fully transparent and its fader starts disabled.
			slot.fadeout.widgetsToFade[0].alpha = 0f;
			slot.fadeout.enabled = false;
			slot.pefectRun = gui.perfectRun;

			GameObject win3D = Place("WIN UI 3D", u);
			gui.winUI3D = win3D;
			// One inactive object per theme, with index i matching (Theme)i and its name ending in
			// the theme's name.
			gui.galaxyWinStuff = Enumerable.Range(0, 5).Select(i => Off(Place("GALAXY WIN " + (Theme)i, win3D.transform))).ToArray();
			gui.characterWin3D = Place("CHAR WIN 3D", u);
			gui.charHolder = Place("char_holder", gui.characterWin3D.transform).transform;
			Place("timeMedal", gui.characterWin3D.transform, typeof(AudioSource));
			// AddWinCharacter later finds this component under CHAR WIN 3D and sets its holder.
			Put<charWinScreen_Init>("WIN CHARACTER", gui.characterWin3D.transform);

			var ach = Put<nwAchievements>("ACHIEVEMENTS", u);
			gui.nwSocial = ach;
			ach.posTweener = Tw<TweenPosition>(Place("ACH BANNER", ach.transform));
			Transform banner = ach.posTweener.transform;
			ach.title = Put<UILabel>("ACH TITLE", banner);
			ach.desc = Put<UILabel>("ACH DESC", banner);
			ach.image = Put<UITexture>("ACH IMAGE", banner);
			ach.widgets = new UIWidget[] { ach.title, ach.desc, ach.image };
			ach.PS = Place("ACH FX", ach.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			// Each achievement uses its id as its name, full name and description.
			ach.achievements = Achievements.Select(n => new achievement { name = n, full_name = n, description = n }).ToArray();
			return gui;
		}
	}
}
