// The scenes' small components (screen fit, camera and shadow, motion, fades, lights, lifetime, the
// character's face, music), placed where the game's scenes hold them: AddMenuComponents ends the menu
// builder, AddLevelComponents the level builder, while the scene is built, so Awake sees the wired fields.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Theme = galaxyThemeManager.galaxyTheme;

static partial class Scenes
{
	static partial void RegisterComponents() => Resources.assets["qubEnd"] = new TextAsset("qubEnd", new byte[0]);

	/// <summary>Every component of the menu scene, on the menu's own objects or on placeholders for the
	/// missing art: the menu's music, the menu character, then each group.</summary>
	internal static void AddMenuComponents(MENU m)
	{
		Transform cam = m.posTweener.transform, ui = cam.parent;
		var music = Put<AudioSource>("music", ui);
		music.clip = new AudioClip("menuMusic", 60);
		Animation ch = Anim("menuChar", ui, "idle", 2);
		AddMenuFit(m, ui);
		AddMenuMotion(ui, cam, ch.transform);
		AddMenuFades(m, ui, music);
		AddMenuLayout(m, ui, ch);
		AddMenuMaterials(ui, m.galaxyManager.GalaxyObj, ch.gameObject.AddComponent<SkinnedMeshRenderer>());
		AddMusicButton(m.OPTIONS.transform, music);
	}

	/// <summary>Every component of a level scene: the face animator on "_MAIN SCRIPT", then each group on
	/// the level's objects or on placeholders.</summary>
	internal static void AddLevelComponents(Level l)
	{
		nwGUI gui = l.gui;
		Transform level = l.container.transform.parent;
		Theme theme = l.main.currentTheme;
		GameObject end = l.Of('E').FirstOrDefault();
		AddFaceAnimator(l.main.gameObject);
		AddLevelFit(gui, theme == Theme.TRON ? 45 : 0);
		AddLevelCamera(l, end);
		AddFacers(level, end, l.character.transform);
		AddLevelMotion(l.Of('*'), end);
		AddLevelFades(gui, level);
		AddStarBlings(gui.levelEndWinStars.Select(s => s.transform).ToArray());
		AddWinLayout(gui);
		AddQubEnd(gui.winUI.transform);
		AddLevelLights(level, end, theme);
		if (theme == Theme.TRON) AddTronMaterials(level, Engine.objects.Where(g => g.transform.parent == l.levelMain.transform && g.name == "block").ToArray());
		AddLevelLayout(level);
		AddWinCharacter(gui);
	}

	/// <summary>Menu screen fit on the UI root: tablet or phone layout, the background sized to the
	/// screen, sun, logo, the options button aligned to the right anchor; drag momentum on the galaxy
	/// panel; the wheel scale on the galaxy card that nwGalaxyManager clones.</summary>
	static void AddMenuFit(MENU m, Transform ui)
	{
		var t = Put<ifTablet>("ifTablet", ui);
		t.tabletObject = Place("tablet", t.transform);
		t.phoneObject = Place("phone", t.transform);
		m.BG_colorTween.gameObject.AddComponent<bgScaler>();
		Put<sun>("sun", ui).transform.localPosition = new Vector3(-200, 150, 0);
		var logo = Put<dpiScaler>("logo", ui);
		logo.X = logo.Y = true;
		var anchor = Put<UIAnchor>("anchor_right", ui);
		anchor.transform.localPosition = new Vector3(Screen.width / 2f, 0, 0);
		var al = Put<nwAlign>("optionsButton", ui);
		al.alignBy = anchor; al.x = true; al.xOffset = 0.1f;
		UIDraggablePanel drag = m.galaxyManager.dragPanel;
		drag.gameObject.AddComponent<dpiDragValue>().uiDragPanel = drag;
		m.galaxyManager.GalaxyObj.AddComponent<cartWheelMenuScaler>();
	}

	/// <summary>Level screen fit: the touch area sized to the screen, the pause button, rotation arrows
	/// and timer scaled by it; where the galaxy sets its own view (fov &gt; 0), the camera's zoom and
	/// field of view.</summary>
	static void AddLevelFit(nwGUI gui, float fov)
	{
		var sc = Put<nwScreenCollider>("TOUCH AREA", gui.transform);
		sc.col = sc.gameObject.AddComponent<BoxCollider>();
		gui.pauseUI_Handle.gameObject.AddComponent<nwScaleByScreenSize>();
		gui.rotationHighlighter.gameObject.AddComponent<screenRatioScaler>();
		gui.ingameTimer.gameObject.AddComponent<screenSizeScaler>();
		if (fov <= 0) return;
		Put<cameraInit>("cameraInit").zoomOut = 1;
		var f = Put<overrideFOV>("overrideFOV");
		f.theCam = Camera.main; f.newFov = fov;
	}

