/*
 * Controls a level exit portal. Start registers this component with the main script as
 * levelEndObject and snaps the portal to a half-unit grid. It also hides the renderers, particles
 * and collider, and caches the lights under "_LIGHTS" with their starting intensities. activateLE
 * reveals and arms the portal, plays the opening animation and sound, and sets tweenLights to 1 so
 * FixedUpdate briefly dims the scene and flashes the portal light. idleLE and deActivateLE clear
 * the arming flag. OnTriggerEnter starts the player's finish once a star is collected, and
 * otherwise shows a tip.
 */
using UnityEngine;

public class nwLevelEnd : MonoBehaviour {

	public AudioClip portalOpenSound;
	public AudioClip winSound;
	public AudioClip inActiveSound;
	
	/// <summary>
	/// Lights found under "_LIGHTS", index-aligned with defaultIntensity so FixedUpdate scales each
	/// one from its own starting value.
	/// </summary>
	Light[] lightsForAnimation;
	Light lvlEndLight;
	public Color activeColor;
	public Color inactiveColor;
	[System.NonSerialized]
	public Color ambientColor;
	
	public Renderer cubeRend;
	public Renderer levelFloor;
	
	public ParticleSystem particleSys;
	public Texture redTexture;
	public Texture blueTexture;
	public Texture redParticleTexture;
	public Texture blueParticleTexture;
	public Texture floorActive;
	public Texture floorInactive;
	
	[System.NonSerialized]
	public Color currentColor;
	
	//STATES
	[System.NonSerialized]
	public  bool initiated;
	
	float tweenStart;
	/// <summary>
	/// -1 until Start has cached the lights, 0 when idle, 1 while activateLE's tween runs;
	/// FixedUpdate acts only above zero.
	/// </summary>
	int tweenLights = -1;
	float[] defaultIntensity;
	
	nwMAIN mainScript;
	void Start(){
		tweenLights = -1;
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		mainScript.levelEndObject = this; 
		
		//round the position of the level so that it is corrected to the grid
		Vector3 curPos = transform.localPosition;
		// Snaps to the nearest half unit: 1.3 doubles to 2.6, rounds to 3 and halves to 1.5.
		// Mathf.Round sends exact halves to the even integer, so 1.25 becomes 1.0.
		curPos.x = Mathf.Round(curPos.x*2.0f)/2.0f;
		curPos.y = Mathf.Round(curPos.y*2.0f)/2.0f;
		curPos.z = Mathf.Round(curPos.z*2.0f)/2.0f;
		transform.localPosition = curPos;
		
		cubeRend.enabled = false;
		levelFloor.enabled = false;
		particleSys.gameObject.SetActive(false);
		collider.enabled = false;
		
		for(int i = 0; i < transform.childCount; i++){
			if(transform.GetChild(i).name == "lvlEndLight"){
				lvlEndLight = transform.GetChild(i).GetComponent(typeof(Light)) as Light;
			}
		}
		
		// The default GetComponentsInChildren overload includes the root's own Light and skips
		// inactive children.
		GameObject lightsGO = GameObject.Find("_LIGHTS");
		Component[] lights = lightsGO.GetComponentsInChildren( typeof( Light ) );
		lightsForAnimation = new Light[lights.Length];
		
		int startID = 0;
		foreach(Component c in lights){
			lightsForAnimation[startID] = c as Light;
			startID++;
		}
		
		//store the initial default intensity of all lighs in a floatList
		defaultIntensity = new float[lightsForAnimation.Length];
		for(int i = 0; i < lightsForAnimation.Length; i++){
			defaultIntensity[i] = lightsForAnimation[i].intensity;
		}
		
		tweenLights = 0;
	}
	
