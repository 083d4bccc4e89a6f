using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ChartboostSDK;

public class MENU : MonoBehaviour
{
	private gameINFO.paymentModel payModel;
	public UILabel debugString;
	public GameObject PFX;

	public enum MENUSTATE {MAIN, LEVEL, OPTIONS, OTHER};
	string lockedReason = string.Empty;

    public GameObject INTRO;
    public GameObject GALAXY_SELECTION;
    public GameObject LEVEL_SELECTION;
    public GameObject LOADING;
    public GameObject OPTIONS;
	public GameObject unlock;
	public GameObject particlesCore;
	public GameObject particlesTron;
	public TweenAlpha galaxyLockedTextTween;
	public TweenPosition galaxyLockedAnimTween;
	public Color ambientColor;
	public int[] giveAwardsAt;

	public float warpDistance = 5f;
	public transitionFX transition;
	public TweenColor BG_colorTween;
	public nwGalaxyManager galaxyManager;
	public nwLevelSelection levelSelector;
	[System.NonSerialized]
	public string levelToLoad = string.Empty;
	public GameObject loadingPlayButton;
	[System.NonSerialized]
	public string levelSelector_galaxyName;
	public AudioSource wooshStart;

	[System.NonSerialized]
	public MENUSTATE menuState;
	public UILabel[] unlockTexts;
	public GameObject GC_Reminder;
	public nwBuyPopup nwBuyPopupInstance;

	bool superShown = false;
	bool cbShown = false;
	float timeSS = 0f;
	bool showingSuper = false;

	bool vidPlaying = false;

	public Animation optionsCharPopup;
	public Animation galaxyAnimation;

	public GameObject galaxyDrag;
	public GameObject backButton;
	public UIGrid galaxyGrid;

	public TweenPosition posTweener;
	public delayedEnable galaxyDelay;
	UITweener backAnimator;

	public UITexture unlockBtn;
	bool eventsBound = false;
	bool _unlockActive = false;
	bool adHook = false;

	bool firstFly = true;
	bool initVungCheck = false;
	int cScreen = 0;
	int pScreen = 0;

	public UITexture LEVEL_BG;
	public TweenAlpha LEVEL_Alpha_Tween;
	public UITweener fadeToBlack;
	public UILabel galaxyLockedLabel;

	Vector3 galaxy_pos;

	[System.NonSerialized]
	public Galaxy activeGalaxy;
	private bool transitioningToLevels = false;
	public popChar charObject;
	bool loadingLevel = false;
	bool billerReady = false;
	AsyncOperation asynx;
	private PurchasableItem[] items;
	public nwGetMoreGames getMoreGames;

	int quitInt = 0;
	float backPressTime = 0f;

	public GameObject DRAG;
	SpringPanel springX;

	public void resetPlayerPref()
	{
		PlayerPrefs.DeleteAll();

	}

	void Awake ()
	{
		payModel = PlayerPrefs.GetInt("paymodel", 0) == 1 ? gameINFO.paymentModel.FREEMIUM : gameINFO.paymentModel.PREMIUM;
		backAnimator = backButton.transform.GetChild(0).GetComponent(typeof(UITweener)) as UITweener;

		Screen.sleepTimeout = 300;
		GALAXY_SELECTION.SetActive(false);
		RenderSettings.ambientLight = ambientColor;
	}

	public void toggleFG()
	{
		if(LEVEL_Alpha_Tween.alpha <= 0.1f)
		{
			BG_colorTween.gameObject.SetActive(true);
		}
		else
		{
			BG_colorTween.gameObject.SetActive(false);
		}
	}
	bool showVid()
	{
		showingSuper = false;
		fadeToBlack.gameObject.SetActive( true );
		Debug.Log("SHOWING VIDEO");
		timeSS = Time.realtimeSinceStartup;
		if(!superShown && nwAdManager.superSonicVidReady)
		{
			Supersonic.showRewardedVideo();
			superShown = true;
			showingSuper = true;
			return true;
		}
		bool cAvail = false;
		#if UNITY_ANDROID
		cAvail = VungleAndroid.isVideoAvailable();
		#endif

		if(nwAdManager.vungleVidReady || cAvail)
		{
			#if UNITY_ANDROID
			VungleAndroid.playModalAd();
			#endif
			return true;
		}
		return false;
	}
	void showUnlockBtn(Dictionary<string, object> dict)
	{
		showUnlockBtn();
	}
	void showUnlockBtn()
	{
		if(unlockBtn != null)
		{
			unlockActive = true;
		}
	}

	bool unlockActive
	{
		get { return _unlockActive; }
		set
		{
			unlockBtn.alpha = 1;
			if(!value)
			unlockBtn.alpha = 0.5f;
			_unlockActive = value;
		}
	}

	void RVInitSuccess(Dictionary<string, object> dict)
	{
		if(unlockBtn == null)
		return;

		unlockActive = true;
		unlockBtn.gameObject.SetActive(true);
		Debug.Log("RVInitSuccess");
	}
	void vungleReady()
	{
		if(unlockBtn == null)
		return;

		unlockActive = true;
		unlockBtn.gameObject.SetActive(true);
	}

