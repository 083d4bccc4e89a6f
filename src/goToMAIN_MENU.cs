/*
 * On button release, records which menu screen to open under the PlayerPrefs key "menu" and loads
 * the MAIN scene.
 */
using UnityEngine;

public class goToMAIN_MENU : MonoBehaviour {

	public enum actionType{
		FULL_LOAD ,
		GALAXY_SELECTION,
		LEVEL_SELECTION,
	}

	public actionType menuActionType = actionType.FULL_LOAD;
	
	private void OnPress(bool down){
		
		if (!down) goToMenu(menuActionType);
		
	}

	private static void goToMenu(actionType menuActionType){
		
		// FULL_LOAD maps to 0, galaxy selection to 1 and level selection to 2.
		int MENU_TYPE = 0;
		if (menuActionType == actionType.GALAXY_SELECTION)
			{MENU_TYPE = 1;}
		else if (menuActionType == actionType.LEVEL_SELECTION)
			{MENU_TYPE = 2;}

		PlayerPrefs.SetInt("menu", MENU_TYPE);
		Application.LoadLevel("MAIN");
	}

}
