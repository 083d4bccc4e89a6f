/*
 * Runs the third tutorial level, which teaches vertical rotation. The coroutine locks X and Z
 * rotation in both mainScript and the highlighter, and hides four highlighter arrows. It waits for
 * the first star, then shows a sprite guide and waits until rotateDummy's Euler angles are within
 * 5 of (0, 0, 270). It then waits for starsCollectedMax to reach 2 and 3 and closes after timed
 * messages. Update eases the highlighter's zeroBias, fades the guide and bubble around touches,
 * hides the bubble while paused, and restarts the coroutine through Start on request.
 */
using UnityEngine;
using System.Collections;

public class tutorial_level3 : MonoBehaviour {
	
	public nwMAIN mainScript;
	public nwGUI guiScript;
	public nwCharacter characterScript;
	
	public UIPanel speechObj;
	public UILabel speechText;
	public UITexture speechBG;
	
	public GameObject LEVE_CENTER;
	public nwSpriteGuide rotationSpriteGuide;
	public GameObject rotationGuideArrow;
	
	public GameObject rotateDummy;
	
	public GameObject[] stars;
	
	float fadeArrowsStarted;
	bool fadeArrows;
	
	bool rotateHint;
	public UIAnchor anch;
	
	public rotationHighlighter rotationHL;
	
	/// <summary>
	/// Once set, Update keeps easing rotationHL.zeroBias toward zeroBiasLocal every frame.
	/// </summary>
	bool fadeZeroBias;
	
	int arrowState;
	
	
	float fadeArrowsTo;
	bool enableArrowFade;
	
	bool inputDown;
	float inputReleaseTime;
	/// <summary>
	/// zeroBias target: 0.3 for the first twist, lowered to 0.1 before the final star.
	/// </summary>
	float zeroBiasLocal = 0.3f;
	
	bool ptoggle;
	
