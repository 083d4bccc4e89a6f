// After a level and the game's services (issue 6): the award and galaxy-end screens, the casino, the
// disco, achievements and recording, each through the player's commands on the player's level scenes,
// then the rules and error paths they rest on. Analytics (job 6) are in ServiceTests.
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>
/// Plays levels through Game.Do commands (keys, taps, drags, sends and waits) and checks what the
/// scenes show afterwards: labels, the loaded level name, PlayerPrefs entries and the calls
/// recorded by Everyplay and the PlayGames platform. Saved progress is written to PlayerPrefs
/// before a win, so the award and galaxy-end screens see a chosen star total, and fixed Random
/// seeds pick the casino and disco draws. Several tests call Play more than once to check a second
/// case, and each ends with NoErrors.
/// </summary>
public class AfterLevelTests
{
	static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	static string Text(string name) => Get<UILabel>(name).text;
	/// <summary>
	/// The achieved ids as one comma-joined string, in the order they were reported; empty when
	/// nothing has been reported.
	/// </summary>
	static string Achieved => PlayerPrefs.GetString("achieved", "");

	/// <summary>Key N finishes the level with one star; waits for the win sequence.</summary>
	static void Win()
	{
		Game.Do("key", "N");
		// A win sequence that never ends fails here, since Until's result must be true.
		Assert.True(Until(() => Gui.levelSeqDone));
	}

	static void Next()
	{
		Game.Do("send", "USER INTERFACE", "nextLevel");
		// The half-second wait lets the next screen or level come up before the caller looks for
		// it.
		Game.Do("wait", "0.5");
	}

	/// <summary>Stars (and medals) saved for Hello World's levels from..to-1.</summary>
	static void Saved(int from, int to, int stars, bool medal = false)
	{
		for (int i = from; i < to; i++)
		{
			// The index is padded to two digits, so Saved(6, 16, 3) writes LVL_S_06_stars to
			// LVL_S_15_stars, ten levels of 3 stars.
			PlayerPrefs.SetInt("LVL_S_" + i.ToString("00") + "_stars", stars);
			if (medal) PlayerPrefs.SetInt("LVL_S_" + i.ToString("00") + "_medal", 40);
		}
	}

