/*
 * Handles the idle animation event. The first call after a reset plays idle, or idle_look when
 * noBigEyes is false; later calls pick one of the two at random. A reset comes from resetStuff, or
 * from Start or OnEnable in levels below 5.
 */
using UnityEngine;

public class faceAnimPlayer : MonoBehaviour {

public nwCharacterFaceAnimator faceAnimator;
[System.NonSerialized] public bool noBigEyes = true;
bool firstTime;
	// Use this for initialization
	void Start () {
	if(Application.loadedLevel < 5) firstTime = true;
	
	}
	void OnEnable() {
	if(Application.loadedLevel < 5) firstTime = true;
	}
	
	public void resetStuff() {
	firstTime = true;
	}
	
	public void face_idle(AnimationEvent animEvent) {
	if(firstTime && noBigEyes) {
			firstTime = false; 
			faceAnimator.setAnimation("idle"); 
	return;
	}
	
	if(firstTime && !noBigEyes) {
			firstTime = false; 
			faceAnimator.setAnimation("idle_look"); 
	return;
	}
		// The integer Range excludes its upper bound, so 0 and 1 each come up half the time.
		if(Random.Range(0,2) == 0) {

		faceAnimator.setAnimation("idle_look");
		} else {
		faceAnimator.setAnimation("idle");
		}
	}
}