	void arrUpdate()
	{
		// Unlike the earlier levels there is no gate here, so the anchor updates from the first
		// frame.
		if(arrowState == guiScript.CTRLSTATE){return;}
		
		
		if(guiScript.CTRLSTATE == 1) // wide screen
		{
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
		
		guiScript.tipText.text = "Tip. ROTATE the  level by [00ff00]SWIPING[ffffff] vertically with your finger!";
		StartCoroutine("Tutorial");
	}
	
	IEnumerator Tutorial()
	{	
		mainScript.restartTutorial = false;

		mainScript.cantRotateX = true;
		
		mainScript.cantRotateZ = true;
		
		rotationHL.cantRotateX = true;
		rotationHL.cantRotateZ = true;
		
		
		// rotationHL.arrows needs at least six entries for these indices.
		rotationHL.arrows[0].gameObject.SetActive(false);
		rotationHL.arrows[1].gameObject.SetActive(false);
		rotationHL.arrows[4].gameObject.SetActive(false);
		rotationHL.arrows[5].gameObject.SetActive(false);
		
		// The guide's alpha multiplier starts at 0; Update raises it once rotateHint is set.
		rotationSpriteGuide.globalAlphaMult = 0f;
		rotationSpriteGuide.gameObject.SetActive(false);
		
		mainScript.respawnAtLastStar = true;
		
		
		guiScript.ingameTimer.enabled = false;
		
		rotationSpriteGuide.gameObject.SetActive(false);
		rotationGuideArrow.gameObject.SetActive(false);

		speechObj.gameObject.SetActive(true);
		speechText.text = "Let's try pick up these [ffcc00]STARS";
		
		// This counts starsCollected, while the later steps use starsCollectedMax.
		while(mainScript.starsCollected < 1) //kol netikai
		{	
			yield return new WaitForSeconds(0.5f);
		} 
		
		speechText.text = "We need to twist the planet [00ff00]VERTICALLY[ffffff] to get to the next [ffcc00]STAR";
		
		rotationSpriteGuide.gameObject.SetActive(true);
		rotationGuideArrow.gameObject.SetActive(true);
		
		fadeZeroBias = true;
		zeroBiasLocal = 0.3f;
		
		rotateHint = true;
		
		yield return new WaitForSeconds(0.7f);
		// START runs 0.7 seconds after the guide is activated.
		rotationSpriteGuide.START();
		
		// The loop passes when the Euler triple is within distance 5 of (0, 0, 270). For example,
		// (0, 0, 266) passes with a distance of 4, but (0, 3, 266) gives 5 and keeps waiting.
		while(Mathf.Abs(Vector3.Distance(rotateDummy.transform.localEulerAngles, new Vector3(0, 0, 270))) > 5) //kol negrieztas
		{
			yield return new WaitForSeconds(0.5f);
		} 
		
		rotationSpriteGuide.gameObject.SetActive(false);
		rotationGuideArrow.gameObject.SetActive(false);
		
		speechText.text = "Well done!";
		
		while(mainScript.starsCollectedMax < 2) //kol netikai
		{	
			yield return new WaitForSeconds(0.2f);
		}
		
		speechText.text = "Twist the planet again and get the final [ffcc00]STAR[ffffff]";
		
		// fadeZeroBias is still set, so Update eases zeroBias down to 0.1.
		zeroBiasLocal = 0.1f;
		
		rotateHint = true;
		
		while(mainScript.starsCollectedMax < 3) //kol netikai
		{	
			yield return new WaitForSeconds(0.2f);
		} 
				
		speechText.text = "Excellent!";
		
		yield return new WaitForSeconds(2f);
		
		speechText.text = "Let's get to the [0055ff]PORTAL";
		
		// The bubble closes 7 seconds after the third star.
		yield return new WaitForSeconds(5f);
		
		speechObj.gameObject.SetActive(false);
	}
	
	public void showStar(int i)
	{
		stars[i].SetActive(true);	
	}
	
	void Update()
	{
		arrUpdate();
		
		if(mainScript.PAUSE == true && ptoggle == false)
		{
			ptoggle = true;
			speechObj.gameObject.SetActive(false);
		}
		
		if(ptoggle == true && mainScript.PAUSE == false)
		{
			ptoggle = false;
			speechObj.gameObject.SetActive(true);
		}
		
		
		
		if(mainScript.restartTutorial)
		{
			StopCoroutine("Tutorial");
			mainScript.restartTutorial = false;
			// Rerunning Start rewrites the tip and starts a new coroutine, which re-applies the
			// locks and hides the guide.
			Start();
		}
		
		if(mainScript.LEVEL_FINISHED)
		{
			Destroy(gameObject);
		}
		
		if(fadeArrows == true)
		{
			int i = 0;
			foreach(UISprite gg in guiScript.arrowSprites)
			{
				i++;
				gg.gameObject.SetActive(true);
				
				if(Time.time - fadeArrowsStarted < 0.75f)
				{
					
					gg.alpha = Mathf.Clamp01(Mathf.Sin((Time.time - fadeArrowsStarted) * 10));
				}
				else
				{
					gg.alpha += Time.deltaTime * 2f;
				}
			} 

			if(Time.time - fadeArrowsStarted > 3f)
			{
				
				fadeArrows = false;
			}
		}
		
		
		if(enableArrowFade == true)
		{
			foreach(UISprite gg in guiScript.arrowSprites)
			{
				gg.alpha = Mathf.Lerp(gg.alpha, fadeArrowsTo, Time.deltaTime * 3f);
				
				if(Mathf.Abs(gg.alpha - fadeArrowsTo) < 0.1f)
				{
					enableArrowFade = false;
				}
			} 
		}
		
		
		if(Input.GetMouseButtonDown(0)){inputDown = true;}
		if(Input.GetMouseButtonUp(0)){inputDown = false; inputReleaseTime = Time.time;}
		
		
		if(fadeZeroBias == true)
		{
			// At 60 fps zeroBias closes about 8% of the gap to its target each frame.
			rotationHL.zeroBias = Mathf.Lerp(rotationHL.zeroBias, zeroBiasLocal, Time.deltaTime * 5f);
		}
		
		
		if(rotateHint == true)
		{
			if(inputDown == true)
			{
				speechObj.alpha = rotationHL.globalAlpha;
				
				rotationSpriteGuide.globalAlphaMult = rotationHL.globalAlpha;
			}
			else
			{
				// As in the second level, this checks the release timestamp against 2. The bubble
				// then returns only after 0.5 seconds without a press.
				if(inputReleaseTime > 2f)
				{
					if(Time.time - inputReleaseTime > 0.5f)
					{
						speechObj.alpha = Mathf.Lerp(speechObj.alpha, 1f, Time.deltaTime * 15f);
					}
				}
				
				
				// The guide fades back to full 0.5 seconds after release, without the timestamp
				// check.
				if(Time.time - inputReleaseTime > 0.5f)
				{
					rotationSpriteGuide.globalAlphaMult = Mathf.Lerp(rotationSpriteGuide.globalAlphaMult, 1f, Time.deltaTime * 15f);
				}
			}
			
		}
		
		// characterScript is used without a null check, so it must be assigned.
		if(Vector3.Distance(characterScript.transform.position, mainScript.levelEndObject.transform.position) < 0.5f)
		{
			speechObj.gameObject.SetActive(false);
		}
	}
}
