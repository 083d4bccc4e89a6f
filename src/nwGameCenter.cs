/*
 * Drives the Google Play Games button and slide-out panel. SHOW_GAMECENTER either starts sign-in,
 * whose callback Authenticated opens the panel and runs syncStuff, or toggles the panel through
 * the opened property, which replays androidTweener; a long press while signed in signs out.
 * syncStuff sends stored per-galaxy scores and saved achievement IDs, and getCurrentLeaderboard
 * maps galaxy names to leaderboard IDs here and for the end screen.
 */
using UnityEngine;
using GooglePlayGames;

public class nwGameCenter : MonoBehaviour
{
	public TweenPosition androidTweener;
	public UITexture logout;
	public UITexture login;
	public GameObject AppleGC;
	public GameObject AndroidGC;
	public UILabel textLabel;
	public UITweener textTween;
	private Vector3 sourceVec;
	
	private float authTime;
	private float clickTime;
	private bool logging;
	private bool loggedIn;
	private bool authenticating;
	private bool _opened;
	public nwGalaxyManager galaxyman;
	void Start()
	{
		syncStuff();
		logout.enabled=true;
		login.enabled=false;
		// The tweener's starting target is kept as the panel's open position; opened swaps it with
		// Vector3.zero.
		sourceVec=androidTweener.to;
		if(Social.localUser.authenticated)
		{
			SHOW_GAMECENTER();
		}
		AppleGC.SetActive(false);
		AndroidGC.SetActive(true);
	}
	
	public void SHOW_ACH()
	{
		// Each SHOW_ method ignores taps within 2 seconds of regaining focus, while the more-apps
		// overlay is open, or within 2 seconds of its closing.
		if(Time.time-focusTime<2)
			return;

		if(nwAdManager.moreAppsOpen)
			return;
		
		if(Time.time-nwAdManager.moreAppsCloseTime<2)
			return;
		
		
		if(Social.localUser.authenticated)
		{
			textLabel.text="Showing achievements";
			Social.ShowAchievementsUI();
		}
	}
	
	public void SHOW_LB()
	{
		if(Time.time-focusTime<2)
			return;
		
		if(nwAdManager.moreAppsOpen)
			return;
		
		if(Time.time-nwAdManager.moreAppsCloseTime<2)
			return;
		
		if(Social.localUser.authenticated)
		{
			textLabel.text="Showing Leaderboards";
			Social.ShowLeaderboardUI();
		}
	}
	public void SHOW_GAMECENTER()
	{
		if(Time.time-focusTime<2)
			return;
		
		if(nwAdManager.moreAppsOpen)
			return;
		
		if(Time.time-nwAdManager.moreAppsCloseTime<2)
			return;
		
		
		// press records the press time, so a release more than 1.5 seconds later while signed in
		// with the panel closed counts as press-and-hold and signs out.
		if(loggedIn && !opened && Time.time-clickTime>1.5f)
		{
			loggedOut();
			return;
		}
		
		
		// Blocks a second sign-in while one is pending; Update clears the flag after 10 seconds if
		// no callback has.
		if(authenticating)
			return;
		
		GooglePlayGames.PlayGamesPlatform.Activate();
		Debug.Log("SOCIAL AUTHENTICATED?: "+Social.localUser.authenticated);
		
		try
		{
			if(Social.localUser.authenticated)
			{
				if(!opened)
				{
					textLabel.text="Showing Achievements &  leaderboards";
				}
				else
				{
					textLabel.text="Minimizing. Press and hold to [ff0000]SIGN OUT ";
				}
				opened=!opened;
			}
			else
			{
				textLabel.text="Achievements & Leaderboard - Logging in";
				textLabel.alpha=1;
				authTime=Time.time;
				authenticating=true;
				Social.localUser.Authenticate(Authenticated);
			}
			
			textTween.Reset();
			textTween.enabled=true;
			textTween.Play();
		}
		catch
		{}
	}
	void serviceNotReadyHandler(string error)
	{
		Debug.Log("Service is not ready");
		
	}
	void serviceReadyHandler()
	{
		
		Authenticated(true);
		
	}
	void press()
	{
		clickTime=Time.time;
	}
	void testAuth()
	{
		Authenticated(true);
	}
	/// <summary>
	/// While signing in, the label fades in for 4 seconds, pulses with a sine wave until 8, then
	/// fades out; waiting ends at 10.
	/// </summary>
	void Update()
	{
		if(authenticating)
		{
			if(Time.time-authTime<4)
			{
				textLabel.alpha=Mathf.Lerp(textLabel.alpha,1,Time.deltaTime*5);
			}
			else if(Time.time-authTime>4 && Time.time-authTime<8)
			{
				textLabel.alpha=(Mathf.Sin(Time.time*2)+1)/2;
			}
			else if(Time.time-authTime>8)
			{
				textLabel.alpha=Mathf.Lerp(textLabel.alpha,0,Time.deltaTime*5);
			}
			if(Time.time-authTime>10)
				authenticating=false;
		}
		
	}
	void loggedOut()
	{
		loggedIn=false;
		logout.enabled=true;
		login.enabled=false;
		((PlayGamesPlatform) Social.Active).SignOut();
		
		textLabel.text="Logging out";
		
		textTween.Reset();
		textTween.enabled=true;
		textTween.Play();
	}
	
