/*
 * Shows a level label built from the stored galaxy name and this scene's position in a stored
 * history. While a pause label exists, the level label keeps half of that label's alpha. Errors in
 * either lookup are swallowed, which leaves the label unchanged.
 */
using UnityEngine;

public class nwSceneName : MonoBehaviour {
	
	public UILabel myLabel;
	UILabel pauseLabel;

	bool pausefound = false;
	
	void Start () {
		try {
			GameObject pausetext = GameObject.Find("PAUSE TEXT");
			if (pausetext != null) {
				pauseLabel = pausetext.GetComponent (typeof(UILabel)) as UILabel;
				if (pauseLabel != null){
					pausefound = true;
				}
			}
		} catch {
		}
		
		try {
			
			string name = PlayerPrefs.GetString("currentGalaxy",string.Empty);
			// Names longer than five characters keep only their first word, so "High Grounds"
			// becomes "High".
			if(name.Length > 5){
				name = name.Split(' ')[0];
			}
			
			string data_history = PlayerPrefs.GetString("galaxy_history", string.Empty);
			int levelIndex = 0;
			string[] datarow = data_history.Split('&');
			// levelIndex is the scene's index in the '&' history list, or the entry count when the
			// scene is absent.
			foreach (string d in datarow) {
				if(d.ToLower() == GAMEMANAGER.levelName.ToLower())
					break;
				levelIndex++;
			}
			
			myLabel.text = "LEVEL: "+name+"_"+levelIndex;
			
			// Debug builds show the loaded scene name instead.
			if(Debug.isDebugBuild)
				myLabel.text = Application.loadedLevelName;
		} catch {
			
		}
	}

	void Update () {
		if (pausefound){
			myLabel.alpha = pauseLabel.alpha/2;
		} 
	}
}
