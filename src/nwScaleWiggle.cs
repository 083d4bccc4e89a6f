/*
 * Oscillates the local scale around its starting value each frame, on each axis separately or on x
 * alone copied to all three when uniform.
 */
using UnityEngine;

public class nwScaleWiggle : MonoBehaviour {

	public bool uniform = true;
	public float []WiggleIntensity = new float[3];
	public float []WiggleSpeed = new float[3];
	
	Vector3 initialScale;

	void Start () {
		initialScale = transform.localScale;
	}
	
	void Update () {
		
		// Main Wiggle Code
		Vector3 v2 = initialScale;
		v2.x += Mathf.Sin (Time.time * WiggleSpeed [0] / 10f) * WiggleIntensity [0];
		if (!uniform) {
			v2.y += Mathf.Cos (Time.time * WiggleSpeed [1] / 10f) * WiggleIntensity [1];
			v2.z += Mathf.Sin (Time.time * 1.5f * WiggleSpeed [2] / 10f) * WiggleIntensity [2];	
		} else {
			// Uniform mode ignores the y and z speed and intensity entries.
			v2.y = v2.z = v2.x;
		}
		transform.localScale = v2;
	}
}
