/*
 * Runs the second tutorial level, which teaches twisting the planet with a sideways swipe. The
 * coroutine shows the portal, then lifts only the X rotation lock and waits until rotateDummy's
 * local yaw reaches 270 with no rotation in progress. It then fades in the movement arrows,
 * enables moving, and waits for mainScript.starsCollectedMax to reach 2 and then 3, and for the
 * character to reach the portal. Update handles pause by zeroing the alpha of three panels and
 * skipping all other work while paused. While the swipe hint is active, it ties the hint's alpha
 * to the touch state. A restart request only stops the coroutine; Start is not rerun.
 */
using UnityEngine;
using System.Collections;

public class tutorial_level2 : MonoBehaviour 
{
	
	public nwMAIN mainScript;
	public nwGUI guiScript;
	public nwCharacter characterScript;
	
	/// <summary>
	/// A UIPanel here, so pause can fade it through alpha instead of deactivating it.
	/// </summary>
	public UIPanel speechObj;
	public UILabel speechText;
	public UITexture speechBG;
	
	
	public GameObject rotateDummy;
	
	public GameObject[] stars;
	
	float fadeArrowsStarted;
	bool fadeArrows;
	
	bool skip;
	public UIAnchor anch;
	
	/// <summary>
	/// Set when the swipe prompt appears; from then on Update drives the arrow and bubble alpha
	/// from pointer input.
	/// </summary>
	bool rotateHint;
	
	public GameObject hand;
	public UIPanel arrow;
	public UITexture arrowTexture;
	
	public Transform NP;
	
	public rotationHighlighter rotationHL;
	
	int arrowState;
	/// <summary>
	/// Keeps arrUpdate idle until the movement arrows appear after the swipe step.
	/// </summary>
	bool arrowUpdateAllow;
	/// <summary>
	/// UIPanel on this object; Update writes its alpha without a null check, so it must be present.
	/// </summary>
	UIPanel nwpanel;
	
	void arrUpdate()
	{
		
		if(!arrowUpdateAllow){return;}
		
		
		if(arrowState == guiScript.CTRLSTATE){return;}
		
		
		if(guiScript.CTRLSTATE == 1) // wide screen
		{
			// Same anchor math as the first level, e.g. aspect 1.778 gives an offset of about
			// -0.037.
			float asp = Mathf.Clamp01((float)Screen.width/(float)Screen.height * 0.5f);
			
			anch.relativeOffset = new Vector2(-(1-asp)/3f, 0);
		}
		else if(guiScript.CTRLSTATE != 1) // normal
		{
			anch.relativeOffset = new Vector2(0, 0);
		}
		
		arrowState = guiScript.CTRLSTATE;
	}
	
	void Start()
	{
		
		arrowState = guiScript.CTRLSTATE;
		
		
		arrowState = guiScript.CTRLSTATE;
		
		TPLP = speechObj.transform.localPosition;
		
		guiScript.tipText.text = "Tip. ROTATE the  level by [ff0000]SWIPING[ffffff] sideways with your finger!";
		
		nwpanel = this.GetComponent(typeof(UIPanel)) as UIPanel;
		
		// Started by name so Update can stop it.
		StartCoroutine("Tutorial");
	}
	
	Vector3 TPLP = Vector3.zero;
	