	void checkIfVungleVidAvailable()
	{
		if(PlayerPrefs.GetInt("paymodel", 0) == 0)
		{
			unlockActive = false;
			unlockBtn.gameObject.SetActive(false);
			return;
		}
		unlockActive = true;
		if(PlayerPrefs.GetInt("contentAvailable", 0) == 9 || PlayerPrefs.GetInt("all_bought", 0) > 0 || PlayerPrefs.GetInt("tr0n_bought", 0) > 0 || PlayerPrefs.GetInt("core_bought", 0) > 0)
		{
			unlockActive = false;
			unlockBtn.gameObject.SetActive(false);
			lockedReason = string.Empty;
			return;
		}
		if(Debug.isDebugBuild)
		{
			PlayerPrefs.SetInt("LVL_K_29_stars", 1);
		}
		bool cAvail = false;
		#if UNITY_ANDROID
		cAvail = VungleAndroid.isVideoAvailable();
		#endif
		if(!nwAdManager.superSonicVidReady && !nwAdManager.vungleVidReady && !cAvail)
		{
			unlockActive = false;
			lockedReason = "No internet connection or ADs downloaded";
			unlockBtn.gameObject.SetActive(false);
			if(!adHook)
			{
				adHook = true;
				SupersonicEvents.onRVInitSuccessEvent += new System.Action<Dictionary<string, object>>(RVInitSuccess);
				VungleAndroidManager.onCachedAdAvailableEvent += vungleReady;
				initVungCheck = true;
			}
			return;
		}
		unlockBtn.gameObject.SetActive(true);

		if(PlayerPrefs.GetInt("LVL_K_29_stars", 0) < 1)
		{
			unlockActive = false;
			lockedReason = "Please complete TUTORIAL  levels first";
			return;
		}
		if(PlayerPrefs.GetInt("V_HG", 0) + PlayerPrefs.GetInt("V_EA", 0) + PlayerPrefs.GetInt("V_TR", 0) + PlayerPrefs.GetInt("V_CO", 0) > 3)
		{
			unlockActive = false;
			lockedReason = "Everything already unlocked";
			return;
		}
	}
	public void unloadEvents()
	{
		if(adHook)
		{
			SupersonicEvents.onRVInitSuccessEvent -= new System.Action<Dictionary<string, object>>(RVInitSuccess);
		}
		getMoreGames.unloadEvents();

		Unibiller.onBillerReady -= onBillerReady;
		Unibiller.onTransactionsRestored -= onTransactionsRestored;
		Unibiller.onPurchaseCancelled -= onCancelled;
		Unibiller.onPurchaseFailed -= onFailed;
		Unibiller.onPurchaseComplete -= onPurchased;
		Unibiller.onPurchaseRefunded -= onRefund;
	}

	void OnDisable()
	{
		if(adHook)
		{
			VungleAndroidManager.onCachedAdAvailableEvent -= vungleReady;
			SupersonicEvents.onRVInitSuccessEvent -= new System.Action<Dictionary<string, object>>(RVInitSuccess);
		}
	}
	void showAd()
	{
		Debug.Log("supersonic showing ad");
		Chartboost.showInterstitial(CBLocation.Default);
	}

	void didFailToLoadInterstitial( CBLocation loc, CBImpressionError err )
	{
		Debug.Log("chartboost error: " + err.ToString());
	}
	void debugThing()
	{
		springX.target = new Vector3(-(Random.Range(0, 5) * 800), 0, 0);
		springX.enabled = true;
	}

