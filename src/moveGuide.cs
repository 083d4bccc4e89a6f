/*
 * Places the guide 0.4 units below the character each time it is enabled.
 */
using UnityEngine;

public class moveGuide : MonoBehaviour {

	public nwGUI uiNW;
	
	private void OnEnable(){
		
		this.transform.position = uiNW.charScript.transform.position-Vector3.up/2.5f;

	}

}
