/*
 * On press, sets the character's skipMove flag and activates the guide object.
 */
using UnityEngine;

public class guideEnable : MonoBehaviour {

	public GameObject gObject;
	public nwCharacter charScript;
	
	private void OnPress()
	{
		charScript.skipMove = true;
		gObject.SetActive(true);
	}
}
