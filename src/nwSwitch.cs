/*
 * A floor switch that the player toggles by stepping on it. OnTriggerEnter filters each contact
 * and starts switchTest, which decides whether to set steppedOn and flip switchState. Those
 * setters choose the button's goal position and colour and raise the flags that FixedUpdate reads
 * to ease the button and Objects2Switch toward their goal poses. The switch releases when the
 * contacting collider is more than 0.8 units away.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class nwSwitch : MonoBehaviour {
	
	
	[Serializable]
	public class switchObject {
		public GameObject OBJ;
		[System.NonSerialized]
		public Vector3 startPos;
		[System.NonSerialized]
		public Quaternion startRot;

		public Vector3 goalPositionRelative;
		public Vector3 goalRotationRelative;
	}
	

	// Update if state or steppedOn is changed
	private bool updateAnim = false;
	/// <summary>
	/// Once set, this stays true, so the switched objects are eased toward the current state's pose
	/// on every fixed step.
	/// </summary>
	private bool updateObjects = false;

	public GameObject switchBtn;
	public Material replaceWithMaterial;
	private int switchStepId;
	
	private bool _steppedOn;
	private bool steppedOn {
		get {
			return _steppedOn;
		}
		set {
			//--- SWITCH ACTIVATED
			if (value) {
				// Anim Down
				goalPos = downPos;
				// Update Objects
				updateObjects = true;

				switchBtn.audio.Play();

			//--- SWITCH RELEASE
			} else {
				// Anim Up
				goalPos = startPos;
			}
			
			// Both either way
			updateSpeedMult = 1.0f;
			updateAnim = true;

			_steppedOn = value;
		}
	}
	
	private bool _switchState;
	public bool switchState {
		get {
			return _switchState;
		}
		set {
			//--- ON STATE
			if (value) {
				// Change Color
				switchBtn.renderer.material.SetColor("_Color", Color.green);
				
			//--- OFF STATE
			} else {
				// Change Color
				switchBtn.renderer.material.SetColor("_Color", Color.red);
			}
			
			_switchState = value;
		}
	}
	
	/// <summary>
	/// Sets the state from outside and eases the objects three times faster than a toggle made by
	/// stepping on the switch.
	/// </summary>
	public void setSwitchState(bool SS){
		switchState = SS;
		updateObjects = true;
		updateSpeedMult = 3.0f;
	}
	
	

	private Vector3 startPos;
	private Vector3 downPos;
	private Vector3 goalPos;
	private Vector3 goalRot;

	private nwCharacter charScript;
	private nwMAIN      mainScript;

	public switchObject[] Objects2Switch;

	public float tweenSpeed = 1.0f;
	private float updateSpeedMult = 1.0f;

	void Start () {

		// Doubling and then clamping keeps tweenSpeed between 0 and 1: 0.3 becomes 0.6, and the
		// default 1 stays 1.
		tweenSpeed *= 2.0f;
		tweenSpeed = Mathf.Clamp01(tweenSpeed);

		tag = "Switch";
		
		charScript = GameObject.Find ("CHARACTER_SYSTEM").GetComponent(typeof(nwCharacter)) as nwCharacter;
		mainScript = GameObject.Find ("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		
		// Switch teaches for a while that sitting on it is not wrong ;)
		mainScript.switches.Add(this, false);

		startPos = switchBtn.transform.localPosition;
		downPos = switchBtn.transform.localPosition - Vector3.up/2.5f;

		for (int i = 0; i < Objects2Switch.Length; i++) {
			Objects2Switch[i].startPos = Objects2Switch[i].OBJ.transform.localPosition;
			Objects2Switch[i].startRot = Objects2Switch[i].OBJ.transform.localRotation;
		}
		
		if(replaceWithMaterial != null){
			switchBtn.renderer.material = replaceWithMaterial;			
		}
		
	}
	
	void FixedUpdate(){

		if (updateAnim) {
			// Animate Switch
			switchBtn.transform.localPosition = Vector3.Lerp(switchBtn.transform.localPosition, goalPos, Time.deltaTime * 15.0f);

			// Hit Target?
			if (Mathf.Approximately(switchBtn.transform.localPosition.y, goalPos.y)) {
				updateAnim = false;
			}
		}
		
		if (updateObjects) {
			// Light on?
			if (switchState) {

				for (int i = 0; i < Objects2Switch.Length; i++) {
					// The lerp factor is deltaTime*5*updateSpeedMult*tweenSpeed. That is 0.1 of
					// the remaining gap per 0.02 s step when both multipliers are 1, and 0.3 after
					// setSwitchState.
					Objects2Switch[i].OBJ.transform.localPosition = Vector3.Lerp (Objects2Switch[i].OBJ.transform.localPosition, Objects2Switch[i].startPos + Objects2Switch[i].goalPositionRelative, Time.deltaTime * 5.0f * updateSpeedMult * tweenSpeed);
					
					Quaternion camRotQ = Quaternion.Euler (Objects2Switch[i].goalRotationRelative) * Objects2Switch[i].startRot;
					// The rotation is assigned only when UnityExtensionMethods.IsValid accepts
					// both the goal quaternion and the interpolated one.
					if(UnityExtensionMethods.IsValid(camRotQ)){
						Quaternion camRotQL = Quaternion.Lerp (Objects2Switch[i].OBJ.transform.localRotation, camRotQ, Time.deltaTime * 5.0f * updateSpeedMult * tweenSpeed);
						if(UnityExtensionMethods.IsValid(camRotQL)){
							Objects2Switch[i].OBJ.transform.localRotation = camRotQL;
						}
					}
				}
				
			// Light off?
			} else {

				for (int i = 0; i < Objects2Switch.Length; i++) {
					Objects2Switch[i].OBJ.transform.localPosition = Vector3.Lerp (Objects2Switch[i].OBJ.transform.localPosition, Objects2Switch[i].startPos, Time.deltaTime * 5.0f * updateSpeedMult * tweenSpeed);
					Quaternion camRotQ = Quaternion.Lerp (Objects2Switch[i].OBJ.transform.localRotation, Objects2Switch[i].startRot, Time.deltaTime * 5.0f * updateSpeedMult * tweenSpeed);
					if(UnityExtensionMethods.IsValid(camRotQ)){
						Objects2Switch[i].OBJ.transform.localRotation = camRotQ;
					}
				}
			}
		}
		
		if (steppedOn && collidedWith != null) {
			// The release is checked by distance because the trigger collider is off while the
			// switch is pressed. Turning it back on lets the next step be detected.
			if(Vector3.Distance(collidedWith.transform.position, transform.position) > 0.8f){
				steppedOn = false;
				collider.enabled = true;
			}
		}
		
		
	}
	
	float collisionTime;
	Collider collidedWith;
	float colDist;
	void OnTriggerEnter(Collider col){
		
		if(rutineRunning) return;

		// Only activate the switch if the character (NOT another enteties collider) has entered
		if(col.tag == "Player" && (Time.time - collisionTime > 1.0f) && (charScript.stepID - switchStepId) > 1 && !mainScript.isRotating){
			collidedWith = col;
			// Measured from half a unit below the character, this distance is the baseline that
			// switchTest compares against.
			colDist = Vector3.Distance((charScript.transform.position - (Vector3.up/2.0f)), this.transform.position);
			if (col != null) {
				collisionTime = Time.time;
				StopCoroutine(switchTest());
				StartCoroutine(switchTest());
			}
		}
	}


	bool rutineRunning;
	public IEnumerator switchTest(){
		rutineRunning = true;
		// Takes up to 10 samples, 0.05 s apart. The switch toggles when the character's up axis
		// matches the switch's, or after about 0.5 s. If the character is ever farther away than
		// at first contact, the test ends without toggling.
		for(int i=0; i<10; i++){
			yield return new WaitForSeconds(0.05f);
			
			
			float cDist = Vector3.Distance((charScript.transform.position - (Vector3.up/2.0f)), this.transform.position);
			if(colDist < cDist){
				rutineRunning = false;
				yield break;
			}

			
			if(Mathf.Approximately(Vector3.Dot(charScript.transform.up, this.transform.up), 1.0f)){
				break;
			}


		}
		collider.enabled = false;
		switchStepId = charScript.stepID;
		steppedOn = true;
		switchState = !switchState;

		rutineRunning = false;

	}
}