	public IEnumerator playVungleHG()
	{
		if(PlayerPrefs.GetInt("V_HG", 0) == 1)
		{
			yield break;
		}
		if(vidPlaying)
		{
			yield break;
		}
		bool svid = showVid();

		yield return new WaitForSeconds(2);

		if(!svid && showingSuper &&  Time.realtimeSinceStartup - timeSS < 14f)
		{
			fadeToBlack.gameObject.SetActive(false);
			yield break;
		}
		galaxyManager.galaxies[1].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		galaxyManager.initGalaxyGraphics();
		PlayerPrefs.SetInt("V_HG", 1);
		cScreen = 0;

		Galaxy.currentGalaxy = galaxyManager.galaxies[1];
		springX.target = new Vector3(-800, 0, 0);
		springX.enabled = true;
		Debug.Log("time after video: " + Time.realtimeSinceStartup);
		fadeToBlack.gameObject.SetActive( false );

		unlockTexts[0].text = "[00ff00]ALL LEVELS UNLOCKED!";

		SHOW_GALAXIES();
		vidPlaying = false;
		PFX.gameObject.SetActive(true);

		PFX.transform.parent = galaxyManager.galaxyInstanceObject[1].gameObject.transform;
		PFX.transform.localPosition = Vector3.zero;
		PFX.transform.localScale = Vector3.one * 360;

		galaxyLockedLabel.text = "Galaxy Unlocked!";
		galaxyLockedTextTween.Reset();
		galaxyLockedTextTween.enabled = true;
	}
	public IEnumerator playVungleEA()
	{
		if(PlayerPrefs.GetInt("V_EA", 0) == 1)
		{
			yield break;
		}
		if(vidPlaying)
		{
			yield break;
		}
		bool svid = showVid();

		yield return new WaitForSeconds(2);
		if(!svid && showingSuper &&  Time.realtimeSinceStartup - timeSS < 14f)
		{
			fadeToBlack.gameObject.SetActive(false);
			yield break;
		}
		unlockTexts[1].text = "loading video...";
		vidPlaying = true;
		galaxyManager.galaxies[2].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		galaxyManager.initGalaxyGraphics();
		PlayerPrefs.SetInt("V_EA", 1);
		cScreen = 0;

		Galaxy.currentGalaxy = galaxyManager.galaxies[2];
		springX.target = new Vector3(-1600, 0, 0);
		springX.enabled = true;
		fadeToBlack.gameObject.SetActive( false );

		unlockTexts[1].text = "[00ff00]ALL LEVELS UNLOCKED!";
		SHOW_GALAXIES();
		vidPlaying = false;
		PFX.gameObject.SetActive(true);
		PFX.gameObject.SetActive(true);

		PFX.transform.parent = galaxyManager.galaxyInstanceObject[2].gameObject.transform;
		PFX.transform.localPosition = Vector3.zero;
		PFX.transform.localScale = Vector3.one * 360;
		galaxyLockedLabel.text = "Galaxy Unlocked!";
		galaxyLockedTextTween.Reset();
		galaxyLockedTextTween.enabled = true;
	}
	public IEnumerator playVungleTR()
	{
		if(PlayerPrefs.GetInt("V_TR", 0) == 1)
		{
			yield break;
		}
		if(vidPlaying)
		{
			yield break;
		}
		bool svid = showVid();

		yield return new WaitForSeconds(2);
		if(!svid && showingSuper &&  Time.realtimeSinceStartup - timeSS < 14f)
		{
			fadeToBlack.gameObject.SetActive(false);
			yield break;
		}
		unlockTexts[3].text = "loading video...";
		vidPlaying = true;

		if(PlayerPrefs.GetInt("contentAvailable", 0) == 7)
		{
			galaxyManager.galaxies[4].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		}
		else
		{
			galaxyManager.galaxies[4].galaxyState = Galaxy.GALAXY_STATE.PREVIEW;
		}

		galaxyManager.initGalaxyGraphics();
		cScreen = 0;
		PlayerPrefs.SetInt("V_TR", 1);
		Galaxy.currentGalaxy = galaxyManager.galaxies[4];
		springX.target = new Vector3(-3200, 0, 0);
		springX.enabled = true;
		fadeToBlack.gameObject.SetActive( false );

		unlockTexts[3].text = "[00ff00]3 LEVELS UNLOCKED!";
		SHOW_GALAXIES();
		vidPlaying = false;
		PFX.gameObject.SetActive(true);

		PFX.transform.parent = galaxyManager.galaxyInstanceObject[4].gameObject.transform;
		PFX.transform.localPosition = Vector3.zero;
		PFX.transform.localScale = Vector3.one * 360;

		PFX.gameObject.SetActive(true);
		galaxyLockedLabel.text = "Preview  levels unlocked!";
		galaxyLockedTextTween.Reset();
		galaxyLockedTextTween.enabled = true;
	}
	public IEnumerator playVungleCO()
	{
		if(PlayerPrefs.GetInt("V_CO", 0) == 1)
		{
			yield break;
		}
		if(vidPlaying)
		{
			yield break;
		}
		bool svid = showVid();

		yield return new WaitForSeconds(1);
		if(!svid && showingSuper &&  Time.realtimeSinceStartup - timeSS < 14f)
		{
			fadeToBlack.gameObject.SetActive(false);
			yield break;
		}
		yield return new WaitForSeconds(1);
		unlockTexts[2].text = "loading video...";
		vidPlaying = true;
		if(PlayerPrefs.GetInt("contentAvailable", 0) == 7)
		{
			galaxyManager.galaxies[3].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		}
		else
		{
			galaxyManager.galaxies[3].galaxyState = Galaxy.GALAXY_STATE.PREVIEW;
		}

		galaxyManager.initGalaxyGraphics();

		cScreen = 0;
		PlayerPrefs.SetInt("V_CO", 1);

		Galaxy.currentGalaxy = galaxyManager.galaxies[3];
		springX.target = new Vector3(-2400, 0, 0);
		springX.enabled = true;
		fadeToBlack.gameObject.SetActive( false );

		unlockTexts[2].text = "[00ff00]3 LEVELS UNLOCKED!";
		SHOW_GALAXIES();
		vidPlaying = false;
		PFX.gameObject.SetActive(true);

		PFX.transform.parent = galaxyManager.galaxyInstanceObject[3].gameObject.transform;
		PFX.transform.localPosition = Vector3.zero;
		PFX.transform.localScale = Vector3.one * 360;

		galaxyLockedLabel.text = "Preview  levels unlocked!";
		galaxyLockedTextTween.Reset();
		galaxyLockedTextTween.enabled = true;
	}

	public void toggleBackButton()
	{
		if(posTweener.to.y > 250)
		{
			backButton.SetActive(true);
			backAnimator.enabled = true;
			backAnimator.Reset();
			backAnimator.Play();
		}
		else
		{
			backButton.SetActive(false);
		}

		Vector3 t = posTweener.gameObject.transform.localPosition;
		if(t.y < 50)
		{
			t.y = 0;
		}
		posTweener.gameObject.transform.localPosition = t;
	}

