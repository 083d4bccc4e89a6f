// The menu scene "MAIN", built as the game's menu scene holds it: MENU and its screens, the galaxy
// picker (nwGalaxyManager, its card template and the DRAG panel), the level grid (nwLevelSelection and
// its level template), the buy, rate, sign-in and more-games parts and the menu character; and the
// assets the menu loads (the billing item list, the level thumbnails).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using State = Galaxy.GALAXY_STATE;

static partial class Scenes
{
	/// <summary>
	/// Binds "MAIN" to Menu and loads the assets that scene reads: the billing item list from the
	/// Resources folder beside the executable, and two thumbnail textures for every level of every
	/// galaxy. File.ReadAllBytes throws if that file is missing, so registration stops there.
	/// </summary>
	static partial void RegisterMenu()
	{
		Engine.RegisterScene("MAIN", Menu);
		string items = Path.Combine(AppContext.BaseDirectory, "Resources", "unibillInventory.txt");
		Resources.assets["unibillInventory"] = new TextAsset("unibillInventory", File.ReadAllBytes(items));
		foreach (var g in Galaxies)
			for (int i = 0; i < g.levels.Length; i++)
				foreach (string kind in new[] { "COLOR_", "ALPHA_" })
				{
					// Example: for "Hello World" (levels "S_00".."S_19") at i = 7 this gives
					// "COLOR_S_0007" and "ALPHA_S_0007", stored as "levelThumbs/COLOR_S_0007" and
					// so on; PadLeft makes the index four digits.
					string n = kind + Short(g.levels) + "_" + i.ToString().PadLeft(4, '0');
					Resources.assets["levelThumbs/" + n] = Tex(n);
				}
	}

	/// <summary>
	/// The prefix before the first underscore of the first level name, e.g. "H_00" gives "H"; an
	/// empty array throws IndexOutOfRangeException.
	/// </summary>
	static string Short(string[] levels) => levels[0].Split('_')[0];
	/// <summary>
	/// The sprite name is the object name, so the object's name picks its atlas sprite.
	/// </summary>
	static UISprite Sprite(string name, Transform p) { var s = Add<UISprite>(name, p); s.spriteName = name; return s; }

	/// <summary>
	/// Like every Tw tween, this one starts disabled and waits to be started.
	/// </summary>
	static TweenPosition Move(GameObject go, Vector3 from, Vector3 to, float duration)
	{
		var t = Tw<TweenPosition>(go, duration);
		t.from = from; t.to = to;
		return t;
	}

