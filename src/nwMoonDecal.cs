using UnityEngine;

public class nwMoonDecal : MonoBehaviour {
	
	void Start () {
		
		// If exists, link to 'LEVEL' empty game object
		GameObject levelTemp = GameObject.Find ("LEVEL");
		
		// Parenting to LEVEL makes the decal follow the level's rotation; without LEVEL it stays
		// where it is.
		if (levelTemp != null) {
			transform.parent = levelTemp.transform;
		}
	}
	
	void FixedUpdate () {
		// Turns the decal toward the camera every physics step so it always faces the viewer.
		transform.LookAt(Camera.main.transform.position);
	}
}
