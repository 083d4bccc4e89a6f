// The scenes' small components (screen fit, motion, fades, lights, lifetime, music): builders that
// place each group where the game's scenes hold them, for the menu, level and after-level builders.
// Called while a scene is built, so Awake and OnEnable see the wired fields.
using System.Linq;
using UnityEngine;
using Theme = galaxyThemeManager.galaxyTheme;

static partial class Scenes
{
	static partial void RegisterComponents() => Resources.assets["qubEnd"] = new TextAsset("qubEnd", new byte[0]);

	/// <summary>Menu screen fit on the UI root: tablet or phone layout, background, sun, logo, the
	/// options button aligned to the right anchor; drag momentum on the galaxy panel; the wheel scale
	/// on the galaxy prefab that nwGalaxyManager clones.</summary>
	internal static void AddMenuFit(Transform ui, UIDraggablePanel galaxies, GameObject galaxyPrefab)
	{
		var t = Add<ifTablet>("ifTablet", ui);
		t.tabletObject = Obj("tablet", t.transform);
		t.phoneObject = Obj("phone", t.transform);
		Add<bgScaler>("BG", ui);
		Add<sun>("sun", ui).transform.localPosition = new Vector3(-200, 150, 0);
		var logo = Add<dpiScaler>("logo", ui);
		logo.X = logo.Y = true;
		var anchor = Add<UIAnchor>("anchor_right", ui);
		anchor.transform.localPosition = new Vector3(Screen.width / 2f, 0, 0);
		var al = Add<nwAlign>("optionsButton", ui);
		al.alignBy = anchor; al.x = true; al.xOffset = 0.1f;
		galaxies.gameObject.AddComponent<dpiDragValue>().uiDragPanel = galaxies;
		galaxyPrefab.AddComponent<cartWheelMenuScaler>();
	}

	/// <summary>Level screen fit: the touch area sized to the screen and the HUD scaled by it on the UI
	/// root; a level's camera zoom, and its field of view where the level overrides it (fov &gt; 0).</summary>
	internal static void AddLevelFit(Transform ui, Camera cam, float zoomOut, float fov)
	{
		var sc = Add<nwScreenCollider>("touchArea", ui);
		sc.col = sc.gameObject.AddComponent<BoxCollider>();
		Add<nwScaleByScreenSize>("pauseButton", ui);
		Add<screenRatioScaler>("starsHUD", ui);
		Add<screenSizeScaler>("timerHUD", ui);
		Add<cameraInit>("cameraInit").zoomOut = zoomOut;
		if (fov <= 0) return;
		var f = Add<overrideFOV>("overrideFOV");
		f.theCam = cam; f.newFov = fov;
	}

	/// <summary>Menu motion: a planet spins and the menu character floats on the UI root, the title's
	/// letters bob, the menu camera sways.</summary>
	internal static void AddMenuMotion(Transform ui, Camera cam)
	{
		Add<simpleRotate>("planet", ui).speed = new[] { 0f, 0f, 10f };
		var pw = Add<nwPositionWiggle>("floatingChar", ui);
		pw.WiggleIntensity = new[] { 5f, 5f, 0f }; pw.WiggleSpeed = new[] { 10f, 10f, 0f };
		var sm = Add<sineMove>("title", ui);
		sm.height = 10;
		sm.objToMove = new[] { Obj("Q", sm.transform), Obj("U", sm.transform), Obj("B", sm.transform) };
		var rw = cam.gameObject.AddComponent<rotateWiggle>();
		rw.WiggleIntensity = new[] { 1f, 1f, 0f }; rw.WiggleSpeed = new[] { 5f, 5f, 0f };
	}

