/*
 * Scales the object once by screen width in inches, then removes itself.
 */
using UnityEngine;

public class screenSizeScaler : MonoBehaviour {
	
	public float mult = 1;
	float dpi = 100;
	
	void Start () {
		
		if(Screen.dpi < 1000 && Screen.dpi > 100) //only in the sensible range
			dpi = Screen.dpi;
		
		// 1080 px at 400 dpi gives 2.7-3 = -0.3; with mult 1, that gives 0.994.
		float rat = (float)Screen.width / dpi - 3;
		
		rat = rat * mult / 50 + 1f;
		
		Vector3 newScale = transform.localScale;
		
		newScale *= rat;
		
		transform.localScale = newScale;	
		
		Destroy(this);
	}
	
	void Update () {
	
	}
}
