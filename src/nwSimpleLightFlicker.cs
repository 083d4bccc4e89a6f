/*
 * Swings the light intensity on a sine around its starting value, offset by bias and scaled by
 * intensity.
 */
using UnityEngine;

public class nwSimpleLightFlicker : MonoBehaviour {

	public float intensity=1, frequency=1, bias;
	
	float initIntens;
	
	void Start () {
		initIntens = light.intensity;
	}
	
	void Update () {
		light.intensity = initIntens + (Mathf.Sin(Time.time*frequency)+bias) * intensity;
	}
}