	void prof()
	{
	}
	void Start () {
		PlayerPrefs.SetInt("menu_session", PlayerPrefs.GetInt("menu_session", 0) + 1);
		checkIfVungleVidAvailable();
		if(nwAnalytics.Instance == null)
		{
			GameObject anObj = new GameObject();
			nwAnalytics anI = anObj.AddComponent(typeof(nwAnalytics)) as nwAnalytics;
			anObj.name = "nwAnalytics";
			nwAnalytics.Instance = anI;
		}
		springX = DRAG.GetComponent(typeof(SpringPanel)) as SpringPanel;

		if(testDROID.testingEnabled)
		{
			Invoke("debugThing", 0.5f);
		}
		int menuFrom = PlayerPrefs.GetInt("menu", 0);
		PlayerPrefs.SetInt("menu", 0);
		if(!Social.localUser.authenticated)
		{
			GC_Reminder.SetActive(true);
		}
		if(menuFrom == 0)
		{
			if(Debug.isDebugBuild)
				{
					PlayerPrefs.SetInt("all_bought", 0);
					PlayerPrefs.SetInt("core_bought", 0);
					PlayerPrefs.SetInt("tr0n_bought", 0);
				}
				Debug.Log("UNIBILL INITIALIZING NW");
				Unibiller.onBillerReady += onBillerReady;
				Unibiller.onTransactionsRestored += onTransactionsRestored;
				Unibiller.onPurchaseCancelled += onCancelled;
				Unibiller.onPurchaseFailed += onFailed;
				Unibiller.onPurchaseComplete += onPurchased;
				Unibiller.onPurchaseRefunded += onRefund;
				Unibiller.Initialise();
		}
		if(Unibiller.Initialised)
		{
			items = Unibiller.AllPurchasableItems;
		}

		if(PlayerPrefs.GetInt("hello_world_done", 0) > 0 || getTotalStarCount() >= getStarsNeeded(galaxyManager.galaxies[1]))
		{
			galaxyManager.galaxies[1].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		}
		if(PlayerPrefs.GetInt("high_grounds_done", 0) > 0 || getTotalStarCount() >= getStarsNeeded(galaxyManager.galaxies[2]))
		{
			galaxyManager.galaxies[2].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		}

		if(PlayerPrefs.GetInt("V_HG", 0) > 0)
		{
			galaxyManager.galaxies[1].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		}
		if(PlayerPrefs.GetInt("V_EA", 0) > 0)
		{
			galaxyManager.galaxies[2].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		}

		if(payModel == gameINFO.paymentModel.PREMIUM )
		{

			if(PlayerPrefs.GetInt("earth_done", 0) > 0 || getTotalStarCount() >= getStarsNeeded(galaxyManager.galaxies[3]))
			{
				galaxyManager.galaxies[3].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
			}
			else
			{
				galaxyManager.galaxies[3].galaxyState = Galaxy.GALAXY_STATE.LOCKED;
			}

			if(PlayerPrefs.GetInt("core_done", 0) > 0 || getTotalStarCount() >= getStarsNeeded(galaxyManager.galaxies[4]))
			{
				galaxyManager.galaxies[4].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
			}
			else
			{
				galaxyManager.galaxies[4].galaxyState = Galaxy.GALAXY_STATE.LOCKED;
			}
		}
		else
		{
			if(PlayerPrefs.GetInt("all_bought", 0) == 123 || PlayerPrefs.GetInt("contentAvailable", 0) == 9)
			{
				foreach(Galaxy G in galaxyManager.galaxies)
				{
					G.galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
				}
			}
			else
			{
				if(PlayerPrefs.GetInt("core_bought", 0) == 123)
				{
					galaxyManager.galaxies[3].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
				}
				if(PlayerPrefs.GetInt("tr0n_bought", 0) == 123)
				{
					galaxyManager.galaxies[4].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
				}
			}

			if(payModel == gameINFO.paymentModel.FREEMIUM)
			{
				// if freemium, make sure we unlock the galaxies in between
				int fCount = 0;
				if(PlayerPrefs.GetString("adString", "2345")[3] == '7')
				{
					string preName = string.Empty;
					foreach(Galaxy G in galaxyManager.galaxies)
					{
						fCount++;
						if(fCount > 1)
						{
							if(PlayerPrefs.GetInt(preName) > 0)
							{
								G.galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
							}
							else
							{
								G.galaxyState = Galaxy.GALAXY_STATE.LOCKED;
							}
						}
						preName = G.galaxyName.Replace(" ", "_").ToLower() + "_done";
					}
				}
			}

		}

		if(payModel == gameINFO.paymentModel.FREEMIUM)
		{
			if(PlayerPrefs.GetInt("contentAvailable", 0) == 7)
			{
				if(PlayerPrefs.GetInt("V_CO", 0) > 0)
				{
					galaxyManager.galaxies[3].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
				}
				if(PlayerPrefs.GetInt("V_TR", 0) > 0)
				{
					galaxyManager.galaxies[4].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
				}
			}
			else
			{
				if(PlayerPrefs.GetInt("V_CO", 0) > 0)
				{
					galaxyManager.galaxies[3].galaxyState = Galaxy.GALAXY_STATE.PREVIEW;
				}
				if(PlayerPrefs.GetInt("V_TR", 0) > 0)
				{
					galaxyManager.galaxies[4].galaxyState = Galaxy.GALAXY_STATE.PREVIEW;
				}
			}
		}

		menuState = MENUSTATE.MAIN;

		if(menuFrom == 0)
		{
			PlayerPrefs.SetString("win_history", string.Empty);
			PlayerPrefs.SetInt("wintime_history", 0);
		}

		if(PlayerPrefs.GetString("adString", "5555")[3] == '9' || PlayerPrefs.GetString("adString", "5555")[3] == '7')
		{
			galaxyLockedLabel.text = "All content available for FREE! Enjoy!";
			galaxyLockedTextTween.Reset();
			galaxyLockedTextTween.enabled = true;
		}
		Time.timeScale = 1f;
		fadeToBlack.gameObject.SetActive(false);
		INTRO.SetActive(false);
		OPTIONS.SetActive(false);
		GALAXY_SELECTION.SetActive(false);
		LEVEL_SELECTION.SetActive(true);
		LOADING.SetActive(false);
		optionsCharPopup.gameObject.SetActive(false);
		levelSelector.xStart();
		galaxyManager.initGalaxyGraphics();
		for(int i = 0; i < giveAwardsAt.Length; i++)
		{
			PlayerPrefs.SetInt("award" + i.ToString(), giveAwardsAt[i]);
		}

		Vector3 pos = LEVEL_SELECTION.transform.localPosition;
		pos.y += Screen.height * warpDistance;
		LEVEL_SELECTION.transform.localPosition = pos;

		pos = OPTIONS.transform.localPosition;
		pos.y += Screen.height * warpDistance * 2;
		OPTIONS.transform.localPosition = pos;
		LEVEL_SELECTION.SetActive(false);

		if(menuFrom != 0)
		{
			galaxyDelay.delay = 0f;
			wooshStart.enabled = false;
		}
		if(menuFrom == 1)
		{
			menuState = MENUSTATE.OTHER;
			SHOW_GALAXIES();
			return;
		}
		else if(menuFrom == 2)
		{
			string galName = PlayerPrefs.GetString("currentGalaxy", "Hello World");
			foreach(Galaxy G in galaxyManager.galaxies)
			{
				if(G.galaxyName == galName)
				{
					Galaxy.currentGalaxy = G;

					if(G.galaxyState == Galaxy.GALAXY_STATE.STORE_ITEM)
					{
						SHOW_GALAXIES();
						menuFrom = 1;
						menuState = MENUSTATE.OTHER;
					}
					else
					{
						SHOW_LEVELS(G);
						return;
					}
				}
			}
			INTRO.SetActive(true);
			GALAXY_SELECTION.SetActive(true);
			playGalaxyAnimation();
		}

		else
		{
			INTRO.SetActive(true);
			GALAXY_SELECTION.SetActive(true);
			playGalaxyAnimation();
		}

		string levels = string.Empty;
		foreach(GalaxyLevels GL in levelSelector.Galaxies)
		{
			if(GL.LEVEL_STRING.Length > 5)
			{
				levels += GL.LEVEL_STRING + ",";
			}
		}
		levels = levels.Substring(0, levels.Length - 1);
		PlayerPrefs.SetString("all_levels", levels);

	}

