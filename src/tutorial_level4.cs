/*
 * Runs a staged tutorial for one level. The Tutorial coroutine goes through blocks of speech, star
 * pickups and rotation exercises, polling rotateDummy angles, the character's position and
 * mainScript flags, and storing each finished block in respawnStage. Update runs alongside it
 * every frame: it sets died on a fall, raises skip on any key, hides the speech bubble during
 * pause, drives hint colours and zeroBias, and restarts the coroutine when mainScript asks. A
 * restart, whether from Update or respawnProcedure, reads respawnStage, so finished blocks are not
 * replayed. Reaching the level end object removes the component, which also ends its coroutine.
 */
using UnityEngine;
using System.Collections;

public class tutorial_level4 : MonoBehaviour {
	
	public nwMAIN mainScript;
	public nwGUI guiScript;
	public nwCharacter characterScript;
	
	public UIPanel speechObj;
	public UILabel speechText;
	public UITexture speechBG;
	
	public GameObject arrowRT;
	public GameObject arrowRB;
	public GameObject arrowLT;
	public GameObject arrowLB;
	public GameObject arrowHL;
	public GameObject arrowHR;
	
	/// <summary>
	/// Last completed tutorial block. Case N in Tutorial resumes at step N+1 (case 11, the intro
	/// speech done, at step 1), so a restart skips every block already finished.
	/// </summary>
	private int respawnStage = 0;
	/// <summary>
	/// Target that Update eases rotationHL.zeroBias toward, but only once fadeZeroBias is set in
	/// block 2.
	/// </summary>
	private float zeroBiasLocal = 0.3f;
	
	/// <summary>
	/// Turns on the per-frame tinting of the speech bubble and arrows from rotationHL.globalAlpha
	/// in Update.
	/// </summary>
	private bool rotateHint = false;
	
	/// <summary>
	/// Only indices 0 to 2 are used; all three are activated in block 1.
	/// </summary>
	public GameObject[] stars;
	
	public GameObject star2;
	
	public GameObject rotateDummy;
	
	public UIAnchor anch;
	
	/// <summary>
	/// Also runs again on every tutorial restart from Update. respawnStage is left untouched here,
	/// so the restarted coroutine resumes rather than starting over.
	/// </summary>
	void Start(){
		
		// Records the current control state so arrUpdate only changes the anchor after a later
		// switch.
		arrowState = guiScript.CTRLSTATE;
		
		derp = true;
		
		guiScript.tipText.text = "Tip. ROTATE the  level by [ff0000]SW[00ff00]IPI[0055ff]NG[ffffff] with your finger!";

		
		//TUTORIAL STEP 1
		StartCoroutine("Tutorial");
	}
	
