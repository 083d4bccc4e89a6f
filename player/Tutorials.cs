// The tutorial levels of the first galaxy (LVL_S_00..LVL_S_03) and the intro scene "lvl1_start": level
// scenes with their tutorial component wired to its speech bubble, arrows, hand, stars, rotate dummy,
// anchor and rotation highlighter, as the game's scenes hold them; and the controls hint on LVL_S_10.
using System;
using System.Linq;
using UnityEngine;
using Theme = galaxyThemeManager.galaxyTheme;

static partial class Scenes
{
	/// <summary>Levels 1 and 2: a few cells around the start, a hole to fall through, three stars and the portal.</summary>
	static readonly string[] FirstLayout = { "*#E#.", "##*#.", "*#S#2", "#.###", "#####" };

	static partial void RegisterTutorials()
	{
		Engine.RegisterScene("lvl1_start", Intro);
		Engine.RegisterScene("LVL_S_00", () => Tutorial1(BuildLevel("S_00", Theme.HELLOWORLD, FirstLayout)));
		Engine.RegisterScene("LVL_S_01", () => Tutorial2(BuildLevel("S_01", Theme.HELLOWORLD, FirstLayout)));
		Engine.RegisterScene("LVL_S_02", () => Tutorial3(BuildLevel("S_02", Theme.HELLOWORLD, new[] { "*...E.", "2.*.S*" })));
		Engine.RegisterScene("LVL_S_03", () => Tutorial4(BuildLevel("S_03", Theme.HELLOWORLD, new[] { ".*E*.", ".##..", ".#S..", ".2*..", "..2.." })));
		Engine.RegisterScene("LVL_S_10", () => Hint(BuildLevel("S_10", Theme.HELLOWORLD)));
	}

	/// <summary>The tutorial object under the interface: an anchor holding the speech bubble, its label and background.</summary>
	sealed class Speech
	{
		internal GameObject tut, bubble;
		internal UIAnchor anchor;
		internal UILabel text;
		internal UITexture bg;

		internal Speech(Level l, Type tutorial, params Type[] bubble)
		{
			tut = Obj("TUTORIAL", l.gui.transform, tutorial);
			anchor = Add<UIAnchor>("TUTORIAL ANCHOR", tut.transform);
			this.bubble = Obj("SPEECH", anchor.transform, bubble);
			text = Add<UILabel>("SPEECH TEXT", this.bubble.transform);
			bg = Add<UITexture>("SPEECH BG", this.bubble.transform);
		}
	}

	static GameObject[] Stars(Level l, bool hidden)
	{
		GameObject[] s = l.cells['*'].ToArray();
		if (hidden) foreach (GameObject g in s) g.SetActive(false);
		return s;
	}

	static GameObject Arrow3D(string name, Transform parent, Vector3 p) => Rend(At(Obj(name, parent), p), Mat(name));

	/// <summary>Level 1: rotation locked, the speech, the stars and move arrows fading in, the portal.</summary>
	static tutorial Tutorial1(Level l)
	{
		l.main.tutorialLevel = true;
		var sp = new Speech(l, typeof(tutorial));
		var t = sp.tut.GetComponent<tutorial>();
		t.mainScript = l.main;
		t.guiScript = l.gui;
		t.characterScript = l.character;
		t.speechObj = sp.bubble;
		t.speechText = sp.text;
		t.speechBG = sp.bg;
		t.rotationArrows = l.gui.rotationHighlighter.gameObject;
		t.rotateDummy = l.dummy;
		t.stars = Stars(l, true);
		t.tutObj = sp.tut;
		t.anch = sp.anchor;
		t.hand = Obj("HAND", sp.anchor.transform, typeof(UITexture));
		t.arrow = Obj("ARROW", sp.anchor.transform, typeof(UITexture));
		t.fadeTip = Off(Add<UILabel>("FADE TIP", sp.anchor.transform).gameObject);
		return t;
	}

	/// <summary>The controls hint over a level past the tutorials: time slows, the game UI hides and a slide
	/// shows, whose button shows the move guide under the character; ShowGame hands the level back.</summary>
	static void Hint(Level l)
	{
		GameObject h = Obj("HINT", l.gui.transform, typeof(nwTutorialHint));
		var hint = h.GetComponent<nwTutorialHint>();
		hint.userInterface = l.gui;
		hint.mainScript = l.main;
		hint.gameUI = l.gui.gameUI;
		hint.slideObj = Obj("HINT SLIDE", h.transform);
		hint.delay0 = 0.1f;
		hint.timeSlowDown = 0.5f;
		Label("HINT TEXT", hint.slideObj.transform, "Tap anywhere to move that way");
		GameObject guide = Rend(Obj("MOVE GUIDE", null, typeof(moveGuide)), Mat("moveGuide"));
		guide.GetComponent<moveGuide>().uiNW = l.gui;
		guide.SetActive(false);
		var button = Obj("GUIDE_BUTTON", hint.slideObj.transform, typeof(UISprite), typeof(BoxCollider), typeof(guideEnable)).GetComponent<guideEnable>();
		button.gObject = guide;
		button.charScript = l.character;
	}

