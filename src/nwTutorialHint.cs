using UnityEngine;
using System.Collections;

// Use:
// 1. Add script component to empty GameObject on level
// 2. Enter GUI elements in public slot and constraints like rotate, color
// 3. Place the prefab of the slideToPrefab on the level
// !! Order of initialization in script is important to run on android! Do not change !!

public class nwTutorialHint : MonoBehaviour {

	public nwGUI       userInterface;
	public nwMAIN      mainScript;

	// UI that gets hidden User Interface
	public UIPanel    gameUI;
	
	// Parent GameObject of labels and the GUIDE
	public GameObject slideObj;
	
	// Put 0 for level shift at start and != 0 for fade in. This script is allowed to initialize first
	public float      delay0;
	public float      delay = 3.0f;
	
	// Slow down gameplay:
	public float      timeSlowDown = 1f;

	public bool rotateCam;
	public bool rotateChar;

	public Vector3 rotateCamVec;
	public Vector3 rotateCharVec;

	void Awake () {
		slideObj.SetActive(false);
	}


	private float timefreeze;
	private float timedif;
	/// <summary>
	/// Locks movement and rotation, hides the game UI and slows time, then shows the slide. The
	/// delay wait runs under timeSlowDown, so at 0.5 a delay of 3 s takes 6 real seconds.
	/// </summary>
	IEnumerator Start () {

		// Disable movement, Don't save time
		mainScript.charScript.cantMove = true;
		// Level time and the start time are captured here so ShowGame can restore them, leaving
		// the hint out of the level time.
		timefreeze = mainScript.levelTime;
		timedif = Time.time;
		
		// Wait 0 to 0.1 sec to initialize correctly on slower devices
		yield return new WaitForSeconds(delay0);

		// Update params for initial view
		Time.timeScale = timeSlowDown;

		if(rotateCam) mainScript._rotateDummy.transform.localEulerAngles = rotateCamVec;
		if(rotateChar) mainScript.charScript.char_orientTarget = rotateCharVec;

		gameUI.alpha = 0.0f;

		mainScript.cantRotateZ = true;
		mainScript.cantRotateX = true;
		mainScript.cantRotateY = true;
		
		yield return new WaitForSeconds(delay);
		
		slideObj.SetActive(true);

	}
	
	/// <summary>
	/// Restores normal time and the UI, waits briefly, then unlocks movement and rotation before
	/// destroying the hint.
	/// </summary>
	IEnumerator ShowGame () {
		
		// Show the UI
		Time.timeScale = 1f;
		gameUI.alpha = 1f;
		slideObj.SetActive(false);
	
		yield return new WaitForSeconds(0.01f);
		
		mainScript.restartTime = timedif;
		mainScript.levelTime = timefreeze;
		mainScript.charScript.cantMove = false;

		mainScript.cantRotateZ = false;
		mainScript.cantRotateX = false;
		mainScript.cantRotateY = false;
		mainScript.cancelPressDown = true;
		// Destroy Tutorial Hint
		Destroy(gameObject);

	}
	
	
	
}
