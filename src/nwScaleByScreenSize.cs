/*
 * Sets a uniform scale once from the screen's physical height, larger on smaller screens (3 inches
 * gives 1.25), then removes itself.
 */
using UnityEngine;

public class nwScaleByScreenSize : MonoBehaviour {

	float dpi = 126f, screenHeight = 5f;

	void Start () {
		
		if(Screen.dpi > 100f & Screen.dpi < 500f)
			dpi = Screen.dpi;

		screenHeight = (Screen.height/dpi);
		float n = 5 - Mathf.Clamp(screenHeight, 1.5f, 4.0f);
		
		transform.localScale = Vector3.one* Mathf.Clamp((n+3f)/4,1f,3f);
		
		Destroy(this);
	}
}
