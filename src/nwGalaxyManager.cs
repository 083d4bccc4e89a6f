/*
 * Builds the galaxy menu: Awake clones the template GalaxyObj once per listed galaxy under the
 * same parent and links each clone to its Galaxy data, then Start styles every clone by its state,
 * hides the template and lays the grid out again. initGalaxyGraphics depends on the list Awake
 * fills, so Awake must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class nwGalaxyManager : MonoBehaviour
{
	public GameObject GalaxyObj;
	public nwLevelSelection levelSelector;
	public Material[] rewards;
	public Galaxy[] galaxies;
	public UIDraggablePanel dragPanel;
	public UIGrid grid;
	[System.NonSerialized]
	public List<galaxyInstance> galaxyInstanceObject;
	
	/// <summary>
	/// Hooked to the drag panel's onDragFinished in Awake, so a sound plays each time a drag ends.
	/// </summary>
	public void finished()
	{
		audio.Play();
	}
	void dragFX()
	{
	}
	public void Awake()
	{
		dragPanel.onDragFinished+=finished;
		galaxyInstanceObject=new List<galaxyInstance>();
		int galaxyIndex=0;
		
		foreach(Galaxy g in galaxies)
		{
			// Entries with names shorter than three characters are skipped entirely; hidden ones
			// still advance galaxyIndex but get no menu item.
			if(g.galaxyName.Length<3)
				continue;
			
			galaxyIndex++;
			
			if(g.hideGalaxy)
				continue;
			
			GameObject spaceitem=Instantiate(GalaxyObj) as GameObject;
			spaceitem.transform.parent=GalaxyObj.transform.parent;
			spaceitem.transform.position=GalaxyObj.transform.position;
			spaceitem.transform.localScale=GalaxyObj.transform.localScale;
			
			galaxyInstance go=spaceitem.GetComponent(typeof(galaxyInstance)) as galaxyInstance;
			
			go.galaxyTexture=g.galaxyTexture;
			go.galaxy_name=g.galaxyName;
			go.GALAXY=g;
			
			galaxyInstanceObject.Add(go);
			
			int galaxyProgress=go.galaxyProgress;
			
			if(galaxyProgress>PlayerPrefs.GetInt("award0",30))//if finished
			{
				int cupIndex=-1;
				for(int i=0;i<3;i++)
				{
					int enough=PlayerPrefs.GetInt("award"+i.ToString(),100);
					
					if(galaxyProgress>=enough)
					{
						cupIndex++;
					}
				}
				
				cupIndex=Mathf.Clamp(cupIndex,0,2);
			
			}
			
		}
	}
	// Use this for initialization
	void Start ()
	{
		initGalaxyGraphics();
		GalaxyObj.SetActive(false);
		
		grid.Reposition();
	}
	public void initGalaxyGraphics()
	{
		// With fewer than two instances the scene is reloaded and an error logged; the loop below
		// still runs over whatever the list holds.
		if(galaxyInstanceObject==null || galaxyInstanceObject.Count<2)
		{
			Application.LoadLevel(Application.loadedLevel);
			Debug.LogError("Galaxyinstanceobject not initialized");
		}
		
		foreach(galaxyInstance g in galaxyInstanceObject)
		{
			galaxyInstance galaxyI=g;
			Galaxy galaxy=g.GALAXY;
			bool error=false;
			
			// Any missing reference sets error and logs a numbered message; such an item is left
			// as instantiated, with no state applied.
			if(galaxyI.priceTag==null)
			{error=true;
				Debug.LogError("problem 1");}
			if(galaxyI.lockedObject==null)
			{error=true;
				Debug.LogError("problem 3");}
			if(galaxyI.previewTag==null)
			{error=true;
				Debug.LogError("problem 4");}
			if(galaxyI.itemText==null)
			{error=true;
				Debug.LogError("problem 5");}
			if(galaxyI.galaxy_name==null)
			{error=true;
				Debug.LogError("problem 6");}
			if(galaxyI.priceTag==null)
			{error=true;
				Debug.LogError("problem 7");}
			if(galaxyI.ProgressBar==null)
			{error=true;
				Debug.LogError("problem 8");}
			if(galaxyI.GALAXY==null)
			{error=true;
				Debug.LogError("problem 11");}
			if(galaxyI.galaxy_name==null)
			{error=true;
				Debug.LogError("problem 14");}
			if(galaxyI.galaxyTexture==null)
			{error=true;
				Debug.LogError("problem 15");}
			
			if(error)
			{
				
			}
			else
			{
				switch(galaxy.galaxyState)
				{
				case Galaxy.GALAXY_STATE.PREVIEW:
					galaxyI.priceTag.SetActive(false);
					galaxyI.galaxyProgress=0;
					galaxyI.lockedObject.SetActive(false);
					galaxyI.previewTag.SetActive(true);
					galaxyI.itemText.gameObject.SetActive(false);
					break;
					
				// Progress sums "LVL_<level>_stars" over the levels of the GalaxyLevels entry
				// whose GalaxyName matches; LEVEL_STRING loses its spaces and is split on commas,
				// so "a, b, c" gives three levels. Stars are summed only for two or more levels,
				// and with no matching entry both levelsTotal and progress are 0.
				case Galaxy.GALAXY_STATE.AVAILABLE:
					galaxyI.ProgressBar.SetActive(true);
					
					galaxyI.previewTag.SetActive(false);
					
					int galaxyProgress=0;
					int levelsCount=0;
					List<string> levels=new List<string>();
					foreach(GalaxyLevels gl in levelSelector.Galaxies)
					{
						if(gl.GalaxyName==galaxy.galaxyName)
						{
							levels=new List<string>( gl.LEVEL_STRING.Replace(" ",string.Empty).Split(new char[1]{','}) );
							break;
						}
					}
					if(levels.Count>1)
					{
						foreach(string level in levels)
						{
							levelsCount++;
							
							int levelStarsCollected=PlayerPrefs.GetInt("LVL_"+level.Trim()+"_stars",0);
							galaxyProgress+=levelStarsCollected;
						}
					}
					galaxyI.priceTag.SetActive(false);
					galaxyI.previewTag.SetActive(false);
					galaxyI.levelsTotal=levels.Count;
					galaxyI.galaxyProgress=galaxyProgress;
					galaxyI.lockedObject.SetActive(false);
					galaxyI.itemText.gameObject.SetActive(false);
					break;
					
				// Locked and store items both set isLocked; a locked one shows the lock overlay, a
				// store item shows the price tag instead.
				case Galaxy.GALAXY_STATE.LOCKED:
					galaxyI.previewTag.SetActive(false);
					galaxyI.isLocked=true;
					galaxyI.ProgressBar.SetActive(false);
					galaxyI.lockedObject.SetActive(true);
					
					break;
					
				case Galaxy.GALAXY_STATE.STORE_ITEM:
					
					galaxyI.previewTag.SetActive(false);
					galaxyI.isLocked=true;
					galaxyI.lockedObject.SetActive(false);
					
					galaxyI.priceTag.SetActive(true);
					galaxyI.ProgressBar.SetActive(false);  
					break;
					
				// Only the preview tag and progress bar are hidden; other children keep the
				// template's setting.
				case Galaxy.GALAXY_STATE.COMING_SOON:
					
					galaxyI.previewTag.SetActive(false);
					
					galaxyI.ProgressBar.SetActive(false);
					
					break;
				}
			}
			
		}
	}
}
