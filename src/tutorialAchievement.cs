using UnityEngine;
using System.Collections;

public class tutorialAchievement : MonoBehaviour{
	
	nwGUI nwUI;
	
	IEnumerator Start () 
	{
		// Needs an object named "USER INTERFACE" carrying nwGUI; without it this throws before the
		// try block.
		nwUI = GameObject.Find("USER INTERFACE").GetComponent(typeof(nwGUI)) as nwGUI;
		
		yield return new WaitForSeconds(1f);
		
		try{
			// Reports only while the flag is unset, but always in debug builds. A throw leaves the
			// flag unset, so the next start reports again.
			if(PlayerPrefs.GetInt("spacecadet", 0) != 1 || Debug.isDebugBuild)
			{
				nwUI.nwSocial.ReportProgress("spacecadet", 100, (bool result) => 
					{
						return;
					});	
			}
		}catch{ yield break; }
		
		PlayerPrefs.SetInt("spacecadet", 1);
	}
}
