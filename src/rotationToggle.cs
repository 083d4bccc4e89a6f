/*
 * Switches between two rotation input modes stored in the PlayerPrefs key ROT, where 1 is
 * screen-side and anything else is swipe. The choice is pushed to nwMAIN.OLD_ROTATION_SYSTEM, the
 * icon is swapped and a tip label fades in.
 */
using UnityEngine;
using System.Collections;

public class rotationToggle : MonoBehaviour {
	
	private nwMAIN mainScript;
	
	public Texture icon_ss;
	public Texture icon_sw;
	public UITexture icon;
	public UILabel tiptext;
	
	float changetime;
	bool fade;
	
	void Awake () {
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
	}
	
	IEnumerator Start ()
	{
		// Waits 0.2 s, then applies the saved mode without showing the tip.
		yield return new WaitForSeconds(0.2f);
		
		
		setRot(false);
	}
	
	void setRot(bool updateText = true){
		changetime = Time.time;
		if(PlayerPrefs.GetInt("ROT",0) == 1){
			mainScript.OLD_ROTATION_SYSTEM = true;
			icon.mainTexture = icon_ss;
			if(updateText){
				tiptext.alpha = 0;
				fade = true;
				tiptext.text = "Rotation in [00ff00]SCREEN-SIDE[ffffff] mode -  Ideal for phone gameplay with 2 thumbs";
			}
		}else{
			mainScript.OLD_ROTATION_SYSTEM = false;
			icon.mainTexture = icon_sw;
			if(updateText){
				tiptext.alpha = 0;
				fade = true;
				tiptext.text = "Rotation in [00ffff]SWIPE[ffffff] mode -  Ideal for 1 finger gameplay on  larger devices";
			}
		}
	}
	
	/// <summary>
	/// Flips the stored value, then reapplies it with the tip text.
	/// </summary>
	public void inputRot(){
		if(PlayerPrefs.GetInt("ROT",0) == 1)
			PlayerPrefs.SetInt("ROT",0);
		else
			PlayerPrefs.SetInt("ROT",1);
		setRot(true);
	}
	
	void Update(){
	 if(fade){
		// Scaling by timeScale keeps the tip up for about 4 real seconds and fades it at unscaled
		// speed.
		if(Time.time - changetime <4 * Time.timeScale){
			tiptext.alpha = Mathf.Lerp(tiptext.alpha,1,Time.deltaTime /Time.timeScale *5);}
		else{
			tiptext.alpha = Mathf.Lerp(tiptext.alpha,0,Time.deltaTime /Time.timeScale *15);
			// fade only stops once alpha reaches exactly 0.
			if(tiptext.alpha == 0) fade = false;
		}
	 }
	}

}