	/// <summary>The level's camera and its followers: camPedastal on the camera rig eases the rig and the
	/// level centre toward the character, the camera aims at the level centre, the portal's rays stand
	/// up after each turn, the backdrop follows the character.</summary>
	static void AddLevelCamera(Level l, GameObject end)
	{
		var ped = l.camera.AddComponent<camPedastal>();
		ped.camTarget = l.camera; ped.charLookAtLerp = 0.5f;
		Camera.main.gameObject.AddComponent<nwLookAtObject>().targetName = "_LEVELCENTER";
		if (end != null) Place("portalRays", end.transform).AddComponent<nwLookDir>().direction = Vector3.left;
		Put<lerpChar>("backdrop").characterObj = l.character;
	}

	/// <summary>Menu motion: a planet spins, the menu character floats, the title's letters bob, the
	/// menu camera sways.</summary>
	static void AddMenuMotion(Transform ui, Transform cam, Transform menuChar)
	{
		Put<simpleRotate>("planet", ui).speed = new[] { 0f, 0f, 10f };
		var pw = menuChar.gameObject.AddComponent<nwPositionWiggle>();
		pw.WiggleIntensity = new[] { 5f, 5f, 0f }; pw.WiggleSpeed = new[] { 10f, 10f, 0f };
		var sm = Put<sineMove>("title", ui);
		sm.height = 10;
		sm.objToMove = new[] { Place("Q", sm.transform), Place("U", sm.transform), Place("B", sm.transform) };
		var rw = cam.gameObject.AddComponent<rotateWiggle>();
		rw.WiggleIntensity = new[] { 1f, 1f, 0f }; rw.WiggleSpeed = new[] { 5f, 5f, 0f };
	}

	/// <summary>Level motion: the stars spin, the portal's glow pulses.</summary>
	static void AddLevelMotion(List<GameObject> stars, GameObject end)
	{
		foreach (GameObject s in stars) s.AddComponent<nwSpinAndOrient>().rotateSpeed = new[] { 0f, 90f, 0f };
		if (end == null) return;
		var sw = Place("portalGlow", end.transform).AddComponent<nwScaleWiggle>();
		sw.WiggleIntensity = new[] { 0.1f, 0f, 0f }; sw.WiggleSpeed = new[] { 20f, 0f, 0f };
	}

	/// <summary>Menu fades: the start label blinks, the loading label pulses, the music fades in, a popup
	/// panel starts hidden, the lock button's sprite takes its alpha on the button's event, the galaxy
	/// arrows follow the galaxy panel, the achievements tween ends on a press; the warp ring
	/// (MENU.transition), hidden until the menu flies to a screen.</summary>
	static void AddMenuFades(MENU m, Transform ui, AudioSource music)
	{
		var b = Put<blink>("tapToStart", ui);
		b.widget = b.gameObject.AddComponent<UILabel>(); b.speed = 3;
		var st = Put<sinTrans>("loading", ui);
		st.loading = st.gameObject.AddComponent<UILabel>();
		music.gameObject.AddComponent<nwSoundFadeIn>();
		var sa = Put<setAlphaAtStart>("popupPanel", ui);
		sa.panel = sa.gameObject.AddComponent<UIPanel>(); sa.alpha = 0;
		var lb = Put<setAlpha>("lockButton", ui);
		lb.xSprite = lb.gameObject.AddComponent<UISprite>(); lb.alpha = 0.5f;
		foreach (bool right in new[] { false, true })
		{
			var arrow = Place(right ? "galaxyArrowRight" : "galaxyArrowLeft", m.GALAXY_SELECTION.transform, typeof(UITexture)).AddComponent<nwMenuArrow>();
			arrow.invert = right; arrow.target = m.DRAG.transform;
		}
		var ach = Put<TweenPosition>("achievements", ui);
		ach.to = new Vector3(0, 100, 0); ach.duration = 5;
		ach.gameObject.AddComponent<achPress>().tweeny = ach;
		m.transition = Off(Mesh("Transition", m.posTweener.transform, "transition")).AddComponent<transitionFX>();
	}

