/*
 * Exercises the main menu from a fresh start in each test: Menu resets the engine, the billing and
 * the static ad flags, writes the prefs it is given, loads a scene, lets it run and returns that
 * scene's MENU component. Tests then press cards and buttons, drag, send named messages and keys
 * through Game.Do, and read back menu state, labels, prefs and the Play Games records. Galaxy
 * progress is read through States as one letter per galaxy. Purchases are fed in with
 * Unibiller.RecordPurchase using the item ids read from the inventory file, and Dispose clears the
 * video flag and billing after each test.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using static Game;
using State = Galaxy.GALAXY_STATE;

public class MenuTests : System.IDisposable
{
	/// <summary>The game's item list, in the order MENU indexes it: core, tr0n, bundle.</summary>
	static readonly string[] Items = System.IO.File.ReadAllLines(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "unibillInventory.txt"));
	/// <summary>
	/// The first two ids, passed to RecordPurchase below.
	/// </summary>
	static readonly string Core = Items[0], Tron = Items[1];

	/// <summary>Leaves no video flag or billing listener of these menus to the next test.</summary>
	public void Dispose() { nwAdManager.vungleVidReady = false; Unibiller.Reset(); }

	/// <summary>A fresh start on the menu with the given saved prefs ("key=value", ints unless adString); the free
	/// build boots from "start" as the player's freemium argument starts it.</summary>
	static MENU Menu(string prefs = "", float wait = 3f, System.Action before = null, string scene = "MAIN", bool freemium = false)
	{
		// The engine is reset first; before runs after the billing reset, so what it records is
		// not wiped, and before the scene loads, so the menu finds it when it starts.
		Engine.Reset();
		Program.freemium = freemium;
		Unibiller.Reset();
		before?.Invoke();
		// These flags are static, so they are cleared each time in case an earlier test left them
		// set.
		testDROID.testingEnabled = nwAdManager.moreAppsOpen = nwAdManager.vungleVidReady = nwAdManager.superSonicVidReady = false;
		nwAdManager.moreAppsCloseTime = 0f;
		// "hello_world_done=1,currentGalaxy=High Grounds" stores the int 1 and the string "High
		// Grounds"; adString values stay strings even when all digits, and an empty prefs string
		// sets nothing.
		foreach (string[] kv in prefs.Split(',', System.StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')))
			PlayerPrefs.prefs[kv[0]] = kv[0] != "adString" && int.TryParse(kv[1], out int i) ? i : kv[1];
		Scenes.Register();
		Engine.LoadNow(scene);
		// Invariant culture keeps 0.5 written with a point, which some locales would print as 0,5.
		Game.Do("wait", wait.ToString(System.Globalization.CultureInfo.InvariantCulture));
		return Go("MENU").GetComponent<MENU>();
	}

	static string Text(string name) => Go(name).GetComponent<UILabel>().text;
	/// <summary>
	/// First letter of each galaxy's state name in galaxy order, so AVAILABLE reads A and PREVIEW
	/// reads P.
	/// </summary>
	static string States(MENU m) => string.Concat(m.galaxyManager.galaxies.Select(g => g.galaxyState.ToString()[0]));
	/// <summary>
	/// Drags from 100 + 800 × card pixels back to 100 on the same row, then waits a second:
	/// Centre(2) drags 1600 pixels left.
	/// </summary>
	static void Centre(int card) { Game.Do("drag", (100 + 800 * card).ToString(), "300", "100", "300"); Game.Do("wait", "1"); }

	[Fact]
	public void GalaxyCardsShowProgressAndLockedOnesTellTheStarsNeeded()
	{
		MENU m = Menu("hello_world_done=1,LVL_S_00_stars=3,LVL_S_01_stars=2,LVL_H_00_stars=1");
		galaxyInstance[] cards = m.galaxyManager.galaxyInstanceObject.ToArray();
		// hello_world_done opens the second galaxy, so the first two read A and the rest L.
		Assert.Equal("AALLL", States(m));
		// Each open card shows its stars out of 60: 3 + 2 = 5 for Hello World and 1 for High
		// Grounds.
		Assert.Equal(new[] { "5/60", "1/60" }, cards.Take(2).Select(c => c.progressText.text));
		Assert.True(cards[2].lockedObject.activeSelf && !cards[2].ProgressBar.activeSelf && !cards[0].lockedObject.activeSelf);

		Game.Do("press", "galaxy#3");
		// Pressing the third card while it is off centre leaves the locked label empty.
		Assert.Equal("", Text("LockedLabel"));
		Centre(2);
		Game.Do("press", "galaxy#3");
		// Once the card is centred, the same press tells the stars needed and the total held, 3 +
		// 2 + 1 = 6, and the menu stays on MAIN.
		Assert.Equal("Collect at  least [FFCC00]80 STARS[FFFFFF] to unlock! You have [FF0000]6", Text("LockedLabel"));
		Assert.Equal(MENU.MENUSTATE.MAIN, m.menuState);

		// Drags 800 pixels right, one card back, to centre High Grounds before pressing it.
		Game.Do("drag", "100", "300", "900", "300");
		Game.Do("press", "galaxy#2");
		Game.Do("wait", "1.5");
		Assert.Equal(MENU.MENUSTATE.LEVEL, m.menuState);
		Assert.Equal("High Grounds", Text("GalaxyTitle"));
		Assert.True(m.backButton.activeSelf);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LevelGridShowsStarsAndOpensLevelsUpToTheNext()
	{
		MENU m = Menu("LVL_S_00_stars=3,LVL_S_01_stars=2,LVL_S_01_medal=1,LVL_S_03_medal=1,hello_world_done=1,LVL_H_01_stars=1,LVL_H_01_medal=1");
		Game.Do("press", "galaxy");
		Game.Do("wait", "1.5");
		nwLevelObject[] lv = Enumerable.Range(1, 6).Select(i => Go(i.ToString("000")).GetComponent<nwLevelObject>()).ToArray();
		// Levels open up to the one after the last won: S_00 and S_01 have stars, so levels 1 to 3
		// are active and 4 to 6 are not.
		Assert.Equal(new[] { true, true, true, false, false, false }, lv.Select(l => l.levelActive));
		Assert.Equal(new[] { "starFilledNew", "starFilledNew", "starEmptyNew" }, lv[1].levelStars.Select(s => s.spriteName));
		Assert.True(lv[1].goldenWatch.gameObject.activeSelf);
		// S_03 has a medal pref, but on the locked level 4 its golden watch stays hidden.
		Assert.False(lv[3].goldenWatch.gameObject.activeSelf);
		// Only level 3, the open one with no stars yet, shows the background blob.
		Assert.Equal(new[] { false, false, true, false, false, false }, lv.Select(l => l.bgBlob.activeSelf));
		Assert.Equal("5/60", Text("LevelProgress"));
		Assert.Equal(58, m.levelSelector.progressBar.width);
		// The expected cup position is (60 + 5) × 550 / 60 ≈ 595.833.
		Assert.Equal((60 + 5) * 550f / 60, m.levelSelector.cupTextures[2].transform.localPosition.x, 3);
		// Opening the grid writes galaxy_history as every Hello World level prefixed LVL_ and
		// joined by '&'.
		Assert.Equal(string.Join("&", Scenes.Galaxies[0].levels.Select(l => "LVL_" + l)), PlayerPrefs.GetString("galaxy_history", ""));
		Assert.StartsWith(string.Join(", ", Scenes.Galaxies[0].levels) + ",H_00, H_01,", PlayerPrefs.GetString("all_levels", ""));

		Game.Do("send", "LEVEL_SELECTION", "NEXT_PAGE");
		Game.Do("wait", "1");
		Transform pages = m.levelSelector.levelPosTween.transform;
		// NEXT_PAGE slides the pages left by 0.99 of (1.5 screen widths + 100), and PREV_PAGE
		// brings them back to 0.
		Assert.Equal(-(Screen.width * 1.5f + 100f) * 0.99f, pages.localPosition.x, 2);
		Game.Do("send", "LEVEL_SELECTION", "PREV_PAGE");
		Game.Do("wait", "1");
		Assert.Equal(0f, pages.localPosition.x, 2);

		Game.Do("press", "004");
		Game.Do("wait", "1.5");
		// Level 4 is locked, so pressing it loads nothing and MAIN stays.
		Assert.Equal("MAIN", Application.loadedLevelName);

		// After Hello World's grid, High Grounds' shows its own 20 levels.
		Game.Do("send", "MENU", "PREVIOUS_SCREEN");
		Centre(1);
		Game.Do("press", "galaxy#2");
		Game.Do("wait", "1.5");
		// The grid's 20 level objects name High Grounds' levels in their order.
		Assert.Equal(Scenes.Galaxies[1].levels.Select(l => "LVL_" + l), Enumerable.Range(1, 20).Select(i => Go(i.ToString("000")).GetComponent<nwLevelObject>().lvlName));
		Assert.Equal("1/60", Text("LevelProgress"));
		Assert.True(Go("002").GetComponent<nwLevelObject>().goldenWatch.gameObject.activeSelf);
		Game.Do("press", "003");
		Game.Do("wait", "1.5");
		// LVL_H_01 has a star, so the third level, LVL_H_02, is open and loads, and the current
		// galaxy is saved as High Grounds.
		Assert.Equal("LVL_H_02", Application.loadedLevelName);
		Assert.Equal("High Grounds", PlayerPrefs.GetString("currentGalaxy", ""));
	}

	[Fact]
	public void FirstLevelStartsWithTheIntroSceneAndIsWonAsLevel1WhichOpensLevel2()
	{
		Menu();
		Game.Do("press", "galaxy");
		Game.Do("wait", "1.5");
		Game.Do("press", "001");
		Game.Do("wait", "3");
		// With no prefs, level 001 starts with the intro scene instead of the level.
		Assert.Equal("lvl1_start", Application.loadedLevelName);
		Game.Do("send", "INTRO", "skipIntro");
		Game.Do("wait", "16");
		Keys("WAAWSSWWDD");
		Assert.True(Until(() => Gui.levelSeqDone));
		Assert.Equal(3, PlayerPrefs.GetInt("LVL_S_00_stars"));
		Assert.True(PlayerPrefs.GetInt("LVL_S_00_time") > 0 && PlayerPrefs.GetInt("LVL_S_00_medal") > 0);
		// The win is saved under LVL_S_00 and nothing is saved under the intro scene's name.
		Assert.DoesNotContain(PlayerPrefs.prefs.Keys, k => k.StartsWith("lvl1_start"));
		Game.Do("send", "USER INTERFACE", "nextLevel");
		// Two nextLevel messages sent with no wait between them end on LVL_S_01.
		Game.Do("send", "USER INTERFACE", "nextLevel");
		Game.Do("wait", "4");
		Assert.Equal("LVL_S_01", Application.loadedLevelName);

		Game.Do("key", "Escape");
		Game.Do("wait", "1");
		Game.Do("press", "MENU_BUTTON");
		Game.Do("wait", "3");
		// Back on the menu, Hello World now shows the 3 stars just won.
		Assert.Equal("3/60", Go("MENU").GetComponent<MENU>().galaxyManager.galaxyInstanceObject[0].progressText.text);
		Game.Do("press", "galaxy");
		Game.Do("wait", "1.5");
		Game.Do("press", "002");
		Game.Do("wait", "1.5");
		Assert.Equal("LVL_S_01", Application.loadedLevelName);
	}

	[Fact]
	public void BackAndEscapeReturnToTheGalaxiesAndEscapesCloseTogetherQuit()
	{
		MENU m = Menu();
		Game.Do("press", "galaxy");
		Game.Do("wait", "1.5");
		Game.Do("send", "MENU", "PREVIOUS_SCREEN");
		Assert.Equal(MENU.MENUSTATE.MAIN, m.menuState);
		Game.Do("press", "galaxy");
		Game.Do("wait", "1.5");
		Game.Do("key", "Escape");
		// Both PREVIOUS_SCREEN and Escape leave the level grid for the galaxies without asking to
		// quit.
		Assert.Equal(MENU.MENUSTATE.MAIN, m.menuState);
		Assert.False(Application.quitRequested);

		Game.Do("wait", "3");
		Game.Do("key", "Escape");
		// On the galaxies screen a first Escape only warns.
		Assert.Equal("Press BACK again to quit the game", Text("LockedLabel"));
		Game.Do("wait", "3.5");
		Game.Do("key", "Escape");
		// A press 3.5 seconds after the warning does not quit, but the next one 2 seconds later
		// does.
		Assert.False(Application.quitRequested);
		Game.Do("wait", "2");
		Game.Do("key", "Escape");
		Assert.True(Application.quitRequested);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void MenuPrefPicksTheFirstScreen(int from)
	{
		MENU m = Menu("menu=" + from + ",hello_world_done=1,currentGalaxy=High Grounds", 1.5f);
		// The menu resets the pref to 0 on start, so a chosen first screen applies once.
		Assert.Equal(0, PlayerPrefs.GetInt("menu", -1));
		Assert.Equal(from == 0, m.INTRO.activeSelf);
		// 0 plays the intro and writes all_levels, 2 opens the grid of the saved current galaxy,
		// and 1 opens the galaxies.
		Assert.Equal(from == 2 ? MENU.MENUSTATE.LEVEL : MENU.MENUSTATE.MAIN, m.menuState);
		Assert.Equal(from == 2 ? "High Grounds" : "", Text("GalaxyTitle"));
		Assert.Equal(from == 0, PlayerPrefs.prefs.ContainsKey("all_levels"));
		Assert.Empty(Engine.errors);
	}

	[Theory]
	[InlineData("paymodel=0", "ALLLL")]
	[InlineData("paymodel=0,earth_done=1,core_done=1,V_EA=1", "ALAAA")]
	[InlineData("paymodel=1,core_bought=123", "ALLAS")]
	[InlineData("paymodel=1,contentAvailable=9", "AAAAA")]
	[InlineData("paymodel=1,adString=5557,hello_world_done=1", "AALLL")]
	[InlineData("paymodel=1,V_CO=1,V_TR=1", "ALLPP")]
	[InlineData("paymodel=1,V_CO=1,contentAvailable=7", "ALLAS")]
	public void GalaxyStatesFollowTheSavedProgressAndPayModel(string prefs, string states)
	{
		// Each row's prefs are loaded fresh and the five letters compared after half a second.
		Assert.Equal(states, States(Menu(prefs, 0.5f)));
	}

	[Fact]
	public void CoreOpensAt135StarsFromTheGalaxiesBeforeIt()
	{
		// 44 three-star levels of Hello World, High Grounds and Earth, then one more: 134 or 135 stars.
		string Stars(int last) => "paymodel=0," + string.Join(",", Scenes.Galaxies.Take(3).SelectMany(g => g.levels).Take(45).Select((l, i) => "LVL_" + l + "_stars=" + (i < 44 ? 3 : last)));
		// The 45 levels are taken across the first three galaxies in order, 44 × 3 = 132 plus the
		// last; only the second call opens the fourth galaxy.
		Assert.Equal("AAALL", States(Menu(Stars(2), 0.5f)));
		Assert.Equal("AAAAL", States(Menu(Stars(3), 0.5f)));
	}

	[Fact]
	public void OptionsTellWhyTheyAreLockedAndVideosUnlockGalaxies()
	{
		// The free build starts from the start scene with Earth's video pref already set.
		MENU m = Menu("V_EA=1", 6f, scene: "start", freemium: true);
		Game.Do("send", "MENU", "SHOW_OPTIONS");
		Assert.Equal("No internet connection or ADs downloaded", Text("LockedLabel"));
		Assert.Equal("[00ff00]UNLOCKED", Text("UnlockEA"));
		// With no ad ready the options stay closed and the locked label says why, while Earth's
		// unlock line already reads UNLOCKED.
		Assert.False(m.OPTIONS.activeSelf);

		Game.Do("send", "MENU", "playVungleHG");
		Game.Do("wait", "3");
		Assert.Equal(1, PlayerPrefs.GetInt("V_HG", 0));
		Assert.Equal(State.AVAILABLE, m.galaxyManager.galaxies[1].galaxyState);
		Assert.Equal("[00ff00]ALL LEVELS UNLOCKED!", Text("UnlockHG"));
		Assert.Equal("Galaxy Unlocked!", Text("LockedLabel"));
		// Watching the High Grounds video saves V_HG, makes that galaxy available and slides the
		// cards to -800, one card width, onto it.
		Assert.Equal(-800f, m.DRAG.transform.localPosition.x, 0);

		Game.Do("send", "MENU", "playVungleTR");
		Game.Do("wait", "3");
		Assert.Equal(1, PlayerPrefs.GetInt("V_TR", 0));
		// The TR0N video only opens preview levels, so the fifth galaxy becomes PREVIEW rather
		// than AVAILABLE.
		Assert.Equal(State.PREVIEW, m.galaxyManager.galaxies[4].galaxyState);
		Assert.Equal("Preview  levels unlocked!", Text("LockedLabel"));
		Game.Do("press", "galaxy#5");
		Game.Do("wait", "1.5");
		Assert.True(m.unlock.activeSelf && m.particlesTron.activeSelf);
		// Opening that galaxy shows the unlock effect, and level 2 is playable.
		Assert.True(Go("002").GetComponent<nwLevelObject>().levelActive);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void BuyingGoesToTheStoreWhichAnswersUnpaidUntilAPurchaseIsRecorded()
	{
		using var proxy = new Listener(line => (200, "ok"));
		MENU m = Menu(wait: 6f, scene: "start", freemium: true);
		Assert.Equal(1, PlayerPrefs.GetInt("paymodel", 0));
		// The free build sets paymodel to 1 and puts price tags only on the fourth and fifth
		// cards.
		Assert.Equal(new[] { false, false, false, true, true }, m.galaxyManager.galaxyInstanceObject.Select(c => c.priceTag.activeSelf));
		Centre(3);
		Game.Do("press", "galaxy#4");
		Assert.True(m.nwBuyPopupInstance.popup.activeSelf);
		Assert.Equal("Unlock [ff0000]Core", Text("galaxyName"));
		Game.Do("send", "MENU", "BUY_ONE");
		Game.Do("wait", "1");
		Assert.False(Go("buyChar").activeSelf);
		// BUY_ONE hides buyChar and moves the popup down to -1000.
		Assert.Equal(new Vector3(0, -1000, 0), m.nwBuyPopupInstance.popup.transform.localPosition);
		Game.Do("send", "MENU", "BUY_ALL");
		Game.Do("send", "MENU", "REDEEM");
		Assert.Equal("ALLSS", States(m));
		// Neither BUY_ALL nor REDEEM changes anything until a purchase is recorded: the states
		// stay ALLSS and no bought pref is set.
		Assert.Equal(0, PlayerPrefs.GetInt("core_bought", 0) + PlayerPrefs.GetInt("all_bought", 0));

		Unibiller.RecordPurchase(Core);
		Assert.Equal("AAAAS", States(m));
		// Recording Core opens the first four galaxies, stores 123 in core_bought, thanks the
		// player and shows Core at 0 of 60.
		Assert.Equal(123, PlayerPrefs.GetInt("core_bought", 0));
		Assert.Equal("Payment successful! We hope you enjoy!", Text("LockedLabel"));
		Assert.Equal("0/60", m.galaxyManager.galaxyInstanceObject[3].progressText.text);
		// Reads POSTs until one carries the Core buy store event, skipping any before it.
		while (!proxy.Next("POST").body.Contains("ec=STORE_EVENT&el=CORE&ea=BUY&ev=99")) { }
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PurchasesAreRestoredByTheItemListOrderAndTwoMakeTheBundle()
	{
		// The Tron purchase is recorded before the menu loads, so it is restored at start:
		// tr0n_bought is set and core_bought is not.
		MENU m = Menu("paymodel=1", before: () => Unibiller.RecordPurchase(Tron));
		Assert.Equal(123, PlayerPrefs.GetInt("tr0n_bought", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("core_bought", 0));

		Unibiller.RecordPurchase(Core);
		// A Core purchase with Tron already held is saved as the bundle and opens all five
		// galaxies.
		Assert.Equal(123, PlayerPrefs.GetInt("all_bought", 0));
		Assert.Equal("AAAAA", States(m));
	}

	[Fact]
	public void SignInSyncsScoresAndAchievementsAndALongPressSignsOut()
	{
		MENU m = Menu();
		// These prefs are written after the menu has loaded, so the sign-in below reads them when
		// it runs.
		PlayerPrefs.SetString("achieved", "ACH_A,ACH_B");
		PlayerPrefs.SetFloat("Hello World_score", 1500f);
		PlayerPrefs.SetFloat("Earth_score", 900f);
		Assert.True(m.GC_Reminder.activeSelf);
		Game.Do("send", "GameCenter", "SHOW_GAMECENTER");
		var p = (PlayGamesPlatform)Social.Active;
		Assert.True(Social.localUser.authenticated);
		// Sign-in pushes saved achievements at 100 percent and the Hello World score to its board;
		// Distinct lets repeated posts of that score pass, and Earth's score reaches no board.
		Assert.Contains(("ACH_B", 100d), p.progress);
		Assert.Equal(new[] { (1500L, "LEADERBOARD_ID_HELLO") }, p.scores.Distinct());
		Game.Do("wait", "0.5");
		Assert.Equal(new Vector3(0, -150, 0), Go("GC_Panel").transform.localPosition);

		Game.Do("send", "GameCenter", "SHOW_ACH");
		Game.Do("send", "GameCenter", "SHOW_LB");
		Assert.Equal((1, 1), (p.shownAchievements, p.shownLeaderboards));
		Game.Do("send", "GameCenter", "SHOW_GAMECENTER");
		// A further press while signed in only minimises the panel.
		Assert.Equal("Minimizing. Press and hold to [ff0000]SIGN OUT ", Text("GC_Text"));
		// Pressing and holding for two seconds signs out.
		Game.Do("send", "GameCenter", "press");
		Game.Do("wait", "2");
		Game.Do("send", "GameCenter", "SHOW_GAMECENTER");
		Assert.False(Social.localUser.authenticated);
		Assert.Equal("Logging out", Text("GC_Text"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SocialButtonsWaitForTheMoreGamesViewAndASignedInStartOpensThePanel()
	{
		Menu(wait: 1f);
		Game.Do("send", "GameCenter", "SHOW_GAMECENTER");
		// One second after start the button does nothing yet.
		Assert.False(Social.localUser.authenticated);
		Game.Do("wait", "1");
		nwAdManager.moreAppsOpen = true;
		Game.Do("send", "GameCenter", "SHOW_GAMECENTER");
		Assert.False(Social.localUser.authenticated);
		nwAdManager.moreAppsOpen = false;
		nwAdManager.moreAppsCloseTime = Time.time;
		Game.Do("send", "GameCenter", "SHOW_GAMECENTER");
		// While the more-games view is open, and right after it closes, sign-in is refused.
		Assert.False(Social.localUser.authenticated);
		Game.Do("wait", "2");
		Game.Do("send", "GameCenter", "SHOW_GAMECENTER");
		// Two seconds after the close the sign-in goes through.
		Assert.True(Social.localUser.authenticated);

		Game.Do("wait", "1");
		Engine.LoadNow("MAIN");
		Game.Do("wait", "1");
		// A menu loaded while signed in hides the reminder and opens the panel.
		Assert.False(Go("GC_Reminder").activeSelf);
		Assert.Equal(new Vector3(0, -150, 0), Go("GC_Panel").transform.localPosition);
	}

	[Fact]
	public void RatePopupOpensOnceAGalaxyIsDoneAndSettlesTheRating()
	{
		Menu("rate=9,hello_world_done=1", 2.5f);
		nwRatePopup rate = Go("RatePopup").GetComponent<nwRatePopup>();
		Assert.False(rate.popup.activeSelf);
		// rate=9 with a galaxy done sets rate to -1 at start and shows the popup a second later.
		Assert.Equal(-1, PlayerPrefs.GetInt("rate", 0));
		Game.Do("wait", "1");
		Assert.True(rate.popup.activeSelf);
		Game.Do("send", "RatePopup", "rate");
		// Rating stores 10 and thanks the player.
		Assert.Equal(10, PlayerPrefs.GetInt("rate", 0));
		Assert.Equal("THANK YOU!", Text("rateText"));
		Game.Do("send", "RatePopup", "fb");
		Game.Do("send", "RatePopup", "twitter");
		// The two social buttons open their pages in that order.
		Assert.Equal(new[] { "https://www.facebook.com/examplegame", "https://twitter.com/examplegame" }, Application.openedUrls);
		Game.Do("wait", "3.5");
		Assert.False(rate.popup.activeSelf);
		// The popup closes itself 3.5 seconds later, left at full scale.
		Assert.Equal(1f, rate.popup.transform.localScale.x, 3);
		Game.Do("send", "RatePopup", "enablePopup");
		// enablePopup starts it between 0.1 and 0.25 in scale and grows it back to 1 within 0.3
		// seconds.
		Assert.InRange(rate.popup.transform.localScale.x, 0.1f, 0.25f);
		Game.Do("wait", "0.3");
		Assert.Equal(1f, rate.popup.transform.localScale.x, 3);
		Game.Do("send", "RatePopup", "closePanel");
		Game.Do("wait", "0.5");
		Assert.Equal(-1, PlayerPrefs.GetInt("rate", 0));
		// Closing sets rate back to -1 and destroys the component, which Unity's bool conversion
		// reads as false.
		Assert.False(rate);
		Assert.Empty(Engine.errors);
	}

	[Theory]
	[InlineData("rate=9,hello_world_done=2", true)]
	[InlineData("rate=10,hello_world_done=1", false)]
	public void RatePopupStaysAwayUntilAGalaxyIsDoneAndGoesOnceSettled(string prefs, bool kept)
	{
		Menu(prefs, 4f);
		// hello_world_done=2 keeps the popup object, rate=10 removes it, and no popup is shown in
		// either case.
		Assert.Equal(kept, Engine.objects.Any(g => g.name == "RatePopup" && !g.destroyed));
		Assert.DoesNotContain(Engine.objects, g => g.name == "popup" && g.activeInHierarchy);
	}

	[Fact]
	public void MoreGamesFailsToShowAndTheAdManagerClosesIt()
	{
		MENU m = Menu(wait: 4f, scene: "start");
		// Without the free build, the start scene ends on MAIN.
		Assert.Equal("MAIN", Application.loadedLevelName);
		m.unloadEvents();
		// After unloadEvents, the more-games object is switched off and on again before showAds is
		// sent.
		m.getMoreGames.gameObject.SetActive(false);
		m.getMoreGames.gameObject.SetActive(true);
		Game.Do("send", "MoreGames", "showAds");
		Assert.False(nwAdManager.moreAppsOpen);
		Assert.Equal(Time.time, nwAdManager.moreAppsCloseTime, 1);
		// With no ad found the view closes at once, records the current time as its close time and
		// says NoAdFound.
		Assert.Equal("NoAdFound", Text("MoreGamesInfo"));

		PlayerPrefs.SetInt("contentAvailable", 9);
		Engine.LoadNow("MAIN");
		Game.Do("wait", "0.1");
		// With contentAvailable at 9 the more-games button is hidden on the next menu.
		Assert.False(Go("MoreGames").activeSelf);
	}

	[Fact]
	public void MenuCharacterPopsUpSpeaksAndTheOptionsCharacterPlays()
	{
		MENU m = Menu();
		Game.Do("send", "MENU", "popChar");
		Animation selfie = Go("Selfie").GetComponent<Animation>();
		Assert.True(Go("selfiePopIn").activeSelf && Go("selfieHolder").activeSelf);
		Assert.Equal(new[] { "selfieAppear" }, selfie.Playing);
		// The selfie shows one of the character textures and plays only its appear animation.
		Assert.Contains(Go("selfieChar").GetComponent<UITexture>().mainTexture, m.charObject.chartextures);
		Game.Do("wait", "4");
		Assert.False(Go("selfieHolder").activeSelf);

		Game.Do("send", "SpeechBubble", "showSpeech");
		Assert.Contains(Text("speech"), Go("SpeechBubble").GetComponent<nwSpeechBubble>().trashTosay);
		Assert.Equal(new[] { "bubblePop" }, Go("bubble").GetComponent<Animation>().Playing);
		Game.Do("wait", "2.5");
		Assert.True(Go("SpeechBubble").activeSelf);
		Game.Do("wait", "1.5");
		// The bubble says one of its lines, still shows at 2.5 seconds and is gone by 4.
		Assert.False(Go("SpeechBubble").activeSelf);

		nwAdManager.vungleVidReady = true;
		PlayerPrefs.SetInt("paymodel", 1);
		PlayerPrefs.SetInt("LVL_K_29_stars", 1);
		Game.Do("send", "MENU", "SHOW_GALAXIES");
		Game.Do("send", "MENU", "SHOW_OPTIONS");
		// With a video ready and paymodel 1 the options open, unlike when no ad is ready.
		Assert.True(m.OPTIONS.activeSelf);
		Game.Do("send", "MENU", "popupChar");
		Assert.Equal(new[] { "optionsChar" }, m.optionsCharPopup.Playing);
		Assert.Empty(Engine.errors);
	}
}