	/// <summary>
	/// Each `if (step &lt;= N)` block below has no else, so control falls through every later block
	/// in order. For example, respawnStage 3 maps to step 4, which runs blocks 4, 5, 6 and 7. Each
	/// block sets respawnStage when it completes.
	/// </summary>
	IEnumerator Tutorial(){
		
		int step = 0;
		
		switch (respawnStage){
			
			case 0:
			
				//INIZIO TUTORIAL -------------
				mainScript.restartTutorial = false;
				mainScript.cantRotateX = true;
				// The highlighter keeps its own X lock, which is set here alongside mainScript's.
				rotationHL.cantRotateX = 	true;
				mainScript.charCanMoveByPress = false;
				mainScript.charScript.cantMove = true;
			
				arrowRT.SetActive(false);
				arrowRB.SetActive(false);
				arrowLT.SetActive(false);
				arrowLB.SetActive(false);
				arrowHL.SetActive(false);
				arrowHR.SetActive(false);
				
				zeroBiasLocal = 0.1f;
			
				//OFF CHRONO...
				guiScript.ingameTimer.enabled = false;
			
				//NON MOSTRO IL TIP PRIMA DI AVER SBLOCCATO IL BOUNCE!
				speechObj.gameObject.SetActive(false);
			
			break;
			
			case 11: step = 1; break;
			case 1: step = 2; break;
			case 2: step = 3; break;
			case 3: step = 4; break;
			case 4: step = 5; break;
			case 5: step = 6; break;
			case 6: step = 7; break;
		}
		
		if(step <= 0){
			
				//ENABLE TIP
			
				foreach(UISprite n in guiScript.arrowSprites){
					n.gameObject.SetActive(false);
				}
			
				speechObj.gameObject.SetActive(true);
				speechText.text = "You have done great so far!";
				
				
						characterScript.preventFall = true;
				
				speechObj.gameObject.SetActive(true);
			
				// Up to four 0.25 s waits, so at most 1 s. A pending skip ends the loop early and
				// is cleared, so one key press shortens only one loop. The 3 s wait that follows
				// cannot be skipped.
				for(int x = 0; x < 4;x++){
					if(skip){
						skip = false;
						break;
					}
					yield return new WaitForSeconds(0.25f);
				}
				
				yield return new WaitForSeconds(3f);
				
				for(int x = 0; x < 4;x++){
					if(skip){
						skip = false;
						break;
					}
					yield return new WaitForSeconds(0.25f);
				}
				
				speechText.text = "Now we will need to  learn how to twist this planet in [00ff00]3[ffffff] different ways";
				
				// Eight 0.25 s checks give up to 2 s for this line of text.
				for(int x = 0; x < 8;x++){
					if(skip){
						skip = false;
						break;
					}
					yield return new WaitForSeconds(0.25f);
				}
				
				// Stops Update from easing the character's orientation toward derpTarget.
				derp = false;
				
				yield return new WaitForSeconds(3f);
			
				// 11 rather than 0 marks the intro as done, because 0 already means the tutorial
				// has not started.
				respawnStage = 11;
		}
			
		if(step <= 1){
			
				// Resets level timing each time this block begins, including after a death resumes
				// here.
				mainScript.restartTime = Time.time;
				mainScript.levelTime = 0f;
			
				speechObj.gameObject.SetActive(false);
			
				canArrUpdate = true;
			
				yield return new WaitForSeconds(0.2f);
			
				speechObj.gameObject.SetActive(true);
			
				speechText.text = "Let's start by picking up the closest [ffcc00]STAR![ffffff]";
			
				stars[0].SetActive(true);		
				stars[2].SetActive(true);
				stars[1].SetActive(true);
			
				mainScript.charCanMoveByPress = true;
				mainScript.charScript.cantMove = false;
			
			
				//SHOW ARROW UI
				foreach(UISprite n in guiScript.arrowSprites){
					n.gameObject.SetActive(true);
				}
			
			// Waits for the first star. A fall restarts the coroutine at step 1, because
			// respawnStage is 11 at this point.
			while(mainScript.starsCollectedMax < 1){
				
				if(died){
					respawnProcedure();	
				}
				
				yield return new WaitForSeconds(0.25f);
			}
			
				speechText.text = "To get to the next [ffcc00]STAR[ffffff], SWIPE vertically [ff0000]LEFT[ffffff] side from [ff5500]ME[ffffff]";
			
			respawnStage = 1;
		}
			
		if(step <= 2){
			
				fadeZeroBias = true;
				zeroBiasLocal = 0.3f;
			
				rotateHint = true;
				
				arrowRT.SetActive(false);
				arrowRB.SetActive(false);
				arrowLT.SetActive(true);
				arrowLB.SetActive(false);
				arrowHL.SetActive(false);
				arrowHR.SetActive(false);
				
				// localEulerAngles reports angles in 0..360, so a -90 degree tilt shows as 270.
				// This check has no rounding, so the angle must land within float precision of
				// 270.
				while(Mathf.Approximately(rotateDummy.transform.localEulerAngles.x,270) == false){
					
					yield return new WaitForSeconds(0.2f);
				}
			
				speechObj.gameObject.SetActive(false);
			
				yield return new WaitForSeconds(0.5f);
			
				speechObj.gameObject.SetActive(true);
			
				speechText.text = "Let's SWIPE [00ff00]horizontally[ffffff] so we can see where we are going...";
			
				
			
				respawnStage = 2;
		}
			
		if(step <= 3){
			
				arrowLT.SetActive(false);
			
				// Only the X lock is cleared, yet the wait below checks the y angle for 90.
				mainScript.cantRotateX = false;
				mainScript.cantRotateZ = true;
				mainScript.cantRotateY = true;
			
				// Saves the orientation reached after the vertical swipe into mainScript before
				// the next rotation.
				mainScript.lastStarLevelRotation = mainScript._rotateDummy.transform.localEulerAngles;
			
				arrowRT.SetActive(false);
				arrowRB.SetActive(false);
				arrowLT.SetActive(false);
				arrowLB.SetActive(false);
				arrowHR.SetActive(false);
				arrowHL.SetActive(true);
				while(Mathf.Approximately(rotateDummy.transform.localEulerAngles.y,90) == false){ //detecto la rotazione Y
					
					yield return new WaitForSeconds(0.2f);
				}
				
				arrowHL.SetActive(false);
			
				yield return new WaitForSeconds(0.5f);
			
				arrowRT.SetActive(false);
				arrowRB.SetActive(false);
				arrowLT.SetActive(false);
				arrowLB.SetActive(false);
				arrowHL.SetActive(false);
				arrowHR.SetActive(false);
				
				zeroBiasLocal = 0.1f;
			
				speechObj.gameObject.SetActive(true);
			
				speechText.text = "Well done! \n You can pick up the [ffcc00]STAR[ffffff]";
			
				respawnStage = 3;
		}
			
		if(step <= 4){
				mainScript.cantRotateX = true;
				mainScript.cantRotateZ = true;
				mainScript.cantRotateY = true;
			
				// Hard-codes the orientation the two earlier waits required: x 270 and y 90.
				mainScript.lastStarLevelRotation = new Vector3(270,90,0);
			
			
			
				// Continues only when the character is within 0.5 units of star2 and its local
				// height is at least 1; either condition failing keeps it polling.
				while((Vector3.Distance(characterScript.transform.position,star2.transform.position)>0.5f)||(characterScript.transform.localPosition.y<1f)){
					
					//caduta in atto
					if(died){
						respawnProcedure();	
					}
					
					yield return new WaitForSeconds(0.2f);
				}
			
				speechObj.gameObject.SetActive(false);
			
				yield return new WaitForSeconds(0.5f);
			
				speechObj.gameObject.SetActive(true);
			
			
			
				speechText.text = "To get the  last star we need to SWIPE vertically from [00eeff]RIGHT[ffffff] side of [ff5500]ME[ffffff]";
			
				yield return new WaitForSeconds(1.5f);
			
				respawnStage = 4;
		}
			
		if(step <= 5){
			
				mainScript.charScript.cantMove = true;
				mainScript.charCanMoveByPress = false;
			
			
				mainScript.cantRotateX = true; 
				mainScript.cantRotateZ = true;
				mainScript.cantRotateY = false;
			
				yield return new WaitForSeconds(0.2f);
			
				zeroBiasLocal = 0.3f;
			
				arrowRT.SetActive(true);
				arrowRB.SetActive(false);
				arrowLT.SetActive(false);
				arrowLB.SetActive(false);
				arrowHL.SetActive(false);
				arrowHR.SetActive(false);
			
				// Rounding to whole degrees before comparing gives some tolerance. For example,
				// 89.7 rounds to 90 and passes, where an unrounded check would fail.
				while((Mathf.Approximately(Mathf.Round(rotateDummy.transform.localEulerAngles.y),90) == false)||(Mathf.Approximately(Mathf.Round(rotateDummy.transform.localEulerAngles.x),0) == false)){
					
					yield return new WaitForSeconds(0.2f);
				}
				
				yield return new WaitForSeconds(0.5f);
			
				speechObj.gameObject.SetActive(true);
			
				mainScript.charScript.cantMove = false;
				mainScript.charCanMoveByPress = true;
			
				// Keeps arrowRB shown and polls until the character's local height reaches 1.
				while(characterScript.transform.localPosition.y < 1f){
					
					zeroBiasLocal = 0.3f;
			
					arrowRT.SetActive(false);
					arrowRB.SetActive(true);
					arrowLT.SetActive(false);
					arrowLB.SetActive(false);
					arrowHL.SetActive(false);
					arrowHR.SetActive(false);
					
					yield return new WaitForSeconds(0.2f);
					
				}
			
				speechText.text = "...and horizontally once more";
			
				mainScript.lastStarLevelRotation = mainScript._rotateDummy.transform.localEulerAngles;
			
				respawnStage = 5;
		}
			
		if(step <= 6){
			
				arrowRT.SetActive(false);
			
				
				mainScript.cantRotateX = false; 
				mainScript.cantRotateZ = true;
				mainScript.cantRotateY = true;
				
				mainScript.charScript.cantMove = false;
				mainScript.charCanMoveByPress = true;
				
				yield return new WaitForSeconds(0.5f);
				
				mainScript.charScript.cantMove = false;
			
				// If y and x already round to 0, the horizontal-swipe wait is skipped entirely.
				if((!Mathf.Approximately(Mathf.Round(rotateDummy.transform.localEulerAngles.y),0))||(!Mathf.Approximately(Mathf.Round(rotateDummy.transform.localEulerAngles.x),0))){
					mainScript.charScript.cantMove = false;
					mainScript.charCanMoveByPress = true;
					
					zeroBiasLocal = 0.3f;
			
					arrowRT.SetActive(false);
					arrowRB.SetActive(false);
					arrowLT.SetActive(false);
					arrowLB.SetActive(false);
					arrowHL.SetActive(false);
					arrowHR.SetActive(true);
					while(
						
						(!Mathf.Approximately(Mathf.Round(rotateDummy.transform.localEulerAngles.y),0))||(!Mathf.Approximately(Mathf.Round(rotateDummy.transform.localEulerAngles.x),0))
						){
						
						if(died){
							respawnProcedure();	
						}
						
						yield return new WaitForSeconds(0.2f);
					}	
				}
				
			
				// All three rotation axes are unlocked from here on.
				mainScript.cantRotateX = false;
				mainScript.cantRotateZ = false;
				mainScript.cantRotateY = false;
			
				arrowRT.SetActive(false);
				arrowRB.SetActive(false);
				arrowLT.SetActive(false);
				arrowLB.SetActive(false);
				arrowHL.SetActive(false);
				arrowHR.SetActive(false);
				
				mainScript.charScript.cantMove = false;
			mainScript.charCanMoveByPress = true;
			
				mainScript.lastStarLevelRotation = mainScript._rotateDummy.transform.localEulerAngles;
			
				respawnStage = 6;
		}
	
		if(step <= 7){
			speechText.text = "Excellent!";
			
			yield return new WaitForSeconds(1.5f);
			
			speechText.text = "Let's pick up the  last [ffcc00]STAR[ffffff] and head to the [0055ff]PORTAL!";
		
			mainScript.charScript.cantMove = false;
			mainScript.charCanMoveByPress = true;
			zeroBiasLocal = 0.3f;
			
				arrowHR.SetActive(false);
				
				yield return new WaitForSeconds(1f);
				
				arrowRT.SetActive(false);
				arrowRB.SetActive(false);
				arrowLT.SetActive(false);
				arrowLB.SetActive(false);
				arrowHL.SetActive(false);
				arrowHR.SetActive(false);
				
				rotateHint = true;
			
			yield return new WaitForSeconds(2);
			speechObj.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// While true, Update eases the character's orient target toward derpTarget. It is reset to
	/// true by each Start.
	/// </summary>
	bool derp = true;
	Vector3 derpTarget = new Vector3(0,-35,0);
	
	void Update(){
		
		// Lets the anchor adapt to a change in control state once block 1 has enabled it.
		arrUpdate();
		
		// ptoggle makes the hide and show below fire once per pause change, not every frame.
		if((mainScript.PAUSE)&&(!ptoggle)){
			ptoggle = true;
			
			speechObj.gameObject.SetActive(false);
		}
		
		if ((ptoggle)&&(!mainScript.PAUSE)){
			ptoggle = false;
			
			speechObj.gameObject.SetActive(true);
		}
		
		// The flag stays raised until one of the intro wait loops consumes it.
		if(Input.anyKeyDown){
			skip = true;	
		}
		
		if(derp){
			// Lerp factor deltaTime*0.3 is about 0.005 per frame at 60 fps, so the turn is
			// gradual.
			characterScript.char_orientTarget = Vector3.Lerp(characterScript.char_orientTarget,derpTarget,Time.deltaTime*0.3f);	
		}
		
		if(mainScript.restartTutorial){
			// Restarts through Start, which resumes from respawnStage instead of replaying the
			// whole tutorial.
			StopCoroutine("Tutorial");
			
			mainScript.restartTutorial = false;
			
			Start();
		}
		
		if(mainScript.LEVEL_FINISHED){
			// Removes the whole GameObject, whereas reaching the end object below removes only
			// this component.
			Destroy(this.gameObject);	
		}
		
		if(enableArrowFade){
			foreach(UISprite n in guiScript.arrowSprites){
				n.alpha = Mathf.Lerp(n.alpha,fadeArrowsTo,Time.deltaTime*3);
			
				// The fade stops for every sprite as soon as any one sprite gets within 0.1 of the
				// target.
				if(Mathf.Abs(n.alpha-fadeArrowsTo)<0.1f){
					enableArrowFade = false;	
				}
			}
		}
		
		if(Input.GetMouseButtonDown(0)){
			inputDown = true;
		}
		if(Input.GetMouseButtonUp(0)){
			inputDown = false;
			// The release time drives the delayed fade-back of the speech bubble and arrows below.
			inputReleaseTime = Time.time;
		}
		
		//ZEROBIAS FADE
		if(fadeZeroBias){
			// Rate 15*deltaTime makes zeroBias settle on zeroBiasLocal within a few frames.
			rotationHL.zeroBias = Mathf.Lerp(rotationHL.zeroBias,zeroBiasLocal,Time.deltaTime*15);
		}
		
		if(rotateHint){
			
			if(inputDown){
				speechObj.alpha = rotationHL.globalAlpha;
			
				// Lerp(green, black, 1-a) equals Lerp(black, green, a), so held and released use
				// the same colour. For example, a globalAlpha of 0.25 gives a colour 75% of the
				// way to black.
				arrowRT.renderer.material.color = Color.Lerp(Color.green,Color.black,1f-rotationHL.globalAlpha);
				arrowRB.renderer.material.color = Color.Lerp(Color.green,Color.black,1f-rotationHL.globalAlpha);
				arrowLT.renderer.material.color = Color.Lerp(Color.green,Color.black,1f-rotationHL.globalAlpha);
				arrowLB.renderer.material.color = Color.Lerp(Color.green,Color.black,1f-rotationHL.globalAlpha);
				arrowHL.renderer.material.color = Color.Lerp(Color.green,Color.black,1f-rotationHL.globalAlpha);
				arrowHR.renderer.material.color = Color.Lerp(Color.green,Color.black,1f-rotationHL.globalAlpha);
			}else{
				// inputReleaseTime is 0 before any release, so requiring more than 2 keeps the
				// bubble from fading back until a real release has been recorded.
				if((inputReleaseTime > 2)&&(Time.time - inputReleaseTime > 0.5f)){
					speechObj.alpha = Mathf.Lerp(speechObj.alpha,1f,Time.deltaTime*15);
				}
				// For the first second after a release the arrow colours stay as they were, then
				// resume following globalAlpha.
				if(Time.time - inputReleaseTime > 1f){
					arrowRT.renderer.material.color = Color.Lerp(Color.black,Color.green,rotationHL.globalAlpha);
					arrowRB.renderer.material.color = Color.Lerp(Color.black,Color.green,rotationHL.globalAlpha);
					arrowLT.renderer.material.color = Color.Lerp(Color.black,Color.green,rotationHL.globalAlpha);
					arrowLB.renderer.material.color = Color.Lerp(Color.black,Color.green,rotationHL.globalAlpha);
					arrowHL.renderer.material.color = Color.Lerp(Color.black,Color.green,rotationHL.globalAlpha);
					arrowHR.renderer.material.color = Color.Lerp(Color.black,Color.green,rotationHL.globalAlpha);
				}
			}
		}
		
		//ZONE--------------------------------------------------
		
			//FALL DOWN
		
			if(characterScript.transform.position.y< -20){
				// Only the wait loops in blocks 1, 4 and 6 check died and call respawnProcedure;
				// the other waits ignore it.
				died = true;	
			}
		
			//END
			
			if(Vector3.Distance(characterScript.transform.position,mainScript.levelEndObject.transform.position)<0.5f){
				speechObj.gameObject.SetActive(false);
				
				arrowRT.SetActive(false);
				arrowRB.SetActive(false);
				arrowLT.SetActive(false);
				arrowLB.SetActive(false);
				arrowHL.SetActive(false);
				arrowHR.SetActive(false);
				
				// Destroying the component also ends its Tutorial coroutine.
				Destroy(this);
			}
	}
	
	/// <summary>
	/// Set in block 1; until then arrUpdate does nothing.
	/// </summary>
	private bool canArrUpdate = false;
	
	
	private bool inputDown = false;
	private float inputReleaseTime = 0;
	
	private bool fadeZeroBias = false;
	
	//char control	
	private bool died = false;
	
	private bool enableArrowFade = false;
	private float fadeArrowsTo = 0;
	
	private bool ptoggle = false;
	
	/// <summary>
	/// Clears died first so the wait loops do not respawn again right away. The restarted coroutine
	/// then skips finished blocks using respawnStage.
	/// </summary>
	void respawnProcedure(){
		died = false;
			
		StopCoroutine("Tutorial");
		StartCoroutine("Tutorial");
	}
	
	private bool skip = false;
	
	/// <summary>
	/// Last control state applied to the anchor.
	/// </summary>
	int arrowState = 0;
	
	/// <summary>
	/// Acts only after block 1 has started and when CTRLSTATE has changed since the last call.
	/// </summary>
	private void arrUpdate(){
		
		if(canArrUpdate == false){
			return;	
		}
		if(arrowState == guiScript.CTRLSTATE){
			return;	
		}
		if(guiScript.CTRLSTATE == 1){
			
			// For example, 1280x720 gives 0.889 and an x offset of about -0.037, while 720x1280
			// gives 0.281 and about -0.24. Any aspect ratio of 2 or wider clamps to 1, giving no
			// offset.
			float tmpFl = Mathf.Clamp01((float)Screen.width/(float)Screen.height*0.5f);
			
			anch.relativeOffset = new Vector2(-(1f-tmpFl)/3,0);
			
		}else if(guiScript.CTRLSTATE != 1){
			anch.relativeOffset = new Vector2(0,0);
		}
		
		arrowState = guiScript.CTRLSTATE;
	}
	
	public rotationHighlighter rotationHL;
	
}