	void OnApplicationQuit()
	{

	}

	public void PREVIOUS_SCREEN()
	{
		backButton.SetActive(false);
		CancelInvoke();
		if(pScreen == 0)
		{
			SHOW_GALAXIES();
		}
		else if(pScreen == 1)
		{

			SHOW_LEVELS(Galaxy.currentGalaxy);

		}
		else if(pScreen == 2)
		{
			SHOW_OPTIONS();
		}
		optionsCharPopup.gameObject.SetActive(false);
	}

	public void SHOW_GALAXIES()
	{
		checkIfVungleVidAvailable();
		if(menuState == MENUSTATE.MAIN)
		{
			if(GALAXY_SELECTION.activeSelf)
			{
				return;
			}
		}
		PFX.gameObject.SetActive(false);
		menuState = MENUSTATE.MAIN;
		backButton.SetActive(false);
		LOADING.SetActive(false);
		pScreen = 0;
		posTweener.from.y = posTweener.to.y;
		posTweener.to.y = 0;
		GALAXY_SELECTION.SetActive(true);
		LEVEL_SELECTION.SetActive(false);
		transition.gameObject.SetActive(true);
		transition.Start();
		posTweener.enabled = true;
		posTweener.Reset();

		pScreen = cScreen;
		cScreen = 0;
		LEVEL_BG.gameObject.SetActive(true);
		LEVEL_Alpha_Tween.from = 1;
		LEVEL_Alpha_Tween.to = 0;
		LEVEL_Alpha_Tween.Reset();
		LEVEL_Alpha_Tween.enabled = true;
		Invoke("hideBG", 1f);
	}
	void hideBG()
	{
		LEVEL_BG.gameObject.SetActive(false);
	}

	public void popupActiveGalaxy()
	{
		if(PlayerPrefs.GetInt("core_bought", 0) + PlayerPrefs.GetInt("tr0n_bought", 0) + PlayerPrefs.GetInt("all_bought", 0) < 50)
		{
		nwBuyPopupInstance.enablePopup(activeGalaxy);
		}
		else
		{
			BUY_ONE();
		}
	}

