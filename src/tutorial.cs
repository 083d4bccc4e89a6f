/*
 * Runs the first tutorial level as a timed coroutine. It locks rotation and movement, shows
 * speech-bubble lines, then waits for mainScript.starsCollected to reach three and for the
 * character to get close to the level end object. Update runs every frame alongside it: it sets
 * died when the character drops below y = -20, sets skip on any key, fades the movement arrows,
 * and hides the bubble while paused. The coroutine reads and clears died and skip, and Update sets
 * them. A restartTutorial request stops the coroutine by name and calls Start again.
 */
using UnityEngine;
using System.Collections;

public class tutorial : MonoBehaviour {
	
	public nwMAIN mainScript;
	public nwGUI guiScript;
	public nwCharacter characterScript;
	
	/// <summary>
	/// Filled with the world positions of the first three stars when the coroutine begins.
	/// </summary>
	Vector3[] starsPos = new Vector3[3];
	
	public GameObject speechObj;
	public GameObject rotationArrows;
	
	public UILabel speechText;
	public UITexture speechBG;
	
	public GameObject rotateDummy;
	
	public GameObject[] stars;
	
	/// <summary>
	/// Time.time when the arrow fade-in began; Update measures both the blink phase and the
	/// one-second cutoff from it.
	/// </summary>
	float fadeArrowsStarted;
	bool fadeArrows;
	
	bool skip;
	
	Vector3 TPLP = Vector3.zero;
	
	public GameObject hand;
	public GameObject arrow;
	public GameObject fadeTip;
	public GameObject tutObj;
	public UIAnchor anch;
	/// <summary>
	/// The last CTRLSTATE applied to the anchor; arrUpdate only recomputes when guiScript.CTRLSTATE
	/// differs from it.
	/// </summary>
	int arrowState;
	
	bool died;
	
	/// <summary>
	/// Target alpha for the eased fade in Update, which caps it at ggColor.a.
	/// </summary>
	float fadeArrowsTo;
	bool enableArrowFade;
	bool arrowsOn;
	/// <summary>
	/// Default color of the arrow buttons, taken from the last sprite in the loop; its alpha is the
	/// ceiling for every arrow fade.
	/// </summary>
	Color ggColor;
	
	/// <summary>
	/// Remembers that the bubble was hidden for pause, so it is hidden and shown only once per
	/// pause.
	/// </summary>
	bool ptoggle;
	
	void Start()
	{
		// Seeding with the current state makes arrUpdate leave the anchor alone until the control
		// state changes.
		arrowState = guiScript.CTRLSTATE;
		
		TPLP = tutObj.transform.localPosition;
		
		// Started by name so Update can stop it with StopCoroutine("Tutorial").
		StartCoroutine("Tutorial");
		
	}
	
	void Awake()
	{
		// Awake runs before Start, so the bubble stays hidden through the coroutine's opening 4.5
		// seconds.
		speechObj.SetActive(false);
	}
	
	IEnumerator Tutorial()
	{

		mainScript.charCanMoveByPress = false;
		
		guiScript.tipText.text = "";
		
		mainScript.respawnAtCenter = true;
		
		mainScript.restartTutorial = false;
		
		
		mainScript.cantRotateX = true;
		mainScript.cantRotateY = true;
		mainScript.cantRotateZ = true;
		
		rotationArrows.SetActive(false);
		mainScript.canRotate = false;
		
		guiScript.ingameTimer.enabled = false;
		
		// stars needs at least three entries, or this throws.
		for(int i = 0; i < 3; i++)
		{
			starsPos[i] = stars[i].transform.position;
		}
		
		
		
		foreach(UISprite gg in guiScript.arrowSprites)
		{
			gg.gameObject.SetActive(false);
			// Each arrow sprite must carry a UIButtonColor, otherwise btc is null and the next
			// line throws.
			UIButtonColor btc = gg.gameObject.GetComponent(typeof(UIButtonColor)) as UIButtonColor;
			ggColor = btc.defaultColor;
			btc.enabled = false;
		}
		
		yield return new WaitForSeconds(3.5f);
		
		yield return new WaitForSeconds(1.0f);
		
		speechObj.SetActive(true);
		
		speechText.text = "Hello There! - My name is [ff7700]QUB[ffffff]";
		
		// skip is cleared first, so only a key pressed during this wait shortens the pause: 2
		// seconds with a key, 4 without.
		skip = false;
		yield return new WaitForSeconds(2f);
		
		if(!skip){yield return new WaitForSeconds(2.0f);}
		skip = false;
		
		speechText.text = "Please help me get off this planet!";
		
		yield return new WaitForSeconds(1f);
		
		yield return new WaitForSeconds(2f);
		
		skip = false;
		
		mainScript.charCanMoveByPress = true;
		
		speechText.text = "Let's pick up these [ffcc00]STARS![ffffff] Tap on screen or press the arrows to move.";
		speechText.transform.localScale = Vector3.one * 0.75f;
		
		stars[0].SetActive(true);
		stars[1].SetActive(true);
		stars[2].SetActive(true);
		
		
		
		fadeTip.gameObject.SetActive(true);
		
		mainScript.charCanMoveByPress = true;
		
		yield return new WaitForSeconds(1f);
		
		
		if(!skip){yield return new WaitForSeconds(2f);}
		skip = false;
						
		
		// From here arrUpdate is allowed to move the arrow anchor.
		arrowsOn = true;
		
		died = false;
		
		foreach(UISprite gg in guiScript.arrowSprites)
		{
			gg.gameObject.SetActive(true);
			gg.alpha = 0f;
		}
		
		
		// The arrows start at alpha 0, and Update fades them in over about one second.
		fadeArrows = true;
		fadeArrowsStarted = Time.time;
					

		
		// Polls every 0.2 seconds; a restart request ends the coroutine so Update can start it
		// fresh.
		while(mainScript.starsCollected < 3)
		{
			if(mainScript.restartTutorial){yield break;}
			if(died)
			{
				// On a fall the arrows ease toward 0.1, then toward 1 once the message is up.
				// Clearing fadeArrows keeps the fade-in from fighting this.
				fadeArrowsTo = 0.1f;
				enableArrowFade = true;
				fadeArrows = false;
				
				speechObj.SetActive(false);
				
				yield return new WaitForSeconds(0.5f);
				speechObj.SetActive(true);
				speechText.transform.localScale = Vector3.one * 0.65f;
				speechText.text = "Careful! You  lose a [ffcc00]STAR[ffffff] by falling";
				
				skip = false;
				
				fadeArrowsTo = 1f;
				enableArrowFade = true;
				
				yield return new WaitForSeconds(2f);
				// The last collected star, if any, is shown again so it can be picked up after the
				// fall.
				if(mainScript.lastStar != null) 
				{
					mainScript.lastStar.gameObject.SetActive(true);
					mainScript.lastStar.enableStar();
				}
				died = false;
				speechText.transform.localScale = Vector3.one * 0.65f;
				speechText.text = "Try to pick up all the [ffcc00]STARS[ffffff]";
			}
			
			yield return new WaitForSeconds(0.2f);
		}
		
		
		speechText.transform.localScale = Vector3.one * 0.7f;
		speechText.text = "Well done!\nLet's enter the [0055ff]PORTAL!";
			
		characterScript.preventFall = true;
				
		yield return new WaitForSeconds(1f);
		
		if(!skip){yield return new WaitForSeconds(1f);}
		skip = false;
		
		// Finishes once the character is within 0.5 units of the level end object.
		while(Vector3.Distance(characterScript.transform.position, mainScript.levelEndObject.transform.position) > 0.5f)
		{
			if(mainScript.restartTutorial){yield break;}
			if(died)
			{
				speechText.text = "Ouch";
				died = false;
								
				if(mainScript.lastStar != null) 
				{
					mainScript.lastStar.gameObject.SetActive(true);
					mainScript.lastStar.enableStar();
				}
				
			}
			
			
			yield return new WaitForSeconds(0.25f);
		}
		
		
		yield return new WaitForSeconds(0.5f);
		
		speechObj.SetActive(false);

		
	}
	