	/// <summary>
	/// false plays the panel from its open position to zero; true also swaps the icons and plays
	/// from zero to open. Every set restarts the tween.
	/// </summary>
	bool opened
	{
		get
		{
			return _opened;
		}
		set
		{
			if(!value)
			{
				androidTweener.to=Vector3.zero;
				androidTweener.from=sourceVec;
			}
			else
			{
				login.enabled=true;
				logout.enabled=false;
				androidTweener.from=Vector3.zero;
				androidTweener.to=sourceVec;
			}
			
			androidTweener.Reset();
			androidTweener.enabled=true;
			androidTweener.Play();
			
			_opened=value;
		}
	}
	void Authenticated(bool abc)
	{
		authenticating=false;
		
		// Callbacks arriving after leaving the "MAIN" scene only clear the pending flag.
		if(Application.loadedLevelName!="MAIN")
		{
			return;
		}
		if(!abc)
		{
			textLabel.text="Unable to  log in. Sorry";
			textTween.Reset();
			textTween.enabled=true;
			textTween.Play();
			logging=false;
			
			if(opened)
			{
				opened=false;
				androidTweener.Reset();
				androidTweener.enabled=true;
				androidTweener.Play();
			}
			return;
		}
		
		loggedIn=true;
		opened=true;
		
		syncStuff();
		
		string achievements;
		achievements=PlayerPrefs.GetString("achieved",string.Empty);
		
		string[] achArray=achievements.Split(new char[1]{','});
		
		textLabel.text="Synchronizing achievements";
		textTween.Reset();
		textTween.enabled=true;
		textTween.Play();
		
		syncStuff();
	}
	
	void showAch()
	{
		try{
			
			if(Social.localUser.authenticated)
			{
				Social.ShowAchievementsUI();
			}
			
		}
		catch{}
	}
	
	float focusTime;
	void OnApplicationFocus()
	{
		focusTime=Time.time;
	}
	void syncStuff()
	{
		string achievements;
		achievements=PlayerPrefs.GetString("achieved",string.Empty);
		
		string[] achArray=achievements.Split(new char[1]{','});
		
		textLabel.text=string.Empty;
		textTween.Reset();
		textTween.enabled=true;
		textTween.Play();
		
		string current_leaderboard=string.Empty;
		
		
		
		if(Social.localUser.authenticated)
		{
			foreach(Galaxy g in galaxyman.galaxies)
			{
				current_leaderboard=g.galaxyName;
				
				current_leaderboard=current_leaderboard.Replace(" ","_").ToLower();
				// Uses the first word only, e.g. "High Grounds" gives "hs_high"; saved scores of
				// 1000 or less are not sent.
				current_leaderboard="hs_"+current_leaderboard.Split(new char[1]{'_'})[0];
				
				current_leaderboard=getCurrentLeaderboard(current_leaderboard);
				
				Debug.Log(g.galaxyName+"_score"+" > "+current_leaderboard);
				
				float score=PlayerPrefs.GetFloat(g.galaxyName+"_score",0);
				
				if(score>1000)
				{
					long finalScore=System.Convert.ToInt64(Mathf.RoundToInt(score));
					
					Social.ReportScore(finalScore,current_leaderboard,delegate(bool result) {	} );
				}
			}
		}
		
		if(Social.localUser.authenticated)
		{
			try{
				// "achieved" holds comma-separated achievement IDs, each reported as fully
				// complete.
				foreach(string s in achArray)
				{
					Social.ReportProgress(s,100,null);
				}
			}catch{}
		}
	}
	
	/// <summary>
	/// An argument under two characters builds the key from the stored currentGalaxy, e.g. "Hello
	/// World" gives "hs_hello", then "LEADERBOARD_ID_HELLO"; unlisted keys come back unchanged.
	/// </summary>
	public static string getCurrentLeaderboard(string LB="")
	{
		
		string current_leaderboard=string.Empty;
		
		if(LB.Length<2)
		{
			current_leaderboard=PlayerPrefs.GetString("currentGalaxy",string.Empty).Replace(" ","_").ToLower();
			
			current_leaderboard="hs_"+current_leaderboard.Split(new char[1]{'_'})[0];
		}
		else
		current_leaderboard=LB;
		
		try{
		if(current_leaderboard=="hs_hello")
			current_leaderboard="LEADERBOARD_ID_HELLO";
		
		else if(current_leaderboard=="hs_high")
			current_leaderboard="LEADERBOARD_ID_HIGH";
		
		else if(current_leaderboard=="hs_earth")
			current_leaderboard="LEADERBOARD_ID_EARTH";
		
		else if(current_leaderboard=="hs_core")
			current_leaderboard="LEADERBOARD_ID_CORE";
		
		else if(current_leaderboard=="hs_tr0n")
			current_leaderboard="LEADERBOARD_ID_TR0N";}catch{}
		return current_leaderboard;
	}
}