	/// <summary>"lvl1_start": the intro part (the character hanging at the portal, falling in, the intro camera
	/// and skip button) beside the game part (level 1 and its tutorial), swapped by introEnd.</summary>
	static void Intro()
	{
		Level l = BuildLevel("S_00", Theme.HELLOWORLD, FirstLayout);
		tutorial t = Tutorial1(l);
		Transform ch = l.character.transform, orient = ch.GetChild(0);
		var end = Obj("INTRO", null, typeof(introEnd)).GetComponent<introEnd>();
		end.tutorialScript = t.gameObject;
		end.GameCamera = (Camera)l.camera.GetComponentsInChildren(typeof(Camera))[0];
		end.gamePanel = l.gui.gameUI;
		end.blackFadePanel = Add<UIPanel>("INTRO FADE", l.gui.transform);
		end.blackFadePanel.alpha = 0f;
		end.triggerObj = ch;
		end.gameScene = Obj("GAME SCENE", null, typeof(lerpChar));
		end.gameScene.GetComponent<lerpChar>().characterObj = l.character;
		end.gameScene.SetActive(false);
		end.postIntroLight = Add<Light>("POST INTRO LIGHT");
		end.postIntroLight.gameObject.SetActive(false);
		Transform scene = (end.introScene = Obj("INTRO SCENE", null)).transform;
		end.introCam = Add<Camera>("INTRO CAMERA", scene);
		end.introCam.tag = "MainCamera";
		end.introCam.fieldOfView = 40f;
		end.introCam.transform.position = new Vector3(0, 6, -12);
		end.introCam.transform.rotation = Quaternion.Euler(15, 0, 0);
		var zoom = end.introCam.gameObject.AddComponent<cameraZoomIn>();
		zoom.gameUI = Add<UIPanel>("INTRO UI", l.gui.transform);
		end.buttonNext = Label("SKIP", zoom.gameUI.transform, "skip").gameObject;

		// The portal the character hangs from stays when the intro part goes, so a skipped intro still lets her fall.
		GameObject go = Obj("INTRO PORTAL", null, typeof(introScript), typeof(AudioSource));
		GameObject attach = Obj("ATTACH POINT", go.transform);
		attach.transform.position = new Vector3(0, 5, 0);
		go.audio.clip = new AudioClip("portal", 1f);
		var intro = go.GetComponent<introScript>();
		intro.charScript = l.character;
		intro.attachForm = attach.transform;
		intro.charRoot = orient;
		intro.charOrient = orient.gameObject;
		intro.fall = new AudioClip("introFall", 1f);
		intro.scaleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		var face = Obj("INTRO FACE", scene, typeof(Animation), typeof(nwCharacterFaceAnimatorIntro)).GetComponent<nwCharacterFaceAnimatorIntro>();
		face.targetMaterial = Mat("introFace");
		face.introAnim = Anim(face.gameObject, ("introAnim", 3f, WrapMode.Default));

		// The landing: a poof where the character comes down, taking the portal's fragments away.
		Transform frags = Obj("FRAGMENTS", scene).transform;
		for (int i = 0; i < 12; i++) Rend(Obj("fragment", frags), Mat("fragment"));
		var poof = Obj("POOF ACTIVATOR", scene, typeof(poofActivate)).GetComponent<poofActivate>();
		poof.collisionObj = ch;
		poof.objToActivate = Obj("POOF", scene, typeof(ParticleSystem));
		Obj("FRAGMENTS DELETE", poof.objToActivate.transform, typeof(fragement_Delete)).GetComponent<fragement_Delete>().frags = frags.gameObject;
		poof.objToActivate.SetActive(false);
	}

	/// <summary>Level 2: the portal, a sideways swipe to 270 degrees with the hand and arrow, the stars, the portal.</summary>
	static tutorial_level2 Tutorial2(Level l)
	{
		var sp = new Speech(l, typeof(tutorial_level2), typeof(UIPanel));
		sp.tut.AddComponent<UIPanel>();
		var t = sp.tut.GetComponent<tutorial_level2>();
		t.mainScript = l.main;
		t.guiScript = l.gui;
		t.characterScript = l.character;
		t.speechObj = sp.bubble.GetComponent<UIPanel>();
		t.speechText = sp.text;
		t.speechBG = sp.bg;
		t.rotateDummy = l.dummy;
		t.stars = Stars(l, false);
		t.anch = sp.anchor;
		t.hand = Obj("HAND", sp.anchor.transform, typeof(UITexture));
		t.arrow = Add<UIPanel>("ARROW", sp.anchor.transform);
		t.arrowTexture = Add<UITexture>("ARROW TEXTURE", t.arrow.transform);
		t.NP = sp.anchor.transform;
		t.rotationHL = l.gui.rotationHighlighter;
		// Each highlighter arrow sits in its own holder; the horizontal pair's names start with "H".
		for (int i = 0; i < 6; i++)
		{
			Transform a = t.rotationHL.arrows[i].transform;
			a.parent = Obj("ROT ARROW HOLDER" + i, t.rotationHL.transform).transform;
			if (i > 3) a.gameObject.name = "H" + a.gameObject.name;
		}
		return t;
	}

