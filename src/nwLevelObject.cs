/*
 * Represents one level button in the selection grid. Setting levelActive shows or hides three star
 * sprites and sets the pressed scale to 1.1 or 0.95. On release, movement under a twentieth of the
 * screen width is a tap that loads lvlName, and movement over a tenth is a swipe passed to
 * LVS.TOGGLE_PAGE. Update cancels a pending tap once the pointer drifts too far.
 */
using UnityEngine;

public class nwLevelObject: MonoBehaviour
{
	public MENU menuScript;
	[System.NonSerialized]
	public	int levelID;
	public 	GameObject meshHolder;
	public	UILabel levelLabel;
	public	UITexture levelImageHolder;
	[System.NonSerialized]
	public 	string lvlName;
	
	public	UITexture	border;
	public	UITexture	levelLock;
	public	UISprite[] 	levelStars;
	public	UISprite		goldenWatch;
	
	public	GameObject	bgBlob;
	public	GameObject	thumbnail;
	
	[System.NonSerialized]
	public string levelToLoad;
	bool _levelActive = false;
	public bool	levelActive
	{
	    get
	    {
	        return _levelActive;
	    }
	    set
	    {
	        for(int star = 0; star < 3; star++)
			{
				levelStars[star].gameObject.SetActive(value);
			}
			
			UIButtonScale scaleScript = GetComponent(typeof(UIButtonScale)) as UIButtonScale;
			if(value)
			{
				scaleScript.pressed = Vector3.one*1.1f;
			}
			else
			{
				scaleScript.pressed = Vector3.one*0.95f;
			}
	        _levelActive = value;	
	    }
	}
	
	public TweenScale scaleTween;
	
	Vector2 pressPos;
	bool isDown = false;	
	
	void Start()
	{

	}
	
	void Update() 
	{
		
		if(isDown){
			// At 1000 pixels wide the tap limit is 50 pixels.
			if(Vector3.Distance(pressPos, Input.mousePosition) > Screen.width/20f)
				isDown = false;
		}
		
	}
	
	public nwLevelSelection LVS;
	
	void OnPress(bool isPressed)
	{
		// In preview, only buttons 1 to 3 react to press or release.
		if(this.menuScript.activeGalaxy.galaxyState == Galaxy.GALAXY_STATE.PREVIEW){
			if(levelID > 3)
				return;
		}
		
		//When we release the press we first check if the distance between
		//release and press position is above a certain threshold. If it is
		//greater than a fraction of the screen width then its a swipe to the left/right
		if(!isPressed){
			float distFromStartPress = Vector3.Distance(pressPos, Input.mousePosition);
			
			if(distFromStartPress < Screen.width/20f){
				
				if(isDown){
					
					// Development builds load whatever the lock says, or a random scene index when
					// testDROID.testingEnabled is set; other builds load only unlocked levels.
					if(Debug.isDebugBuild){
						
						if(testDROID.testingEnabled){
							Application.LoadLevel(Random.Range(0, Application.levelCount));
							menuScript.unloadEvents();
						}else{
							menuScript.LOAD_LEVEL(lvlName);		
						}
					}else{
						if(levelActive){
							menuScript.LOAD_LEVEL(lvlName);
						}
					}
				}	
			}else{
				// Releases between a twentieth and a tenth of the width do nothing; dir is
				// positive for a leftward swipe.
				if(distFromStartPress > Screen.width/10f)
					LVS.TOGGLE_PAGE(pressPos.x - Input.mousePosition.x);
			}
			
		}else{
			isDown = true;
			pressPos = Input.mousePosition;
		}
	}
}