	public void SHOW_LEVELS(Galaxy G)
	{
		if(transitioningToLevels)
		{
			return;
		}
		PFX.gameObject.SetActive(false);

		if(G == null)
		{
			return;
		}
		if(G.galaxyState == Galaxy.GALAXY_STATE.PREVIEW)
		{
			unlock.SetActive(true);
		}
		else
		{
			unlock.SetActive(false);
		}
		particlesTron.gameObject.SetActive(false);
		particlesCore.gameObject.SetActive(false);
		activeGalaxy = G;
		if(G.galaxyState == Galaxy.GALAXY_STATE.COMING_SOON)
		{
			if(!GALAXY_SELECTION.activeSelf)
			SHOW_GALAXIES();
			return;
		}

		if(G.galaxyState == Galaxy.GALAXY_STATE.LOCKED)
		{
			if(PlayerPrefs.GetInt("paymodel", 0) == 1)
			{
				galaxyLockedLabel.text = "Galaxy Locked. Complete previous galaxy to play!";
			}
			else
			{
				galaxyLockedLabel.text = "Collect at  least [FFCC00]" + getStarsNeeded(G).ToString() + " STARS[FFFFFF] to unlock! You have [FF0000]" + getTotalStarCount().ToString();
			}
			galaxyLockedTextTween.Reset();
			galaxyLockedTextTween.enabled = true;
			galaxyLockedAnimTween.Reset();
			galaxyLockedAnimTween.enabled = true;
			if(!GALAXY_SELECTION.activeSelf)
			SHOW_GALAXIES();
			return;
		}

		if(G.galaxyState == Galaxy.GALAXY_STATE.STORE_ITEM)
		{

			if(PlayerPrefs.GetInt("core_bought", 0) + PlayerPrefs.GetInt("tr0n_bought", 0) + PlayerPrefs.GetInt("all_bought", 0) < 50)
			{
				nwBuyPopupInstance.enablePopup(G);
			}
			else
			{
				BUY_ONE();
			}
			if(!GALAXY_SELECTION.activeSelf)
			SHOW_GALAXIES();

			return;
		}
		if(menuState == MENUSTATE.LEVEL)
		{
			return;
		}

		menuState = MENUSTATE.LEVEL;
		backButton.SetActive(false);
		CancelInvoke("hideBG");
		nwAnalytics.Instance.sendView("/" + G.galaxyName);
		if(LOADING.activeSelf)
		{
			LOADING.SetActive(false);
			return;
		}
		Galaxy.currentGalaxy = G;

		GalaxyLevels lv = null;
		foreach(GalaxyLevels L in levelSelector.Galaxies)
		{
			if(L.GalaxyName.ToLower() == Galaxy.currentGalaxy.galaxyName.ToLower())
			{
				lv = L;
				break;
			}
		}

		if(lv == null)
		{
			return;
		}
		if(lv.LEVEL_STRING.Length < 1)
		{
			return;
		}
		if(activeGalaxy.galaxyState == Galaxy.GALAXY_STATE.PREVIEW || activeGalaxy.galaxyState == Galaxy.GALAXY_STATE.LOCKED)
		{
			if(activeGalaxy.galaxyName.ToLower() == "tr0n")
			{
				particlesTron.gameObject.SetActive(true);
			}
			else if(activeGalaxy.galaxyName.ToLower() == "core")
			{
				particlesCore.gameObject.SetActive(true);
			}
		}
		levelSelector.FIRST_PAGE();
		LEVEL_SELECTION.SetActive(true);
		levelSelector.INIT_LEVELS();

		transitioningToLevels = true;
		LEVEL_BG.mainTexture = Galaxy.currentGalaxy.levelSelectBGTexture;
		LEVEL_BG.gameObject.SetActive(true);
		Invoke("flyToLevels", 0.02f);
	}

	int getStarsNeeded(Galaxy G)
	{
		int ind = 0;
		for(int i = 0; i < galaxyManager.galaxies.Length; i++)
		{
			if(galaxyManager.galaxies[i].galaxyName == G.galaxyName)
			{
				ind = i;
			}
		}
		int starInc = 35 + ((ind-1) * 5);
		int starsNeeded = ind * starInc;
		return starsNeeded;
	}

	int getStarCount(Galaxy g)
	{
		int starCount = 0;
		int li = 0;
		GalaxyLevels currentGalaxy = null;
		foreach(GalaxyLevels gl in levelSelector.Galaxies)
		{
			if(gl.GalaxyName == g.galaxyName)
			{
				currentGalaxy = gl;
			}
		}
		if(currentGalaxy == null)
		{
			return -1;
		}

		string[] levels = currentGalaxy.LEVEL_STRING.Replace(" ", string.Empty).Split(new char[]{','});
		if(levels.Length > 1)
		{
			foreach(string l in levels)
			{
				li++;
				int sc = PlayerPrefs.GetInt("LVL_" + l.Trim() + "_stars", 0);
				starCount += sc;
			}
		}

		Debug.LogError("startcount: " + starCount.ToString());
		return starCount;
	}

	int getTotalStarCount()
	{
		int starCount = 0;
		int li = 0;
		Galaxy currentGalaxy = galaxyManager.galaxies[0];
		for(int i = 0; i < 5; i++)
		{
			currentGalaxy = galaxyManager.galaxies[i];
			GalaxyLevels cg = null;
			foreach(GalaxyLevels gl in levelSelector.Galaxies)
			{
				if(gl.GalaxyName == currentGalaxy.galaxyName)
				{
					cg = gl;
				}
			}

			string[] levels = cg.LEVEL_STRING.Replace(" ", string.Empty).Split(new char[]{','});
			if(levels.Length > 1)
			{
				foreach(string l in levels)
				{
					li++;
					int sc = PlayerPrefs.GetInt("LVL_" + l.Trim() + "_stars", 0);
					starCount += sc;
				}
			}

		}
		return starCount;
	}