	void FixedUpdate() {
		
		if(tweenLights > 0){
			// Dip over the first second: 1 at the start, 0.75 at half a second, 1 again at one
			// second. The portal light gets (1 - value) * 5, which peaks at 1.25, and the ambient
			// tint scales only red and green.
			float normalLerpTime = 1-Mathf.Sin(Mathf.Clamp01((Time.time-tweenStart)/1f)*Mathf.PI)*0.25f;
			for(int i = 0; i < lightsForAnimation.Length; i++){
				lightsForAnimation[i].intensity = defaultIntensity[i]*normalLerpTime;
				RenderSettings.ambientLight = ambientColor*new Color(normalLerpTime,normalLerpTime,1);
			}
			
			lvlEndLight.intensity = (1-normalLerpTime)*5f;
			// Between one and two seconds everything holds at default values; after two seconds
			// the tween stops and the portal light is switched off.
			if(Time.time-tweenStart > 2)
			{
				tweenLights = 0;
				lvlEndLight.gameObject.SetActive(false);
			}
			
			//make sure our level end lights lerp between ready and armed color
			lvlEndLight.color = Color.Lerp(lvlEndLight.color, currentColor, Time.deltaTime);
		}
	}

	bool pActivated = false;
	/// <summary>
	/// Repeat calls return until idleLE or deActivateLE clears pActivated. Ambient is captured
	/// here, so the dip is relative to the ambient at activation.
	/// </summary>
	public void activateLE(){
		if(pActivated) return;
		
		initiated = true;
		collider.enabled = true;
		
		cubeRend.enabled = true;
		levelFloor.enabled = true;
		particleSys.gameObject.SetActive(true);
		
		ambientColor = RenderSettings.ambientLight;
		cubeRend.material.mainTexture = blueTexture;
		particleSys.renderer.material.mainTexture = blueParticleTexture;
		
		lvlEndLight.gameObject.SetActive(true);
		currentColor = activeColor;
		cubeRend.material.color = activeColor;
		levelFloor.material.mainTexture = floorActive;
		cubeRend.material.mainTexture = blueTexture;
		
		tweenStart = Time.time;
		animation.Play("portalStartAnim");
		tweenLights = 1;
		
		if(!pActivated){
			audio.clip = portalOpenSound;
			audio.Play();
		}
		
		pActivated = true;
	}
	
	/// <summary>
	/// Clears only the guard; visuals and the collider stay as they are, and the next activateLE
	/// replays the opening.
	/// </summary>
	public void deActivateLE(){
		pActivated = false;
	}
	
	/// <summary>
	/// Swaps to the red textures and inactive colour without hiding the portal; currentColor
	/// reaches the light only while a tween runs.
	/// </summary>
	public void idleLE(){
		pActivated = false;
		particleSys.renderer.material.mainTexture = redParticleTexture;
		cubeRend.material.mainTexture = redTexture;
		currentColor = inactiveColor;
		levelFloor.material.mainTexture = floorInactive;
	}
	
	public void winAnimation(){
		animation.Play("levelEndAnim");
		audio.clip = winSound;
		audio.Play();
	}
	
	void OnTriggerEnter(Collider col){
	
		if(col.tag != "Player")
			return;

		if(mainScript.charScript.invokingFinish)
			return;
		
		//toggle tip object
		if(mainScript.starsCollected >= 1)
			mainScript.charScript.invokeFinish();
		else{
			// A tip that is already visible returns here, which also skips the inactive sound
			// below.
			if(mainScript.USER_INTERFACE.portalTip.gameObject.activeSelf)
				return;
		
			if(mainScript.levelEndObject.initiated){
				mainScript.USER_INTERFACE.portalTip.gameObject.SetActive(true);
				mainScript.USER_INTERFACE.portalTip.Reset();
				mainScript.USER_INTERFACE.portalTip.enabled = true;
			}
		}
		
		// Reached from both branches above whenever the portal is not armed; a sound that is
		// already playing is not restarted.
		if(!pActivated){
			audio.clip = inActiveSound;
			if(!audio.isPlaying){
				audio.Play();
			}
			
			return;
		}
	}
}