	/// <summary>Level fades: the level's name fades in on the HUD, the recording dot blinks while shown,
	/// the tutorial pointer pulses and the guide line fades in and out along its points.</summary>
	static void AddLevelFades(nwGUI gui, Transform level)
	{
		Transform ui = gui.transform;
		var fi = Put<nwSimpleFadeIn>("levelName", ui);
		fi.widgetsToFade = new UIWidget[] { fi.gameObject.AddComponent<UILabel>(), Put<UILabel>("levelNumber", fi.transform) };
		fi.delay = 0.5f;
		gui.rec.gameObject.AddComponent<nwRecBlink>().wd = gui.rec;
		Place("pointer", ui, typeof(UITexture), typeof(uiTextureAddBlink));
		Put<lineSmoother>("guideLine", level).positions = new[] { Vector3.zero, new Vector3(2, 0, 0) };
	}

	/// <summary>Win screen: a sparkle over each star, one after another, removed once it has faded.</summary>
	static void AddStarBlings(Transform[] stars)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			var sb = Put<nwStarBling>("bling", stars[i]);
			sb.targetW = sb.gameObject.AddComponent<UISprite>(); sb.blingDelay = 0.3f * i; sb.destroyAfter = true;
		}
	}

	/// <summary>Level lights: iphoneLight on the "_LIGHTS" rig (the mobile light switched on, the rig's
	/// lights without shadows), the galaxy's ambient colour, the portal's orb light, a flickering lamp
	/// and a scrolling surface.</summary>
	static void AddLevelLights(Transform level, GameObject end, Theme theme)
	{
		var rig = GameObject.Find("_LIGHTS").AddComponent<iphoneLight>();
		rig.xlight = Put<Light>("mobileLight", level);
		rig.xlight.gameObject.SetActive(false);
		Color ambient = GameObject.Find("GALAXY_THEME_MANAGER").GetComponent<galaxyThemeManager>().themes[(int)theme].ambientLight;
		if (theme == Theme.HIGHGROUNDS) Put<galaxyLight_HG>("ambient", level).ambientLight = ambient;
		else Put<galaxyLight_HW>("ambient", level).ambientLight = ambient;
		if (end != null) Put<Light>("orbLight", end.transform).gameObject.AddComponent<nwOrbLightAnimator>();
		var fl = Put<Light>("flickerLight", level).gameObject.AddComponent<nwSimpleLightFlicker>();
		fl.intensity = 0.5f; fl.frequency = 3;
		Mesh("flow", level).AddComponent<textureScroller>();
	}

	/// <summary>Tron levels: the blocks take the blue, cyan and purple glow in turn, and the glow
	/// materials and the character's body scroll.</summary>
	static void AddTronMaterials(Transform level, GameObject[] blocks)
	{
		var mats = new[] { "tron_blue", "tron_cyan", "tron_purple", "tron_grid" }.Select(n => Mat(n, "nw/CubeShader")).ToArray();
		var ta = Put<tronMaterialAssign>("tronMaterials", level);
		ta.mat_blue = mats[0]; ta.mat_cyan = mats[1]; ta.mat_purple = mats[2];
		ta.blueGameObjects = blocks.Where((b, i) => i % 3 == 0).ToArray();
		ta.cyanGameObjects = blocks.Where((b, i) => i % 3 == 1).ToArray();
		ta.purpleGameObjects = blocks.Where((b, i) => i % 3 == 2).ToArray();
		ta.gameObject.AddComponent<tronMaterialAnimator>().tronMaterials = mats;
	}

	/// <summary>Menu materials: the space background's texture, the galaxy card's glow drawn after the
	/// galaxy, the menu character's body and face.</summary>
	static void AddMenuMaterials(Transform ui, GameObject galaxyCard, Renderer menuChar)
	{
		Mesh("spaceBG", ui, "bg").AddComponent<setTexture>().newTexture = Tex("space");
		Mesh("glow", galaxyCard.transform).AddComponent<renderQueueOrder>().queueOrder = 1;
		var am = menuChar.gameObject.AddComponent<nwAssignCharacterMaterials>();
		am.meshRender = menuChar; am.materials = new[] { new Material("body"), new Material("face") };
	}

	/// <summary>The end picture on a screen: its texture loaded from the "qubEnd" asset.</summary>
	static void AddQubEnd(Transform screen) => Mesh("qubEnd", screen).AddComponent<qubEndTextureLoad>();

	static Animation Anim(string name, Transform parent, string clip, float length) => Anim(Place(name, parent), (clip, length, WrapMode.Default));

	/// <summary>Menu lifetime and layout: the title's animation starts late, the menu character idles on
	/// and its shadow keeps its time, the options character idles whenever the options show, the sign-in
	/// reminder hides on its button, the level list starts out of view; the galaxies' delayed enable
	/// (MENU.galaxyDelay) shows the galaxy panel a second in and plays the woosh (MENU.wooshStart).</summary>
	static void AddMenuLayout(MENU m, Transform ui, Animation menuChar)
	{
		var ad = Put<nwAnimDelay>("titleDelay", ui);
		ad.anim = Anim("titleAnim", ad.transform, "titleIn", 1); ad.delay = 0.5f;
		menuChar.gameObject.AddComponent<nwMenuCharTemp>();
		var ba = Put<bindAnimation>("charShadow", ui);
		ba.ac1 = Anim("shadowAnim", ba.transform, "shadowIdle", 2); ba.ac2 = menuChar;
		Animation oc = Anim("optionsIdleChar", m.OPTIONS.transform, "idle", 2);
		oc.gameObject.AddComponent<nwPlayCharIdleAnim>().mAnim = oc;
		m.GC_Reminder.AddComponent<nwHideGameobject>();
		var it = Put<nwInitTransform>("levelList", ui);
		it.setPos = true; it.initPosition = new Vector3(0, -2000, 0);
		var de = m.galaxyDelay = Put<delayedEnable>("GalaxyDelay", ui);
		de.Object2Enable = m.galaxyDrag; de.delay = 1;
		de.audioToPlay = m.wooshStart = de.gameObject.AddComponent<AudioSource>();
		m.wooshStart.clip = new AudioClip("woosh", 1f);
	}

	/// <summary>Level lifetime and layout: the sky rides on the camera, the decor joins "LEVEL MAIN",
	/// the trail follows the character, the start hint hides and the poof is removed after a while.</summary>
	static void AddLevelLayout(Transform level)
	{
		Put<nwReparent>("sky").specialTarget = nwReparent.enumTarget.CAMERA;
		Put<nwReparent>("decor").specialTarget = nwReparent.enumTarget.LEVEL;
		Put<parentToChar>("trail", level);
		Put<nwHideRemove>("startHint", level).time = 3;
		var hr = Put<nwHideRemove>("poof", level);
		hr.time = 1; hr.removeObject = true;
	}

	/// <summary>Win screen: the praise's shadow shows the praise half a second in, the medal moves into
	/// its slot with its shine.</summary>
	static void AddWinLayout(nwGUI gui)
	{
		Transform screen = gui.winUI.transform;
		var cl = Put<copyLabelValue>("praiseCopy", screen);
		cl.labelFrom = gui.praiseLabel; cl.labelTo = Put<UILabel>("PRAISE SHADOW", screen);
		var pp = Put<parentPosition>("medal", screen);
		pp.parentTarget = Place("medalSlot", screen);
		pp.parentTarget.transform.localPosition = new Vector3(50, 20, 0);
		pp.objToPosition = new[] { Place("medalShine", screen) };
		pp.targetPosition = new[] { Place("shineSlot", pp.parentTarget.transform) };
		pp.targetPosition[0].transform.localPosition = new Vector3(0, 10, 0);
	}

	/// <summary>Menu options: the music button, which plays the next of three tracks on the menu's
	/// music source at each release.</summary>
	static void AddMusicButton(Transform options, AudioSource music)
	{
		var m = Put<nwMusic>("musicButton", options);
		m.aSource = music;
		m.clips = new[] { new AudioClip("track1", 60), new AudioClip("track2", 60), new AudioClip("track3", 60) };
	}

	/// <summary>Level parts that turn toward something: the portal's halo eases toward the camera, the
	/// moon decal joins "LEVEL" and faces the camera, a spot light aims at the character.</summary>
	static void AddFacers(Transform level, GameObject end, Transform character)
	{
		if (end != null) Put<nwLookAtCamera>("halo", end.transform);
		Put<nwMoonDecal>("moonDecal").transform.position = new Vector3(0, 6, 0);
		Put<Light>("spot", level).gameObject.AddComponent<nwLookAtTarget>().mTrans = character;
	}

	/// <summary>The face animator on the level's "_MAIN SCRIPT" (nwMAIN hands it to the character, which
	/// gives it the face material): a sheet of 16 x 16 frames played at 10 a second.</summary>
	static void AddFaceAnimator(GameObject mainScript)
	{
		var fa = mainScript.AddComponent<nwCharacterFaceAnimator>();
		fa.columns = fa.rows = 16;
	}

	/// <summary>The win screen's character: charWinScreen_Init clones the character into the holder at
	/// level start (the level is hidden by the win), then takes its place in the 3D win screen, which
	/// nwGUI hides at Awake and shows at the win, so the win replays the clip on the clone.</summary>
	static void AddWinCharacter(nwGUI gui) =>
		((charWinScreen_Init)gui.characterWin3D.GetComponentsInChildren(typeof(charWinScreen_Init))[0]).charHolderTF = Place("WIN CHAR SPOT", gui.winUI3D.transform).transform;
}