	void emulateStars(Galaxy g)
	{
		int starCount = 0;
		int li = 0;
		GalaxyLevels currentGalaxy = null;
		foreach(GalaxyLevels gl in levelSelector.Galaxies)
		{
			if(gl.GalaxyName == g.galaxyName)
			{
				currentGalaxy = gl;
			}
		}
		string[] levels = currentGalaxy.LEVEL_STRING.Replace(" ", string.Empty).Split(new char[]{','});
		if(levels.Length > 1)
		{
			foreach(string l in levels)
			{
				li++;
				PlayerPrefs.SetInt("LVL_" + l.Trim() + "_stars", Random.Range(2, 3));
			}
		}
	}
	void flyToLevels()
	{
		transitioningToLevels = false;
		levelSelector.galaxyTitle.text = Galaxy.currentGalaxy.galaxyName;
		levelSelector_galaxyName = Galaxy.currentGalaxy.galaxyName;
		posTweener.from.y = posTweener.to.y;
		posTweener.to.y = Screen.height * warpDistance;
		transition.gameObject.SetActive(true);
		transition.Start();
		firstFly = false;
		posTweener.enabled = true;
		posTweener.Reset();
		pScreen = cScreen;
		cScreen = 1;
		LEVEL_Alpha_Tween.from = 0;
		LEVEL_Alpha_Tween.to = 1;
		LEVEL_Alpha_Tween.Reset();
		LEVEL_Alpha_Tween.enabled = true;
	}
	public void SHOW_OPTIONS()
	{
		if(menuState == MENUSTATE.OTHER)
		{
			return;
		}

		if(PlayerPrefs.GetInt("contentAvailable", 0) == 7)
		{
			unlockTexts[3].text = "unlocks [ff0000]all[ffffff]  levels";
			unlockTexts[2].text = "unlocks [ff0000]all[ffffff]  levels";
		}
		if(PlayerPrefs.GetInt("V_HG", 0) > 0)
		{
			unlockTexts[0].text = "[00ff00]UNLOCKED";
		}
		if(PlayerPrefs.GetInt("V_EA", 0) > 0)
		{
			unlockTexts[1].text = "[00ff00]UNLOCKED";
		}
		if(PlayerPrefs.GetInt("V_CO", 0) > 0)
		{
			unlockTexts[2].text = "[00ff00]UNLOCKED";
		}
		if(PlayerPrefs.GetInt("V_TR", 0) > 0)
		{
			unlockTexts[3].text = "[00ff00]UNLOCKED";
		}

		if(!unlockActive)
		{
			galaxyLockedLabel.text = lockedReason;
			galaxyLockedTextTween.Reset();
			galaxyLockedTextTween.enabled = true;
			return;
		}

		menuState = MENUSTATE.OTHER;
		LOADING.SetActive(false);
		OPTIONS.SetActive(true);

		posTweener.from.y = posTweener.to.y;
		posTweener.to.y = Screen.height * warpDistance * 2;
		transition.gameObject.SetActive(true);
		transition.Start();
		posTweener.enabled = true;
		posTweener.Reset();

		LEVEL_BG.gameObject.SetActive(true);
		LEVEL_Alpha_Tween.to = 0;
		LEVEL_Alpha_Tween.from = 1;
		LEVEL_Alpha_Tween.Reset();
		LEVEL_Alpha_Tween.enabled = true;

		pScreen = cScreen;
		cScreen = 2;
		BG_colorTween.from = BG_colorTween.to;
		BG_colorTween.to = Color.white;
		BG_colorTween.Reset();
		BG_colorTween.enabled = true;
	}

	public void LOAD_LEVEL(string lvlName)
	{
		if(lvlName == "S_00" || lvlName == "LVL_S_00")
		{
			lvlName = "lvl1_start";
		}
		if(loadingLevel)
		{
			return;
		}
		levelToLoad = lvlName;
		pScreen = 1;
		StartCoroutine(LOAD_ROUTINE());
		PlayerPrefs.SetString("currentGalaxy", Galaxy.currentGalaxy.galaxyName);
	}

	public void START_GAME()
	{
		asynx.allowSceneActivation = true;
	}

	IEnumerator LOAD_ROUTINE()
	{
		loadingLevel = true;
		asynx = Application.LoadLevelAsync(levelToLoad);
        asynx.allowSceneActivation = false;
		fadeToBlack.gameObject.SetActive(true);
		fadeToBlack.enabled = true;
		fadeToBlack.Reset();
		yield return new WaitForSeconds(1f);
		loadingLevel = false;
		asynx.allowSceneActivation = true;
		yield return asynx;

	}

	void popupChar()
	{
		optionsCharPopup.gameObject.SetActive(true);
		optionsCharPopup.Play();
	}

	public void popChar()
	{
		if(Time.timeSinceLevelLoad > 2)
		{
			charObject.SHOW();
		}
	}
	private void playGalaxyAnimation()
	{
		galaxyAnimation.Play();
	}

	public void testBuy()
	{
		PlayerPrefs.SetInt("all_bought", 123);
		foreach(Galaxy G in galaxyManager.galaxies)
		{
			G.galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		}
		galaxyManager.initGalaxyGraphics();
	}

	void onBillerReady(UnibillState state)
	{
		billerReady = true;
		#if UNITY_WEBPLAYER
		return;
#endif
		Debug.Log("onBillerReady:" + state);
		items = Unibiller.AllPurchasableItems;
		bool hasChanged = false;
		if(PlayerPrefs.GetInt("core_bought", 0) != 123)
		{
			if(Unibiller.GetPurchaseCount(items[0].Id) > 0)
			{
				hasChanged = true;
				PlayerPrefs.SetInt("core_bought", 123);
				galaxyManager.galaxies[3].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
			}
		}
		if(PlayerPrefs.GetInt("tr0n_bought", 0) != 123)
		{
			if(Unibiller.GetPurchaseCount(items[1].Id) > 0)
			{
				hasChanged = true;
				PlayerPrefs.SetInt("tr0n_bought", 123);
				galaxyManager.galaxies[4].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
			}
		}
		if(PlayerPrefs.GetInt("all_bought", 0) != 123)
		{
			if(Unibiller.GetPurchaseCount(items[2].Id) > 0)
			{
				hasChanged = true;
				PlayerPrefs.SetInt("all_bought", 123);
				foreach(Galaxy G in galaxyManager.galaxies)
				{
					G.galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
				}
			}
		}
		if(hasChanged)
		{
			galaxyManager.initGalaxyGraphics();
		}
	}

	void onTransactionsRestored (bool success) {
		Debug.Log("Transactions restored." + success.ToString());
    }
	public void REDEEM()
	{
		Unibiller.restoreTransactions();
		Debug.Log("REDEEM HERE");
	}


	public void BUY_ALL()
	{
#if UNITY_WEBPLAYER
		BUY_GALAXIES();
		return;
		#endif
		if(!Unibiller.Initialised)
		{
			return;
		}
		if(Unibiller.GetPurchaseCount("com.calvatia.twistyplanets.bundle") < 1)
		{
			Unibiller.initiatePurchase("com.calvatia.twistyplanets.bundle");
		}
		else
		{
			Debug.LogWarning("Item already owned Bundle");
			onPurchased(items[2]);
		}

		if(menuState == MENUSTATE.LEVEL)
		{
			SHOW_GALAXIES();
		}
		galaxyLockedTextTween.Reset();
		galaxyLockedTextTween.enabled = true;
	}