	static void Menu()
	{
		var menu = Add<MENU>("MENU");
		GameObject mo = menu.gameObject;
		Transform root = Obj("UI Root", null).transform;
		menu.ambientColor = new Color(0.4f, 0.4f, 0.5f, 1f);
		menu.giveAwardsAt = new[] { 30, 45, 60 };

		// The camera rises to the level and options screens; the back button and messages ride with it.
		Transform cam = Obj("Camera", root).transform;
		// When the camera's move ends, "toggleBackButton" is sent to the MENU object.
		menu.posTweener = Tw<TweenPosition>(cam.gameObject, 1f, mo, "toggleBackButton");
		menu.backButton = Off(Obj("BackButton", cam));
		// The back arrow grows from a tenth of its size over 0.3 s.
		Tw<TweenScale>(Obj("backArrow", menu.backButton.transform), 0.3f).from = Vector3.one * 0.1f;
		menu.galaxyLockedLabel = Label("LockedLabel", cam);
		// The locked message fades from opaque to clear over 4 s; the black cover fades in over
		// the default 1 s.
		menu.galaxyLockedTextTween = Fade(menu.galaxyLockedLabel.gameObject, 1f, 0f, 4f);
		menu.fadeToBlack = Fade(Add<UITexture>("FadeToBlack", cam).gameObject, 0f, 1f);
		menu.GC_Reminder = Off(Sprite("GC_Reminder", cam).gameObject);
		menu.PFX = Off(Obj("PFX", root, typeof(ParticleSystem)));

		var bg = Add<UITexture>("BG", root);
		menu.BG_colorTween = Tw<TweenColor>(bg.gameObject);
		menu.LEVEL_BG = Add<UITexture>("LEVEL_BG", root);
		// The level background fades in over 1 s, then sends "toggleFG" to the menu.
		menu.LEVEL_Alpha_Tween = Fade(menu.LEVEL_BG.gameObject, 0f, 1f, 1f, mo, "toggleFG");
		menu.INTRO = Obj("INTRO", root);
		menu.galaxyAnimation = Anim(menu.INTRO, ("intro", 2f, WrapMode.Once));
		menu.LOADING = Obj("LOADING", root);

		// Galaxy selection: the cards sit 800 apart on the grid inside the DRAG panel; the centred one opens.
		menu.GALAXY_SELECTION = Obj("GALAXY_SELECTION", root);
		Transform gs = menu.GALAXY_SELECTION.transform;
		menu.galaxyDrag = Obj("GalaxyDrag", gs);
		menu.DRAG = Obj("DRAG", menu.galaxyDrag.transform, typeof(UIPanel), typeof(UIDraggablePanel), typeof(SpringPanel));
		// The spring stays off so it does not pull the panel before a card is centred.
		menu.DRAG.GetComponent<SpringPanel>().enabled = false;
		var grid = Add<UIGrid>("Grid", menu.DRAG.transform);
		// Cards 800 apart with 700-wide colliders leave a 100-unit gap between hit areas.
		grid.cellWidth = 800f;
		menu.galaxyGrid = grid;
		// Off returns the GameObject, so the texture is fetched back from it.
		menu.unlockBtn = Off(Add<UITexture>("UnlockButton", gs).gameObject).GetComponent<UITexture>();
		menu.GALAXY_SELECTION.AddComponent<unlockGalaxiesBtn>().targetObj = menu.unlockBtn.gameObject;
		// The lock icon drops from 20 units above to rest in 0.3 s.
		menu.galaxyLockedAnimTween = Move(Sprite("LockIcon", gs).gameObject, new Vector3(0, 20, 0), Vector3.zero, 0.3f);

		// One card serves as the template the manager is given as GalaxyObj.
		var card = Add<galaxyInstance>("galaxy", grid.transform);
		Transform ct = card.transform;
		card.gameObject.AddComponent<BoxCollider>().size = new Vector3(700, 700, 1);
		card.gameObject.AddComponent<UIButtonScale>();
		card.menuScript = menu;
		card.GalaxyImage = Mesh("GalaxyImage", ct);
		card.Medal = Off(Add<UITexture>("Medal", ct).gameObject);
		card.ProgressBar = Obj("ProgressBar", ct);
		card.progressText = Label("progress", card.ProgressBar.transform);
		card.lockedImg = Obj("lockedImg", ct);
		card.priceTag = Off(Sprite("priceTag", ct).gameObject);
		card.lockedObject = Off(Sprite("locked", ct).gameObject);
		card.previewTag = Off(Sprite("preview", ct).gameObject);
		card.itemText = Label("itemText", ct);

		var manager = Add<nwGalaxyManager>("GalaxyManager");
		manager.gameObject.AddComponent<AudioSource>().clip = new AudioClip("drag", 0.3f);
		manager.GalaxyObj = card.gameObject;
		manager.grid = grid;
		manager.dragPanel = menu.DRAG.GetComponent<UIDraggablePanel>();
		// The state follows the list index: 0 is AVAILABLE, 1 and 2 are LOCKED, the rest
		// STORE_ITEM. With the five galaxies, Hello World is open, High Grounds and Earth are
		// locked, and Core and Tr0n are for sale.
		manager.galaxies = Galaxies.Select((g, i) => new Galaxy
		{
			galaxyName = g.name, galaxyTexture = Tex(g.name), levelSelectBGTexture = Tex(g.name + " levels"),
			galaxyState = i == 0 ? State.AVAILABLE : i < 3 ? State.LOCKED : State.STORE_ITEM,
		}).ToArray();
		menu.galaxyManager = manager;

		// Level selection: two pages of ten levels (the second page is a clone of the sheet), stars, cups.
		menu.LEVEL_SELECTION = Obj("LEVEL_SELECTION", root);
		Transform ls = menu.LEVEL_SELECTION.transform;
		var sel = ls.gameObject.AddComponent<nwLevelSelection>();
		// The manager and the menu hold the same selector.
		manager.levelSelector = menu.levelSelector = sel;
		sel.menuScript = menu;
		// LEVEL_STRING joins the names as "S_00, S_01, ...", and thumbShortName ("S") matches the
		// thumbnail keys made in RegisterMenu.
		sel.Galaxies = Galaxies.Select(g => new GalaxyLevels
		{
			GalaxyName = g.name, LEVEL_STRING = string.Join(", ", g.levels), thumbShortName = Short(g.levels),
			borderColorDefault = new Color(0.5f, 0.7f, 1f, 1f), borderColorActive = new Color(1f, 0.8f, 0.2f, 1f),
		}).ToArray();
		sel.galaxyTitle = Label("GalaxyTitle", ls);
		sel.progressBar = Sprite("LevelProgressBar", ls);
		sel.progressText = Label("LevelProgress", ls);
		// Cup order is bronze, silver, gold.
		sel.cupTextures = new[] { "bronzeCup", "silverCup", "goldCup" }.Select(n => Add<UITexture>(n, ls)).ToArray();
		sel.defaultThumb = Tex("defaultThumb");
		sel.arrowLeft = Add<UITexture>("arrowLeft", ls).gameObject;
		sel.arrowRight = Add<UITexture>("arrowRight", ls).gameObject;
		GameObject pages = Obj("Pages", ls);
		// The Pages object slides over 0.5 s to move between pages.
		sel.levelPosTween = Tw<TweenPosition>(pages, 0.5f);
		sel.levelSheet = Obj("levelSheet", pages.transform);
		sel.levelGrid = Add<UIGrid>("levelGrid", sel.levelSheet.transform);
		// Four level cells to a row.
		sel.levelGrid.maxPerLine = 4;
		menu.unlock = Off(Sprite("unlock", ls).gameObject);
		menu.particlesCore = Off(Obj("particlesCore", ls, typeof(ParticleSystem)));
		menu.particlesTron = Off(Obj("particlesTron", ls, typeof(ParticleSystem)));

		// A single level template that the selector receives as LevelGameObject.
		var lvl = Add<nwLevelObject>("level", ls);
		Transform lt = lvl.transform;
		lvl.gameObject.AddComponent<UIButtonScale>();
		lvl.gameObject.AddComponent<BoxCollider>().size = new Vector3(150, 150, 1);
		lvl.scaleTween = Tw<TweenScale>(lvl.gameObject, 0.2f);
		lvl.menuScript = menu;
		lvl.LVS = sel;
		lvl.meshHolder = Obj("meshHolder", lt);
		lvl.thumbnail = Mesh("thumbnail", lvl.meshHolder.transform);
		lvl.bgBlob = Mesh("bgBlob", lvl.meshHolder.transform);
		lvl.levelLabel = Label("levelLabel", lt);
		lvl.levelImageHolder = Add<UITexture>("levelImageHolder", lt);
		lvl.border = Add<UITexture>("border", lt);
		lvl.levelLock = Add<UITexture>("levelLock", lt);
		// Three stars, named star1 to star3.
		lvl.levelStars = Enumerable.Range(1, 3).Select(i => Add<UISprite>("star" + i, lt)).ToArray();
		lvl.goldenWatch = Sprite("goldenWatch", lt);
		sel.LevelGameObject = lvl.gameObject;

		// Options: what each video unlocks, and the options character.
		menu.OPTIONS = Obj("OPTIONS", root);
		Transform op = menu.OPTIONS.transform;
		// HG and EA say "all", CO and TR say "3", e.g. "UnlockCO" reads "unlocks [ff0000]3[ffffff]
		// levels"; the bracket codes colour the count red and then go back to white.
		menu.unlockTexts = new[] { "HG", "EA", "CO", "TR" }.Select((n, i) => Label("Unlock" + n, op, "unlocks [ff0000]" + (i < 2 ? "all" : "3") + "[ffffff]  levels")).ToArray();
		GameObject oc = Obj("OptionsChar", op);
		menu.optionsCharPopup = Anim(oc, ("optionsChar", 2f, WrapMode.Once));
		oc.AddComponent<optionsCharacterTmp>();

		// The buy popup: the galaxy on offer and its character sliding in.
		var buy = Add<nwBuyPopup>("BuyPopup", cam);
		// The popup starts hidden; closing slides it 1000 units down over 0.5 s.
		buy.popup = Off(Obj("popup", buy.transform));
		buy.closeTween = Move(buy.popup, Vector3.zero, new Vector3(0, -1000, 0), 0.5f);
		buy.openTween = Tw<TweenScale>(buy.popup, 0.3f);
		// Opening grows it from a tenth of its size.
		buy.openTween.from = Vector3.one / 10f;
		buy.galaxyName = Label("galaxyName", buy.popup.transform);
		buy.textLabel = Label("buyText", buy.popup.transform, "Unlock this galaxy?");
		buy.buyMat = Mesh("buyGalaxy", buy.popup.transform).renderer;
		GameObject bc = Obj("buyChar", buy.transform);
		// The character slides in from x = -600 and out again, 0.5 s each way.
		buy.charTween = Move(bc, new Vector3(-600, 0, 0), Vector3.zero, 0.5f);
		buy.charCloseTween = Move(bc, Vector3.zero, new Vector3(-600, 0, 0), 0.5f);
		menu.nwBuyPopupInstance = buy;

		// The rate popup, growing in each time it shows, removed once the rating is settled.
		GameObject rate = Obj("RatePopup", cam, typeof(nwRate));
		var rp = rate.AddComponent<nwRatePopup>();
		rp.popup = Off(Obj("popup", rate.transform));
		// The grow tween is handed to resetTweenOnEnable on the same popup.
		var grow = Tw<TweenScale>(rp.popup, 0.3f);
		grow.from = Vector3.one / 10f;
		rp.popup.AddComponent<resetTweenOnEnable>().tweener = grow;
		// Closing is twice as fast as the buy popup's.
		rp.closeTween = Move(rp.popup, Vector3.zero, new Vector3(0, -1000, 0), 0.25f);
		rp.textLabel = Label("rateText", rp.popup.transform, "Enjoying the game? Please rate it!");
		rp.dnText = Label("rateThanks", rp.popup.transform);
		rp.dnTextTween = Fade(rp.dnText.gameObject, 1f, 0f, 2f);

		// Sign-in: the button, its sliding panel (achievements, leaderboards) and the message line.
		var gc = Add<nwGameCenter>("GameCenter", cam);
		Transform gt = gc.transform;
		// The sign-in panel slides 150 units down over 0.3 s.
		gc.androidTweener = Move(Obj("GC_Panel", gt), Vector3.zero, new Vector3(0, -150, 0), 0.3f);
		gc.logout = Add<UITexture>("GC_Logout", gt);
		gc.login = Add<UITexture>("GC_Login", gt);
		gc.AppleGC = Obj("AppleGC", gt);
		// The Apple object stays active while the Android one starts hidden; its icon gets the
		// Google Play Games texture.
		gc.AndroidGC = Off(Obj("AndroidGC", gt));
		var icon = Add<androidGC_Icon>("GC_Icon", gc.AndroidGC.transform);
		icon.tex = icon.gameObject.AddComponent<UITexture>();
		icon.androidTex = Tex("googlePlayGames");
		gc.textLabel = Label("GC_Text", gt);
		gc.textTween = Fade(gc.textLabel.gameObject, 1f, 0f, 3f);
		// The sign-in part holds the galaxy manager.
		gc.galaxyman = manager;

		var more = Add<nwGetMoreGames>("MoreGames", cam);
		more.LABEL = Label("MoreGamesLabel", more.transform, "MORE GAMES");
		more.tw = Tw<TweenScale>(more.LABEL.gameObject, 0.5f);
		more.debugLabel = Label("MoreGamesInfo", more.transform);
		more.debugLabelTweener = Fade(more.debugLabel.gameObject, 1f, 0f, 3f);
		menu.getMoreGames = more;

		// The menu character: the selfie that pops up, and its speech bubble.
		var selfie = Add<popChar>("Selfie", cam);
		// Three clips: appear once (1.2 s), idle on loop, hide once (0.3 s).
		Anim(selfie.gameObject, ("selfieAppear", 1.2f, WrapMode.Once), ("selfieIdle", 1f, WrapMode.Loop), ("selfieHide", 0.3f, WrapMode.Once));
		Obj("selfieHolder", selfie.transform);
		// The pop-in starts hidden and rises from 300 units below.
		selfie.popIn = Move(Off(Obj("selfiePopIn", selfie.transform)), new Vector3(0, -300, 0), Vector3.zero, 0.5f);
		selfie.charRend = Add<UITexture>("selfieChar", selfie.popIn.transform);
		selfie.chartextures = new Texture[] { Tex("selfie1"), Tex("selfie2") };
		menu.charObject = selfie;

		var speech = Add<nwSpeechBubble>("SpeechBubble", cam);
		speech.gameObject.AddComponent<UIPanel>();
		speech.animations = Anim(Obj("bubble", speech.transform), ("bubblePop", 0.5f, WrapMode.Once));
		speech.speechLabel = Label("speech", speech.animations.transform);
		// The three lines the bubble can say; it hides after 3 s.
		speech.trashTosay = new[] { "Twist the planet!", "Collect all the stars!", "Where is the portal?" };
		speech.hideBubbleIn = 3f;

		AddMenuComponents(menu);
		// Example: at a screen height of 720, the scale is 2/720 ≈ 0.00278, so the full screen
		// height in UI units spans 2 world units.
		root.localScale = Vector3.one * (2f / Screen.height);
	}
}
