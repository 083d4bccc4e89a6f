/*
 * Builds the end-of-galaxy award screen from PlayerPrefs. Awake binds the anchors to the 2D camera
 * and hides the completion effects. Start picks the character art, totals stars across the galaxy
 * history, sizes the progress bars and places the cup markers. It then chooses a cup tier and
 * shows either praise for that tier or, if galaxyFinished was called before Start, a completion
 * message. Update pulses the blinking widgets between black and white.
 */
using UnityEngine;

public class nwAwardUI : MonoBehaviour {

	string[] praiseString = new string[] {"You have found half the Stars!", "You have found most of the Stars!", "You have found all the Stars!"};
	string[] praiseHeader = new string[] {"Nice work!", "Impressive!", "Amazing!"};
	public UILabel praise;
	public UILabel praiseH;
	public UILabel progressLabel;
	public UIWidget[] blinkingStuff;
	
	public UIWidget[] progressBars;
	public UITexture[] bigCups;
	public Texture[] awards;
	public UITexture[] cupTextures;
	public Texture[] characterTextures;
	public UITexture character;
	bool galaxyCompleted;
    public nwAchievements nwSocial;
	public AudioClip cupSound; public AudioClip galaxySound;
	public ParticleSystem galaxyCompleteParticles;
	public UITexture awardBG;
	[System.NonSerialized]
    public nwGUI nUI;
	public UIAnchor[] anchors;
	public void nextLevel2() {
		nUI.nextLevel2();
	}
	
	public void galaxyFinished() {
		// Must be called before Start runs for the completion message to be shown.
		galaxyCompleted = true;
	}
	
	void Awake(){
		GameObject go = GameObject.Find("2D Camera");
		if (go != null) {
			Camera cmm = go.GetComponent (typeof(Camera)) as Camera;	
			if ( cmm != null ) {
				foreach ( UIAnchor anch in anchors ) {
					anch.uiCamera = cmm;
					if (anch.GetComponent (typeof(UIStretch)) != null )
						( anch.GetComponent (typeof(UIStretch)) as UIStretch).uiCamera = cmm;
				}
			}
		}
	awardBG.gameObject.SetActive(false);
	galaxyCompleteParticles.gameObject.SetActive(false);
	}
	void Start () {
		// The galaxy name is normalised, so "High Grounds" becomes "high_grounds"; an unknown name
		// keeps the default texture.
		string galaxy = PlayerPrefs.GetString("currentGalaxy", string.Empty).Replace(" ","_").ToLower();
		Debug.Log("CurrentGalaxy:"+ galaxy);
		if (galaxy == "hello_world") character.material.mainTexture = characterTextures[0];
		if (galaxy == "high_grounds") character.material.mainTexture = characterTextures[1];
		if (galaxy == "earth") character.material.mainTexture = characterTextures[2];
		if (galaxy == "tr0n") character.material.mainTexture = characterTextures[3];
		if (galaxy == "core") character.material.mainTexture = characterTextures[0];
		
		
		xcolor.a = 1f;
		string gh = PlayerPrefs.GetString("galaxy_history", string.Empty);
		// Each '&'-separated name keys "<name>_stars"; an empty history still yields one entry,
		// which gives a total of 3.
		string[] splittedPlanetNames = gh.Split (new char[]{'&'});
		int iPN = 0;
		int totalStarsFound = 0;
		foreach(string planetName in splittedPlanetNames){
			iPN++;
			int cS = PlayerPrefs.GetInt( planetName.Trim()+"_stars", 0 );
			totalStarsFound += cS;
		}
		
		// Three stars per planet, so 2 planets with 4 stars found gives bars 400 wide and the
		// label "4/6".
		int tS = (splittedPlanetNames.Length)*3;
		for (int i=0; i < progressBars.Length; i++){
			progressBars[i].width = (int)(( (float)totalStarsFound / (float)tS)*(600f) );
			progressLabel.text = totalStarsFound.ToString()+ "/" + tS.ToString();
		}
	int cupID = -1;
	for (int i=0; i < cupTextures.Length; i++){
			// Counts the thresholds met, starting from -1, with unset thresholds defaulting to
			// 100; thresholds 10, 20 and 30 with 25 stars give tier 1, "Impressive!".
			int cupValue = PlayerPrefs.GetInt("award"+i.ToString(), 100);
			if (totalStarsFound >= cupValue) cupID ++;
		}
	// Clamping makes zero thresholds met still show tier 0.
	cupID = Mathf.Clamp(cupID, 0, 2);
		
		for (int i=0; i < cupTextures.Length; i++){
			Vector3 lp = cupTextures[i].transform.localPosition;
			// Marker x is (threshold + (i-1)*5) / total stars * 480; cup 0 with the default 30 and
			// 90 total stars gives 25/90*480 ≈ 133.
			lp.x = ((float)(PlayerPrefs.GetInt("award"+i.ToString(), 30+(i*15)) +( (i-1)*5) )/ (float)tS)*480f;
			cupTextures[i].transform.localPosition = lp;
		}
		
		for (int i=0; i < bigCups.Length; i++){
			bigCups[i].mainTexture = awards[cupID];
		}
		if (galaxyCompleted == false) {
			praiseH.text = praiseHeader[cupID] ;
			praise.text = praiseString[cupID];
			audio.clip = galaxySound;
			
			string aname = "redshift";
			if (galaxy == "high_grounds") aname= "qgrav";
			if (galaxy == "earth") aname= "mverse";
			
			
			// Reported progress is the tier times 30, so 0, 30 or 60.
			float xprog = (float)(cupID)*30f;
			
				try {
					if (Social.localUser.authenticated) nwSocial.ReportProgress(aname, xprog, delegate(bool result) {});
				} catch {}
	
		} else 
		{
			audio.clip = cupSound;
			praise.text = galaxy.ToUpper().Replace("_", " ") + "- COMPLETED!";
			praiseH.text = "Well done!";
			awardBG.gameObject.SetActive(true);
			galaxyCompleteParticles.gameObject.SetActive(true);
		}
		
		audio.Play();
		
	}
	
	
	static System.Action<bool> fu;
	

	
	Color xcolor;
	void Update () {
		for(int i=0;i<blinkingStuff.Length;i++){
			// The grey level (sin(5t)+1)/2 swings between 0 and 1 about every 1.26 seconds; alpha
			// stays at the 1 set in Start.
			xcolor.r = (Mathf.Sin(Time.time*5f)+1f)/2f;
			xcolor.b = xcolor.r;			xcolor.g = xcolor.r;
			blinkingStuff[i].color = xcolor;
		}


	}
}
