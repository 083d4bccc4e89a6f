/*
 * Drives the intro, the tutorial levels and a hint through the Game harness with waits, key
 * presses, drags and sent messages. After each step it checks the speech bubble, the guide arrows,
 * the rotation locks and the level state. Said and Walk are the shared helpers: Said samples the
 * speech after each 0.25 s wait and keeps only changes, and Walk presses keys with a one-second
 * wait after each. Objects are looked up by name through Go and Shown. Most tests end by requiring
 * Engine.errors to be empty or unchanged, so a script error during the flow fails them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class TutorialTests
{
	/// <summary>
	/// The null check only covers a missing SPEECH TEXT object, and the getter then returns null.
	/// </summary>
	static string Speech => GameObject.Find("SPEECH TEXT")?.GetComponent<UILabel>().text;

	/// <summary>Runs the player's waits for the given seconds, listing each new line the shown speech bubble says.</summary>
	static List<string> Said(float seconds)
	{
		var said = new List<string>();
		// The loop waits in 0.25 s steps, so Said(8.5f) runs 34 waits. A length that is not a
		// multiple rounds up: 1.1 s would run 5 waits.
		for (float t = 0; t < seconds; t += 0.25f)
		{
			Game.Do("wait", "0.25");
			// A line is kept only when it is non-empty and differs from the last kept line. A line
			// that clears and then comes back unchanged is listed once.
			if (!string.IsNullOrEmpty(Speech) && (said.Count == 0 || said[^1] != Speech)) said.Add(Speech);
		}
		return said;
	}

	/// <summary>Presses each key in turn, letting the character walk its step.</summary>
	static void Walk(string keys)
	{
		foreach (char k in keys) { Game.Do("key", k.ToString()); Game.Do("wait", "1"); }
	}

	[Fact]
	public void Tutorial1_TalksThroughTheStarsGivesAFallenStarBackRerunsOnRestartAndLeavesAtTheEnd()
	{
		const string hello = "Hello There! - My name is [ff7700]QUB[ffffff]";
		Game.Start("lvl1_start");
		Game.Do("wait", "17");
		// The intro hands over to the game at 13.4 s; past that swap no script may fail.
		int swapErrors = Engine.errors.Count;
		// At the start of tutorial 1 every rotation axis is locked and the rotation highlighter is
		// hidden.
		Assert.True(!Main.canRotate && Main.cantRotateX && Main.cantRotateY && Main.cantRotateZ && !Main.USER_INTERFACE.rotationHighlighter.gameObject.activeSelf);
		GameObject[] stars = Go("TUTORIAL").GetComponent<tutorial>().stars;
		// A fall before the stars restarts the level completely: the speech starts over instead of going on.
		Walk("AS");
		// After the fall, only the greeting appears in the first 8.5 s, and the next line follows
		// within 2 s.
		Assert.Equal(new[] { hello }, Said(8.5f));
		Assert.Equal(new[] { hello, "Please help me get off this planet!" }, Said(2));
		Assert.DoesNotContain(stars, s => s.activeSelf);
		Assert.Equal("Let's pick up these [ffcc00]STARS![ffffff] Tap on screen or press the arrows to move.", Said(3).Last());
		// The stars appear with the movement line while the arrow sprites are still hidden. Four
		// seconds later all the arrows are shown at an alpha above 0.9.
		Assert.True(stars.All(s => s.activeSelf) && Main.USER_INTERFACE.arrowSprites.All(a => !a.gameObject.activeSelf));
		Game.Do("wait", "4");
		Assert.True(Main.USER_INTERFACE.arrowSprites.All(a => a.gameObject.activeSelf && a.alpha > 0.9f));

		// A star taken, then a fall: the warning, and the star comes back (she lands on it again).
		Walk("WSAS");
		// Skip(1) drops the first sampled line, which is whatever was still showing when the wait
		// began.
		Assert.Equal(new[] { "Careful! You  lose a [ffcc00]STAR[ffffff] by falling", "Try to pick up all the [ffcc00]STARS[ffffff]" }, Said(5).Skip(1));
		Assert.Equal(1, Main.starsCollected);
		Walk("AWASS");
		Assert.Equal("Well done!\nLet's enter the [0055ff]PORTAL!", Speech);
		Walk("WWDD");
		Game.Do("wait", "1");
		Assert.True(Main.LEVEL_FINISHED && !Shown("TUTORIAL"));
		Assert.Equal(swapErrors, Engine.errors.Count);
	}

	[Fact]
	public void Tutorial2_OpensThePortalAsksForATurnTo270ThenStarsPraisesTheTurnBackAndThePortal()
	{
		Game.Start("LVL_S_01");
		Assert.Equal(new[] { "Each  level has [ffcc00]3 STARS[ffffff] and a [0055ff]PORTAL[ffffff]" }, Said(4.5f));
		Assert.False(Main.levelEndObject.initiated);
		Assert.Equal("Let's [00ff00]SWIPE[ffffff] sideways to twist the planet and see all the [ffcc00]STARS!", Said(4).Last());
		Assert.True(Main.levelEndObject.initiated && Shown("HAND") && Shown("ARROW"));
		// Each digit is one highlighter arrow in list order, 1 when it is active in the hierarchy,
		// so only the last two arrows are on here.
		Assert.Equal("000011", string.Concat(Main.USER_INTERFACE.rotationHighlighter.arrows.Select(a => a.gameObject.activeInHierarchy ? 1 : 0)));

		Transform dummy = Main._rotateDummy.transform;
		Game.Do("drag", "1100", "200", "1100", "600");
		// A vertical drag leaves the dummy unrotated at this step, and the right-to-left drag that
		// follows turns it to 90 degrees about y.
		Assert.Equal(Vector3.zero, dummy.localEulerAngles);
		Game.Do("drag", "900", "300", "300", "300");
		Game.Do("wait", "1");
		Assert.Equal(90f, dummy.localEulerAngles.y);
		Assert.False(Shown("SPEECH") || Shown("HAND"));
		Game.Do("drag", "300", "300", "900", "300");
		Game.Do("drag", "300", "300", "900", "300");
		Assert.Equal("Well done!\nWe can pick up the [ffcc00]STARS[ffffff] now", Said(1).Last());

		Walk("DWDW");
		// The reminder appears after the walk, and a right-to-left drag draws the praise line.
		Assert.Equal("Remember, you can always TWIST the planet to navigate easier", Speech);
		Game.Do("drag", "900", "300", "300", "300");
		Assert.Equal("You got it!", Said(1).Last());
		Walk("SS");
		Assert.Equal("Good job! \nLet's enter the [0055ff]PORTAL[ffffff]", Said(1).Last());
		Walk("WWDD");
		Game.Do("wait", "1");
		Assert.True(Main.LEVEL_FINISHED && !Shown("TUTORIAL"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void Tutorial3_AfterAStarPlaysTheTwistGuideAwaitsTheTwistTo270ThenTheLastStarsAndThePortal()
	{
		Game.Start("LVL_S_02");
		var t = Go("TUTORIAL").GetComponent<tutorial_level3>();
		nwSpriteGuide guide = t.rotationSpriteGuide;
		Game.Do("wait", "1");
		Assert.Equal("Let's try pick up these [ffcc00]STARS", Speech);
		Assert.False(Shown("ROTATION GUIDE") || Shown("TWIST ARROW"));
		Assert.Equal("001100", string.Concat(t.rotationHL.arrows.Select(a => a.gameObject.activeSelf ? 1 : 0)));

		// Shown, the guide's sprite plays its sheet a tile each 0.1 s wait, not two: tile 3 to 5 half a second on.
		Game.Do("key", "D");
		Assert.True(Until(() => Shown("ROTATION GUIDE")));
		Game.Do("wait", "0.5");
		Vector2 o = guide.rotate1.renderer.material.mainTextureOffset;
		// This turns the texture offset into a tile number. Offset (0, 0.75) gives 13 - 12 + 0 =
		// 1, and (0.5, 0.75) gives 13 - 12 + 2 = 3.
		Assert.InRange(13 - 4 * Mathf.RoundToInt(4 * o.y) + Mathf.RoundToInt(4 * o.x), 3, 5);
		Assert.Equal("We need to twist the planet [00ff00]VERTICALLY[ffffff] to get to the next [ffcc00]STAR", Speech);
		Assert.True(Shown("ROTATION GUIDE") && Shown("TWIST ARROW"));
		var frames = new HashSet<Vector2>();
		bool arrowPlayed = false;
		// There are twelve samples over 3 s. At least three distinct offsets must appear, and the
		// arrow clip must be playing in at least one sample.
		for (int i = 0; i < 12; i++)
		{
			Game.Do("wait", "0.25");
			frames.Add(guide.rotate1.renderer.material.mainTextureOffset);
			arrowPlayed |= guide.arrowAnimation.Playing.Contains("ronArrowGuide");
		}
		Assert.True(frames.Count > 2 && arrowPlayed);
		Color c1 = guide.rotate1.renderer.material.color, c2 = guide.rotate2.renderer.material.color;
		// The two guide sprites' alphas must add up to 1 to two decimals.
		Assert.Equal(1f, c1.a + c2.a, 2);
		Assert.Equal(0.3f, t.rotationHL.zeroBias, 2);

		// Twisted about z to 270 she falls onto the second star; flipped on to 180 she falls up through the
		// trigger that shows the last star, and takes it.
		Game.Do("drag", "1100", "200", "1100", "600");
		Assert.Equal(new[] { "Well done!", "Twist the planet again and get the final [ffcc00]STAR[ffffff]" }, Said(2).Skip(1));
		Assert.False(Shown("ROTATION GUIDE") || t.stars[2].activeSelf);
		Game.Do("drag", "1100", "200", "1100", "600");
		Assert.Equal(new[] { "Excellent!", "Let's get to the [0055ff]PORTAL" }, Said(4).Skip(1));
		// All three stars now count toward the maximum, and the trigger object is hidden.
		Assert.True(t.stars[2].activeSelf && Main.starsCollectedMax == 3 && !Shown("TUT TRIGGER"));
		Walk("A");
		Assert.True(Main.LEVEL_FINISHED);
		Assert.Empty(Engine.errors);
	}

	/// <summary>The guide arrows of tutorial 4 now shown.</summary>
	static string Arrows => string.Join(" ", new[] { "LT", "HL", "RT", "RB", "HR", "LB" }.Where(a => Shown("ARROW " + a)));

	[Fact]
	public void Tutorial4_StepsThroughTheFourSwipesShowingEachArrowAtItsStep()
	{
		Game.Start("LVL_S_03");
		// The three opening lines come in order within 11 s, and no guide arrow is shown during
		// them.
		Assert.Equal(new[] { "You have done great so far!", "Now we will need to  learn how to twist this planet in [00ff00]3[ffffff] different ways", "Let's start by picking up the closest [ffcc00]STAR![ffffff]" }, Said(11));
		Assert.Equal("", Arrows);
		Walk("S");
		Game.Do("wait", "1");
		Assert.Equal(("To get to the next [ffcc00]STAR[ffffff], SWIPE vertically [ff0000]LEFT[ffffff] side from [ff5500]ME[ffffff]", "LT"), (Speech, Arrows));
		Game.Do("drag", "200", "200", "200", "600");
		Game.Do("wait", "2");
		Assert.Equal(("Let's SWIPE [00ff00]horizontally[ffffff] so we can see where we are going...", "HL"), (Speech, Arrows));
		Game.Do("drag", "900", "300", "300", "300");
		Game.Do("wait", "2");
		Assert.Equal(("Well done! \n You can pick up the [ffcc00]STAR[ffffff]", ""), (Speech, Arrows));
		// After the left vertical swipe and the horizontal swipe, the dummy stands at (270, 90,
		// 0).
		Assert.Equal(new Vector3(270, 90, 0), Main._rotateDummy.transform.localEulerAngles);
		// The level stands on its side: she walks up the wall to the second star.
		Walk("DD");
		Game.Do("wait", "2");
		Assert.Equal(("To get the  last star we need to SWIPE vertically from [00eeff]RIGHT[ffffff] side of [ff5500]ME[ffffff]", "RT"), (Speech, Arrows));
		Game.Do("drag", "1100", "200", "1100", "600");
		Game.Do("wait", "1");
		// The right vertical swipe replaces the RT arrow with RB.
		Assert.Equal("RB", Arrows);
		Walk("S");
		Assert.Equal(("...and horizontally once more", "HR"), (Speech, Arrows));
		Game.Do("drag", "300", "300", "900", "300");
		Assert.Equal(new[] { "Excellent!", "Let's pick up the  last [ffcc00]STAR[ffffff] and head to the [0055ff]PORTAL!" }, Said(3));
		Assert.Equal("", Arrows);
		// At the end every axis is unlocked, press-to-move is enabled, and the "spacecadet" pref
		// is 1.
		Assert.True(!Main.cantRotateX && !Main.cantRotateY && !Main.cantRotateZ && Main.charCanMoveByPress);
		Assert.Equal(1, PlayerPrefs.GetInt("spacecadet", 0));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void Hint_SlowsTimeHidesTheGameShowsItsSlideAndGuideThenShowGameHandsTheLevelBack()
	{
		Game.Start("MAIN");
		Game.Do("wait", "3");
		// This sets the star prefs LVL_S_00_stars through LVL_S_09_stars to 1 before the galaxy
		// screen opens. For example, i = 7 gives "LVL_S_07_stars".
		for (int i = 0; i < 10; i++) PlayerPrefs.SetInt("LVL_S_" + i.ToString("00") + "_stars", 1);
		Game.Do("press", "galaxy");
		Game.Do("wait", "1.5");
		Game.Do("press", "011");
		Assert.True(Until(() => Application.loadedLevelName == "LVL_S_10"));
		Transform ch = Main.mainCharacter.transform;
		Game.Do("wait", "1");
		// While the hint runs, time is at half speed, the game UI is hidden and every axis is
		// locked.
		Assert.True(Time.timeScale == 0.5f && Main.USER_INTERFACE.gameUI.alpha == 0f && Main.cantRotateX && Main.cantRotateY && Main.cantRotateZ);
		Walk("W");
		// During the hint a W step leaves her z position at 0, to one decimal.
		Assert.Equal(0f, ch.position.z, 1);
		Assert.False(Shown("HINT SLIDE"));
		Game.Do("wait", "5");
		Assert.True(Shown("HINT SLIDE"));

		Game.Do("press", "GUIDE_BUTTON");
		// The move guide sits 1/2.5 = 0.4 units below the character.
		Assert.Equal(ch.position - Vector3.up / 2.5f, Go("MOVE GUIDE").transform.position);
		Assert.True(Shown("MOVE GUIDE") && Main.charScript.skipMove);
		Assert.True(Main.levelTime > 0f);
		Game.Do("send", "HINT", "ShowGame");
		Assert.True(Time.timeScale == 1f && Main.USER_INTERFACE.gameUI.alpha == 1f && !Shown("HINT"));
		// ShowGame restores the time scale and the UI, hides the hint, resets levelTime below 0.1
		// and unlocks the axes.
		Assert.True(Main.levelTime < 0.1f && !Main.cantRotateX && !Main.cantRotateY && !Main.cantRotateZ);
		Walk("W");
		// The first W after the hint still leaves z at 0, and only the second moves her past 0.8.
		Assert.Equal(0f, ch.position.z, 1);
		Walk("W");
		Assert.True(ch.position.z > 0.8f);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void Intro_HangsTheCharacterAtThePortalDropsHerInThenSwapsToTheGameWithoutItsTime()
	{
		Game.Start("lvl1_start");
		nwCharacter ch = Main.charScript;
		Transform root = ch.transform.GetChild(0);
		var end = Go("INTRO").GetComponent<introEnd>();
		// The intro face's clip plays as its scene loads; the face follows it over the sheet's tiles.
		var face = Go("INTRO FACE").GetComponent<nwCharacterFaceAnimatorIntro>();
		face.introAnim.Play("introAnim");
		var tiles = new HashSet<Vector2>();
		// Six samples over 1.5 s must show at least three distinct face tiles.
		for (int i = 0; i < 6; i++) { Game.Do("wait", "0.25"); tiles.Add(face.targetMaterial.mainTextureOffset); }
		Assert.True(tiles.Count > 2);
		// She hangs attached at (0, 6, 0) with her root scaled to zero, while the intro camera is
		// active and the game UI is hidden.
		Assert.True(ch.isAttached && ch.transform.position == new Vector3(0, 6, 0) && root.localScale == Vector3.zero);
		Assert.True(Camera.main == end.introCam && !end.GameCamera.enabled && Main.USER_INTERFACE.gameUI.alpha == 0f);
		Assert.False(Shown("music") || Shown("TUTORIAL"));
		UIPanel skipUI = Go("INTRO UI").GetComponent<UIPanel>();
		Assert.True(skipUI.alpha < 0f && end.introCam.transform.position.z < -20f);
		Game.Do("wait", "1");
		Assert.Equal("portal", ch.charAnimations.Playing.Single());
		Assert.Equal("portal", Go("INTRO PORTAL").audio.clip.name);
		Game.Do("wait", "1.5");
		// By 2.5 s after the portal clip she is detached, playing fall2, and her root is at full
		// scale.
		Assert.True(!ch.isAttached && ch.charAnimations.Playing.Single() == "fall2" && root.localScale == Vector3.one);
		Game.Do("wait", "1.5");
		Assert.True(ch.transform.position.y < 1f && Shown("POOF"));

		// Landed: eight seconds on, the game scene replaces the intro and the tutorial starts.
		Game.Do("wait", "7.5");
		Assert.True(Shown("INTRO SCENE") && !Shown("TUTORIAL") && Engine.errors.Count == 0);
		// Near the end of the intro, the skip UI alpha is above 1 and the intro camera is within
		// 0.1 of (0, 6, -12).
		Assert.True(skipUI.alpha > 1f && Vector3.Distance(end.introCam.transform.position, new Vector3(0, 6, -12)) < 0.1f);
		Assert.True(!Shown("FRAGMENTS DELETE") && Go("FRAGMENTS").GetComponentsInChildren(typeof(Renderer)).Any(r => !((Renderer)r).enabled));
		Game.Do("wait", "1.5");
		Assert.True(!Shown("INTRO SCENE") && Shown("GAME SCENE") && Shown("TUTORIAL") && Shown("POST INTRO LIGHT") && !Shown("SKIP"));
		Assert.True(Camera.main == end.GameCamera && end.introCam.tag == "");
		// The intro's duration is stored as timeSubtract, 13.4 to one decimal.
		Assert.Equal(13.4f, Main.USER_INTERFACE.timeSubtract, 1);
		int swapErrors = Engine.errors.Count;
		Game.Do("wait", "1");
		Assert.True(Shown("music") && Main.USER_INTERFACE.gameUI.alpha > 0f && end.blackFadePanel.alpha == 0f);
		Assert.Equal(swapErrors, Engine.errors.Count);
		Game.Do("wait", "5");
		// The second argument is the failure message, so a mismatch reports the timer's text.
		Assert.True(Main.levelTime > 15f && Main.USER_INTERFACE.ingameTimer.text == "00:04", Main.USER_INTERFACE.ingameTimer.text);
	}

	[Fact]
	public void TutTrigger_ShowsItsObjectOnlyWhenTheLevelIsFlippedToZ180AndThenGoes()
	{
		Game.Start("LVL_S_02");
		GameObject star = Go("TUTORIAL").GetComponent<tutorial_level3>().stars[2];
		foreach (float z in new[] { 90f, 180f })
		{
			// The dummy is rotated directly before each message. The star must still be hidden
			// after the 90-degree send, and the 180-degree send must show it.
			Main._rotateDummy.transform.localEulerAngles = new Vector3(0, 0, z);
			Assert.False(star.activeSelf);
			Game.Do("send", "TUT TRIGGER", "OnTriggerEnter");
		}
		// After the 180-degree send the trigger object is gone from Engine.objects.
		Assert.True(star.activeSelf && !Engine.objects.Any(g => g.name == "TUT TRIGGER"));
	}

	[Fact]
	public void Tutorial4_AFallResumesAfterTheLastCompletedStep()
	{
		// The intro speech done, she falls off a wrong twist while the first star is asked for: the tutorial
		// asks for that star again, and the swipe left of her follows its pickup.
		Game.Start("LVL_S_03");
		Game.Do("wait", "11");
		Assert.Equal("", Arrows);
		// This downward drag on the right side makes her fall before any star is collected.
		Game.Do("drag", "1100", "600", "1100", "200");
		Game.Do("wait", "4");
		Assert.Equal((1, 0), (Main.falls, Main.starsCollectedMax));
		Assert.Equal(("Let's start by picking up the closest [ffcc00]STAR![ffffff]", ""), (Speech, Arrows));
		Walk("S");
		Game.Do("wait", "1");
		Assert.Equal("LT", Arrows);
	}

	[Fact]
	public void SkipIntro_FadesToBlackAndSwapsAtOnceOnlyTheFirstTimeAndStillLetsHerFall()
	{
		Game.Start("lvl1_start");
		var end = Go("INTRO").GetComponent<introEnd>();
		Game.Do("send", "INTRO", "skipIntro");
		Game.Do("wait", "0.8");
		// After skipping, the black panel is fully opaque within 0.8 s, and the swap to the
		// tutorial happens within the next 0.5 s.
		Assert.True(end.blackFadePanel.alpha == 1f && !Shown("TUTORIAL"));
		Game.Do("wait", "0.5");
		Assert.True(Shown("TUTORIAL") && !Shown("INTRO SCENE"));
		float sub = Main.USER_INTERFACE.timeSubtract;
		Game.Do("send", "INTRO", "skipIntro");
		Game.Do("wait", "2");
		// A second skip changes nothing: timeSubtract stays the same, the panel fades back to 0,
		// and she is still attached, falling 1.5 s later.
		Assert.True(Main.USER_INTERFACE.timeSubtract == sub && end.blackFadePanel.alpha == 0f && Main.charScript.isAttached);
		Game.Do("wait", "1.5");
		Assert.False(Main.charScript.isAttached);
	}
}
