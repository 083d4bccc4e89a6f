/*
 * Drives six rotation arrow widgets and the camera zoom from the primary mouse button. While the
 * button is held, Update maps nwMAIN.rotateInt to one arrow, blends that arrow toward activeColor
 * by rotDirIntensity, fades the other arrows to uniColor, and fades the timer, movement arrows and
 * globalAlpha out; after release they drift back. Awake sets per-side colors and corner rects, and
 * Start fetches sprites and the timer from nwGUI and records the base FOV. initColors supplies
 * zeroUniColor, whose alpha Update then overwrites with zeroBias.
 */
using UnityEngine;

public class rotationHighlighter : MonoBehaviour {
	public UIWidget[] arrows;
	float camFOV = 40f;
	float pressTime = -10f;
	float arrowChangeTime = -10f;
	[System.NonSerialized]
	public Color leftColor, rightColor, btmColor, uniColor, activeColor;
	UILabel ingameTimer;
	[System.NonSerialized]
	public float globalAlpha;
	[System.NonSerialized]
	public float zeroBias;
	[System.NonSerialized]
	public bool cantRotateX = false;
	[System.NonSerialized]
	public bool cantRotateY = false;
	[System.NonSerialized]
	public bool cantRotateZ = false;
	GameObject CHARACTER;
	UISprite[] moveArrows;
	float moveArrowAlpha;
	private nwGUI guiScript;
	private nwMAIN mainScript;
	float ZB;
	float pressIntensity;
	
	void Awake(){
		for(int x=0;x<4;x++){
			// Indices 0-1 get leftColor, 2-3 get rightColor and 4-5 get btmColor, so arrows needs
			// at least six entries.
			arrows[x].color = x < 2 ? leftColor : rightColor;
		}
		for(int x=4;x<6;x++){
			arrows[x].color = btmColor;
		}
		// Each corner rect is width/8 by height/5; at 800x600 each is 100x120, placed at (0,0),
		// (700,0), (0,480) and (700,480).
		int rectDiv = 8;
		arrowRects[0] = new Rect(0,0,Screen.width / rectDiv,Screen.height / 5);
		arrowRects[1]=new Rect(Screen.width - arrowRects[0].width, 0,arrowRects[0].width ,arrowRects[0].height);
		arrowRects[2] = new Rect(0,Screen.height - arrowRects[0].height ,arrowRects[0].width ,arrowRects[0].height);
		arrowRects[3]=new Rect(Screen.width - arrowRects[0].width,Screen.height - arrowRects[0].height,arrowRects[0].width ,arrowRects[0].height);
		CHARACTER = GameObject.Find("CHARACTER");
	}
	
	public void initColors(){
		zeroUniColor = uniColor;
		zeroUniColor.a = 0;
	}
	
	void Start () {
		guiScript = GameObject.Find("USER INTERFACE").GetComponent(typeof(nwGUI)) as nwGUI;
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		moveArrows = guiScript.arrowSprites;
		moveArrowAlpha = moveArrows[0].alpha;
		ingameTimer = guiScript.ingameTimer;
		
		string cGalaxyTemp = PlayerPrefs.GetString("currentGalaxy", string.Empty); 
		if(cGalaxyTemp == "Hello World")
			zeroBias = .15f;
		
		ingameTimer.alpha = 0f;
		// ZB keeps the target so the intro ramp in Update can animate zeroBias down to it.
		ZB = zeroBias;
		camFOV = Camera.main.fieldOfView;
	}
	Rect[] arrowRects = new Rect[4];
	Vector3 pressPos = Vector3.zero;
	UIWidget _arrowToHighlight;
	UIWidget arrowToHighlight{
		get {
			return _arrowToHighlight;
		}
		set{
			// Only a real change restamps arrowChangeTime, which restarts the highlight blend.
			if(_arrowToHighlight == value) return;
			arrowChangeTime = Time.time;
			_arrowToHighlight = value;
		}
	}
	
	Color zeroUniColor;
	float camDown;
	bool pressed;
	
	float releaseTime = -10f;
	
	float camDiv = 1;
	