	public void showStar(int i)
	{
		stars[i].SetActive(true);	
	}
	
	void arrUpdate()
	{
		if(!arrowsOn){return;}
		if(arrowState == guiScript.CTRLSTATE){return;}
		
		
		if(guiScript.CTRLSTATE == 1) // wide screen
		{
			// asp is half the aspect ratio, clamped to 0..1. At 1920x1080 that is 0.889, giving an
			// offset of -(1-0.889)/3 ≈ -0.037. At aspect 2 or wider the offset is 0.
			float asp = Mathf.Clamp01((float)Screen.width/(float)Screen.height * 0.5f);
			
			anch.relativeOffset = new Vector2(-(1-asp)/3f, 0);
		}
		else if(guiScript.CTRLSTATE != 1) // normal
		{
			anch.relativeOffset = new Vector2(0, 0);
		}
		
		arrowState = guiScript.CTRLSTATE;
	}
	
	void Update()
	{
		arrUpdate();
		
		
		if(mainScript.PAUSE && ptoggle == false)
		{
			ptoggle = true;
			speechObj.SetActive(false);
		}
		
		if(ptoggle == true && mainScript.PAUSE == false)
		{
			ptoggle = false;
			speechObj.SetActive(true);
		}
		
		
		// Destroy takes effect at the end of the frame, so the rest of this Update still runs.
		if(mainScript.LEVEL_FINISHED)
		{
			Destroy(gameObject);
		}
		
		if(mainScript.restartTutorial)
		{
			StopCoroutine("Tutorial");
			mainScript.restartTutorial = false;
			// Calling Start again re-reads the control state and tutObj position and starts a new
			// coroutine, which resets the locks and texts.
			Start();
		}
		
		// skip is only set here; the coroutine clears it before each wait that a key may shorten.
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
				// For 0.75 seconds alpha follows sin(10t) clamped to 0..1. It peaks near t =
				// 0.157, is 0 from 0.314 to 0.628, and is 0.94 at 0.75, so the arrows blink. After
				// that alpha rises by 2 per second, always capped at ggColor.a.
				if(Time.time - fadeArrowsStarted < 0.75f)
				{
					
					gg.alpha = Mathf.Clamp01(Mathf.Sin((Time.time - fadeArrowsStarted) * 10));
				}
				else
				{
					gg.alpha += Time.deltaTime * 2f;
				}
				
				
				
				gg.alpha = Mathf.Clamp(gg.alpha, 0, ggColor.a);
			} 
			
			if(Time.time - fadeArrowsStarted > 1f)
			{
				
				fadeArrows = false;
			}
		}
		
		
		if(enableArrowFade == true)
		{
			foreach(UISprite gg in guiScript.arrowSprites)
			{
				gg.alpha = Mathf.Lerp(gg.alpha, Mathf.Clamp(fadeArrowsTo, 0, ggColor.a), Time.deltaTime * 3f);
				
				// The fade stops as soon as any single arrow is within 0.1 of fadeArrowsTo.
				if(Mathf.Abs(gg.alpha - fadeArrowsTo) < 0.1f)
				{
					enableArrowFade = false;
				}
			} 
		}
		
		// Falling below y = -20 counts as a death; the flag stays set until the coroutine clears
		// it.
		if(characterScript.transform.position.y < -20f)
		{
			died = true;
		}
	}
}
