/*
 * Wiggles the local rotation around its value at Start: x follows a sine of time and y follows a
 * cosine, each scaled by WiggleIntensity.
 */
using UnityEngine;

public class rotateWiggle : MonoBehaviour {

	public bool disableForPreview = false;

	public float[] WiggleIntensity = new float[3];
	public float[] WiggleSpeed = new float[3];

	private Vector3 initialRotation;
	private Vector3 nwVec3 = new Vector3();

	void Start () {
		initialRotation = transform.localEulerAngles;
	}
	
	void FixedUpdate () {
		nwVec3 = initialRotation;
		// Dividing the speed by 10 means a WiggleSpeed of 10 gives sin(time), a swing lasting
		// about 6.3 seconds.
		nwVec3.x += Mathf.Sin (Time.time * WiggleSpeed[0] / 10.0f) * WiggleIntensity[0];
		nwVec3.y += Mathf.Cos (Time.time * WiggleSpeed[1] / 10.0f) * WiggleIntensity[1];

		transform.localEulerAngles = nwVec3;
	}
}