	IEnumerator Tutorial()
	{	
		
		mainScript.restartTutorial = false;
		
		hand.SetActive(false);
		
		arrow.gameObject.SetActive(false);
		
		mainScript.canRotate = false;
		
		mainScript.charCanMoveByPress = false;
		
		mainScript.cantRotateZ = true;
		mainScript.cantRotateX = true;
		mainScript.cantRotateY = true;
		
		
		rotationHL.gameObject.SetActive(false);
		
		mainScript.respawnAtLastStar = true;
		
		guiScript.ingameTimer.enabled = false;
		
		// Scales the highlighter colors' alpha, e.g. 0.4 becomes 0.6 and 0.8 respectively.
		rotationHL.activeColor.a *= 1.5f;
		rotationHL.uniColor.a *= 2f;
		
		
		
		foreach(UISprite asp in rotationHL.arrows)
		{
			// Deactivates the parent of each highlighter arrow whose name does not start with "H";
			// an empty name would make Substring throw.
			if(asp.name.Substring(0, 1) != "H"){asp.transform.parent.gameObject.SetActive(false);}
		} 
		
		foreach(UISprite gg in guiScript.arrowSprites)
		{
			gg.gameObject.SetActive(false);
			UIButtonColor btc = gg.gameObject.GetComponent(typeof(UIButtonColor)) as UIButtonColor;
			ggColor = btc.defaultColor;
			btc.enabled = false;
		}
		
		
		
		
		yield return new WaitForSeconds(0.5f);
		
		// The portal appears now and is activated 4.5 seconds later.
		mainScript.levelEndObject.gameObject.SetActive(true);
		
		
		
		speechText.text = "Each  level has [ffcc00]3 STARS[ffffff] and a [0055ff]PORTAL[ffffff]";
		
		skip = false;
		
		yield return new WaitForSeconds(2.5f);
		
		
		
		characterScript.charAnimations.Stop();
		characterScript.charAnimations.Play("idle2");
		characterScript.startIdle();
		
		yield return new WaitForSeconds(2.0f);
		
		mainScript.levelEndObject.activateLE();
		
		characterScript.charAnimations.Play("idle2");
		
		// Waits up to 6 × 0.5 = 3 seconds. Any key since skip was cleared before the previous
		// waits ends this early.
		int waitCount = 0;
		
		while(waitCount < 6)
		{
			if(skip == true){break;}
			yield return new WaitForSeconds(0.5f);  
			waitCount++;
		}
		
		mainScript.canRotate = true;
		rotationHL.gameObject.SetActive(true);
		
		
		
		speechText.text = "Let's [00ff00]SWIPE[ffffff] sideways to twist the planet and see all the [ffcc00]STARS!"; 
		
		rotateHint = true;
		
		// Only the X lock is lifted; Y and Z stay locked for this step.
		mainScript.cantRotateX = false;
		
		
		arrow.gameObject.SetActive(true);
		hand.SetActive(true);
			
		
		// Exits only when the yaw is approximately 270 and no drag is in progress. While the
		// player drags, the bubble is hidden and its text blanked.
		while(Mathf.Approximately(rotateDummy.transform.localEulerAngles.y, 270) == false || mainScript.beingRotated == true)
		{
			if(mainScript.beingRotated == true)
			{
				speechObj.gameObject.SetActive(false);
				speechText.text = "  ";
			}
			
			if(mainScript.restartTutorial){yield break;}
			// A fall here just clears the flag, with no message.
			if(died)
			{
				died = false;
				
			}
			
			yield return new WaitForSeconds(0.25f);
		}
		
		mainScript.checkOverlapping();
		mainScript.characterOccluded = true;
		speechObj.gameObject.SetActive(false);
		
		
		arrowUpdateAllow = true;
		
		arrowsOn = true;
		
		fadeArrows = true;
		fadeArrowsStarted = Time.time;
		
		foreach(UISprite gg in guiScript.arrowSprites)
		{
			gg.gameObject.SetActive(true);
			gg.alpha = 0f;
		}
		
		yield return new WaitForSeconds(0.2f);
		
		speechObj.gameObject.SetActive(true);
		speechText.text = "Well done!\nWe can pick up the [ffcc00]STARS[ffffff] now";
		
		mainScript.charCanMoveByPress = true;
		
		skip = false;
		
		speechObj.gameObject.SetActive(true);
		
		died = false;

		// Polled every 0.5 seconds; falls and restart requests are not checked in this loop.
		while(mainScript.starsCollectedMax < 2) //kol rinkis 1z ar 2 zvaigznutes
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		
		speechText.text = "Remember, you can always TWIST the planet to navigate easier";
		
		bool nopraise = true;
		
		while(mainScript.starsCollectedMax < 3) //kol rinkis 1z ar 2 zvaigznutes
		{
			
			// Praise fires at most once. Yaw 357 gives (357+5)%360 = 2 < 10 and counts; yaw 6
			// gives 11 and does not.
			if(nopraise == true)
			{
				// Yaw back within ±5 of zero, on either side of 360: turned back to the start.
				if((rotateDummy.transform.localEulerAngles.y + 5) % 360 < 10)
				{
					
					speechText.text = "You got it!";
					
					nopraise = false;
					
					// Falls and restart requests go unchecked during this 3-second wait.
					yield return new WaitForSeconds(3);
					
					// The bubble stays up if the third star was taken during the wait.
					if(mainScript.starsCollectedMax != 3)
					{
						speechObj.gameObject.SetActive(false);
					}
				}
				
			}
			
			
			
			
			if(mainScript.restartTutorial){yield break;}
			if(died)
			{
								
				speechObj.gameObject.SetActive(false);
				
				yield return new WaitForSeconds(0.25f);
				speechObj.gameObject.SetActive(true);
				
				// The message depends on whether any star has been collected yet.
				if(mainScript.starsCollectedMax >= 1)
				{
					speechText.text = "Careful! You  lose a [ffcc00]STAR[ffffff] by falling     ";
				}
				else
				{
					speechText.text = "Whops! Try not to fall :)    ";
				}
				
				skip = false;
				
				died = false;
			}
			
			yield return new WaitForSeconds(0.2f);
		}
		
		speechObj.gameObject.SetActive(true);
		
		speechText.text = "Good job! \nLet's enter the [0055ff]PORTAL[ffffff]";
		
		characterScript.preventFall = true;
				
		yield return new WaitForSeconds(1f);
		
		if(!skip){yield return new WaitForSeconds(1f);}
		
		skip = false;
		
		while(Vector3.Distance(characterScript.transform.position, mainScript.levelEndObject.transform.position) > 0.5f)
		{
			if(mainScript.restartTutorial){yield break;}
			if(died)
			{
				speechText.text = "Oww";
				// A fall near the portal holds "Oww" for 6 seconds before died is cleared.
				yield return new WaitForSeconds(3f);
				speechText.text = "Oww";
				yield return new WaitForSeconds(3f);
				died = false;
			}
			
			
			yield return new WaitForSeconds(0.25f);
		}
		
		
		yield return new WaitForSeconds(0.5f);
		
		speechObj.gameObject.SetActive(false);
	}
	
