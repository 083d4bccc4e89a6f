/*
 * Shows an in-game achievement banner and keeps a local record of unlocked achievements.
 * ReportProgress ignores progress below 99 and shows the banner when the player is not signed in.
 * It then maps the short name to a platform ID, adds that ID to the comma-separated "achieved"
 * PlayerPrefs list, and forwards it to Social when signed in. showAchievement fills the labels and
 * image, replays the slide tween and starts achievementProcedure. That coroutine restores widget
 * alphas, waits, then sets hide so Update fades the widgets and deactivates the banner.
 */
using UnityEngine;
using System.Collections;
using System;

public class nwAchievements : MonoBehaviour {

	public UIWidget[] widgets;
	/// <summary>
	/// Original alpha of each widget, captured in Start so achievementProcedure can make a faded
	/// banner fully visible again.
	/// </summary>
	private float[] widgetAlpha;
	public UILabel title;
	public UILabel desc;
	public UITexture image;
	public TweenPosition posTweener;
	public ParticleSystem PS;
	public achievement[] achievements;
	private int testId;
	/// <summary>
	/// Set by achievementProcedure after the banner has been shown for 5 seconds; Update fades the
	/// banner only while it is true.
	/// </summary>
	private bool hide;
	private float achTime;
	public float fadeTime = 4f;
	public float fadeSpeed = 1f;
	
	void Start () {
		// Overrides any inspector values, so the fade always uses a 4 second delay and speed 1.
		fadeTime = 4f;
		fadeSpeed = 1;
		// Parks the banner 500 units up and hides it, along with the particles, until an
		// achievement is shown.
		Vector3 pp = posTweener.gameObject.transform.localPosition;
		pp.y = 500f;
		posTweener.transform.localPosition = pp;
		posTweener.gameObject.SetActive(false);
		PS.gameObject.SetActive(false);

		
		widgetAlpha = new float[widgets.Length];
		for(int i=0;i<widgets.Length;i++){
			widgetAlpha[i] = widgets[i].alpha;
		}
	}
	private void achTest(){
		showAchievement(achievements[testId].name, 100f);
		ReportProgress(achievements[testId].name, 0, null);
		testId++;
	}
	
	void Update () {
	// The fade runs only while hide is set and more than fadeTime seconds have passed since
	// achTime.
	if (hide && Time.time - achTime > fadeTime)
		{
			if (PS.gameObject.activeSelf) PS.gameObject.SetActive(false);
			for(int i=0;i<widgets.Length;i++){
				// Exponential ease toward 0: at 60 fps with fadeSpeed 1, each frame removes 1/60*3
				// = 5% of the remaining alpha.
				widgets[i].alpha = Mathf.Lerp(widgets[i].alpha, 0, Time.deltaTime * 3f * fadeSpeed);
			}
			// widgets[0] stands in for all widgets; once its alpha is below 0.01 the fade stops
			// and the banner is deactivated.
			if (Time.time - achTime > fadeTime && widgets[0].alpha < 0.01f)
			{
				hide = false;
				posTweener.gameObject.SetActive(false);
			}
		}
	}
	
	
	