	void Update () {
		
		if(guiScript.arrowDownLock) return;
		
		if(Time.timeSinceLevelLoad < 2)
		{
			// Lerp clamps t, so zeroBias stays 1 for the first second and reaches ZB at 2 s; with
			// ZB .15, 1.5 s gives .575.
			zeroBias = Mathf.Lerp(1,ZB,(Time.timeSinceLevelLoad - 1));
			foreach(UISprite a in moveArrows) a.alpha = 0;
		}
				
		zeroUniColor.a = zeroBias;
		
		// pressed latches on button-down and is cleared only by button-up at the end of Update.
		if(Input.GetMouseButtonDown(0) && !pressed){
			pressed = true;
			pressTime = Time.time;
		}
		
		if(pressed)
		{
			// Destroy takes effect after this frame, so the rest of Update still runs.
			if(CHARACTER == null)
				Destroy(this);
			// rotateInt 1 picks arrow 5, 2 picks 4, 3 picks 0, 4 picks 2, 5 picks 3 and 6 picks 1;
			// any other value keeps the previous highlight.
			if(mainScript.rotateInt == 1)
				arrowToHighlight = arrows[5];
			if(mainScript.rotateInt == 2)
				arrowToHighlight = arrows[4];
			if(mainScript.rotateInt == 4)
				arrowToHighlight = arrows[2];
			if(mainScript.rotateInt == 5)
				arrowToHighlight = arrows[3];
			if(mainScript.rotateInt == 3)
				arrowToHighlight = arrows[0];
			if(mainScript.rotateInt == 6)
				arrowToHighlight = arrows[1];
			
			pressIntensity = mainScript.rotDirIntensity;
			// Used as a clamped Lerp factor, so any rotDirIntensity of about 0.072 or more gives
			// full activeColor.
			pressIntensity *= 14;
		}
		
		// Held past 0.25 s zooms toward camFOV-8; in the first second after release FOV eases
		// toward camFOV+3 at a fifth of the rate; otherwise it returns to camFOV.
		if(pressed && Time.time - pressTime > .25)
		{
			camDown = -8f;
			camDiv = 5f;
		}
		else if(!pressed && Time.time - releaseTime<1)
		{	
			camDown = 3f;
			camDiv = 1f;
		}
		else
		{
			camDown = 0f;
			camDiv = 5;
		}
		Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, camFOV + camDown, Time.deltaTime/5 * camDiv );
		// Arrow colors freeze for 0.2 s after each press; pressTime starts at -10, so they animate
		// from the first frame.
		if(Time.time - pressTime > .2f)
		{
			for(int x=0;x<6;x++){
				if(pressed){
					if(arrows[x]!=arrowToHighlight)
						arrows[x].color = Color.Lerp(arrows[x].color,uniColor,Time.deltaTime*5);
				}else{
					float intens = 1f;
					// Bottom arrows 4 and 5 rest at 75% of zeroUniColor, alpha included.
					if(x>3)
						intens = .75f;
					arrows[x].color = Color.Lerp(arrows[x].color,zeroUniColor * intens,Time.deltaTime*5);
				}
			}
			if(pressed && arrowToHighlight!=null)
			{
				// The blend factor is 0 for 0.05 s after the highlight changes and reaches 1 at
				// 0.55 s.
				arrowToHighlight.color = Color.Lerp(arrowToHighlight.color,Color.Lerp(uniColor,activeColor,pressIntensity),Mathf.Clamp01((Time.time - arrowChangeTime - .05f)*2));
			
				ingameTimer.alpha = Mathf.Lerp(ingameTimer.alpha,0,Time.deltaTime*7);
				globalAlpha = Mathf.Lerp(globalAlpha,0,Time.deltaTime*7);
				
				foreach(UISprite a in moveArrows) a.alpha = Mathf.Lerp(a.alpha,0,Time.deltaTime*5);
			}
			else
			{
				foreach(UISprite a in moveArrows) a.alpha = Mathf.Lerp(a.alpha,moveArrowAlpha,Time.deltaTime);
				
				// The timer only returns to alpha .3 after 2 s of level time and 0.25 s past
				// release.
				if(Time.timeSinceLevelLoad > 2 && Time.time - releaseTime > .25f)
					ingameTimer.alpha = Mathf.Lerp(ingameTimer.alpha,.3f,Time.deltaTime);
				globalAlpha = Mathf.Lerp(globalAlpha,1,Time.deltaTime*7);
			}
		}
		if(Input.GetMouseButtonUp(0))
		{
			pressed = false;
			// releaseTime drives the post-release zoom and the timer delay above.
			releaseTime = Time.time;
			if(arrowToHighlight!=null){
				
				arrowToHighlight = null;
			}
		}
	}
}
