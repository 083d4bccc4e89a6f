// Playing a level (issue 4): each job through the player's commands on the player's level scenes, then
// the rules and error paths they rest on; and GAMEMANAGER after a win (issue 3).
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using static Game;

public class LevelTests
{
	/// <summary>
	/// Looked up by name on every use rather than cached, so after Play or any level load it refers
	/// to the character in the scene that is loaded now.
	/// </summary>
	static Transform Char => GameObject.Find("CHARACTER_SYSTEM").transform;

	static void Tap(Vector3 world)
	{
		// Projects the world point through the main camera into screen pixels and taps there, then
		// waits half a second so callers read her position only after the move has had time to
		// run.
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		Game.Do("tap", S(s.x), S(s.y));
		Game.Do("wait", "0.5");
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.15f)
	{
		// Both heights are zeroed on the local copies (Vector3 is a struct), so only horizontal
		// distance counts: expecting (1, 0.4, 0) and finding (1.1, 0.9, 0) gives 0.1, under the
		// default 0.15, and passes despite the half-unit height gap.
		expected.y = actual.y = 0;
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", was " + actual);
	}

	[Fact]
	public void EachThemeAndLayoutLoadsAndRunsWithoutErrors()
	{
		// The Hello World theme is run on both S_04 and S_05, and every other galaxy only on its
		// first level, with one A press as the step.
		foreach (var g in Scenes.Galaxies)
			foreach (string l in g.theme == galaxyThemeManager.galaxyTheme.HELLOWORLD ? new[] { "S_04", "S_05" } : g.levels.Take(1))
			{
				Play(l, g.name);
				Keys("A");
				Assert.True(Engine.errors.Count == 0, l + ": " + string.Join("\n", Engine.errors));
				// After that step she must stand between 0.3 and 0.5 high, with exactly one step
				// counted.
				Assert.True(Char.position.y > 0.3f && Char.position.y < 0.5f, l + " " + Char.position);
				Assert.Equal(1, Main.stepsTaken);
				// Both sides are booleans, so the walk indicator must exist on the TRON theme and
				// be absent on every other one.
				Assert.Equal(g.theme == galaxyThemeManager.galaxyTheme.TRON, GameObject.Find("WALK INDICATOR") != null);
			}
	}

	[Fact]
	public void MovesOneCellPerTapArrowOrKeyAndAWallStops()
	{
		Play("S_05");
		// Every later check is measured from this start, with each move expected to be exactly one
		// unit along a world axis.
		Vector3 start = Char.position;
		Keys("A");
		Near(start + Vector3.right, Char.position);
		Keys("D");
		Near(start, Char.position);
		// Aims at the cell straight ahead of her, 0.4 below her centre, so a tap on the scene
		// itself must move her one cell forward.
		Tap(start + Vector3.forward - Vector3.up * 0.4f);
		Near(start + Vector3.forward, Char.position);
		Game.Do("send", "USER INTERFACE", "moveTR2");
		Game.Do("wait", "0.5");
		Near(start, Char.position);
		// A tap at the fixed screen pixels (40, 700), not on the scene, must move her one cell
		// right.
		Game.Do("tap", "40", "700");
		Game.Do("wait", "0.5");
		Near(start + Vector3.right, Char.position);
		Game.Do("send", "USER INTERFACE", "moveTL");
		Game.Do("wait", "0.5");
		// She is still one cell right of start after moveTL, so that move is refused and leaves
		// her in place.
		Near(start + Vector3.right, Char.position);
		// arrowPressed is sent just before moveBR, and the pair must take her back to the start
		// cell.
		Game.Do("send", "USER INTERFACE", "arrowPressed");
		Game.Do("send", "USER INTERFACE", "moveBR");
		Game.Do("wait", "0.5");
		Near(start, Char.position);
		Keys("DD");
		// Two D presses leave her only one cell left of start, so one of the two is refused.
		Near(start + Vector3.left, Char.position);
		Assert.Equal(8, Main.stepsTaken);
		NoErrors();
	}

	/// <summary>Swipes in screen pixels from the character's screen position.</summary>
	static void Swipe(float x1, float y1, float x2, float y2)
	{
		Vector3 c = Camera.main.WorldToScreenPoint(Char.position);
		Game.Do("drag", S(c.x + x1), S(c.y + y1), S(c.x + x2), S(c.y + y2));
	}

	[Fact]
	public void SwipesTurnAndTiltTheLevelInBothRotationSystems()
	{
		// Runs the same checks once on the old rotation system and once after switching to the new
		// one, reloading the level each time.
		foreach (bool old in new[] { true, false })
		{
			Play("S_05");
			Transform dummy = Main._rotateDummy.transform, level = Main.levelContainer.transform;
			if (!old) Game.Do("send", "ROT TOGGLE", "inputRot");
			Assert.Equal(old, Main.OLD_ROTATION_SYSTEM);
			// The choice is stored in the ROT pref as 1 for old and 0 for new; the -1 default
			// makes a pref that was never written fail both cases.
			Assert.Equal(old ? 1 : 0, PlayerPrefs.GetInt("ROT", -1));
			if (!old) Assert.Contains("SWIPE", GameObject.Find("ROT TIP").GetComponent<UILabel>().text);
			Swipe(-300, -200, 300, -200);
			UIWidget[] arrows = GameObject.Find("ROTATION ARROWS").GetComponent<rotationHighlighter>().arrows;
			// A horizontal swipe must highlight the matching arrow: arrow 5's red channel must end
			// more than 0.2 below arrow 4's.
			Assert.True(arrows[5].color.r < arrows[4].color.r - 0.2f, arrows[5].color + " " + arrows[4].color);
			Game.Do("wait", "1");
			// One second later the rotate dummy has turned to a yaw of 270 degrees, to one decimal
			// place, and the level container has followed it to within one degree.
			Assert.Equal(270f, dummy.eulerAngles.y, 1);
			Assert.True(Quaternion.Angle(level.rotation, dummy.rotation) < 1f);
			Quaternion turned = dummy.rotation;
			Swipe(200, 150, 200, -250);
			Game.Do("wait", "1");
			// A downward swipe to her right must tilt the level by 90 degrees from the rotation it
			// had after the turn.
			Assert.Equal(90f, Quaternion.Angle(turned, dummy.rotation), 1);
			// The change from the turned rotation to the new one, applied to Vector3.forward, must
			// give Vector3.forward back to two decimals, so the tilt is about that axis.
			Assert.Equal(0f, ((dummy.rotation * Quaternion.Inverse(turned)).Rotate(Vector3.forward) - Vector3.forward).magnitude, 2);
			Assert.True(Quaternion.Angle(level.rotation, dummy.rotation) < 1f);
			NoErrors();
		}
	}

	[Fact]
	public void WalkingOntoAStarCollectsItFillsTheHudAndOpensThePortal()
	{
		Play("S_05");
		nwLevelEnd end = Go("LEVEL_END").GetComponent<nwLevelEnd>();
		// The portal's collider stays off until a star is held, so she cannot finish with none.
		Assert.False(end.collider.enabled);
		Keys("AA");
		Assert.Equal(1, Main.starsCollected);
		nwCollectable star = Main.lastStar;
		Near(star.transform.position, Char.position);
		// starList maps each star to whether it has been taken; exactly one entry must be true,
		// the star just collected.
		Assert.Equal(1, Main.starList.Count(s => s.Value));
		Assert.True(Main.starList[star]);
		Assert.Equal(1, star.audio.plays);
		Assert.True(star.particlesCollect.gameObject.activeSelf && star.particlesAfter.gameObject.activeSelf);
		// With its mesh hidden and its collider off, the taken star can neither be seen nor
		// triggered again.
		Assert.False(star.collectMesh.renderer.enabled || star.collider.enabled);
		// The HUD star must appear within 1.1 seconds; STAR2 stays absent because only one star is
		// held.
		Assert.True(Until(() => GameObject.Find("STAR1") != null, 1.1f));
		Assert.Equal("LevelEnd_StarFill", GameObject.Find("STAR1").GetComponent<UISprite>().spriteName);
		Assert.Null(GameObject.Find("STAR2"));
		Assert.NotNull(GameObject.Find("STAR GLOW1"));
		// Opening the portal switches its collider on, swaps in the blue texture, lights it and
		// plays only its start animation.
		Assert.True(end.collider.enabled && end.initiated);
		Assert.Same(end.blueTexture, end.cubeRend.material.mainTexture);
		Assert.True(GameObject.Find("lvlEndLight").GetComponent<Light>().intensity > 0f);
		Assert.Equal("portalStartAnim", end.animation.Playing.Single());
		Game.Do("wait", "2");
		// Two seconds later the star glow and the portal light are gone.
		Assert.Null(GameObject.Find("STAR GLOW1"));
		Assert.Null(GameObject.Find("lvlEndLight"));
		NoErrors();
	}

	[Fact]
	public void AStarIsNotTakenWhileTheLevelTurns()
	{
		Play("S_05");
		GameObject star = Go("star");
		Collider her = Char.GetComponent<CharacterController>();
		foreach (bool turning in new[] { true, false })
		{
			// Sets both rotation flags and sends the trigger straight to the star; the turning
			// case runs first, so the count is still 0 when checked, and the same star is then
			// taken once the flags are cleared.
			Main.beingRotated = Main.isRotating = turning;
			Engine.Broadcast(star, "OnTriggerEnter", her);
			Assert.Equal(turning ? 0 : 1, Main.starsCollected);
		}
	}

	[Fact]
	public void AFallCostsAStarAndReturnsHerAboveTheLastStar()
	{
		Play("S_05");
		// AA takes the star, then D and S walk her off the floor; starsCollectedMax keeps the 1
		// while the fall drops the held count back to 0.
		Keys("AADS");
		Assert.Equal(1, Main.starsCollectedMax);
		Assert.True(Until(() => Main.falls == 1));
		Assert.Equal(0, Main.starsCollected);
		Game.Do("wait", "2");
		// She comes back above that star at floor height, and the star is still marked taken so it
		// is not offered again.
		Near(Main.lastStar.transform.position, Char.position);
		Assert.True(Char.position.y > 0.3f && Char.position.y < 0.5f);
		Assert.True(Main.starList[Main.lastStar]);
		nwLevelEnd end = Go("LEVEL_END").GetComponent<nwLevelEnd>();
		// With no star held, the portal is back on its red texture.
		Assert.Same(end.redTexture, end.cubeRend.material.mainTexture);
		NoErrors();
	}

	[Fact]
	public void FallingThroughTheDarwinTriggerWithAStarReportsDarwin()
	{
		Play("S_04");
		// S then D makes her fall through the trigger while holding the level's star; the
		// achievement id must appear in the achieved pref and the title label must read darwin.
		Keys("SD");
		Assert.True(Until(() => Main.falls == 1));
		Game.Do("wait", "1");
		Assert.Contains("YOUR_ACHIEVEMENT_ID_DARWIN", PlayerPrefs.GetString("achieved", ""));
		Assert.Equal("darwin", GameObject.Find("ACH TITLE").GetComponent<UILabel>().text);
		NoErrors();
	}

	[Fact]
	public void RespawnRules()
	{
		Play("S_05");
		Vector3 start = Char.position;
		Keys("AA");
		Vector3 star = Main.lastStar.transform.position;
		// respawn is called directly three times: the first two calls put her above the star and
		// the third at the start, and each counts as a fall, so falls reaches 3 while the star
		// stays taken.
		foreach (Vector3 at in new[] { star, star, start })
		{
			Main.respawn();
			Game.Do("wait", "0.5");
			Near(at, Char.position);
		}
		Assert.Equal(3, Main.falls);
		Assert.Equal(1, Main.starList.Count(s => s.Value));
		// On the Core level C_00 one W takes the star and a second W walks her off.
		Play("C_00", "Core");
		start = Char.position;
		Keys("W");
		Assert.Equal(1, Main.starsCollected);
		Keys("W");
		Assert.True(Until(() => Main.falls == 1));
		Game.Do("wait", "0.5");
		// There the fall restarts the level: she is back at the start with the step count at 0,
		// the star untaken with its collider on, the black fade showing and the camera playing
		// only cameraRES.
		Near(start, Char.position);
		Assert.Equal(0, Main.stepsTaken);
		Assert.False(Main.starList.Single().Value);
		Assert.True(Main.starList.Single().Key.collider.enabled);
		Assert.True(Gui.blackFade.alpha > 0.5f && Gui.blackVisible);
		Assert.Equal("cameraRES", Go("CAMERA").animation.Playing.Single());
		NoErrors();
	}

	[Fact]
	public void ASwitchTogglesWhenSteppedOnAndARespawnRestoresItsSavedState()
	{
		Play("S_04");
		nwSwitch sw = Go("switch").GetComponent<nwSwitch>();
		// The gate is the first block whose local height is below -1, one that is still lowered; y
		// keeps that height so the rise can be measured.
		Transform gate = Engine.objects.First(g => g.name == "block" && g.transform.localPosition.y < -1f).transform;
		float y = gate.localPosition.y;
		Keys("D");
		Game.Do("wait", "1");
		// Stepping on turns the switch on: green colour, button pushed below -0.3, one sound, and
		// the gate lifted by exactly one unit.
		Assert.True(sw.switchState);
		Assert.Equal(Color.green, sw.switchBtn.renderer.material.GetColor("_Color"));
		Assert.True(sw.switchBtn.transform.localPosition.y < -0.3f);
		Assert.Equal(1, sw.switchBtn.audio.plays);
		Assert.Equal(y + 1f, gate.localPosition.y, 1);
		// D steps off and A steps back on, which turns the switch off again.
		Keys("DA");
		Game.Do("wait", "0.5");
		Assert.False(sw.switchState);
		Keys("S");
		Assert.True(Until(() => Main.falls == 1));
		Game.Do("wait", "1");
		// After the fall and respawn the switch is on again, its saved state, and she stands above
		// the last star.
		Assert.True(sw.switchState);
		Near(Main.lastStar.transform.position, Char.position);
		NoErrors();
	}

	[Fact]
	public void UnderACeilingTheAntennaBendsAndAPortalTeleportsHerWithItsFacing()
	{
		Play("S_04");
		nwAntennaCollider antenna = GameObject.Find("Antenna_E").GetComponent<nwAntennaCollider>();
		Keys("W");
		Game.Do("wait", "0.5");
		// Under the ceiling both the antenna collider and the character report isUnder, and
		// Antenna1 is turned to a yaw of 290 degrees.
		Assert.True(antenna.isUnder && Main.charScript.isUnder);
		Assert.Equal(290f, GameObject.Find("Antenna1").transform.localEulerAngles.y, 0);
		Keys("W");
		Transform exit = Go("portal_exit").transform;
		// Until only waits for her to come within three units of the exit; the extra three seconds
		// let the teleport finish before the exact checks.
		Assert.True(Until(() => Vector3.Distance(exit.position, Char.position) < 3f));
		Game.Do("wait", "3");
		Near(exit.position, Char.position);
		// The rotate dummy ends at a yaw of 90 degrees, so her facing through the portal is
		// carried over to the level.
		Assert.Equal(90f, Main._rotateDummy.transform.eulerAngles.y, 1);
		Assert.False(antenna.isUnder);
		Assert.Equal(1, Go("portal").transform.GetChild(0).audio.plays);
		NoErrors();
	}

	[Fact]
	public void ASpringboardThrowsHerUp()
	{
		Play("S_04");
		Keys("A");
		Game.Do("key", "A");
		// Her height must pass 3 within two seconds of the step onto the springboard.
		Assert.True(Until(() => Char.position.y > 3f, 2f));
		Assert.Equal(1, Go("springboard").audio.plays);
		NoErrors();
	}

	[Fact]
	public void AMovingPlatformGoesBackAndForthAndCarriesHer()
	{
		Play("S_04");
		nwMovingPlatform platform = Go("platform").GetComponent<nwMovingPlatform>();
		Vector3 home = platform.transform.position;
		// Waits until the platform has run at least 1.9 units in -z from home, so it is known to
		// be moving before she steps.
		Assert.True(Until(() => platform.transform.position.z < home.z - 1.9f));
		Keys("S");
		// Waits for the platform to be on its way back (newDir -1) and within 0.05 of home before
		// the step onto it.
		Assert.True(Until(() => platform.newDir == -1 && platform.transform.position.z > home.z - 0.05f));
		Game.Do("key", "S");
		Assert.True(Until(() => Main.charScript.isAttached, 1f));
		Assert.True(Until(() => platform.transform.position.z < home.z - 1.9f));
		// Once attached she rides out with it, staying within 0.3 units of the platform, which
		// becomes her grandparent in the hierarchy.
		Near(platform.transform.position, Char.position, 0.3f);
		Assert.Same(platform.transform, Char.parent.parent);
		NoErrors();
	}

	[Fact]
	public void AHiddenObjectCountsAndReportsItsGalaxyAchievement()
	{
		Play("S_04");
		// Hidden objects 2 and 3 are marked found and 4 not, so the one found here makes 3 of 4
		// and the galaxy achievement must not be granted.
		for (int i = 2; i <= 4; i++) PlayerPrefs.SetInt("hello_world_H" + i, i == 4 ? 0 : 1);
		Keys("AW");
		Game.Do("wait", "0.5");
		UILabel text = GameObject.Find("CUSTOM TEXT").GetComponent<UILabel>();
		Assert.Equal("3/4 Hidden objects found!", text.text);
		Assert.Equal(1, PlayerPrefs.GetInt("hello_world_H1"));
		Assert.DoesNotContain("BANG", PlayerPrefs.GetString("achieved", ""));
		// The replay starts with 2 to 4 found and H1 already saved from the first run, so this
		// find makes 4 of 4 and grants the achievement.
		Play("S_04");
		for (int i = 2; i <= 4; i++) PlayerPrefs.SetInt("hello_world_H" + i, 1);
		Keys("AW");
		Game.Do("wait", "0.5");
		Assert.Equal("4/4 Hidden objects found!", GameObject.Find("CUSTOM TEXT").GetComponent<UILabel>().text);
		Assert.Contains("YOUR_ACHIEVEMENT_ID_BANG", PlayerPrefs.GetString("achieved", ""));
		NoErrors();
	}

	[Fact]
	public void EnteringTheOpenPortalWithStarsWinsSavesAndGoesOn()
	{
		// The listener's handler returns (200, "ok") for every request; its POST bodies are read
		// at the end, and using disposes it when the method ends.
		using var proxy = new Listener(_ => (200, "ok"));
		Play("S_05");
		// Play Games is activated and the user signed in so the win can post its score, read back
		// from games.scores.
		PlayGamesPlatform games = PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(null);
		// These eight moves take all three stars and end in the portal.
		Keys("AAWWDSDW");
		Assert.Equal(3, Main.starsCollected);
		Assert.True(Until(() => Main.LEVEL_FINISHED, 3f));
		Assert.True(Main.charScript.inFinish);
		Assert.Equal("level_end", Main.charScript.charAnimations.Playing.First());
		Assert.True(GameObject.Find("WHITE FADE") != null);
		Assert.True(Until(() => GameObject.Find("WIN UI") != null, 3f));
		Assert.Null(GameObject.Find("GAME UI"));
		Assert.False(Main.levelContainer.activeSelf);
		// The first nextLevel only plays out the win sequence; the next level is loaded by the
		// second one further down.
		Game.Do("send", "USER INTERFACE", "nextLevel");
		Assert.True(Until(() => Gui.levelSeqDone, 3f));
		Assert.Equal("Perfect!", GameObject.Find("PRAISE").GetComponent<UILabel>().text);
		Assert.Contains("Finished under", GameObject.Find("TIME WIN LABEL").GetComponent<UILabel>().text);
		Assert.True(Enumerable.Range(1, 3).All(i => GameObject.Find("WIN STAR" + i) != null && GameObject.Find("END STAR" + i).GetComponent<UISprite>().spriteName == "LevelEnd_StarFill"));
		Assert.Equal(3, PlayerPrefs.GetInt("LVL_S_05_stars"));
		int time = PlayerPrefs.GetInt("LVL_S_05_time", -1);
		// The best time is stored as an int from 1 to 10, and the medal pref must hold the same
		// value.
		Assert.InRange(time, 1, 10);
		Assert.Equal(time, PlayerPrefs.GetInt("LVL_S_05_medal"));
		Assert.Equal("3", PlayerPrefs.GetString("win_history", ""));
		Assert.Equal(1, PlayerPrefs.GetInt("wintime_history"));
		Assert.Equal("LEADERBOARD_ID_HELLO", games.scores.Single().board);
		Assert.True(Until(() => GameObject.Find("timeMedal") != null, 2f));
		Game.Do("send", "USER INTERFACE", "nextLevel");
		Game.Do("wait", "0.5");
		Assert.Equal("LVL_S_06", Application.loadedLevelName);
		NoErrors();
		// An earlier test's hits for this level may still come in first; this win's come last.
		var hits = new Dictionary<string, string[]>();
		// Each POST body is split on '&'; only hits for this level's action are kept, keyed by
		// their ec= field so a later hit of a category replaces an earlier one. The loop ends once
		// three categories are held and the LEVEL_STARS hit carries ev=3.
		while (hits.Count < 3 || !hits["ec=LEVEL_STARS"].Contains("ev=3"))
			if (proxy.Next("POST").body.Split('&') is var h && h.Contains("ea=HELLO_5[LVL_S_05]")) hits[h.First(f => f.StartsWith("ec="))] = h;
		Assert.Equal(new[] { "ec=LEVEL_FALLS", "ec=LEVEL_STARS", "ec=LEVEL_TIME" }, hits.Keys.OrderBy(e => e));
	}

	[Fact]
	public void WithNoStarThePortalShowsItsTip()
	{
		Play("S_05");
		// As in the fall case, AADS leaves her with no star, and the tip must not show before she
		// reaches the portal.
		Keys("AADS");
		Assert.True(Until(() => Main.falls == 1));
		Game.Do("wait", "2");
		Assert.Null(GameObject.Find("PORTAL TIP"));
		Keys("WDWD");
		Game.Do("wait", "2");
		Assert.Equal(0, Main.starsCollected);
		Assert.False(Main.LEVEL_FINISHED);
		// Walking into the closed portal with no star neither finishes the level nor hides the
		// tip.
		Assert.NotNull(GameObject.Find("PORTAL TIP"));
		NoErrors();
	}

	/// <summary>Issue 3: GAMEMANAGER at work through nwGUI after a win; keys N and B.</summary>
	[Fact]
	public void AfterAWinNextLoadsTheFollowingLevelAndRetryReloadsThisOne()
	{
		Play("S_05");
		// N gives a win here with one star held, and the win sequence must end within eight
		// seconds.
		Keys("N");
		Assert.Equal(1, Main.starsCollected);
		Assert.True(Until(() => Gui.levelSeqDone, 8f));
		Game.Do("send", "USER INTERFACE", "nextLevel");
		Game.Do("wait", "0.5");
		Assert.Equal("LVL_S_06", Application.loadedLevelName);
		// Loading on records the level just won as previousLevel.
		Assert.Equal("LVL_S_05", PlayerPrefs.GetString("previousLevel", ""));
		// The three-second waits before each N give the freshly loaded level time to start.
		Game.Do("wait", "3");
		Keys("N");
		Assert.True(Until(() => Gui.levelSeqDone, 8f));
		Game.Do("send", "USER INTERFACE", "reload");
		Game.Do("wait", "0.5");
		Assert.Equal("LVL_S_06", Application.loadedLevelName);
		// reload stays on LVL_S_06 with the finished flag cleared.
		Assert.False(Main.LEVEL_FINISHED);
		Game.Do("wait", "3");
		Keys("B");
		// B goes back to LVL_S_05, the previousLevel saved above.
		Assert.Equal("LVL_S_05", Application.loadedLevelName);
		// A slower win with as many stars keeps the best time.
		int time = PlayerPrefs.GetInt("LVL_S_05_time", -1);
		// Six seconds in the level before winning make this win slower than the stored time, so
		// the pref must keep its value.
		Game.Do("wait", "6");
		Keys("N");
		Assert.True(Until(() => Gui.levelSeqDone, 8f));
		Assert.Equal(time, PlayerPrefs.GetInt("LVL_S_05_time", -1));
		NoErrors();
	}

	[Fact]
	public void OnTheCoreThemeLavaRefusesAStepAndATiltIntoItCrumblesHer()
	{
		Play("C_00", "Core");
		Vector3 start = Char.position;
		Keys("D");
		Near(start, Char.position);
		Assert.Equal(0, Main.stepsTaken);
		Swipe(200, 150, 200, -250);
		Assert.True(Until(() => GameObject.Find("DUST_PREFAB") != null, 2f));
		Assert.False(Main.charScript.characterMesh.renderer.enabled);
		Assert.True(Until(() => Main.falls == 1, 3f));
		Game.Do("wait", "1");
		Assert.True(Main.charScript.characterMesh.renderer.enabled);
		Near(start, Char.position);
		NoErrors();
	}

	[Fact]
	public void PauseNearlyStopsTimeAndItsTogglesKeepTheirPrefsBetweenLevels()
	{
		Play("S_05");
		Game.Do("key", "Escape");
		Game.Do("wait", "0.5");
		Assert.True(Main.PAUSE);
		// Pausing slows time to 0.01 rather than stopping it at 0.
		Assert.Equal(0.01f, Time.timeScale);
		Assert.Equal("LEVEL: Hello_5", GameObject.Find("LEVEL NAME").GetComponent<UILabel>().text);
		Game.Do("send", "USER INTERFACE", "toggleCTRL");
		Game.Do("send", "USER INTERFACE", "toggleMusic");
		// Both toggles write their pref at once, controls and soundOn both becoming 1.
		Assert.Equal(1, PlayerPrefs.GetInt("controls"));
		Assert.Equal(1, PlayerPrefs.GetInt("soundOn"));
		Game.Do("send", "USER INTERFACE", "pauseMenu");
		// Resuming restores the time scale at once, while the pause flag and menu are gone only
		// within the following 1.5 seconds.
		Assert.Equal(1f, Time.timeScale);
		Game.Do("wait", "1.5");
		Assert.False(Main.PAUSE);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("PAUSE MENU"));
		Game.Do("key", "Escape");
		Game.Do("wait", "0.5");
		Game.Do("key", "Escape");
		// Two Escape presses half a second apart leave the level for MAIN.
		Assert.Equal("MAIN", Application.loadedLevelName);
		// The time scale is set back to 1 before loading the next level directly, so that level
		// runs at normal speed.
		Time.timeScale = 1f;
		Application.LoadLevel("LVL_S_06");
		Game.Do("wait", "3.4");
		// In the new level the saved prefs apply: D-pad controls instead of the phone ones, and no
		// music.
		Assert.NotNull(GameObject.Find("DPAD UI"));
		Assert.Null(GameObject.Find("PHONE UI"));
		Assert.False(Gui.music.isPlaying);
		Game.Do("key", "Escape");
		Game.Do("wait", "0.5");
		Assert.Equal("b", GameObject.Find("CONTROLS").GetComponent<UILabel>().text);
		Assert.Equal("Btn_Music_OnOff", GameObject.Find("MUSIC BUTTON").GetComponent<UISprite>().spriteName);
		Game.Do("send", "USER INTERFACE", "toggleMusic");
		// Toggling again mutes the whole listener, and the next control toggle shows neither the
		// D-pad nor the phone overlay.
		Assert.Equal(0f, AudioListener.volume);
		Game.Do("send", "USER INTERFACE", "toggleCTRL");
		Assert.Null(GameObject.Find("DPAD UI") ?? GameObject.Find("PHONE UI"));
		Game.Do("press", "LEVELS BUTTON");
		Assert.Equal("MAIN", Application.loadedLevelName);
		// The menu pref 2 left here is what opens the menu on its level grid.
		Assert.Equal(2, PlayerPrefs.GetInt("menu"));
		// AudioListener.volume is global, so it is set back for the code that runs after this.
		AudioListener.volume = 1f;
		NoErrors();
	}

	[Fact]
	public void TheHudShowsTimeAndFadesAndTheGalaxyThemeIsApplied()
	{
		Play("S_05");
		Assert.Null(GameObject.Find("BLACK FADE"));
		// Colours are compared through ToString, which Unity prints with three decimals, so tiny
		// float differences between equal colours do not fail.
		Assert.Equal(new Color(0.2f, 0.3f, 0.5f).ToString(), RenderSettings.ambientLight.ToString());
		// Multiplying by (1, 1, 1, 0) zeroes alpha, so only the timer's RGB is compared: it must
		// be pure red.
		Assert.Equal(new Color(1, 0, 0, 0).ToString(), (Gui.ingameTimer.color * new Color(1, 1, 1, 0)).ToString());
		Assert.Equal("body0", Main.charScript.characterMesh.renderer.sharedMaterials[0].name);
		// Blocks share the level material, so scroll and alpha changes made to it show on all of
		// them at once.
		Assert.Same(Main.LEVEL_MATERIAL, Go("block").renderer.sharedMaterial);
		Assert.True(Go("GALAXY WIN HELLOWORLD").activeSelf);
		Vector2 scroll = Main.LEVEL_MATERIAL.GetTextureOffset("_AnimTex");
		Game.Do("wait", "2");
		Assert.Equal("00:01", Gui.ingameTimer.text);
		// Within two seconds the _AnimTex offset must scroll by more than 0.3 along x.
		Assert.True(Main.LEVEL_MATERIAL.GetTextureOffset("_AnimTex").x > scroll.x + 0.3f);
		Keys("S");
		Game.Do("wait", "1");
		Assert.False(Main.characterOccluded);
		Keys("W");
		Game.Do("wait", "1");
		// After W the occlusion flag is set and the level material's _Alpha must stay above 0.5.
		Assert.True(Main.characterOccluded);
		Assert.True(Main.LEVEL_MATERIAL.GetFloat("_Alpha") > 0.5f);
		Keys("N");
		// N wins the level, and the white fade appears.
		Assert.NotNull(GameObject.Find("WHITE FADE"));
		Play("C_00", "Core");
		// The Core theme applies its own ambient colour and scrolls _AnimTex along y instead, by
		// more than 0.04 in one second.
		Assert.Equal(new Color(0.6f, 0.3f, 0.5f).ToString(), RenderSettings.ambientLight.ToString());
		scroll = Main.LEVEL_MATERIAL.GetTextureOffset("_AnimTex");
		Game.Do("wait", "1");
		Assert.True(Main.LEVEL_MATERIAL.GetTextureOffset("_AnimTex").y > scroll.y + 0.04f);
		NoErrors();
	}
}
