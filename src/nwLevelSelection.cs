/*
 * Builds and fills a two-page level-selection screen. xStart sizes the grid cells from the screen
 * aspect and clones the level sheet as a second page placed P2offset to the right. It then creates
 * buttons from LevelGameObject, the first ten on the original grid and the rest on the clone, and
 * keeps them in levelHolder_arr. INIT_LEVELS must run afterwards: it finds the current galaxy's
 * entry, sets the thumbnails, reads each level's star and medal PlayerPrefs, and decides and
 * styles which buttons are unlocked. It also updates the progress bar, the cup markers and the
 * "galaxy_history" pref. TOGGLE_PAGE, NEXT_PAGE, PREV_PAGE and FIRST_PAGE slide between the pages
 * through levelPosTween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class nwLevelSelection : MonoBehaviour 
{		
	private int totalStarsCollected = 0;
	public 	UILabel		galaxyTitle;
	
	[System.NonSerialized]
	public	GameObject	gridClone;
	public 	Texture[] 	starTextures;
	public	UITexture[]	cupTextures;
	public	UISprite	progressBar;
	public	UILabel		progressText;
	public	GameObject	arrowLeft;
	public	GameObject	arrowRight;
	
	public	GameObject	LevelGameObject;
	public 	GalaxyLevels[]	Galaxies;
	public	UIGrid		levelGrid;
	public	GameObject	levelSheet;
	[System.NonSerialized]
	public	UIGrid		levelGrid2;
	
	public Transform rightAnchor;
	float P2offset;

	/// <summary>
	/// Zero-based index of the furthest starred level seen so far during the display pass; -1
	/// before any is seen.
	/// </summary>
	int lastLevelWithStars = -1;
	/// <summary>
	/// Button ID is stored at index ID - 1; INIT_LEVELS reads these slots by list position.
	/// </summary>
	private nwLevelObject[] levelHolder_arr = new nwLevelObject[20];
	
			
	private Texture2D[] galaxyThumbnails;
	
	public	Texture2D defaultThumb;
	
	void Awake(){	
		// Every Texture2D under a Resources "levelThumbs" folder, searched by name in
		// getGalaxyThumb.
		galaxyThumbnails = Resources.LoadAll<Texture2D>("levelThumbs");
	}
	
	/// <summary>
	/// Waits for the request to finish, then logs its text or its error.
	/// </summary>
	IEnumerator submitScore(WWW www) 
	{
		yield return www;
		// check for errors
		if (www.error == null)
		{
		    Debug.Log("WWW Ok!: " + www.text);
		} 
		else 
		{
		    Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	
	
	/// <summary>
	/// Linear search by texture name; the first match wins, and defaultThumb is returned when
	/// nothing matches.
	/// </summary>
	Texture2D getGalaxyThumb(string thumbName){
		Texture2D retVal = defaultThumb;
		
		foreach(Texture2D tx in galaxyThumbnails){
		
			if(tx.name == thumbName){
				retVal = tx;
				break;
			}
		}
		
		return retVal;
	}
		
	public void xStart(){
		LevelGameObject.SetActive(false);
		
		// Cell size follows the aspect ratio. At 1920x1080 the width is 177.8, inside 140 to 200,
		// and the height is 156.25, clamped to 200 and then multiplied by 1.2 to give 240. A
		// 1080x1920 portrait screen gives 140 and 264.
		float cellWidth 	= Mathf.Clamp((float)Screen.width/(float)Screen.height*100f, 140, 200);
		float cellHeigt 	= Mathf.Clamp((1f+(float)Screen.height/(float)Screen.width)*100f, 200, 220)*1.2f;

		levelGrid.cellHeight = cellHeigt;
		levelGrid.cellWidth = cellWidth;
		Vector3 grdPos = levelGrid.transform.localPosition;
		// The screen-width terms cancel, so the grid shifts left by two cells, for example -355.6
		// for 177.8-wide cells.
		grdPos.x = -(cellWidth*4/Screen.width)*Screen.width;
		grdPos.x /= 2;
		levelGrid.transform.localPosition = grdPos;
		
		// A 16:9 screen gives 1.24, clamped to 1; 4:3 gives 0.93; portrait screens clamp to 0.75.
		float levelScale = Mathf.Clamp((float)Screen.width/(float)Screen.height*0.7f, 0.75f, 1f);
		LevelGameObject.transform.localScale = new Vector3(levelScale, levelScale, levelScale);
		
		#region LEVELGRID2
		//clone the grid
		GameObject grid_clone_go = Instantiate(levelSheet.gameObject) as GameObject;
		grid_clone_go.transform.parent = levelSheet.gameObject.transform.parent;
		grid_clone_go.transform.localPosition = levelSheet.gameObject.transform.localPosition;
		grid_clone_go.transform.localScale = new Vector3(1,1,1);
		
		Vector3 lPos = grid_clone_go.transform.localPosition;
		// The second page sits one and a half screen widths plus 100 to the right, for example
		// 2980 at 1920 wide; P2offset keeps that distance for the page tween.
		lPos.x = Screen.width*1.5f + 100f;
		P2offset = lPos.x;
		grid_clone_go.transform.localPosition = lPos;
		
		// The cloned sheet's first child must carry the UIGrid that receives buttons 11 onward.
		gridClone = grid_clone_go.transform.GetChild(0).gameObject;
		levelGrid2 = gridClone.GetComponent(typeof(UIGrid)) as UIGrid;
		
		List<string> tmp_Array = new List<string>();
		//get the level count
		tmp_Array = new List<string>(Galaxies[1].LEVEL_STRING.Replace(" ", string.Empty).Split(','));
		
		// Names come from Galaxies[1], so at least two galaxies must exist. Spaces are stripped,
		// the string is split on commas, and the list is padded with its last name up to twenty:
		// 14 names get six copies of the fourteenth.
		int lastID = tmp_Array.Count;
		for(int i = tmp_Array.Count; i < 20; i++){
			tmp_Array.Add(tmp_Array[lastID-1]);
		}
		
		totalStarsCollected = 0;
		int ID = 0;
		foreach(string LevelName in tmp_Array){
			ID++;
			// This sum is discarded, because INIT_LEVELS resets the total.
			int lvl_active = PlayerPrefs.GetInt("LVL_" + LevelName + "_stars", 0);
			totalStarsCollected += lvl_active;
			GameObject levelTemplate = (GameObject)Instantiate(LevelGameObject);
			
			// Buttons 1 to 10 go on the first grid and later ones on the cloned grid.
			if(ID <= 10)
				levelTemplate.transform.parent = levelGrid.transform;
			else
				levelTemplate.transform.parent = levelGrid2.transform;
			
			levelTemplate.transform.transform.localPosition = Vector3.zero;
			levelTemplate.transform.localScale = LevelGameObject.transform.localScale;
			// Zero-padded names such as "007" sort alphabetically in level order.
			levelTemplate.name = ID.ToString().PadLeft(3, '0');
			levelTemplate.SetActive(true);
			
			//get the nwLevelObject component and store it in the levelHolder_arr
			nwLevelObject lLO = levelTemplate.GetComponent(typeof(nwLevelObject)) as nwLevelObject;
				// INIT_LEVELS reads slot ID - 1 for level ID.
				levelHolder_arr[ID-1] = lLO;
				
			lLO.goldenWatch.gameObject.SetActive(false);
			
			lLO.levelLabel.text = ID.ToString();
			
			lLO.border.color = Color.gray;
			
			lLO.lvlName = "LVL_" + LevelName;
			
			//hide the icon and use the diamond to display the locked levels
			lLO.levelImageHolder.gameObject.SetActive(false);
			
			Vector3 lockPos = lLO.levelLock.transform.localPosition;
			// The lock offset cycles every four buttons: IDs 1, 2, 3 and 4 give 20, 12, 4 and -4,
			// and ID 5 starts again at 20.
			float tpLockPos = 20-((ID-1)%4)*8;
			lockPos.x = tpLockPos;
			lLO.levelLock.transform.localPosition = lockPos;
			
			Vector3 locPos = lLO.meshHolder.gameObject.transform.localPosition;
			lLO.levelLabel.alpha = 0.25f;
			lLO.border.gameObject.SetActive(false);
			lLO.levelImageHolder.alpha = 0.5f;
			
			// This x is overwritten two lines down by -tpLockPos / 4, so ID 1 ends at -5; y drops
			// by 15.
			locPos.x = tpLockPos;
			locPos.y = locPos.y - 15;
			locPos.x = -tpLockPos/4f;
			lLO.meshHolder.gameObject.transform.localPosition = locPos;
		}
		#endregion
		
		// Repositioning after every button is parented lets each grid lay out its children in
		// cells.
		levelGrid.Reposition();
		levelGrid2.Reposition();
	}
	#region DRAG PANEL
	public 	TweenPosition levelPosTween;
	public	UIDraggablePanel upDragP;

	
	public void updateDragPanel(){
	
	}
	
	#endregion

	
	Vector2 offset = Vector2.zero;
	/// <summary>
	/// dir is press x minus release x, positive for a leftward swipe. A target below -100 means the
	/// second page is showing, so only a rightward swipe acts there, and only a leftward one acts
	/// on the first page.
	/// </summary>
	public void TOGGLE_PAGE(float dir){
		if(levelPosTween.to.x < -100){
			if(dir < 0)
				PREV_PAGE();
		}else{
			if(dir > 0)
				NEXT_PAGE();
		}
	}
	
	public void NEXT_PAGE(){
		// Ignored once the panel is at or past -100; otherwise the panel tweens from 0 to 99% of
		// P2offset to the left.
		if(levelPosTween.gameObject.transform.localPosition.x <= -100)
			return;
		
		levelPosTween.to.x = -P2offset*0.99f;
		levelPosTween.from.x = 0;
		levelPosTween.enabled = true;
		levelPosTween.Reset();
	}
	
	/// <summary>
	/// Snaps straight to the first page without enabling the tween.
	/// </summary>
	public 	void FIRST_PAGE(){
		offset.x = 0f;
		levelPosTween.from.x = 0;
		levelPosTween.to.x = 0;
		
		levelPosTween.gameObject.transform.localPosition = new Vector3(0, 0, 0);
	}
	
	public void PREV_PAGE(){	
		// Ignored while the panel x is -1 or more, which is the first page.
		if(levelPosTween.gameObject.transform.localPosition.x >= -1)
			return;
		
		levelPosTween.from.x = -P2offset*0.99f;
		levelPosTween.to.x = 0;
		levelPosTween.enabled = true;
		levelPosTween.Reset();
	}

	
	public MENU menuScript;
	/// <summary>
	/// Works in several passes over the galaxy's level list: thumbnails first, then a scan for the
	/// last starred level, then the display pass.
	/// </summary>
	public void INIT_LEVELS(){
		lastLevelWithStars = -1;
		string storeNextLVL = string.Empty;
		
		totalStarsCollected = 0;
		GalaxyLevels tmpGal = null;
		
		foreach(GalaxyLevels gal in Galaxies){
			// Names are matched case-insensitively and the first match wins; tmpGal stays null
			// when no name matches.
			if(gal.GalaxyName.ToLower() == Galaxy.currentGalaxy.galaxyName.ToLower()){
				tmpGal = gal;
				break;
			}
		}
		
		// These checks only log, and only in development builds; execution continues afterwards.
		if(Debug.isDebugBuild){
			if(tmpGal == null)
				Debug.LogError("Galaxy is not found!");
			if(tmpGal.LEVEL_STRING.Length < 1)
				Debug.LogError("Galaxy Levels are empty");
		}
		
		string[] levelCount = tmpGal.LEVEL_STRING.Replace(" ", string.Empty).Split(',');
		
		//correct widget size and scale for preview mode
		if(menuScript.activeGalaxy.galaxyState == Galaxy.GALAXY_STATE.PREVIEW){
			// Same sizing as xStart, with the cell height cut to 85%, so 240 becomes 204.
			float cellWidth 		= Mathf.Clamp((float)Screen.width/(float)Screen.height*100f, 140, 200);
			float cellHeigt 		= Mathf.Clamp((1f+(float)Screen.height/(float)Screen.width)*100f, 200, 220)*1.2f;		
			
			cellHeigt *= 0.85f;
			levelGrid.cellHeight = cellHeigt;
			levelGrid.cellWidth = cellWidth;
		}
		
		int levelCounter = 0;
		foreach(string LevelName in levelCount){
			levelCounter++;			
			int lvl_active = PlayerPrefs.GetInt("LVL_" + LevelName + "_stars", 0);
			totalStarsCollected += lvl_active;
		
			nwLevelObject timeLO = levelHolder_arr[levelCounter-1];
			
			// Reactivates the slot of each listed level; slots past the end of the list keep the
			// state they already had.
			if(!timeLO.gameObject.activeSelf){
				timeLO.gameObject.SetActive(true);
			}
			
			int progressVar = int.Parse((levelCounter-1).ToString());
			
			// The index is zero-based and four digits long. A thumbShortName of "AJ" on the third
			// level gives "COLOR_AJ_0002", which the replacements turn into "COLOR_AS_0002"; every
			// "J_" or "K_" in the string is replaced.
			string thumbUrl = "COLOR_"+tmpGal.thumbShortName+"_"+ progressVar.ToString().PadLeft(4, '0');
			
			thumbUrl = thumbUrl.Replace("J_", "S_");
			thumbUrl = thumbUrl.Replace("K_", "S_");
			
			// Missing names fall back to defaultThumb, and the mask uses the matching "ALPHA"
			// name. Any exception is swallowed, so one failing slot does not stop the loop.
			try{
				timeLO.thumbnail.renderer.material.mainTexture 	= getGalaxyThumb(thumbUrl);
				timeLO.thumbnail.renderer.material.SetTexture("_Mask",getGalaxyThumb(thumbUrl.Replace("COLOR", "ALPHA")));	
			}catch{}
		}
		

		
		levelCounter = 0;
		List<string> tmp_Array = new List<string>();
		//get the level count
		tmp_Array = new List<string>(tmpGal.LEVEL_STRING.Replace(" ", string.Empty).Split(','));
	
		
		// Reset again so that the display pass recounts from zero.
		totalStarsCollected = 0;
		
		// One-based position of the last level with any stars; 0 when no level has stars.
		int lvlCompletedLastL = 0;
		
		
		//get amount of stars collected
		foreach(string LevelName in tmp_Array){
			levelCounter++;
			int lvl_active = PlayerPrefs.GetInt("LVL_" + LevelName.Trim() + "_stars", 0);
			
			if(lvl_active > 0)
				if(levelCounter > lvlCompletedLastL){
					lvlCompletedLastL = levelCounter;
				}
		}
		levelCounter = 0;
		//display
		foreach(string LevelName in tmp_Array){
			levelCounter++;
			int lvl_active = PlayerPrefs.GetInt("LVL_" + LevelName.Trim() + "_stars", 0);
			totalStarsCollected += lvl_active;
		
			nwLevelObject levelObj = levelHolder_arr[levelCounter-1];
			int watchRes = PlayerPrefs.GetInt("LVL_" + LevelName.Trim() + "_medal", 0);
			
			//write the level name to the prefabs
			levelObj.lvlName = "LVL_" + LevelName.ToString();
			
			// Fills the first lvl_active sprites, so 2 stars show filled, filled, empty.
			for(int i = 0; i < 3; i++){
				if(i < lvl_active)
					levelObj.levelStars[i].spriteName = "starFilledNew";
				else
					levelObj.levelStars[i].spriteName = "starEmptyNew";
			}
			
			//check if level is locked or not
			levelObj.levelActive = true;
			// Later rules override earlier ones. A level is unlocked if it has stars, and also up
			// to one past the furthest starred level seen so far, or right after
			// lvlCompletedLastL. Outside AVAILABLE every level is locked, and preview then opens
			// only the first three. With stars on levels 1, 2 and 5, level 3 opens, level 4 stays
			// locked and level 6 opens.
			if(lvl_active <= 0)
				levelObj.levelActive = false;
			else if ( lastLevelWithStars < levelCounter -1 ){
				lastLevelWithStars = levelCounter -1;
			}
			
			levelObj.thumbnail.transform.localScale = new Vector3(170f, 170f, 170f);
			
			levelObj.levelID = levelCounter;
			
			storeNextLVL += levelObj.lvlName + "&";
			
			levelObj.bgBlob.renderer.material.color = tmpGal.borderColorActive;
			levelObj.levelImageHolder.color = tmpGal.borderColorDefault;
			
			for(int i = 0; i < 3; i++){
				levelObj.levelStars[i].alpha = 1f;
			}
			
			levelObj.thumbnail.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			//mark the levels up to the one after the last level with stars as active
			if(levelCounter <= lastLevelWithStars + 2){
				levelObj.levelActive = true;	
			}
			
			//the level after the last completed one is always open
			if(levelCounter == lvlCompletedLastL+1){
				levelObj.levelActive = true;
			}
				
			// Outside the AVAILABLE state every level is locked, overriding the rules above.
			if(Galaxy.currentGalaxy.galaxyState != Galaxy.GALAXY_STATE.AVAILABLE)
				levelObj.levelActive = false;
			
			//show the golden watch if we completed the level in time/steps
			if(watchRes > 0 && levelObj.levelActive)
				levelObj.goldenWatch.gameObject.SetActive(true);
			else if(levelObj.goldenWatch.gameObject.activeSelf)
				levelObj.goldenWatch.gameObject.SetActive(false);
			
			
			// This check reads menuScript.activeGalaxy, while the AVAILABLE check above reads
			// Galaxy.currentGalaxy.
			if(menuScript.activeGalaxy.galaxyState == Galaxy.GALAXY_STATE.PREVIEW){
				if(levelCounter < 4)
					levelObj.levelActive = true;
				else
					levelObj.levelActive = false;
			}

			// The unlocked level right after the last starred one gets the highlight: stars
			// hidden, brighter image, background blob shown and thumbnail scale 185. With no stars
			// at all, this is level 1.
			if(levelCounter == lvlCompletedLastL+1 && levelObj.levelActive){
				levelObj.levelImageHolder.alpha = 1f;
				for(int i = 0; i < 3; i++){
					levelObj.levelStars[i].gameObject.SetActive(false);
				}
				levelObj.levelImageHolder.gameObject.SetActive(true);
				
				levelObj.levelImageHolder.color = tmpGal.borderColorDefault;
				// Multiplying a Color scales all four channels, alpha included.
				levelObj.levelImageHolder.color *= 1.5f; 
				levelObj.bgBlob.SetActive(true);
				
				levelObj.thumbnail.renderer.material.SetFloat("_Alpha", 1f);
				levelObj.thumbnail.renderer.material.SetColor("_Color", new Color(0f, 0f, 0f, 0f));
				levelObj.thumbnail.renderer.material.SetColor("_BorderColor", tmpGal.borderColorActive);
				levelObj.thumbnail.transform.localScale = new Vector3(185f, 185f, 185f);
					
			}else if(levelObj.levelActive){
				
				// Other unlocked levels show their stars, hide the blob and draw the image at 0.4
				// alpha.
				levelObj.levelImageHolder.gameObject.SetActive(true);
				for(int i = 0; i < 3; i++){
					levelObj.levelStars[i].gameObject.SetActive(true);
				}
				
				if(levelObj.bgBlob.activeSelf)
					levelObj.bgBlob.SetActive(false);
					
				levelObj.thumbnail.renderer.material.SetFloat("_Alpha", 1f);
				levelObj.thumbnail.renderer.material.SetColor("_Color", new Color(0f, 0f, 0f, 0f));
				Color alphaCol = tmpGal.borderColorDefault;
				
				levelObj.thumbnail.renderer.material.SetColor("_BorderColor", alphaCol);
				levelObj.levelImageHolder.alpha = 0.4f;
			}else{
				// Locked levels get hidden, faded stars and a thumbnail shrunk to 162, lowered by
				// 5 and drawn at a quarter alpha.
				for(int i = 0; i < 3; i++){
					levelObj.levelStars[i].gameObject.SetActive(false);
				}
				
				levelObj.thumbnail.transform.localPosition = new Vector3(0f, -5f, 0f);
				
				levelObj.levelImageHolder.gameObject.SetActive(true);
				for(int i = 0; i < 3; i++){
					levelObj.levelStars[i].alpha = 0.25f;
				}
				
				levelObj.thumbnail.transform.localScale = new Vector3(162f, 162f, 162f);
				
				levelObj.thumbnail.renderer.material.SetFloat("_Alpha", 1f*0.25f);
				levelObj.thumbnail.renderer.material.SetColor("_Color", Color.white);
				levelObj.thumbnail.renderer.material.SetColor("_BorderColor", new Color(0f, 0f, 0f, 0.5f));

				if(levelObj.bgBlob.activeSelf)
					levelObj.bgBlob.SetActive(false);
			}
			
			// Preview hides the stars and the blob on every button, whatever was chosen above.
			if(menuScript.activeGalaxy.galaxyState == Galaxy.GALAXY_STATE.PREVIEW){
				for(int i = 0; i < 3; i++){
					levelObj.levelStars[i].gameObject.SetActive(false);
				}
				levelObj.bgBlob.SetActive(false);
			}
			
			// A fallback thumbnail gets half the alpha set above, so 0.25 becomes 0.125 on a
			// locked level.
			if(levelObj.thumbnail.renderer.material.mainTexture == defaultThumb){
				float alphaValue = levelObj.thumbnail.renderer.material.GetFloat("_Alpha");
				
				levelObj.thumbnail.renderer.material.SetFloat("_Alpha", alphaValue/2f);
			}
		}

		int maxstars = tmp_Array.Count*3;
		
		// Width is the star share of 700: 12 of 30 stars gives 280.
		progressBar.width = (int)((float)totalStarsCollected/(float)maxstars*700f);
		progressText.text = totalStarsCollected.ToString() + "/" + maxstars.ToString();
		
		for(int i = 0; i < cupTextures.Length; i++){
			Vector3 cupCollectionPosition = cupTextures[i].transform.localPosition;
			// Cup i sits at its "award" pref, defaulting to 30 + 15i, plus (i - 1) * 5, scaled by
			// 550 / maxstars. Cup 0 with no pref and ten levels gives 25 * 550 / 30 = 458.3.
			cupCollectionPosition.x = (PlayerPrefs.GetInt("award" + i.ToString(), 30+i*15)+(i-1)*5)*550f/maxstars;
			
			cupTextures[i].transform.localPosition = cupCollectionPosition;
		}
		
		// Drops the trailing "&", so "LVL_a&LVL_b&" becomes "LVL_a&LVL_b". Split always yields at
		// least one name, so the string is never empty here.
		storeNextLVL = storeNextLVL.Substring(0, storeNextLVL.Length-1);
		PlayerPrefs.SetString("galaxy_history", storeNextLVL);
				
		gameObject.transform.Translate(Vector3.zero);
	}
}

/// <summary>
/// Inspector data for one galaxy. GalaxyName is matched case-insensitively by INIT_LEVELS,
/// LEVEL_STRING holds comma-separated level names, thumbShortName builds thumbnail names, and the
/// two colours style the buttons.
/// </summary>
[System.Serializable]
public class GalaxyLevels{
	
	[System.NonSerialized]
	public int currentActiveLevel = 0;
	public	string	GalaxyName;
	public 	string LEVEL_STRING = string.Empty;
	public	string	thumbShortName;
	public	Color	borderColorDefault;
	public	Color	borderColorActive;
}
