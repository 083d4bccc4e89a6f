/*
 * Cycles the light color each physics step: red 0 to 2/3, blue 0.25 to 1.25, green half of blue.
 */
using UnityEngine;

public class nwOrbLightAnimator : MonoBehaviour {
	
	Color orbColor = Color.black;

	void Start () {
	
	}
	
	void FixedUpdate () {
		orbColor.r = (Mathf.Sin (Time.time * 5f)+1)/3f;
		orbColor.b = (Mathf.Cos (Time.time * 5f)+1.5f)/2f;
		orbColor.g = orbColor.b/2f;
		light.color = orbColor;
	}
}