	[Fact]
	public void PassingAnAwardThresholdShowsTheAwardScreenAndNextGoesOn()
	{
		Play("S_05");
		// Ten saved levels of 3 stars plus the win's one star make the 31/60 checked below.
		Saved(6, 16, 3);
		Win();
		Next();
		GameObject award = GameObject.Find("AWARD_UI");
		Assert.NotNull(award);
		Assert.Null(GameObject.Find("WIN UI"));
		Assert.Null(GameObject.Find("GAME UI"));
		var ui = award.GetComponent<nwAwardUI>();
		Assert.Equal("31/60", Text("PROGRESS"));
		Assert.Equal(310, ui.progressBars[0].width);
		Assert.Equal(new[] { 200f, 360f, 520f }, ui.cupTextures.Select(c => c.transform.localPosition.x));
		Assert.Same(ui.awards[0], ui.bigCups[0].mainTexture);
		Assert.Equal("Nice work!", Text("PRAISE HEADER"));
		Assert.Equal("You have found half the Stars!", Text("PRAISE"));
		Assert.Equal("award", award.audio.clip.name);
		Assert.Equal(1, award.audio.plays);
		Assert.Null(GameObject.Find("AWARD BG"));
		Assert.Same(Get<Camera>("2D Camera"), ui.anchors[1].GetComponent<UIStretch>().uiCamera);
		// A default of -1 tells an unset key from award 0, the index recorded here.
		Assert.Equal(0, PlayerPrefs.GetInt("lastAward_Hello_World", -1));
		Game.Do("send", "AWARD_UI", "nextLevel2");
		Game.Do("wait", "0.5");
		Assert.Equal("LVL_S_06", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void AfterTheGalaxysLastLevelTheEndScreenSumsItUpAndGoesToTheGalaxies()
	{
		Play("H_19", "High Grounds");
		PlayerPrefs.SetInt("LVL_H_00_stars", 3);
		// Level 0 gives 3 stars and the win one more, for 4/60; levels 0 to 18 get a time of 50
		// each, and level 19's time comes from the win.
		for (int i = 0; i < 19; i++) PlayerPrefs.SetInt("LVL_H_" + i.ToString("00") + "_time", 50);
		Win();
		Next();
		var end = Get<nwGalaxyEndScreen>("GALAXY_END_SCREEN");
		Assert.Null(GameObject.Find("WIN UI"));
		Assert.Equal("HIGH GROUNDS finished!", Text("GALAXY COMPLETE"));
		Assert.Equal("4/60", Text("STARS"));
		float time = 19 * 50 + PlayerPrefs.GetInt("LVL_H_19_time");
		// Worked example: if level 19 took 10, time is 19 × 50 + 10 = 960, shown as 16'0''.
		Assert.Equal(Mathf.Floor(time / 60) + "'" + time % 60 + "''", Text("TIME"));
		// Since 5/60 × 12 is 1, the same time 960 gives 10000 − 960/20 = 9952 as the score.
		Assert.Equal(Mathf.Round(5f / 60f * (10000f - time / 20f) * 12).ToString(), Text("SCORE"));
		Assert.Same(end.characterTextures[1], end.character.mainTexture);
		Assert.Same(end.cupTextures[0], end.cupAward_add.mainTexture);
		Assert.Equal(1, PlayerPrefs.GetInt("high_grounds_done"));
		Assert.Equal(9, PlayerPrefs.GetInt("rate"));
		Assert.Contains("YOUR_ACHIEVEMENT_ID_QGRAV", Achieved);
		Assert.Equal("qgrav", Text("ACH TITLE"));
		// Activated only now, so the platform is expected to sign in on the submit itself and
		// record the single shown score under the HIGH board.
		PlayGamesPlatform games = PlayGamesPlatform.Activate();
		Game.Do("send", "GALAXY_END_SCREEN", "submitLeaderboard");
		Assert.True(Social.localUser.authenticated);
		Assert.Equal(1, games.shownLeaderboards);
		Assert.Equal((long.Parse(Text("SCORE")), "LEADERBOARD_ID_HIGH"), games.scores.Single());
		Game.Do("send", "GALAXY_END_SCREEN", "nextLevel2");
		Game.Do("wait", "0.5");
		Assert.Equal("MAIN", Application.loadedLevelName);
		Assert.True(GameObject.Find("GALAXY_SELECTION") && !GameObject.Find("INTRO"));
		NoErrors();
	}

	/// <summary>Past 50 stars a new award is kept without a screen and the press goes on; once the
	/// galaxy is done the award screen tells it is completed.</summary>
	[Fact]
	public void AwardRules()
	{
		Play("S_05");
		// Levels 0 to 2 and 6 to 19 hold 3 stars each: 9 + 42 + the win's 1 = 52, past 50.
		Saved(0, 3, 3);
		Saved(6, 20, 3);
		Win();
		Next();
		Assert.Null(GameObject.Find("AWARD_UI"));
		Assert.Equal("LVL_S_06", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("lastAward_Hello_World", -1));

		Play("S_05");
		Saved(0, 3, 3);
		Saved(6, 20, 3);
		// Marking the galaxy done turns the same press into the completed award screen.
		PlayerPrefs.SetInt("hello_world_done", 1);
		Win();
		Next();
		var ui = Get<nwAwardUI>("AWARD_UI");
		Assert.Equal("HELLO WORLD- COMPLETED!", Text("PRAISE"));
		Assert.Equal("Well done!", Text("PRAISE HEADER"));
		Assert.Equal("cup", ui.audio.clip.name);
		Assert.True(GameObject.Find("AWARD BG") && GameObject.Find("COMPLETE FX"));
		Assert.Same(ui.awards[1], ui.bigCups[0].mainTexture);
		NoErrors();
	}

	/// <summary>A full galaxy reports its bonus achievements 5 s apart; a done galaxy goes on without the
	/// end screen; signed in, the leaderboard opens at once; with no platform, nothing opens.</summary>
	[Fact]
	public void GalaxyEndRules()
	{
		Play("S_19");
		// Every level is saved at 3 stars with a medal, so the win still leaves 60/60.
		Saved(0, 20, 3, true);
		Win();
		Next();
		Assert.Equal("60/60", Text("STARS"));
		Assert.Contains("YOUR_ACHIEVEMENT_ID_REDSHIFT", Achieved);
		Assert.Equal((4f, 2f), (Gui.nwSocial.fadeTime, Gui.nwSocial.fadeSpeed));
		// SUPER is missing after 4.4 s and there after 4.8 s; HYPER likewise between 9.4 s and 9.8
		// s, about 5 s apart.
		Game.Do("wait", "4.4");
		Assert.DoesNotContain("SUPER", Achieved);
		Game.Do("wait", "0.4");
		Assert.Contains("SUPER", Achieved);
		Assert.Equal("super", Text("ACH TITLE"));
		Game.Do("wait", "4.6");
		Assert.DoesNotContain("HYPER", Achieved);
		Game.Do("wait", "0.4");
		Assert.Contains("HYPER", Achieved);
		// No platform is active at this point, so the submit must open nothing and log no error.
		Game.Do("send", "GALAXY_END_SCREEN", "submitLeaderboard");
		NoErrors();

		Play("H_19", "High Grounds");
		PlayerPrefs.SetInt("high_grounds_done", 1);
		PlayGamesPlatform games = PlayGamesPlatform.Activate();
		// Signed in before the win, with the galaxy already done, the next press goes straight to
		// MAIN.
		Social.localUser.Authenticate(null);
		Win();
		Next();
		Assert.Equal("MAIN", Application.loadedLevelName);
		Assert.Null(GameObject.Find("GALAXY_END_SCREEN"));
		Play("H_19", "High Grounds");
		// This run does not set high_grounds_done, so the end screen appears and one submit opens
		// one leaderboard.
		games = PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(null);
		Win();
		Next();
		Game.Do("send", "GALAXY_END_SCREEN", "submitLeaderboard");
		Assert.Equal(1, games.shownLeaderboards);
		NoErrors();
	}

	/// <summary>
	/// Reading renderer.material makes the reel's own material copy, so each reel's y texture
	/// offset is read apart from the others.
	/// </summary>
	static float Reel(slotScript slot, int q) => slot.reels[q].renderer.material.GetTextureOffset("_MainTex").y;

	[Fact]
	public void ThreeMatchingReelsWinAllStarsAndTheJackpot()
	{
		Play("S_05");
		Win();
		Game.Do("wait", "3");
		var slot = Get<slotScript>("CASINO");
		// Seed 1 is the draw on which the three reels match; CasinoRules uses seed 0 for five lost
		// spins.
		Random.InitState(1);
		Game.Do("send", "CASINO", "startSpin");
		Assert.Equal(1, PlayerPrefs.GetInt("casinoDiscovered"));
		Assert.Null(GameObject.Find("PERFECT RUN"));
		int[] stopped = new int[3];
		float[] last = new float[3];
		Assert.True(Until(() =>
		{
			// Keeps, per reel, the last frame its offset changed; once a reel stops that frame
			// stays fixed, so the check below proves reels 0, 1 and 2 stopped in that order.
			for (int q = 0; q < 3; q++) if (Reel(slot, q) != last[q]) { last[q] = Reel(slot, q); stopped[q] = Engine.frame; }
			return Text("CASINO TITLE") == "You Won!";
		}));
		Assert.True(stopped[0] < stopped[1] && stopped[1] < stopped[2]);
		Assert.Equal(2, Main.starsCollected);
		Assert.Equal(2, PlayerPrefs.GetInt("LVL_S_05_stars"));
		Assert.Equal("LevelEnd_StarFill", Get<UISprite>("END STAR2").spriteName);
		Assert.NotNull(GameObject.Find("WIN STAR2"));
		Assert.Equal(100, slot.casinoParticles.emitted);
		Assert.Equal("jackpot", slot.a.clip.name);
		Assert.Null(GameObject.Find("CASINO HINT"));
		Game.Do("wait", "1");
		Assert.Contains("JACKPOT", Achieved);
		Game.Do("wait", "2");
		Assert.Null(GameObject.Find("REEL1"));
		Game.Do("send", "CASINO", "startSpin");
		Assert.Null(GameObject.Find("REEL1"));
		NoErrors();
	}

	/// <summary>No spin during the win sequence; five lost spins end the game (the cover fades in on the
	/// fifth) and later presses show "no spins left"; a discovered casino has its title; no casino after
	/// three stars.</summary>
	[Fact]
	public void CasinoRules()
	{
		Play("S_05");
		Game.Do("key", "N");
		// Sent before levelSeqDone, during the win sequence, so no reel may appear.
		Game.Do("send", "CASINO", "startSpin");
		Assert.Null(GameObject.Find("REEL1"));
		Assert.True(Until(() => Gui.levelSeqDone));
		Game.Do("wait", "3");
		var slot = Get<slotScript>("CASINO");
		// Seed 0 makes all five spins lose, so the star count stays at 1 each round.
		Random.InitState(0);
		for (int i = 0; i < 5; i++)
		{
			Game.Do("send", "CASINO", "startSpin");
			Assert.NotNull(GameObject.Find("REEL1"));
			Assert.Equal("???", Text("CASINO TITLE"));
			Assert.Equal(i == 4, slot.fadeout.enabled);
			Game.Do("wait", "4");
			Assert.Equal(1, Main.starsCollected);
		}
		Game.Do("wait", "1");
		Assert.Equal("", Text("CASINO TITLE"));
		Assert.Null(GameObject.Find("NO SPINS LEFT"));
		Assert.Equal(1f, slot.fadeout.widgetsToFade[0].alpha);
		Game.Do("send", "CASINO", "startSpin");
		Assert.NotNull(GameObject.Find("NO SPINS LEFT"));
		Assert.True(slot.noSpinsLeft.enabled);
		Assert.Null(GameObject.Find("REEL1"));
		NoErrors();

		Play("S_05");
		PlayerPrefs.SetInt("casinoDiscovered", 1);
		Game.Do("key", "N");
		Assert.True(Until(() => GameObject.Find("WIN UI")));
		Game.Do("wait", "0.1");
		Assert.Equal("miniGame", Get<slotScript>("CASINO").bigText.text);

		Play("S_05");
		// This key route wins with three stars, after which CASINO is expected to carry no
		// slotScript.
		Keys("AAWWDSDW");
		Assert.True(Until(() => GameObject.Find("WIN UI")));
		Game.Do("wait", "0.1");
		Assert.Null(GameObject.Find("CASINO").GetComponent<slotScript>());
		NoErrors();
	}

	/// <summary>Idles on a level with the given seed for the disco's draw.</summary>
	static void Idle(string level, int seed, string galaxy = "Hello World")
	{
		// The seed picks the disco draw; 38 s of idling is enough for the disco to begin.
		Play(level, galaxy, seed);
		Game.Do("wait", "38");
	}

	[Fact]
	public void AfterFortyIdleSecondsSheDancesOnTheLitFloorUntilAKey()
	{
		Play("S_06", "Hello World", 6);
		Transform cam = Camera.main.transform;
		Vector3 camAt = cam.localPosition;
		Color ambient = RenderSettings.ambientLight;
		Game.Do("wait", "38");
		Assert.True(Main.disco);
		var disco = Get<discoScript>("DISCO");
		// The disco floor is a second copy of the level object, 1/30 above the first; its collider
		// is off, so Physics.All leaves it out of moves and casts.
		GameObject[] floors = Engine.objects.Where(g => g.name == "LVL_S_06").ToArray();
		Assert.Equal(2, floors.Length);
		Assert.Same(disco.discoMaterial, floors[1].renderer.sharedMaterial);
		Assert.False(floors[1].collider.enabled);
		Assert.Equal(floors[0].transform.position.y + 1f / 30f, floors[1].transform.position.y, 4);
		Assert.NotNull(GameObject.Find("DISCO LIGHTS"));
		Game.Do("wait", "3");
		Assert.Equal(nwCharacter.CHARACTER_ANIM.DANCE, Main.charScript.charAnim);
		Assert.Contains("dance1", Main.charScript.charAnimations.Playing);
		Assert.True(cam.localPosition.z < camAt.z - 1f);
		Assert.Equal(0f, Get<AudioSource>("music").volume);
		Assert.NotEqual(ambient, RenderSettings.ambientLight);
		Assert.True(disco.discoMaterial.GetFloat("_Alpha") > 0.4f);
		Game.Do("wait", "7");
		Assert.Contains("ANIMAL", Achieved);
		// On the default 1280 × 720 screen, (640, 700) is the middle near the top edge.
		Game.Do("tap", "640", "700");
		Assert.False(Main.disco);
		Game.Do("wait", "2.5");
		Assert.Null(GameObject.Find("DISCO"));
		Assert.Single(Engine.objects, g => g.name == "LVL_S_06");
		Assert.True(Vector3.Distance(camAt, cam.localPosition) < 0.1f);
		NoErrors();
	}

	/// <summary>No disco on the CORE theme; two draws in three leave it out;
	/// a swipe ends the dance.</summary>
	[Fact]
	public void DiscoRules()
	{
		// The Core theme has no disco even with seed 6, which gives one on S_06 below.
		Idle("C_00", 6, "Core");
		Assert.False(Main.disco);
		// Seed 0 sets the disco flag but its draw leaves the dance out: no DISCO object and no
		// ANIMAL after 11 more seconds.
		Idle("S_06", 0);
		Assert.True(Main.disco);
		Assert.Null(GameObject.Find("DISCO"));
		Game.Do("wait", "11");
		Assert.DoesNotContain("ANIMAL", Achieved);
		Idle("S_06", 6);
		Assert.NotNull(GameObject.Find("DISCO"));
		Vector3 c = Camera.main.WorldToScreenPoint(Main.charScript.transform.position);
		// A 600 px sideways drag, 200 px below the character on screen, counts as a swipe.
		Game.Do("drag", (c.x - 300).ToString(), (c.y - 200).ToString(), (c.x + 300).ToString(), (c.y - 200).ToString());
		Game.Do("wait", "2.5");
		Assert.Null(GameObject.Find("DISCO"));
		NoErrors();
	}

	[Fact]
	public void WinsReachTheBannerWithItsIconAndTheAchievedList()
	{
		Play("S_05");
		// The seeded win and time histories are what make this three-star win report horizon.
		PlayerPrefs.SetString("win_history", "333");
		PlayerPrefs.SetInt("wintime_history", 2);
		Keys("AAWWDSDW");
		Assert.True(Until(() => Gui.levelSeqDone));
		Assert.Equal("horizon", Text("ACH TITLE"));
		Assert.Same(Resources.Load("ach/horizon"), Get<UITexture>("ACH IMAGE").mainTexture);
		Assert.Equal("horizon", Text("ACH DESC"));
		// At 5.5 s the banner is fading; by 6.5 s it is gone.
		Game.Do("wait", "5.5");
		Assert.True(Get<UILabel>("ACH TITLE").alpha < 1f);
		Assert.Null(GameObject.Find("ACH FX"));
		Game.Do("wait", "1");
		Assert.Null(GameObject.Find("ACH BANNER"));
		Next();
		Assert.Equal("LVL_S_06", Application.loadedLevelName);
		Assert.Equal("traveller", Text("ACH TITLE"));
		Assert.Equal("YOUR_ACHIEVEMENT_ID_HORIZON,YOUR_ACHIEVEMENT_ID_TRAVELLER", Achieved);
		NoErrors();
	}

	/// <summary>Values below 99 are ignored, each id is kept once, signed in the report goes to the
	/// platform without a banner; the tutorial reports spacecadet once.</summary>
	[Fact]
	public void AchievementRules()
	{
		Play("S_05");
		nwAchievements ach = Gui.nwSocial;
		// 98.9 is under the 99 cutoff, so nothing is stored and no banner shows.
		ach.ReportProgress("darwin", 98.9, null);
		Assert.Equal("", Achieved);
		Assert.Null(GameObject.Find("ACH BANNER"));
		foreach (string a in new[] { "darwin", "darwin", "bang" }) ach.ReportProgress(a, 100, null);
		Assert.Equal("YOUR_ACHIEVEMENT_ID_DARWIN,YOUR_ACHIEVEMENT_ID_BANG", Achieved);
		Game.Do("wait", "7");
		PlayGamesPlatform games = PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(null);
		ach.ReportProgress("boson", 100, null);
		Assert.Equal(("YOUR_ACHIEVEMENT_ID_BOSON", 100.0), games.progress.Single());
		Assert.EndsWith(",YOUR_ACHIEVEMENT_ID_BOSON", Achieved);
		Assert.Null(GameObject.Find("ACH BANNER"));

		Play("S_03");
		Assert.Equal("spacecadet", Text("ACH TITLE"));
		Assert.Equal("YOUR_ACHIEVEMENT_ID_SPACECADET", Achieved);
		Game.Do("wait", "7");
		// Reloading the same level after the banner ends must not report spacecadet a second time.
		Engine.LoadNow("LVL_S_03");
		Game.Do("wait", "2");
		Assert.Null(GameObject.Find("ACH BANNER"));
		NoErrors();
	}

	[Fact]
	public void RecordingShowsTheDotSnapsOnUnpauseAndTheWinScreenSlidesInItsStep()
	{
		Play("S_05");
		Everyplay.calls.Clear();
		Game.Do("wait", "0.5");
		Game.Do("send", "USER INTERFACE", "pauseMenu");
		Assert.True(Main.PAUSE);
		Assert.Null(GameObject.Find("REC BUTTON"));
		Game.Do("wait", "0.5");
		Game.Do("send", "USER INTERFACE", "pauseMenu");
		Game.Do("wait", "1.5");
		// Recording starts from the pause menu; the game stays paused until the next pauseMenu
		// send.
		Game.Do("send", "USER INTERFACE", "startRecord");
		Assert.True(Main.PAUSE && Gui.hasRecorded);
		Assert.NotNull(GameObject.Find("REC"));
		Game.Do("wait", "0.5");
		Game.Do("send", "USER INTERFACE", "pauseMenu");
		Game.Do("wait", "2");
		Assert.False(Main.PAUSE);
		// The snapshot is 60% of the screen width: 768 of the default 1280.
		Assert.Equal((int)(Screen.width * 0.6f), ((Texture2D)Gui.EP_TEX.mainTexture).width);
		Assert.Equal(new[] { "StartRecording" }, Everyplay.calls);
		// The dot blinks with time: at sin t = −0.9 the alpha is (1 − 0.9) × 5 = 0.5, and it stays
		// at 1 while sin t is −0.8 or more.
		Assert.Equal(Mathf.Clamp01((1 + Mathf.Sin(Time.time)) * 5), Gui.rec.alpha);
		Win();
		Assert.Equal("StopRecording", Everyplay.calls.Last());
		// A recorded run gets no slot machine after the win.
		Assert.Null(GameObject.Find("CASINO").GetComponent<slotScript>());
		Game.Do("wait", "1.5");
		Assert.NotNull(GameObject.Find("EP STEP"));
		Game.Do("wait", "2");
		Assert.True(GameObject.Find("EP STEP ANIM").transform.localPosition.magnitude < 0.5f);
		Game.Do("send", "USER INTERFACE", "everyPlayReplay");
		Assert.Equal("PlayLastRecording", Everyplay.calls.Last());
		Game.Do("send", "USER INTERFACE", "startRecord");
		Assert.Null(GameObject.Find("REC"));
		NoErrors();
	}
}