	public void showStar(int i)
	{
		stars[i].SetActive(true);	
	}
	
	bool arrowsOn = false;
	Color ggColor;
	bool died;
	
	bool inputDown;
	float inputReleaseTime;
	
	bool ptoggle;
	
	void Update()
	{
		arrUpdate();
		
		
		if(mainScript.PAUSE && ptoggle == false)
		{
			nwpanel.alpha = 0;
			arrow.alpha=0;
			speechObj.alpha = 0f;
			ptoggle = true;
		}
		
		if(ptoggle == true && mainScript.PAUSE == false)
		{
			ptoggle = false;
			nwpanel.alpha = 1;
			arrow.alpha= 1f;
			speechObj.alpha = 1f;
		}
		
		
		// While paused the rest is skipped: no skip latch, fades, input tracking or fall
		// detection.
		if(ptoggle == true){return;}
		
		
		
		// Unlike the other levels, Start is not called again here, so the tutorial stays stopped.
		if(mainScript.restartTutorial)
		{
			StopCoroutine("Tutorial");
			mainScript.restartTutorial = false;
		}
		
		if(mainScript.LEVEL_FINISHED)
		{
			// Deactivating the object also stops its coroutines.
			gameObject.SetActive(false);
			return;
		}
		
		
		if(Input.anyKey)
		{
			skip = true;
		}
		
		if(fadeArrows == true)
		{
			int i = 0;
			foreach(UISprite gg in guiScript.arrowSprites)
			{
				i++;
				gg.gameObject.SetActive(true);
				
				
				// Eases each arrow toward ggColor.a for 3 seconds. At 60 fps each frame closes
				// about 8% of the remaining gap.
				gg.alpha = Mathf.Lerp(gg.alpha, ggColor.a, Time.deltaTime * 5f);
			} 
			
			if(Time.time - fadeArrowsStarted > 3f)
			{
				
				fadeArrows = false;
			}
		}
		
		
		
		if(Input.GetMouseButtonDown(0)){inputDown = true;}
		// inputReleaseTime is the Time.time of the last release of mouse button 0.
		if(Input.GetMouseButtonUp(0)){inputDown = false; inputReleaseTime = Time.time;}
		
		if(rotateHint == true)
		{
			if(inputDown == true)
			{
				// While the button is held, the arrow and bubble follow the highlighter's
				// globalAlpha.
				arrowTexture.alpha = rotationHL.globalAlpha;
				speechObj.alpha = rotationHL.globalAlpha;
			}
			else
			{
				if(mainScript.isRotating == true)
				{
					arrow.gameObject.SetActive(false);
					hand.SetActive(false);
				}
				
				// This compares the release timestamp itself to 2, not the time since release. It
				// is true for any release after the first 2 seconds of play.
				if(inputReleaseTime > 2f)
				{
					arrowTexture.alpha = Mathf.Lerp(arrowTexture.alpha, 1f, Time.deltaTime * 15f);
					speechObj.alpha = Mathf.Lerp(speechObj.alpha, 1f, Time.deltaTime * 15f);
				}
			}
			
		}
		
		if(characterScript != null)
		{
			if(characterScript.transform.position.y < -20f)
			{
				died = true;
			}
			
			// Hides the bubble once the character is within 0.5 units of the portal.
			if(Vector3.Distance(characterScript.transform.position, mainScript.levelEndObject.transform.position) < 0.5f)
			{
				speechObj.gameObject.SetActive(false);
			}
		}
	}
}