	public void ReportProgress(string aname, double perc, Action<bool> callBack){
		
		// Anything under 99 percent returns here, so it gets no banner, no stored record and no
		// report.
		if ((float)perc < 99f) return;
	
		if (Social.localUser.authenticated == false) {
			// showAchievement rejects progress below 100, so a value such as 99.5 passes the check
			// above but still shows no banner.
			showAchievement(aname, (float)perc);
		}
		Debug.Log("reporting :  "+aname +" ( "+ perc.ToString() +" ) ");
		
		string arestId = string.Empty;
		
		// Maps each short name to its platform achievement ID; a name not listed leaves arestId
		// empty.
		if (aname == "spacecadet") arestId = "YOUR_ACHIEVEMENT_ID_SPACECADET";
		if (aname == "redshift") arestId = "YOUR_ACHIEVEMENT_ID_REDSHIFT";
		if (aname == "qgrav") arestId = "YOUR_ACHIEVEMENT_ID_QGRAV";
		if (aname == "mverse") arestId = "YOUR_ACHIEVEMENT_ID_MVERSE";
		if (aname == "voyager") arestId = "YOUR_ACHIEVEMENT_ID_VOYAGER";
		if (aname == "operator") arestId = "YOUR_ACHIEVEMENT_ID_OPERATOR";
		if (aname == "super") arestId = "YOUR_ACHIEVEMENT_ID_SUPER";
		if (aname == "hyper") arestId = "YOUR_ACHIEVEMENT_ID_HYPER";
		if (aname == "one") arestId = "YOUR_ACHIEVEMENT_ID_ONE";
		if (aname == "infinity") arestId = "YOUR_ACHIEVEMENT_ID_INFINITY";
		if (aname == "jackpot") arestId = "YOUR_ACHIEVEMENT_ID_JACKPOT";
		if (aname == "animal") arestId = "YOUR_ACHIEVEMENT_ID_ANIMAL";
		if (aname == "darwin") arestId = "YOUR_ACHIEVEMENT_ID_DARWIN";
		if (aname == "horizon") arestId = "YOUR_ACHIEVEMENT_ID_HORIZON";
		if (aname == "singularity") arestId = "YOUR_ACHIEVEMENT_ID_SINGULARITY";
		if (aname == "velocity") arestId = "YOUR_ACHIEVEMENT_ID_VELOCITY";
		if (aname == "traveller") arestId = "YOUR_ACHIEVEMENT_ID_TRAVELLER";
		if (aname == "walker") arestId = "YOUR_ACHIEVEMENT_ID_WALKER";
		if (aname == "nucleo") arestId = "YOUR_ACHIEVEMENT_ID_NUCLEO";
		if (aname == "bang") arestId = "YOUR_ACHIEVEMENT_ID_BANG";
		if (aname == "heisenberg") arestId = "YOUR_ACHIEVEMENT_ID_HEISENBERG";
		if (aname == "boson") arestId = "YOUR_ACHIEVEMENT_ID_BOSON";
		if (aname == "bridge") arestId = "YOUR_ACHIEVEMENT_ID_BRIDGE";
		if (aname == "lightyear") arestId = "YOUR_ACHIEVEMENT_ID_LIGHTYEAR";
		
		// From here on, aname holds the platform ID, and that ID is what gets stored and reported.
		aname = arestId;
		
		string sArestId = PlayerPrefs.GetString("achieved", string.Empty);
		// For example, "A,B" splits into ["A","B"], while an empty pref gives a single empty
		// entry.
		string[] splittedestates = sArestId.Split (new char[]{','});
	
		string resultEstates = string.Empty;
		bool stateExisted = false;
		int jestate = 0;
		// Rebuilds the list with trimmed entries while checking whether the ID is already present,
		// so repeated reports add no duplicate.
		foreach (string state in splittedestates) {
			if (state == aname) stateExisted=true;
			if (jestate > 0 ) resultEstates += ",";
			resultEstates += state.Trim();
			jestate++;
		}
		if (!stateExisted){
			// A comma is added only when the existing text is longer than 3 characters, so with an
			// empty list the ID becomes the sole entry.
			if (resultEstates.Length > 3) resultEstates += ",";
			resultEstates += aname;
		}
		PlayerPrefs.SetString("achieved", resultEstates);
		Debug.Log("new ach: "+resultEstates);
		try {
			// Any exception from the social call is swallowed, and the local record written above
			// is kept either way.
			if (Social.localUser.authenticated) Social.ReportProgress(aname, perc, callBack);
		} catch {}
	}
	
	public void showAchievement(string achievementId, float progress = 100f){
		int id = -1;
		// Linear search by short name; an unknown name, or progress under 100, shows nothing.
		for(int i=0;i<achievements.Length;i++){
			if (achievements[i].name == achievementId) { id = i; break; }
		}
		if (id < 0) return;
		if (progress < 100f) return;
		bool err = false;
		try {
			title.text = achievements[id].full_name;
			desc.text =  achievements[id].description;
			// The image is loaded from the Resources path "ach/" plus the achievement's short
			// name.
			image.mainTexture = Resources.Load("ach/"+achievements[id].name) as Texture;
			posTweener.gameObject.SetActive(true);
			// Reset before Play restarts the slide from its beginning, even if an earlier banner
			// is still on screen.
			posTweener.Reset();
			posTweener.enabled = true;
			posTweener.Play();
			PS.gameObject.SetActive(true);
		} catch {
			err = true;
		}
		// The timing coroutine starts only if every UI assignment above succeeded.
		if (!err) StartCoroutine(achievementProcedure());		
	}
	IEnumerator achievementProcedure(){
		// Clearing hide cancels a fade left over from a previous banner, and restoring the alphas
		// makes this banner fully visible.
		hide = false;
		try {
		for(int i=0;i<widgets.Length;i++){
			if (widgets[i]==null) yield break;
			widgets[i].alpha = widgetAlpha[i] ;
		}
		} catch {
			yield break;
		}
		// The banner stays up for 5 seconds, then hide lets Update fade it once the fadeTime
		// condition holds.
		yield return new WaitForSeconds(5f);
		hide = true;
		if (PS == null) yield break;
		PS.gameObject.SetActive(false);
		// The tweener is deactivated one second later; the null checks end the coroutine if these
		// objects were destroyed in the meantime.
		yield return new WaitForSeconds(1f);
		if (posTweener == null) yield break;
		posTweener.gameObject.SetActive(false);
	}
}
