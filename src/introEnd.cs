/*
 * Runs the level intro, keeping music, the tutorial and the game camera off until a trigger object
 * falls below y = 1. A timed fade to black then swaps the intro scene for the game scene and fades
 * the UI in. skipIntro jumps straight to that swap.
 */
using UnityEngine;
using System.Collections;

public class introEnd: MonoBehaviour {

	public Camera GameCamera;
	public Light postIntroLight;
	public Camera introCam;

	public GameObject introScene;
	public GameObject gameScene;
	public GameObject tutorialScript;
	private bool activating = false;

	public UIPanel gamePanel;
	public UIPanel blackFadePanel;
	
	public Transform triggerObj;

	private float nAdd = 0f;
	private float xAdd = 0f;

	public GameObject buttonNext;

	private GameObject music;

	void Start () {

		QualitySettings.shadowDistance = 65f;

		GameCamera.enabled = false;
		gamePanel.alpha = 0f;
	}

	private bool ignoreSkip = false;
	private bool skip = false;

	/// <summary>
	/// ignoreSkip makes the skip fire at most once.
	/// </summary>
	private void skipIntro(){
	
		if (!ignoreSkip) skip = true;
		ignoreSkip = true;

	}

	nwGUI guiScript;
	void Awake(){
		guiScript = GameObject.Find("USER INTERFACE").GetComponent(typeof(nwGUI)) as nwGUI;
		
		//Disable music until the intro ends
		music = GameObject.Find("music");
		music.SetActive(false);

		tutorialScript.SetActive(false);
	}

	float nAlpha = 0f;
	float xAlpha = 0f;
	// Update is called once per frame
	void Update () {
		
		if(skip)
		{
			skip = false;
			activating = true;
			nAlpha = 0f;
			nAdd = 2f;
			// fadeRoutine was started by name, so it can be stopped by name here. This cancels its
			// delayed end_intro if that is still waiting.
			StopCoroutine("fadeRoutine");
			StartCoroutine(end_intro());
		}

		if (!activating) {
			// The trigger is not checked during the first two seconds.
			if (Time.timeSinceLevelLoad < 2f) return;
			
			if (triggerObj.transform.position.y < 1f)
			{				
				
				activating = true;

				StartCoroutine("fadeRoutine");
				Invoke("activateScene", 3f);
			}

		}else{
			
			// At nAdd = 2 the black panel goes from 0 to 1 in half a second, and -2 fades it out
			// just as fast.
			nAlpha = Mathf.Clamp01(nAlpha+(nAdd*Time.deltaTime));
			blackFadePanel.alpha = nAlpha;
			
			xAlpha = Mathf.Clamp01(xAlpha+(xAdd*Time.deltaTime));
			gamePanel.alpha = xAlpha;
		}
	}
	
	IEnumerator fadeRoutine(){
		QualitySettings.shadowDistance = 55f;
		yield return new WaitForSeconds(8f);
		nAdd = 2f;
		StartCoroutine(end_intro());
	}

	IEnumerator end_intro(){

		yield return new WaitForSeconds(1f);
		nAdd = 0f;
		
		introCam.tag = string.Empty;
		introCam.enabled = false;
		yield return new WaitForSeconds(0.1f);
		
		gameScene.SetActive(true);
		introScene.SetActive(false);
		tutorialScript.SetActive(true);
		
		buttonNext.SetActive(false);
		QualitySettings.shadowDistance = 25f;

		GameCamera.enabled = true;
		postIntroLight.gameObject.SetActive(true);

		// Stores the level time at which gameplay begins in the GUI's timeSubtract.
		guiScript.timeSubtract = Time.timeSinceLevelLoad;
		
		yield return new WaitForSeconds(0.1f);

		nAdd = -2f;	
		
		yield return new WaitForSeconds(0.5f);

		music.SetActive(true);
		// The game panel fades in over one second.
		xAdd = 1f;
		yield return null;
	}

	void activateScene(){
	}

}