	public void BUY_ONE()
	{
#if UNITY_WEBPLAYER
		BUY_GALAXIES();
		return;
		#endif
		if(!Unibiller.Initialised)
		{
			return;
		}
		string galaxyName = activeGalaxy.galaxyName.ToLower().Replace(" ", "_");
		if(activeGalaxy == galaxyManager.galaxies[3])
		{
			if(Unibiller.GetPurchaseCount("com.calvatia.twistyplanets.core") < 1)
			{
				Unibiller.initiatePurchase("com.calvatia.twistyplanets.core");
			}
			else
			{
				Debug.LogWarning("Item already owned Core");
				onPurchased(items[0]);
			}
		}
		else if(activeGalaxy == galaxyManager.galaxies[4])
		{
				if(Unibiller.GetPurchaseCount("com.calvatia.twistyplanets.tr0n") < 1)
				{
					Unibiller.initiatePurchase("com.calvatia.twistyplanets.tr0n");
				}
				else
				{
					Debug.LogWarning("Item already owned Tr0n");
					onPurchased(items[1]);
				}
		}

		if(menuState == MENUSTATE.LEVEL)
		{
			SHOW_GALAXIES();
		}
	}

	public void BUY_GALAXIES()
	{
		foreach(Galaxy G in galaxyManager.galaxies)
		{
			G.galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		}
		PlayerPrefs.SetInt("all_bought", 123);
		PlayerPrefs.SetInt("core_bought", 123);
		PlayerPrefs.SetInt("tr0n_bought", 123);
		galaxyManager.initGalaxyGraphics();
	}

	public void onRefund(PurchasableItem itm)
	{
		string item = itm.name.Replace("com.calvatia.twistyplanets", string.Empty).ToUpper();
        nwAnalytics.Instance.sendEventWith("STORE_EVENT", "REFUND", item, 0);
	}

	void onPurchased(PurchasableItem item)
	{
		if(nwBuyPopupInstance != null)
		{
			nwBuyPopupInstance.close();
		}
		if (item == null || Unibiller.GetPurchasableItemById(item.Id) == null) {
			Debug.LogWarning("no such item!");
			return;
		}
		if(item.Id == "com.calvatia.twistyplanets.tr0n")
		{
			PlayerPrefs.SetInt("tr0n_bought", 123);
			galaxyManager.galaxies[4].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		    nwAnalytics.Instance.sendEventWith("STORE_EVENT", "BUY", "TRON", 99);
		}

		if(item.Id == "com.calvatia.twistyplanets.core")
		{
			PlayerPrefs.SetInt("core_bought", 123);
			galaxyManager.galaxies[3].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		    nwAnalytics.Instance.sendEventWith("STORE_EVENT", "BUY", "CORE", 99);
		}


		for(int i = 1; i < 3; i++)
		{
			galaxyManager.galaxies[i].galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
		}

		bool unlockAll = false;
		if(PlayerPrefs.GetInt("core_bought", 0) + PlayerPrefs.GetInt("tr0n_bought", 0) > 200)
		{
			unlockAll = true;
		}
		if(item.Id == "com.calvatia.twistyplanets.bundle")
		{
			unlockAll = true;
		}
		if(unlockAll)
		{
			PlayerPrefs.SetInt("all_bought", 123);
			foreach(Galaxy G in galaxyManager.galaxies)
			{
				G.galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
			}
			nwAnalytics.Instance.sendEventWith("STORE_EVENT", "BUY", "THE_BUNDLE", 149);
		}

		try
		{
			if(galaxyLockedLabel != null && galaxyLockedTextTween != null)
			{
				galaxyLockedLabel.text = "Payment successful! We hope you enjoy!";
				galaxyLockedTextTween.Reset();
				galaxyLockedTextTween.enabled = true;
			}
			checkIfVungleVidAvailable();
		}
		catch
		{

		}
		galaxyManager.initGalaxyGraphics();
	}

	void onCancelled(PurchasableItem item) {
		if(nwBuyPopupInstance != null)
		{
			nwBuyPopupInstance.close();
		}
		Debug.Log("Purchase cancelled: " + item.Id);
	}

	void onFailed(PurchasableItem item) {
		if(nwBuyPopupInstance != null)
		{
			nwBuyPopupInstance.close();
		}
        Debug.Log("Purchase failed: " + item.Id);
	}

	float vungleCheckTime = 0;

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && !testDROID.testingEnabled)
		{
			if(menuState == MENUSTATE.MAIN)
			{
				if(Time.time - backPressTime < 3f)
				{
					quitInt++;
				}
				backPressTime = Time.time;
				if(quitInt < 1)
				{
					galaxyLockedLabel.text = "Press BACK again to quit the game";
					galaxyLockedTextTween.Reset();
					galaxyLockedTextTween.enabled = true;
				}
				else
				{
					Debug.LogError("quit");
					Application.Quit();
				}
			}
			else
			{
				SHOW_GALAXIES();
			}

		}
		if(!unlockActive && initVungCheck)
		{
			if(Time.time - vungleCheckTime > 5f)
			{
				#if UNITY_ANDROID
				if(nwAdManager.vungleVidReady)
				{
					vungleCheckTime = Time.time;
					checkIfVungleVidAvailable();
					Debug.Log("vungcheck");
				}
				#endif
			}
		}

	}
}