	/// <summary>Level motion: a collectable spins, the portal's glow pulses.</summary>
	internal static void AddLevelMotion(GameObject collectable, GameObject portalGlow)
	{
		collectable.AddComponent<nwSpinAndOrient>().rotateSpeed = new[] { 0f, 90f, 0f };
		var sw = portalGlow.AddComponent<nwScaleWiggle>();
		sw.WiggleIntensity = new[] { 0.1f, 0f, 0f }; sw.WiggleSpeed = new[] { 20f, 0f, 0f };
	}

	/// <summary>Menu fades on the UI root: the start label blinks, the loading label pulses, the music
	/// fades in, a popup panel starts hidden, the lock button's sprite takes its alpha on the button's
	/// event, the galaxy arrows follow the galaxy panel, the warp ring (MENU.transition, returned) flashes,
	/// the popup's tween restarts on each show, the achievements tween ends on a press.</summary>
	internal static transitionFX AddMenuFades(Transform ui, Transform galaxyDrag, AudioSource music)
	{
		var b = Add<blink>("tapToStart", ui);
		b.widget = b.gameObject.AddComponent<UILabel>(); b.speed = 3;
		var st = Add<sinTrans>("loading", ui);
		st.loading = st.gameObject.AddComponent<UILabel>();
		music.gameObject.AddComponent<nwSoundFadeIn>();
		var sa = Add<setAlphaAtStart>("popupPanel", ui);
		sa.panel = sa.gameObject.AddComponent<UIPanel>(); sa.alpha = 0;
		var lb = Add<setAlpha>("lockButton", ui);
		lb.xSprite = lb.gameObject.AddComponent<UISprite>(); lb.alpha = 0.5f;
		foreach (bool right in new[] { false, true })
		{
			var arrow = Obj(right ? "arrowRight" : "arrowLeft", ui, typeof(UITexture)).AddComponent<nwMenuArrow>();
			arrow.invert = right; arrow.target = galaxyDrag;
		}
		var popup = Add<TweenScale>("popup", ui);
		popup.from = Vector3.zero;
		popup.gameObject.AddComponent<resetTweenOnEnable>().tweener = popup;
		popup.gameObject.SetActive(false);
		var ach = Add<TweenPosition>("achievements", ui);
		ach.to = new Vector3(0, 100, 0); ach.duration = 5;
		ach.gameObject.AddComponent<achPress>().tweeny = ach;
		var fx = Obj("transition", ui, typeof(MeshRenderer));
		fx.renderer.sharedMaterial = new Material("transition");
		return fx.AddComponent<transitionFX>();
	}

	/// <summary>Level fades on the UI root: the level's name fades in, the recording dot blinks, the
	/// tutorial pointer pulses and the guide line fades in and out along its points.</summary>
	internal static void AddLevelFades(Transform ui)
	{
		var fi = Add<nwSimpleFadeIn>("levelName", ui);
		fi.widgetsToFade = new UIWidget[] { fi.gameObject.AddComponent<UILabel>(), Add<UILabel>("levelNumber", fi.transform) };
		fi.delay = 0.5f;
		var rb = Add<nwRecBlink>("rec", ui);
		rb.wd = rb.gameObject.AddComponent<UISprite>();
		Obj("pointer", ui, typeof(UITexture), typeof(uiTextureAddBlink));
		Add<lineSmoother>("guideLine", ui).positions = new[] { Vector3.zero, new Vector3(2, 0, 0) };
	}

