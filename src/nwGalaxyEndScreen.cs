/*
 * Fills in the end-of-galaxy summary from PlayerPrefs: the finished galaxy picks the character
 * picture and achievement, the '&'-separated level history gives stars and time, and award
 * thresholds pick the cup. Start runs once, marks the galaxy done and then starts awardRoutine,
 * which reads the star and medal totals Start leaves behind. submitLeaderboard signs in if needed
 * and sends the computed score.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class nwGalaxyEndScreen : MonoBehaviour
{
	public UILabel score;
	public UILabel stars;
	public UILabel time;
	public Texture[] characterTextures;
	public UITexture character;
	public Texture[] cupTextures;
	public UITexture cupAward;
	public UITexture cupAward_add;
	public UILabel galaxyCompleteLabel;
	public UIAnchor[] anchors;
	public nwAchievements nwSocial;
	[System.NonSerialized]
	public nwGUI nUI;
	private int starsCollected = 1;
	private int totalStarsCollected = 1;
	private string current_leaderboard = "hs_hello";
	private int galaxyMedals = 0;
	private float gamescore = 0;
	private void Awake()
	{
		// Points every anchor, and any UIStretch on the same object, at the "2D Camera"; if that
		// object or its Camera is missing, the anchors keep their own settings.
		GameObject camera=GameObject.Find("2D Camera");
		if(camera!=null)
		{
			Camera cam=camera.GetComponent(typeof(Camera)) as Camera;
			
			if(cam!=null)
			{
				foreach(UIAnchor ua in anchors)
				{
					ua.uiCamera=cam;
					
					if(ua.GetComponent(typeof(UIStretch))!=null)
					{
						(ua.GetComponent(typeof(UIStretch)) as UIStretch).uiCamera=cam;
					}
				}
			}
		}
	}
	public void nextLevel2()
	{
		nUI.nextLevel2();
	}
	// Use this for initialization
	void Start ()
	{
		totalStarsCollected=0;
		float time_collected=0;
		int levels=0;
		// Normalized to match the keys below, e.g. "High Grounds" becomes "high_grounds"; unlisted
		// names leave the character texture unchanged.
		string galaxy=PlayerPrefs.GetString("currentGalaxy",string.Empty).Replace(" ","_").ToLower();
		
		if(galaxy=="hello_world" || galaxy=="core")
		{
			character.mainTexture=characterTextures[0];
		}
		else if(galaxy=="high_grounds")
		{
			character.mainTexture=characterTextures[1];
		}
		else if(galaxy=="earth")
		{
			character.mainTexture=characterTextures[2];
		}
		else if(galaxy=="tr0n")
		{
			character.mainTexture=characterTextures[3];
		}
		
		galaxyCompleteLabel.text=PlayerPrefs.GetString("currentGalaxy",string.Empty).ToUpper()+" finished!";
		string history_ext=PlayerPrefs.GetString("galaxy_history",string.Empty);
		// Each history entry is trimmed and suffixed with "_stars" and "_time"; a level without a
		// stored time counts as 110 seconds.
		string[] histories_ext=history_ext.Split(new char[1]{'&'});
		
		foreach(string s in histories_ext)
		{
			levels++;
			
			totalStarsCollected+=PlayerPrefs.GetInt(s.Trim()+"_stars",0);
			time_collected+=PlayerPrefs.GetInt(s.Trim()+"_time",110);
		}
		
		
		// Starts at -1 and gains one per threshold met, then is clamped to 0..2; with thresholds
		// 20, 40, 60 and 45 stars it ends at 1, and with none met (unset thresholds default to
		// 1000) it becomes 0.
		int cupIndex=-1;
		for(int i=0;i<cupTextures.Length;i++)
		{
			int enough=PlayerPrefs.GetInt("award"+i.ToString(),1000);
			
			if(totalStarsCollected>=enough)
			{
				cupIndex++;
			}
		}
		
		cupIndex=Mathf.Clamp(cupIndex,0,2);
		cupAward.mainTexture=cupTextures[cupIndex];
		cupAward_add.mainTexture=cupAward.mainTexture;
		
		stars.text=totalStarsCollected+"/"+60.ToString();
		// Example: 250 seconds shows as 4'10''.
		time.text=Mathf.Floor(time_collected/60).ToString()+"'"+(time_collected%60).ToString()+"''";
		gamescore=getTotalScore();
		score.text=gamescore.ToString();
		
		{
			// E.g. sets "earth_done" to 1; "rate" becomes 9 unless it already holds -1 or 10.
			PlayerPrefs.SetInt(galaxy+"_done",1);
			
			if(PlayerPrefs.GetInt("rate",0)!=-1 && PlayerPrefs.GetInt("rate",0)!=10)
				PlayerPrefs.SetInt("rate",9);
		}
		
		
		galaxyMedals=0;
		
		// Adds each level's "LVL_" star count onto the first pass's total, so awardRoutine sees
		// the sum of both, and counts levels whose stored medal is above zero.
		foreach(string s in histories_ext)
		{
			levels++;
			int lvlstars=PlayerPrefs.GetInt("LVL_"+s.Trim()+"_stars",0);
			totalStarsCollected+=lvlstars;
			
			int medal=PlayerPrefs.GetInt(s.Trim()+"_medal",0);
			
			if(medal>0)
				galaxyMedals++;
		}
		if(Social.localUser.authenticated)
		{
			
			
		}
		
		
		// Galaxies not matched below, hello_world among them, report "redshift".
		string achievement="redshift";
		
		if(galaxy=="high_grounds")
		{
			achievement="qgrav";
		}
		else if(galaxy=="earth")
		{
			achievement="mverse";
		}
		else if(galaxy=="core")
		{
			achievement="voyager";
		}
		else if(galaxy=="tr0n")
		{
			achievement="operator";
		}
		
		nwSocial.ReportProgress(achievement, 100, delegate(bool result) {

			});
	
		StartCoroutine(awardRoutine());
	}
	/// <summary>
	/// "super" needs exactly 60 stars, "hyper" also needs 20 medalled levels; debug builds report
	/// both regardless.
	/// </summary>
	IEnumerator awardRoutine()
	{
		nwSocial.fadeTime=4;
		nwSocial.fadeSpeed=2;
		
		yield return new WaitForSeconds(5);
		
		if(totalStarsCollected==60 || Debug.isDebugBuild) 
		{
			nwSocial.ReportProgress("super", 100,  delegate(bool result) {
				
			});
		
			yield return new WaitForSeconds(5);
		}
		
		if((galaxyMedals==20 && totalStarsCollected==60)  || Debug.isDebugBuild)
			nwSocial.ReportProgress("hyper", 100,  delegate(bool result) {
				
			});
	}
	void submitLeaderboard()
	{
		if(Social.localUser.authenticated)
		{
			submitScore(true);
		}
		else
		{
			// Authenticate passes its success flag to submitScore, so nothing is sent after a
			// failed sign-in.
			Social.localUser.Authenticate(submitScore);
		}
	}
	/// <summary>
	/// Takes the leaderboard from the current galaxy, sends the score cut to a whole number, opens
	/// the leaderboard UI and swallows any exception.
	/// </summary>
	void submitScore(bool abc)
	{
		try
		{
			
			current_leaderboard=nwGameCenter.getCurrentLeaderboard();
			
			if(abc)
			{
				if(Social.localUser.authenticated)
				{
					Social.ReportScore((long)gamescore,current_leaderboard,delegate(bool result) {	} );
					Social.ShowLeaderboardUI();
				}
			}
		}
		catch
		{
			
		}
	}
	/// <summary>
	/// (stars + 1) / 60 times (10000 - seconds / 20) clamped to 100..100000, times 12, rounded;
	/// missing times count as 440 seconds. E.g. 29 stars over 2000 seconds: 0.5 * 9900 * 12 =
	/// 59400, or 29700 in debug builds.
	/// </summary>
	float getTotalScore()
	{
		int stars_ext=0;
		float time_collected=0;
		
		int levels=0;
		string history_ext=PlayerPrefs.GetString("galaxy_history",string.Empty);
		string[] histories_ext=history_ext.Split(new char[1]{'&'});
		
		foreach(string s in histories_ext)
		{
			levels++;
			
			stars_ext+=PlayerPrefs.GetInt(s.Trim()+"_stars",0);
			time_collected+=PlayerPrefs.GetInt(s.Trim()+"_time",110*4);
		}

		float finalScore=((stars_ext+1f)/60f)*Mathf.Clamp((10000f-(time_collected/20f)),100,100000);
		finalScore*=12;
		finalScore=Mathf.Round(finalScore);
		
		if(Debug.isDebugBuild)
			finalScore=Mathf.Round(finalScore/2);
		
		return finalScore;	
	}
}
