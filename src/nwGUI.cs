/*
 * Runs the in-level HUD: screen fades, the level timer, the star display, a pause menu that fades
 * in and out, the control-scheme and music toggles, and the victory screen. Awake looks up scene
 * objects and hides the win and pause UI, and Start restores the control and sound choices from
 * PlayerPrefs. Update fades the screen and the pause menu every frame, but the timer, the music
 * fade-out and star highlighting run only once every 30 frames. Victory starts victorySequence,
 * which saves stars and time, submits a leaderboard score and reveals the stars and medal, then
 * sets levelSeqDone. nextLevel then skips the waits, shows a galaxy-end or award screen, or asks
 * GAMEMANAGER for the next level, and nwMAIN's PAUSE, starsCollected and input flags are read and
 * written throughout.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class nwGUI : MonoBehaviour
{
	public AudioClip badStar;
	
	public AudioClip[] awardTextSound;
	
	public UILabel tipText;
	
	public rotationHighlighter rotationHighlighter;
	
	[NonSerialized]
	public bool useLIVES;
	
	[NonSerialized]
	public bool hideStarHolder;
	
	public nwAchievements nwSocial;
	
	nwMAIN mainScript;
	
	GAMEMANAGER gameManager;
	
	nwGalaxyEndScreen galaxyEndScreen;
	
	public UILabel customText;
	
	public TweenAlpha portalTip;
	
	public UILabel debugLabel;
	
	public UILabel timeWin;
	
	public UILabel timeFail;
	
	public UILabel ctrlCFG_Pause;
	
	public GameObject winUI;
	
	public GameObject winUI3D;
	
	public GameObject PHONEUI;
	
	public GameObject TABLETUI;
	
	public GameObject DPADUI;
	
	[NonSerialized]
	public nwCharacter charScript;
	
	public GameObject[] levelEndWinStars = new GameObject[3];
	
	public UISprite[] stars = new UISprite[3];
	
	public UISprite[] LvlEndStars = new UISprite[3];
	
	public UITexture[] lives = new UITexture[3];
	
	public UILabel ingameTimer;
	
	/// <summary>
	/// True until two seconds after mainScript.restartTime, while Update fades the black panel out.
	/// </summary>
	[NonSerialized]
	public bool blackVisible = true;
	
	public GameObject perfectRun;
	
	public GameObject perfectRun2;
	
	public GameObject levelEndTimeInfo;
	
	public string currentGalaxy = string.Empty;
	
	[NonSerialized]
	public bool highlightStars;
	
	[NonSerialized]
	public bool updateLife;
	
	public Texture starOff;
	
	public Texture starOn;
	
	public UISprite starsBG;
	
	[NonSerialized]
	public nwLevelInfo levelInfo;
	
	public GameObject levelEndButtons;
	
	public UIPanel gameUI;
	
	public UIPanel pausePanel;
	
	public GameObject characterWin3D;
	
	public Transform charHolder;
	
	/// <summary>
	/// When false, Update stops right after its Escape handling, so fades, pause animation and the
	/// timer freeze.
	/// </summary>
	bool EVAL = true;
	
	[NonSerialized]
	public int winStarsCollected = 1;
	
	public string winAnimationsGoHere = "--------------------------------------------";
	
	public Collider[] arrowColliders;
	
	public UITexture winBG_Texture;
	
	public GameObject[] galaxyWinStuff;
	
	public Color[] galaxyColors;
	
	public UITexture[] galaxyObjectsToColor;
	
	public AudioSource music;
	
	GameObject levelGameObject;
	
	public UIPanel blackFade;
	
	public UIPanel whiteFade;
	
	/// <summary>
	/// Time at which the white fade begins rising; fadeToWhite sets it and Update reads it.
	/// </summary>
	float whiteFadeTime;
	
	bool ingameTimerVisible;
	
	bool recording;
	
	[NonSerialized]
	public bool hasRecorded;
	
	public UITexture EP_TEX;
	
	public GameObject EP2_Buttons;
	
	public GameObject EveryPlayStep;
	
	GameObject EPStepAnimator;
	
	[NonSerialized]
	public float timeSubtract;
	
	[NonSerialized]
	public bool delayedStart;
	
	/// <summary>
	/// Counts 0 to 29 in Update; the slower work runs only on the frame where it equals 15, once
	/// every 30 frames.
	/// </summary>
	int tickSkip;
	
	/// <summary>
	/// Target position for win_STEP2 after a recording, set in Start; Update eases toward it, as it
	/// does toward EP2 and EP3.
	/// </summary>
	Vector3 EP1;
	
	Vector3 EP2;
	
	Vector3 EP3;

	
	/// <summary>
	/// Indexed by CTRLSTATE (0 to 2) to label the control button in the pause menu.
	/// </summary>
	string[] ctrlNames = new string[] { "a", "b", "-" };

	
	/// <summary>
	/// 0 means the pause menu is hidden and 1 fully shown; pauseDir is +1 while fading in and -1
	/// while fading out.
	/// </summary>
	float pauseAlpha;
	
	float pauseDir;
	
	public UILabel pauseText;
	
	/// <summary>
	/// 0 closed, 1 fading in, 2 open, 3 fading out; pauseMenu and pause_update move it through
	/// these states.
	/// </summary>
	int pauseMenuState;
	
	public GameObject pauseSubMenu;
	
	public TweenPosition pauseTweener;
	
	public UIWidget pauseUI_Handle;
	
	/// <summary>
	/// Set through pauseMenu2 to let pauseMenu skip its three-second start-up block.
	/// </summary>
	bool forced;
	
	bool fadeMusicOut;
	
	float bonusInterval;
	
	float bonusTime;
	
	bool calcScore;
	
	public GameObject win_STEP2;
	
	public bool juriPerfectRun;
	
	GameObject timeMedal;
	
	bool isPerfect;
	
	public string[] praiseTexts;
	
	public UILabel praiseLabel;
	
	
	public TweenPosition timeTweenAnim;
	
	[NonSerialized]
	public float finishTime;
	
	[NonSerialized]
	public bool levelSeqDone;
	
	bool everyPlay;
	
	bool skipSeq;
	
	[NonSerialized]
	public bool galaxyCompleted;
	
	[NonSerialized]
	public bool arrowDown;
	
	[NonSerialized]
	public bool arrowDownLock;
	
	public UISprite[] arrowSprites;

	public GameObject walkIndicator;
	
	/// <summary>
	/// 0 shows PHONEUI, 1 shows DPADUI and 2 hides all three control sets; saved under "controls".
	/// </summary>
	[NonSerialized]
	public int CTRLSTATE;
	
	/// <summary>
	/// 0 plays music, 1 stops the music but keeps other sound, and 2 mutes all audio; saved under
	/// "soundOn".
	/// </summary>
	int musicOn;

	public UISprite musicSprite;
	
	float gamescore;
	
	public UIWidget rec;

	public UIWidget starglowSprite;
	
	void Awake()
	{
		// Objects are found by name, so if one is missing, Find returns null and the GetComponent
		// calls below throw.
		levelGameObject = GameObject.Find("LEVEL");
		timeMedal = GameObject.Find("timeMedal");
		charScript = GameObject.Find("CHARACTER_SYSTEM").GetComponent(typeof(nwCharacter)) as nwCharacter;
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		perfectRun.SetActive(false);
		perfectRun2.SetActive(false);
		whiteFade.gameObject.SetActive(false);
		winUI.SetActive(false);
		winUI3D.SetActive(false);
		pausePanel.gameObject.SetActive(false);
		gameUI.gameObject.SetActive(true);
		music.volume = 0f;
	}
	
	
	public void everyPlayReplay()
	{
		Debug.Log("playing");
		Everyplay.PlayLastRecording();
	}
	
	/// <summary>
	/// Update raises the white panel's alpha from 0 to 1 over the second after delay, holds it
	/// until 1.5 s, drops it to 0 by 2 s, then disables it. At 1.75 s the alpha is 1 - 0.25*2 =
	/// 0.5.
	/// </summary>
	public void fadeToWhite(float delay)
	{
		whiteFade.gameObject.SetActive(true);
		whiteFadeTime = Time.time + delay;
		whiteFade.enabled = true;
	}
	
	void enableColliders()
	{
		foreach(Collider collider_ in arrowColliders)
		{
			collider_.enabled = true;
		}
	}
	
	/// <summary>
	/// Flips the recording indicator, then opens or closes the pause menu and clears nwMAIN's drag
	/// and press flags. Recording does not start here: unpause2 calls EveryPlaySS when recording is
	/// set, which takes a snapshot and then starts it. If a recording is already running, it is
	/// stopped and the flag and indicator are cleared.
	/// </summary>
	public void startRecord()
	{
		Debug.Log("recording started" + Time.deltaTime.ToString());
		if (recording)
		{
			rec.gameObject.SetActive(false);
		}
		else
		{
			rec.gameObject.SetActive(true);
		}
		
		recording = true;
		hasRecorded = true;
		pauseMenu();
		
		mainScript.isDragging = false;
		mainScript.beingRotated = false;
		mainScript.preDrag = false;
		mainScript.cancelPressDown = true;
		mainScript.inputDown = false;
		mainScript.charCanMoveByPress = true;
		mainScript.preDrag_cantMove = false;
		
		if (Everyplay.IsRecording())
		{
			Everyplay.StopRecording();
			recording = false;
			rec.gameObject.SetActive(false);
		}
	}
	
	public void EveryPlaySS()
	{
		StartCoroutine(TakeSnapshot());
	}
	
	/// <summary>
	/// Stores a still of the area around the character as EP_TEX, then starts recording. cbias is
	/// half the offset of the character's screen position from the screen centre. It waits 0.2 s
	/// and then for the end of a frame, so ReadPixels reads a finished frame.
	/// </summary>
	public IEnumerator TakeSnapshot()
	{
		Vector3 cbias = Camera.main.WorldToScreenPoint(charScript.character_orient.transform.position) - new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		cbias /= 2f;
		Debug.Log(cbias);
		
		yield return new WaitForSeconds(0.2f);
		yield return new WaitForEndOfFrame();
		
		// On a 1000x600 screen the capture is 600x360; the centred left edge is 200, shifted by
		// cbias.x and clamped to 0–400.
		int width = (int)(Screen.width * 0.6f);
		int height = (int)(Screen.height * 0.6f);
		Debug.Log("width: " + width + " height:" + height);
		
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		// The rectangle is 60% of the screen, centred and shifted by cbias, kept on the screen.
		tex.ReadPixels(new Rect(Mathf.Clamp((Screen.width - width) / 2 + (int)cbias.x, 0, Screen.width - width), Mathf.Clamp((int)cbias.y + (Screen.height - height) / 2, 0, Screen.height - height), width, height), 0, 0);
		tex.Apply();
		EP_TEX.mainTexture = tex;
		
		yield return new WaitForEndOfFrame();
		Everyplay.StartRecording();
	}
	
	string current_leaderboard = "hs_hello";
	
	void Start()
	{
		Camera.main.nearClipPlane = 1f;
		EPStepAnimator = EveryPlayStep.transform.GetChild(0).gameObject;
		
		// The recording panels slide right by 50 and 80 units and the character holder turns 45
		// degrees, eased in by Update once a recording was made.
		EP1 = win_STEP2.transform.localPosition + new Vector3(50f, 0f, 0f);
		EP2 = EP2_Buttons.transform.localPosition + new Vector3(80f, 0f, 0f);
		EP3 = charHolder.transform.localEulerAngles + new Vector3(0, 45, 0);
			
		// Starts 250 units left; Update slides it back to zero.
		EPStepAnimator.transform.localPosition = new Vector3(-250f, 0f, 0f);
		
		// Arrow buttons stay disabled for two seconds, until the Invoke of enableColliders below.
		foreach(Collider collider_ in arrowColliders)
		{
			collider_.enabled = false;
		}
		
		
		blackFade.alpha = 1f;
		// One is subtracted because toggleMusic advances the state before applying it, so the
		// saved state is restored. With no saved value: -1 becomes 0, music on.
		musicOn = PlayerPrefs.GetInt("soundOn", 0) - 1;
		toggleMusic();
		Invoke("enableColliders", 2f);
		gameManager = GameObject.Find("_GAME").GetComponent(typeof(GAMEMANAGER)) as GAMEMANAGER;
		
		
		// With no saved choice (default -10), phones get scheme 0 and tablets scheme 1. Any other
		// device keeps the field's current value.
		if (PlayerPrefs.GetInt("controls", -10) < -5)
		{
			if (mainScript.device == nwMAIN.DEVICE.PHONE)
		{
				CTRLSTATE = 0;
		}
			else if (mainScript.device == nwMAIN.DEVICE.TABLET)
		{
				CTRLSTATE = 1;
		}
		}
		else { CTRLSTATE = PlayerPrefs.GetInt("controls", 0); }
		
		// The "ROT" setting gets a per-device default only when none is stored.
		if (PlayerPrefs.GetInt("ROT", -1) == -1)
		{
			if (mainScript.device == nwMAIN.DEVICE.PHONE)
			{
				PlayerPrefs.SetInt("ROT", 1);

			}
			
			if (mainScript.device == nwMAIN.DEVICE.TABLET)
			{
				PlayerPrefs.SetInt("ROT", 0);
			}
		}
		
		

		tipText.text = "Tip. [00ffff]TAP[ffffff] anywhere on screen to move towards that direction!";
		// Stepped back by one because toggleCTRL steps forward before applying, so the chosen
		// scheme is shown and saved; 0 goes to -1 and back to 0.
		CTRLSTATE--;
		toggleCTRL();
		
		ingameTimerVisible = true;
		ingameTimer.alpha = 0f;
		starsBG.gameObject.SetActive(false);
		lives[0].transform.parent.gameObject.SetActive(false);
		stars[0].spriteName = "LevelEnd_StarEmpty";
		hideStarHolder = true;
		foreach(UISprite starUI in stars)
		{
			starUI.gameObject.SetActive(false);
		}
		foreach(UISprite starUI in stars)
		{
			// Each star keeps 90% of its x position and moves to y = 1.
			starUI.transform.localPosition = new Vector3(starUI.transform.localPosition.x * 0.9f, 1f, 0f);
		}
		
		win_STEP2.SetActive(false);
	}
	
	/// <summary>
	/// Does work only while the menu is fading in (1) or out (3). The alpha moves 5 units per
	/// second, so a full fade takes 0.2 s.
	/// </summary>
	void pause_update()
	{
		if(pauseMenuState == 1 || pauseMenuState == 3)
		{
			pauseAlpha = Mathf.Clamp01(pauseAlpha + pauseDir * RealTime.deltaTime * 5f);

			// The panel's alpha is only written while fading in, so while fading out the panel
			// keeps full alpha until it is deactivated.
			if (pauseDir > 0) { pausePanel.alpha = pauseAlpha; }
			pauseText.alpha = pauseAlpha/1.1f;
			gameUI.alpha = 1f - pauseAlpha/1.2f;
			tipText.alpha = pauseAlpha/1.1f;
			
			// Closing finishes only once the slide tween has stopped and the alpha is at or below
			// 0.1. It then clears PAUSE, brings back the pause button and enables the arrows
			// again.
			if(!pauseTweener.enabled && pauseDir < 0.1f && pauseAlpha <= 0.1f)
			{
				mainScript.PAUSE = false;
				pauseMenuState = 0;
				pausePanel.gameObject.SetActive(false);
				pauseUI_Handle.gameObject.SetActive(true);
				foreach(Collider collider_ in arrowColliders)
				{
					collider_.enabled = true;
				}
			}
			else if(pauseDir > 0 && pauseAlpha >= 1f)
			{
				pauseMenuState = 2;
			}
		}
	}
	
	void Update()
	{
		// While delayedStart is set, nothing runs, not even Escape.
		if (delayedStart) { return; }
		
		if (everyPlay && hasRecorded)
		{
			win_STEP2.transform.localPosition = Vector3.Lerp(win_STEP2.transform.localPosition, EP1, Time.deltaTime * 5);
			EP2_Buttons.transform.localPosition = Vector3.Lerp(EP2_Buttons.transform.localPosition, EP2, Time.deltaTime * 5);
			charHolder.transform.localEulerAngles = Vector3.Lerp(charHolder.transform.localEulerAngles, EP3, Time.deltaTime * 5);
			
			EPStepAnimator.transform.localPosition = Vector3.Lerp(EPStepAnimator.transform.localPosition, Vector3.zero, Time.deltaTime * 5);
			// Stops once the step panel is within about 0.32 units of its target (squared distance
			// 0.1).
			if (EPStepAnimator.transform.localPosition.sqrMagnitude < 0.1f)
			{
				everyPlay = false;
			}
		}
		
		// Escape opens the pause menu during play; pressed again while paused, it loads the "MAIN"
		// scene.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!mainScript.PAUSE)
			{
			pauseMenu();
		}
			else
			{
				Application.LoadLevel("MAIN");
			}
		}
		
		if(!EVAL) { return; }

		
		tickSkip++;
		tickSkip %= 30;
		
		pause_update();
		
		if(blackVisible)
		{
			// Alpha is (2 - elapsed) / 2; half a second after a restart it is 0.75.
			blackFade.alpha = Mathf.Clamp01((2f-(Time.time-mainScript.restartTime))/2f);
			if(Time.time - mainScript.restartTime > 2f)
			{
				blackVisible = false;
				blackFade.gameObject.SetActive(false);
			}
		}
		
		if(whiteFade.enabled)
		{
			whiteFade.alpha = Mathf.Clamp01(Time.time-whiteFadeTime) - Mathf.Clamp01(Time.time - whiteFadeTime - 1.5f)*2f;
			if(Time.time - whiteFadeTime > 2f)
			{
				whiteFade.enabled = false;
				whiteFade.gameObject.SetActive(false);
			}
		}
		
		if(tickSkip == 15)
		{
			if(fadeMusicOut)
			{
				// Runs only on the sampled frame, so at 60 fps each step removes about 0.09
				// volume, twice a second.
				music.volume -= Time.deltaTime * 5.5f;
				if(music.volume <= 0f) { fadeMusicOut = false; }
			}
			
			if(ingameTimerVisible)
			{
				// Clamped to 0–1000 s, so the display never goes above 16:40. The intro's time
				// (timeSubtract) is left out.
				float s = Mathf.Clamp(mainScript.levelTime - timeSubtract, 0, 1000);
			
				// For 125 s this gives 2 and 5, displayed as "02:05".
				float minutes = Mathf.Floor(((int)s / 60));
				float seconds = Mathf.Floor(((int)s) % 60);
				ingameTimer.text = minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');
			}
			
			// All three stars are reset to empty, and hidden if hideStarHolder is set. Stars 0
			// through starsCollected-1 are then shown filled, and only the highest one gets its
			// activation effect. With zero stars nothing is filled.
			if(highlightStars)
			{
				
				highlightStars = false;
				for(int i = 0; i < 3; i++)
				{
					if (hideStarHolder)
					{
					stars[i].gameObject.SetActive(false);
					}
					stars[i].spriteName = "LevelEnd_StarEmpty";
				}
				
				for(int i = mainScript.starsCollected-1; i >= 0; i--)
				{
					stars[i].gameObject.SetActive(true);
					stars[i].spriteName = "LevelEnd_StarFill";
					
					if(i == mainScript.starsCollected-1)
					{
						var star = (nwStarUI_Activator)stars[i].GetComponent(typeof(nwStarUI_Activator));
						if(star != null)
						{
							star.ACTIVATE();
						}
					}
				}
			}
			
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Application.LoadLevel("GalaxySelect");
			}
		}
		
	}

	
	public void pauseMenu2(bool forcePause)
	{
		forced = forcePause;
		pauseMenu();
	}
	
	/// <summary>
	/// Guards come in order: a finished level or an active drag blocks it. In the first three
	/// seconds, unless forced, it only blocks press movement. A fade already in progress also
	/// ignores it.
	/// </summary>
	public void pauseMenu()
	{
		if (mainScript.LEVEL_FINISHED) { return; }
		if (mainScript.isDragging) { return; }
		
		if(Time.timeSinceLevelLoad < 3f && !forced)
		{
			mainScript.charCanMoveByPress = false;
			return;
		}
		
		if(pauseMenuState == 1 || pauseMenuState == 3) { return; }
		if(Time.timeSinceLevelLoad < 1f) { return; }
		
		// State 0 opens the menu: arrows off, PAUSE on, and the tween slides the handle from 0 to
		// 120.
		if (pauseMenuState == 0)
		{
			foreach(Collider collider_ in arrowColliders)
			{
				collider_.enabled = false;
			}
			
			mainScript.PAUSE = true;
			mainScript.charCanMoveByPress = false;
			pauseUI_Handle.gameObject.SetActive(false);
			pauseDir = 1f;
			pauseMenuState = 1;
			pausePanel.gameObject.SetActive(true);
			
			pauseTweener.to = new Vector3(120, 0, 0);
			pauseTweener.from = Vector3.zero;
			pauseTweener.enabled = true;
			pauseTweener.Reset();
			pauseTweener.Play();

			tipText.gameObject.SetActive(true);
		}
		else
		{
			// Otherwise the menu is open (state 2): PAUSE clears at once, the slide reverses and
			// pause_update finishes the fade. unpause2 then restores input 0.1 s later.
			mainScript.charCanMoveByPress = false;
			mainScript.PAUSE = false;
			pauseMenuState = 3;
			pauseDir = -1f;
			
			pauseTweener.to = Vector3.zero;
			pauseTweener.from = new Vector3(120, 0, 0);
			pauseTweener.enabled = true;
			pauseTweener.Reset();
			pauseTweener.Play();
			
			Invoke("unpause2", 0.1f);
		}
	}
	
	/// <summary>
	/// Clears nwMAIN's drag and press flags and allows press movement again. If a recording was
	/// requested, it takes the snapshot, and the snapshot starts the recording.
	/// </summary>
	public void unpause2()
	{
		mainScript.isDragging = false;
		mainScript.beingRotated = false;
		mainScript.preDrag = false;
		mainScript.cancelPressDown = true;
		mainScript.inputDown = false;
		mainScript.charCanMoveByPress = true;
		mainScript.preDrag_cantMove = false;
		
		
		if (recording)
		{
			Debug.Log("start recording");
			EveryPlaySS();
		}
	}

	/// <summary>
	/// Takes the galaxy name's first word in upper case ("high grounds" becomes "HIGH") to choose
	/// the win-screen colour: 1 for HIGH, 2 for EARTH, 0 for anything else. A name that begins with
	/// a space is kept whole.
	/// </summary>
	public void Victory()
	{

		winStarsCollected = mainScript.starsCollected;
		Everyplay.StopRecording();
		characterWin3D.SetActive(true);
		
		currentGalaxy = PlayerPrefs.GetString("currentGalaxy", string.Empty);
		if (currentGalaxy.IndexOf(" ") > 0)
		{
			currentGalaxy = currentGalaxy.Substring(0, currentGalaxy.IndexOf(" "));
		}
		currentGalaxy = currentGalaxy.ToUpper();
		
		int galaxyIndex = 0;
		if (currentGalaxy == "HIGH")
		{
			galaxyIndex = 1;
		}
		if (currentGalaxy == "EARTH")
		{
			galaxyIndex = 2;
		}
		
		foreach(UITexture galaxyColorUITexture in galaxyObjectsToColor)
		{
			galaxyColorUITexture.color = galaxyColors[galaxyIndex];
			galaxyColorUITexture.alpha = galaxyColors[galaxyIndex].a;
		}
		
		gameUI.gameObject.SetActive(false);
		levelEndButtons.SetActive(false);
		winUI.SetActive(true);
		winUI3D.SetActive(true);
		
		
		ingameTimerVisible = false;
		// Shows the win UI, stops the timer display, starts the victory sequence and sets
		// fadeMusicOut for Update.
		StartCoroutine(victorySequence());
		fadeMusicOut = true;
	}
	
	/// <summary>
	/// Stops any running recording, covers the screen with black and asks GAMEMANAGER to reload the
	/// level.
	/// </summary>
	void reload()
	{
		if (recording)
		{
			if (Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
				recording = false;
				rec.gameObject.SetActive(false);
		}
		}
		
		ingameTimerVisible = false;
		blackFade.alpha = 1f;
		characterWin3D.SetActive(false);
		gameManager.reloadLevel();
	}
	
	
	/// <summary>
	/// Saves results, then reveals the win screen step by step. Each wait is skipped once skipSeq
	/// is set by nextLevel, so a press during the sequence jumps to its end. levelSeqDone becomes
	/// true only near the end.
	/// </summary>
	private IEnumerator victorySequence()
	{
		finishTime = Time.time;
		levelSeqDone = false;
		string currentGalaxy = PlayerPrefs.GetString("currentGalaxy", string.Empty);
		currentGalaxy = currentGalaxy.Split(new char[] { ' ' })[0];
		currentGalaxy = currentGalaxy.ToUpper();
		
		string historyStr = PlayerPrefs.GetString("galaxy_history", string.Empty);
		int level_index = 0;
		// level_index is the level's position in the '&'-separated history, compared
		// case-insensitively. If the level is not found, lvlFound stays false and the analytics
		// below are skipped.
		string[] history_levels = historyStr.Split('&');
		bool lvlFound = false;
		
		foreach(string str in history_levels)
		{
			if (str.ToLower() == GAMEMANAGER.levelName.ToLower()) 
			{
				lvlFound = true;
				break;
			}
			else
			{
				level_index += 1;
			}
		}
		
		// On an equal star count the stored time is kept unless this one is faster; the total
		// grows by the stars gained over the stored count.
		int savedStars = PlayerPrefs.GetInt(GAMEMANAGER.levelName + "_stars", 0);
		// Saved 2, collected 3: stars become 3, the time is stored, and the total rises by 1.
		// Collecting fewer than saved stores nothing.
		if(savedStars <= mainScript.starsCollected)
		{
			PlayerPrefs.SetInt(GAMEMANAGER.levelName + "_stars", mainScript.starsCollected);
			if(savedStars < mainScript.starsCollected || Mathf.RoundToInt(mainScript.levelTime) < PlayerPrefs.GetInt(GAMEMANAGER.levelName + "_time", int.MaxValue))
				PlayerPrefs.SetInt(GAMEMANAGER.levelName + "_time", Mathf.RoundToInt(mainScript.levelTime));
			PlayerPrefs.SetInt("totalStarsCollected", mainScript.starsCollected - savedStars + PlayerPrefs.GetInt("totalStarsCollected"));
			
			// Appends one digit per recorded win, such as "3" for three stars.
			string wh = PlayerPrefs.GetString("win_history", string.Empty);
			wh += mainScript.starsCollected.ToString();
			PlayerPrefs.SetString("win_history", wh);
		}
		
		submitLeaderboard();
		
		string lvlName = GAMEMANAGER.levelName;
		if (lvlFound && nwAnalytics.Instance != null)
		{
			nwAnalytics.Instance.sendEventWith("LEVEL_TIME", currentGalaxy + "_" + level_index + "[" + lvlName + "]" , lvlName, (Mathf.RoundToInt(Time.time - mainScript.restartTime)));
			nwAnalytics.Instance.sendEventWith("LEVEL_STARS", currentGalaxy + "_" + level_index + "[" + lvlName + "]" , lvlName, mainScript.starsCollected);
			nwAnalytics.Instance.sendEventWith("LEVEL_FALLS", currentGalaxy + "_" + level_index + "[" + lvlName + "]" , lvlName, mainScript.falls);
		}
		
		levelEndTimeInfo.SetActive(false);
		win_STEP2.SetActive(true);
		
		// starsCollected must be 1 to 3 here, since it indexes three-entry arrays less one.
		praiseLabel.text = praiseTexts[mainScript.starsCollected - 1];
		praiseLabel.audio.clip = awardTextSound[mainScript.starsCollected - 1];
		
		if (!skipSeq)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		if (!skipSeq)
		{
			yield return new WaitForSeconds(0.1f);
		}
		// Collected stars appear one by one, 0.1 s apart; the others are hidden.
		for(int i = 0; i < 3; i++)
		{
			if(mainScript.starsCollected <= i)
			{
				levelEndWinStars[i].gameObject.SetActive(false);
			}
			else
			{
				if (!skipSeq)
				{
					yield return new WaitForSeconds(0.1f);
				}
				levelEndWinStars[i].gameObject.SetActive(true);
			}
		}
		
		// The challenge time is 60 s, or 90 s for the listed galaxies. The galaxy name is
		// lower-cased and its spaces become underscores.
		if (juriPerfectRun)
		{
			float AVG = 60f;
			float TT = mainScript.levelTime;
			string CC = "[ff8800]";
			
			if (mainScript.currentTheme == galaxyThemeManager.galaxyTheme.CORE)
			{
				CC = "[ff2200]";
				starglowSprite.color = new Color(1f, 0.5f, 0f, 0.5f);
			}
			
			
			string gal = PlayerPrefs.GetString("currentGalaxy", string.Empty).Replace(" ", "_").ToLower();
			if (gal == "hello_world")
			{
				timeWin.text = "Finished under " + CC + "1 minute! [00ff00]( " + Mathf.Round(TT).ToString() + " seconds )";
			}
			else if ((gal == "high_grounds") || (gal == "earth") || (gal == "tr0n"))
			{
				AVG = 90f;
				timeWin.text = "Finished under [ff8800] " + AVG +
				" seconds! [00ff00]( " + Mathf.Round(TT).ToString() + " seconds )";
			}
			else if (gal == "core")
			{
				AVG = 60f;
				timeWin.text = "Finished under [ff2200]1 minute! [00ff00]( " + Mathf.Round(TT).ToString() + " seconds )";
			}
			
			timeFail.text = "Your time: [00ff00]" + Mathf.Round(mainScript.levelTime).ToString() + "sec[ffffff]   Challenge time: [ffcc00]" + AVG.ToString() + "sec";
			
			if (!skipSeq)
			{
				yield return new WaitForSeconds(0.2f);
			}
			levelEndButtons.SetActive(true);
			
			// A rounded time is compared, so 89.6 s rounds to 90 and passes a 90 s challenge.
			// wintime_history counts consecutive perfect runs and resets to 0 on a miss.
			if ((mainScript.starsCollected == 3) && (Mathf.Round(mainScript.levelTime) <= AVG))
			{
				// Perfect run
				timeWin.transform.parent.gameObject.SetActive(true);
				praiseLabel.text = "Perfect!";
				isPerfect = true;
				
				PlayerPrefs.SetInt("wintime_history", PlayerPrefs.GetInt("wintime_history", 0) + 1);
				
			}
			else
			{
				if (mainScript.starsCollected == 3)
				{
					timeFail.transform.parent.gameObject.SetActive(true);
				}
				
				PlayerPrefs.SetInt("wintime_history", 0);
			}
		}
		
		for(int i = 2; i >= 0; i--)
		{
			
			if(mainScript.starsCollected > i)
			{
				
				LvlEndStars[i].spriteName = "LevelEnd_StarFill";
				
			}
			else
			{
				LvlEndStars[i].spriteName = "LevelEnd_StarEmpty";
			}
		}
		
		float timenow = Mathf.Round(mainScript.levelTime);
		if (isPerfect)
		{
			// The medal value is the rounded finish time in seconds.
			PlayerPrefs.SetInt(GAMEMANAGER.levelName + "_medal", (int)timenow);
		}
		
		if(mainScript.starsCollected == 2 && !skipSeq)
		{
			yield return new WaitForSeconds(0.2f);
		}
		
		if (!skipSeq)
		{
			yield return new WaitForSeconds(0.6f);
		}
		
		if (!skipSeq)
		{
			yield return new WaitForSeconds(1f);
		}
		
		levelEndButtons.SetActive(true);
				
		levelEndTimeInfo.SetActive(true);
		if (!skipSeq)
		{
			yield return new WaitForSeconds(0.5f);
		}
		// Without skipping, the medal shows at once. After a skip it shows through an Invoke one
		// second later.
		if (isPerfect)
		{
			
			if (!skipSeq)
			{
				skippedShowMedal();
			}
			else
			{
				Invoke("skippedShowMedal", 1f);
			}
			
			if (!skipSeq)
			{
				yield return new WaitForSeconds(1f);
			}
		}
		
		perfectRun.SetActive(true);
		timeTweenAnim.enabled = true;
		timeTweenAnim.Play();
		levelSeqDone = true;
		
		// Achievements fire only at exact streak counts of 3, 6 and 10.
		if (PlayerPrefs.GetInt("wintime_history", 0) == 3)
		{
			nwSocial.ReportProgress("horizon", 100.0f, delegate (bool success)
			{
			} );
		}
		else if (PlayerPrefs.GetInt("wintime_history", 0) == 6)
		{
			nwSocial.ReportProgress("singularity", 100, delegate (bool success)
			{
			} );
		}
		else if (PlayerPrefs.GetInt("wintime_history", 0) == 10)
		{
			nwSocial.ReportProgress("velocity", 100, delegate (bool success)
			{
			} );
		}
		
		// "all_levels" is a comma-separated list; each entry is trimmed and read under "LVL_"
		// keys.
		var all_levels = PlayerPrefs.GetString("all_levels", string.Empty);
		string[] levels = all_levels.Split(new char[] { ',' });
		
		int stars = 0;
		int medals = 0;
		foreach (string level_item in levels)
		{
			stars += PlayerPrefs.GetInt("LVL_" + level_item.Trim() + "_stars", 0);
			medals += ((PlayerPrefs.GetInt("LVL_" + level_item.Trim() + "_medal", 0)) > 0) ? 1 : 0;
		}

		// Achievements fire only when the star sum equals exactly 180 or 300.
		if (stars == 180)
		{
			nwSocial.ReportProgress("one", 100,  delegate (bool success){});
		}
		
		if (stars == 300)
		{
			nwSocial.ReportProgress("infinity", 100,  delegate (bool success){});
		}
		
		if (!skipSeq)
		{
			yield return new WaitForSeconds(0.3f);
		}
		
		// This one-second wait runs even after a skip. The recording step panel then appears, and
		// Update eases it in.
		if (hasRecorded)
		{
			// EveryPlay End
			yield return new WaitForSeconds(1f);
			EveryPlayStep.gameObject.SetActive(true);
			everyPlay = true;
		}
	}
	
	/// <summary>
	/// Does nothing in the first two seconds after the level loads. Otherwise, unless an arrow is
	/// held, it flashes the button's pressed colour for 0.1 s.
	/// </summary>
	public IEnumerator highlightArrow(int i)
	{
		if (Time.timeSinceLevelLoad < 2f)
		{
			yield break;
		}

		if (arrowDown == false)
		{
			UIButtonColor buttonColor = (UIButtonColor)arrowSprites[i].GetComponent(typeof(UIButtonColor));
			buttonColor.OnPress(true);
			yield return new WaitForSeconds(0.1f);
			buttonColor.OnPress(false);
		}
		
	}

	/// <summary>
	/// Shows the second perfect-run object and the time medal, and plays the medal's sound.
	/// </summary>
	void skippedShowMedal()
	{
		perfectRun2.SetActive(true);
		timeMedal.SetActive(true);
		timeMedal.audio.Play();
	}
	
	/// <summary>
	/// Adds one star, clamped to 1–3, saves it and fills that star; 1 becomes 2 and fills index 1.
	/// </summary>
	public void showAllStars()
	{
		charScript.faceAnimator.setAnimation("end2");
		mainScript.starsCollected = Mathf.Clamp(mainScript.starsCollected + 1, 1, 3);
		PlayerPrefs.SetInt(GAMEMANAGER.levelName + "_stars", mainScript.starsCollected);
		int starCount = mainScript.starsCollected - 1;
		LvlEndStars[starCount].spriteName = "LevelEnd_StarFill";
		levelEndWinStars[starCount].gameObject.SetActive(true);
	}
	
	/// <summary>
	/// A call before levelSeqDone only sets skipSeq, so the victory sequence hurries to its end,
	/// and a later call does the rest. It sums stars over the galaxy history. The award is the
	/// highest index 0–2 whose "award" threshold the sum exceeds. With thresholds 10, 20 and 30 and
	/// a sum of 25, that is award 1.
	/// </summary>
	IEnumerator nextLevel()
	{
		if (!levelSeqDone) { skipSeq = true; yield break; }
		
		yield return new WaitForSeconds(0.1f);
		string historyStr = PlayerPrefs.GetString("galaxy_history", string.Empty);
		
		string[] history_levels = historyStr.Split('&');
		int N = 0;
		int totalStarsCollected = 0;
		foreach(string level in history_levels)
		{
			N++;
			int starsCollected = PlayerPrefs.GetInt(level.Trim() + "_stars", 0);
			totalStarsCollected += starsCollected;
		}
		string currentGalaxy = PlayerPrefs.GetString("currentGalaxy", string.Empty).Replace(" ", "_");
		int givenAward = PlayerPrefs.GetInt("lastAward_" + currentGalaxy, -1);
		int lastAward = givenAward;
		for(int i = 0; i < 3; i++)
		{
		int stars4Award = PlayerPrefs.GetInt("award" + i.ToString());
		if(totalStarsCollected > stars4Award) { givenAward = i; }
		}
		bool lastLevel = false;
		
		// The level counts as last only on an exact, case-sensitive match at the final history
		// position.
		for(int i = 0; i < history_levels.Length; i++)
		{
			if(history_levels[i] == GAMEMANAGER.levelName) 
			{
				if(history_levels.Length <= i + 1)
				{
					lastLevel = true;
				}
				break;
			}
		}
		
		bool galaxyDone = (PlayerPrefs.GetInt(currentGalaxy.ToLower()+"_done", 0) == 1 ? true : false);
		// Debug builds always treat the galaxy as not done, so the end screen can be shown again.
		if (Debug.isDebugBuild) { galaxyDone = false; }
		if(lastLevel && !galaxyDone)
		{
			winUI.gameObject.SetActive(false);
			galaxyCompleted = true;
			GameObject galaxyEndScreenGO = (GameObject)Resources.Load("GALAXY_END_SCREEN");
			// The loaded prefab is deactivated before it is copied, so the copy starts inactive.
			// Its fields are set before SetActive(true) wakes it.
			galaxyEndScreenGO.SetActive(false);
			galaxyEndScreenGO = Instantiate(galaxyEndScreenGO) as GameObject;
			galaxyEndScreenGO.transform.parent = gameUI.transform.parent;
			galaxyEndScreenGO.transform.localScale = Vector3.one;
			galaxyEndScreenGO.transform.localPosition = Vector3.zero;
			galaxyEndScreen = (nwGalaxyEndScreen)galaxyEndScreenGO.GetComponent(typeof(nwGalaxyEndScreen));
			galaxyEndScreen.nwSocial = nwSocial;
			galaxyEndScreen.nUI = this;
			galaxyEndScreenGO.name = "GALAXY_END_SCREEN";
			galaxyEndScreenGO.SetActive(true);
			yield break;
		}
	
		
		// An award is handled only when it is higher than the one last stored for this galaxy, and
		// the new index is saved first.
		if (givenAward >= 0 && givenAward > lastAward)
		{
			PlayerPrefs.SetInt("lastAward_" + currentGalaxy, givenAward);
			// When the award is not shown, the level goes on as without one.
			if (totalStarsCollected < 50 || galaxyDone)
			{
				galaxyCompleted = galaxyDone;
				showAward();
				winUI.gameObject.SetActive(false);
			}
			else
			{
				blackFade.alpha = 1f;
				characterWin3D.SetActive(false);
				gameManager.nextLevel();
			}
		}
		else
		{
			blackFade.alpha = 1f;
			characterWin3D.SetActive(false);
			gameManager.nextLevel();
		}
	}
	
	
	/// <summary>
	/// Instantiates the award screen inactive, wires it to this HUD and nwSocial, and marks it
	/// galaxy-finished when needed before activating it.
	/// </summary>
	void showAward()
	{
		gameUI.gameObject.SetActive(false);
		winUI.gameObject.SetActive(false);
		GameObject awardScreen = (GameObject)Resources.Load("AWARD_UI");
		awardScreen.SetActive(false);
		awardScreen = Instantiate(awardScreen) as GameObject;
		nwAwardUI awardScript = (nwAwardUI)awardScreen.GetComponent(typeof(nwAwardUI));
		awardScript.nwSocial = nwSocial;
		awardScript.nUI = this;
		if (galaxyCompleted) awardScript.galaxyFinished();
		awardScreen.transform.parent = gameUI.transform.parent;
		awardScreen.transform.localScale = Vector3.one;
		awardScreen.transform.localPosition = Vector3.zero;
		awardScreen.name = "AWARD_UI";
		awardScreen.SetActive(true);
	}
	
	public void nextLevel2()
	{
		gameManager.nextLevel();
	}
	
	void arrowPressed()
	{
		arrowDown = true;
	}
	
	/// <summary>
	/// The "2" variants move at once; the versions without the suffix move only while arrowDown is
	/// set. TL maps to LEFT, TR to BACK, BL to FORWARD and BR to RIGHT.
	/// </summary>
	public void moveTL2()
	{
		charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.LEFT);
	}
	
	public void moveTR2()
	{
		charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.BACK);

	}
	
	public void moveBL2()
	{
		charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.FORWARD);
	}
	
	public void moveBR2()
	{
		charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.RIGHT);
	}
	
	public void moveTL()
	{
		if(arrowDown)
		{
			charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.LEFT);
		}
	}
	
	public void moveTR()
	{
		if(arrowDown)
		{
			charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.BACK);
		}
	}
	
	public void moveBL()
	{
		if(arrowDown)
		{
			charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.FORWARD);
		}
	}
	
	public void moveBR()
	{
		Debug.Log("moving right" + arrowDown);
		if(arrowDown)
		{
			charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.RIGHT);
		}
	}
	
	public void casinoLose()
	{

	}
	
	/// <summary>
	/// Places a copy of walkIndicator lying flat (90 degrees about x), 0.02 units above wpos, under
	/// the LEVEL object.
	/// </summary>
	public void showWalkIndicator(Vector3 wpos)
	{
		GameObject indicator = (GameObject)Instantiate(walkIndicator);
		indicator.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
		indicator.transform.parent = levelGameObject.transform;
		indicator.transform.position = wpos + new Vector3(0f, 0.02f, 0f);
		indicator.gameObject.SetActive(true);
	}

	
	/// <summary>
	/// Cycles 0, 1, 2, 0, shows the matching control set, labels the pause button and saves the
	/// choice.
	/// </summary>
	public void toggleCTRL()
	{
		CTRLSTATE++;
		CTRLSTATE %= 3;
		
		ctrlCFG_Pause.text = ctrlNames[CTRLSTATE];
		
		if (CTRLSTATE == 2)
		{
			PHONEUI.gameObject.SetActive(false);
			TABLETUI.gameObject.SetActive(false);
			DPADUI.gameObject.SetActive(false);
		}
		else
			if (CTRLSTATE == 1)
		{
			PHONEUI.gameObject.SetActive(false);
			TABLETUI.gameObject.SetActive(false);
			DPADUI.gameObject.SetActive(true);
		}
		else
			if (CTRLSTATE == 0)
		{
			PHONEUI.gameObject.SetActive(true);
			TABLETUI.gameObject.SetActive(false);
			DPADUI.gameObject.SetActive(false);
		}
		
		PlayerPrefs.SetInt("controls", CTRLSTATE);
	}
	
	/// <summary>
	/// Cycles through the three sound states. State 2 sets AudioListener.volume to 0 without
	/// stopping the music source. The state is saved.
	/// </summary>
	void toggleMusic()
	{
		musicOn++;
		musicOn %= 3;
		
		UISprite music_sprite = musicSprite;
		
		if(musicOn == 0)
		{
			AudioListener.volume = 1f;
			music_sprite.spriteName = "Btn_Music_On";
			music.Play();
		}
		else
			if(musicOn == 1)
		{
			music_sprite.spriteName = "Btn_Music_OnOff";
			AudioListener.volume = 1f;
			music.Stop();
		}
		else
		{
			music_sprite.spriteName = "Btn_Music_Off";
			AudioListener.volume = 0f;
		}
		
		PlayerPrefs.SetInt("soundOn", musicOn);
	}

	/// <summary>
	/// Score = (stars + 1) / 60 × clamp(10000 - time / 20, 100, 100000) × 12. Each level without a
	/// stored time counts as 440 s. With 30 stars and 2000 s: 31/60 × 9900 × 12 = 61380. Debug
	/// builds halve the score. It is rounded and saved as "&lt;galaxy&gt;_score".
	/// </summary>
	public float getTotalScore()
	{
		int totalStarsCollected = 0;
		float totalTimeTaken = 0;
		int N = 0;
		string historyStr = PlayerPrefs.GetString("galaxy_history", string.Empty);
		
		// An empty history still yields one empty entry, which is read with the default values.
		string[] history_levels = historyStr.Split('&');
		foreach(string level in history_levels)
		{
			N++;
			int starsCollected = PlayerPrefs.GetInt(level.Trim() + "_stars", 0);
			totalStarsCollected += starsCollected;
			totalTimeTaken += PlayerPrefs.GetInt(level.Trim() + "_time", 440);
		}
		
		float gscore  = (((totalStarsCollected) + 1f) / 60f) *
		
		Mathf.Clamp(10000.0f - (totalTimeTaken / 20f), 100f, 100000f);
		gscore *= 12f;
		
		if(Debug.isDebugBuild) { gscore /= 2f; }
		
		gscore = Mathf.Round(gscore);
		
		PlayerPrefs.SetFloat( (PlayerPrefs.GetString("currentGalaxy", string.Empty) + "_score"), gscore);
		
		return gscore;
	}
	
	public void submitLeaderboard()
	{
		int totalStarsCollected = 0;
		float totalTimeTaken = 0;
		int N = 0;
		string historyStr = PlayerPrefs.GetString("galaxy_history", string.Empty);
		
		string[] history_levels = historyStr.Split('&');
		foreach(string level in history_levels)
		{
			N++;
			int starsCollected = PlayerPrefs.GetInt(level.Trim() + "_stars", 0);
			totalStarsCollected += starsCollected;
			totalTimeTaken += PlayerPrefs.GetInt(level.Trim() + "_time", 440);
		}
		
		// The submitted score comes from getTotalScore, and it is reported only while the local
		// user is signed in.
		gamescore = getTotalScore();
		
		if (Social.localUser.authenticated)
		{
			submitScore(true);
		}
	}
	
	/// <summary>
	/// Maps the leaderboard name to its ID constant; other names pass through unchanged. The total
	/// is computed again, which saves the score pref again. Any exception from ReportScore is
	/// caught and ignored.
	/// </summary>
	void submitScore(bool abc)
	{
		if (abc)
		{
			string key = nwGameCenter.getCurrentLeaderboard(string.Empty);
			
			current_leaderboard = key;
			
			if (key == "hs_hello")
			{
				key = "LEADERBOARD_ID_HELLO";
			}
			else
			if (key == "hs_high")
			{
				key = "LEADERBOARD_ID_HIGH";
			}
			else
			if (key == "hs_earth")
			{
				key = "LEADERBOARD_ID_EARTH";
			}
			else
			if (key == "hs_core")
			{
				key = "LEADERBOARD_ID_CORE";
			}
			else
			if (key == "hs_tr0n")
			{
				key = "LEADERBOARD_ID_TR0N";
			}
			
			Debug.Log("reported score to leaderboard: " + key);
			
			long score = System.Convert.ToInt64(Mathf.RoundToInt(getTotalScore()));
			
			
			if(Social.localUser.authenticated) 
			{ 
				try
				{
					Social.ReportScore (score, key, (bool success) => {} );
				}
				catch{}
			}
		}
	}
}
