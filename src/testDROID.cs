/*
 * Sets the static testingEnabled flag, wipes all saved PlayerPrefs on Start and, if asked, marks
 * every galaxy in galaxyman as available.
 */
using UnityEngine;

public class testDROID : MonoBehaviour {
	
	public static bool testingEnabled = false;
	
	public bool unlockGalaxies = false;
	
	public nwGalaxyManager galaxyman;
	
	void Start () {
		testingEnabled = true;
		
		PlayerPrefs.DeleteAll();
		
		if(unlockGalaxies && galaxyman != null)
			foreach(Galaxy g in galaxyman.galaxies)
			{
				g.galaxyState = Galaxy.GALAXY_STATE.AVAILABLE;
			}
		
	}
	
	
	
}