	/// <summary>Level 3: a star, the vertical twist guide, the twist to 270 about z, the last stars.</summary>
	static tutorial_level3 Tutorial3(Level l)
	{
		l.main.tutorialLevel = true;
		var sp = new Speech(l, typeof(tutorial_level3), typeof(UIPanel));
		var t = sp.tut.GetComponent<tutorial_level3>();
		t.mainScript = l.main;
		t.guiScript = l.gui;
		t.characterScript = l.character;
		t.speechObj = sp.bubble.GetComponent<UIPanel>();
		t.speechText = sp.text;
		t.speechBG = sp.bg;
		t.rotateDummy = l.dummy;
		// The last star hangs over the far wall: flipped upside down (z 180) the character falls up through
		// the trigger that shows it, takes it and lands on the block above, joined to the portal that hangs there.
		GameObject[] s = l.cells['*'].ToArray();
		t.stars = new[] { s[2], s[1], s[0] };
		s[0].transform.localPosition = new Vector3(2, 2.5f, 0);
		s[0].SetActive(false);
		l.Block(new Vector3(2, 3.5f, 0));
		At(l.Of('E')[0], new Vector3(1, 3, 0)).transform.localEulerAngles = new Vector3(0, 0, 180);
		l.Block(new Vector3(1, 3.5f, 0));
		GameObject trigger = At(Obj("TUT TRIGGER", l.levelMain.transform, typeof(BoxCollider), typeof(tutTrigger)), new Vector3(2, 1.5f, 0));
		trigger.collider.isTrigger = true;
		var tt = trigger.GetComponent<tutTrigger>();
		tt._rotDum = l.dummy;
		tt.objToActivate = s[0];
		t.anch = sp.anchor;
		t.rotationHL = l.gui.rotationHighlighter;
		t.LEVE_CENTER = GameObject.Find("_LEVELCENTER");
		t.rotationGuideArrow = Arrow3D("TWIST ARROW", l.levelMain.transform, new Vector3(-1.5f, 0.5f, 0));
		GameObject g = Obj("ROTATION GUIDE", sp.anchor.transform, typeof(nwSpriteGuide));
		var guide = g.GetComponent<nwSpriteGuide>();
		guide.rotate1 = SpritePlayer("GUIDE SPRITE1", g.transform);
		guide.rotate2 = SpritePlayer("GUIDE SPRITE2", g.transform);
		guide.bgPlate = Rend(Obj("GUIDE PLATE", g.transform), Mat("guidePlate"));
		guide.arrowGuide = Rend(Obj("GUIDE ARROW", g.transform, typeof(Animation)), Mat("guideArrow"));
		guide.arrowAnimation = Anim(guide.arrowGuide, ("ronArrowGuide", 1f, WrapMode.Default));
		t.rotationSpriteGuide = guide;
		return t;
	}

	static nwSpritePlayDefault SpritePlayer(string name, Transform parent)
	{
		var p = Rend(Obj(name, parent, typeof(nwSpritePlayDefault)), Mat(name)).GetComponent<nwSpritePlayDefault>();
		p.targetMesh = p.gameObject;
		p.columns = p.rows = 4;
		p.playOnce = true;
		return p;
	}

	/// <summary>Level 4: vertical swipe left of the character, horizontal, vertical right, horizontal again.</summary>
	static tutorial_level4 Tutorial4(Level l)
	{
		var sp = new Speech(l, typeof(tutorial_level4), typeof(UIPanel));
		var t = sp.tut.GetComponent<tutorial_level4>();
		t.mainScript = l.main;
		t.guiScript = l.gui;
		t.characterScript = l.character;
		t.speechObj = sp.bubble.GetComponent<UIPanel>();
		t.speechText = sp.text;
		t.speechBG = sp.bg;
		t.rotateDummy = l.dummy;
		// The second star sits up the wall she rests on once the level stands on its side (x 270).
		GameObject[] s = Stars(l, true);
		t.stars = new[] { s[2], s[1], s[0] };
		t.star2 = s[1];
		s[1].transform.localPosition = new Vector3(0, 2, -1);
		l.Block(new Vector3(0, 1.5f, -2));
		t.anch = sp.anchor;
		t.rotationHL = l.gui.rotationHighlighter;
		Transform c = l.character.transform;
		t.arrowRT = Arrow3D("ARROW RT", c, new Vector3(-1, 1, 0));
		t.arrowRB = Arrow3D("ARROW RB", c, new Vector3(-1, -1, 0));
		t.arrowLT = Arrow3D("ARROW LT", c, new Vector3(1, 1, 0));
		t.arrowLB = Arrow3D("ARROW LB", c, new Vector3(1, -1, 0));
		t.arrowHL = Arrow3D("ARROW HL", c, new Vector3(1, 0, -1));
		t.arrowHR = Arrow3D("ARROW HR", c, new Vector3(-1, 0, -1));
		Obj("TUTORIAL ACHIEVEMENT", null, typeof(tutorialAchievement));
		return t;
	}
}