	/// <summary>Win screen: a sparkle over each star, one after another, removed once it has faded.</summary>
	internal static void AddStarBlings(Transform[] stars)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			var sb = Add<nwStarBling>("bling", stars[i]);
			sb.targetW = sb.gameObject.AddComponent<UISprite>(); sb.blingDelay = 0.3f * i; sb.destroyAfter = true;
		}
	}

	static Renderer Mesh(string name, Transform parent, string material)
	{
		var r = Obj(name, parent, typeof(MeshRenderer)).GetComponent<Renderer>();
		r.sharedMaterial = new Material(material);
		return r;
	}

	static Light Lamp(string name, Transform parent) => Add<Light>(name, parent);

	/// <summary>Level lights on the level root: the rig (mobile light switched on, child lights without
	/// shadows), the galaxy's ambient colour, the portal's orb light, a flickering lamp and a scrolling
	/// surface.</summary>
	internal static void AddLevelLights(Transform level, Theme theme, Color ambient)
	{
		var rig = Add<iphoneLight>("lights", level);
		foreach (string n in new[] { "key", "fill" }) Lamp(n, rig.transform).shadows = LightShadows.Soft;
		rig.xlight = Lamp("mobileLight", level);
		rig.xlight.gameObject.SetActive(false);
		if (theme == Theme.HIGHGROUNDS) Add<galaxyLight_HG>("ambient", level).ambientLight = ambient;
		else Add<galaxyLight_HW>("ambient", level).ambientLight = ambient;
		Lamp("orbLight", level).gameObject.AddComponent<nwOrbLightAnimator>();
		var fl = Lamp("flickerLight", level).gameObject.AddComponent<nwSimpleLightFlicker>();
		fl.intensity = 0.5f; fl.frequency = 3;
		Mesh("flow", level, "flow").gameObject.AddComponent<textureScroller>();
	}

	/// <summary>Tron levels: the blocks take the blue, cyan and purple glow in turn, and the glow
	/// materials and the character's body scroll.</summary>
	internal static void AddTronMaterials(Transform level, GameObject[] blocks)
	{
		var mats = new[] { new Material("tron_blue"), new Material("tron_cyan"), new Material("tron_purple"), new Material("tron_grid") };
		var ta = Add<tronMaterialAssign>("tronMaterials", level);
		ta.mat_blue = mats[0]; ta.mat_cyan = mats[1]; ta.mat_purple = mats[2];
		ta.blueGameObjects = blocks.Where((b, i) => i % 3 == 0).ToArray();
		ta.cyanGameObjects = blocks.Where((b, i) => i % 3 == 1).ToArray();
		ta.purpleGameObjects = blocks.Where((b, i) => i % 3 == 2).ToArray();
		ta.gameObject.AddComponent<tronMaterialAnimator>().tronMaterials = mats;
	}

	/// <summary>Menu materials: the background's texture, the galaxy prefab's glow drawn after the
	/// galaxy, the menu character's body and face.</summary>
	internal static void AddMenuMaterials(Transform ui, GameObject galaxyPrefab, Renderer menuChar)
	{
		Mesh("spaceBG", ui, "bg").gameObject.AddComponent<setTexture>().newTexture = new Texture2D(1, 1) { name = "space" };
		Engine.Prefab(() => Mesh("glow", galaxyPrefab.transform, "glow").gameObject).AddComponent<renderQueueOrder>().queueOrder = 1;
		var am = menuChar.gameObject.AddComponent<nwAssignCharacterMaterials>();
		am.meshRender = menuChar; am.materials = new[] { new Material("body"), new Material("face") };
	}

	/// <summary>The end picture on a screen: its texture loaded from the "qubEnd" asset.</summary>
	internal static void AddQubEnd(Transform screen) => Mesh("qubEnd", screen, "qubEnd").gameObject.AddComponent<qubEndTextureLoad>();

	static Animation Anim(string name, Transform parent, string clip, float length)
	{
		var a = Add<Animation>(name, parent);
		a.AddClip(new AnimationClip(clip, length));
		return a;
	}

	/// <summary>Menu lifetime and layout on the UI root: the title's animation starts late, the menu
	/// character idles on and its shadow keeps its time, the options character idles whenever shown, the
	/// reminder hides on its button, the level list starts out of view; returns the galaxies' delayed
	/// enable (MENU.galaxyDelay), which shows the galaxy panel and plays the woosh.</summary>
	internal static delayedEnable AddMenuLayout(Transform ui, GameObject galaxies, AudioSource woosh)
	{
		var ad = Add<nwAnimDelay>("title", ui);
		ad.anim = Anim("titleAnim", ad.transform, "titleIn", 1); ad.delay = 0.5f;
		Animation ch = Anim("menuChar", ui, "idle", 2);
		ch.gameObject.AddComponent<nwMenuCharTemp>();
		var ba = Add<bindAnimation>("charShadow", ui);
		ba.ac1 = Anim("shadowAnim", ba.transform, "shadowIdle", 2); ba.ac2 = ch;
		Animation oc = Anim("optionsChar", ui, "idle", 2);
		oc.gameObject.AddComponent<nwPlayCharIdleAnim>().mAnim = oc;
		oc.gameObject.SetActive(false);
		Add<nwHideGameobject>("reminder", ui);
		var it = Add<nwInitTransform>("levelSelection", ui);
		it.setPos = true; it.initPosition = new Vector3(0, -2000, 0);
		var de = Add<delayedEnable>("galaxyDelay", ui);
		de.Object2Enable = galaxies; de.audioToPlay = woosh; de.delay = 1;
		return de;
	}

	/// <summary>Level lifetime and layout: the sky rides on the camera, the decor joins "LEVEL MAIN",
	/// the trail follows the character, the start hint hides and the poof is removed after a while.</summary>
	internal static void AddLevelLayout(Transform level)
	{
		Add<nwReparent>("sky").specialTarget = nwReparent.enumTarget.CAMERA;
		Add<nwReparent>("decor").specialTarget = nwReparent.enumTarget.LEVEL;
		Add<parentToChar>("trail", level);
		Add<nwHideRemove>("startHint", level).time = 3;
		var hr = Add<nwHideRemove>("poof", level);
		hr.time = 1; hr.removeObject = true;
	}

	/// <summary>Win screen: the score's shadow shows the score half a second in, the medal moves into
	/// its slot with its shine.</summary>
	internal static void AddWinLayout(Transform screen, UILabel score)
	{
		var cl = Add<copyLabelValue>("scoreCopy", screen);
		cl.labelFrom = score; cl.labelTo = Add<UILabel>("scoreShadow", screen);
		var pp = Add<parentPosition>("medal", screen);
		pp.parentTarget = Obj("medalSlot", screen);
		pp.parentTarget.transform.localPosition = new Vector3(50, 20, 0);
		pp.objToPosition = new[] { Obj("medalShine", screen) };
		pp.targetPosition = new[] { Obj("shineSlot", pp.parentTarget.transform) };
		pp.targetPosition[0].transform.localPosition = new Vector3(0, 10, 0);
	}

	/// <summary>Menu options: the music button, which plays the next of three tracks on the menu's
	/// music source at each release.</summary>
	internal static void AddMusicButton(Transform options, AudioSource music)
	{
		var m = Add<nwMusic>("musicButton", options);
		m.aSource = music;
		m.clips = new[] { new AudioClip("track1", 60), new AudioClip("track2", 60), new AudioClip("track3", 60) };
	}

	/// <summary>Level parts that turn toward something: the portal's halo eases toward the camera, the
	/// moon decal joins "LEVEL" and faces the camera, a spot light aims at its target.</summary>
	internal static void AddFacers(Transform level, Transform target)
	{
		Add<nwLookAtCamera>("halo", level);
		Add<nwMoonDecal>("moonDecal");
		Lamp("spot", level).gameObject.AddComponent<nwLookAtTarget>().mTrans = target;
	}

	/// <summary>The face animator on the level's "_MAIN SCRIPT" (nwMAIN hands it to the character, which
	/// gives it the face material): a sheet of 16 x 16 frames played at 10 a second.</summary>
	internal static nwCharacterFaceAnimator AddFaceAnimator(GameObject mainScript)
	{
		var fa = mainScript.AddComponent<nwCharacterFaceAnimator>();
		fa.columns = fa.rows = 16;
		return fa;
	}
}
