/*
 * Oscillates the local position around its starting point on each axis, after the frame's other
 * updates.
 */
using UnityEngine;

public class nwPositionWiggle : MonoBehaviour {

	public float []WiggleIntensity = new float[3];
	public float []WiggleSpeed = new float[3];
	
	Vector3 initialPos;
	
	void Start () {
		initialPos = transform.localPosition;
	}
	
	void LateUpdate () {
		
		Vector3 v2 = initialPos;
		// Speeds are divided by 10, so a speed of 10 gives one radian per second; z runs 1.5 times
		// faster.
		v2.x += Mathf.Sin(Time.time*WiggleSpeed[0]/10f)*WiggleIntensity[0];
		v2.y += Mathf.Cos(Time.time*WiggleSpeed[1]/10f)*WiggleIntensity[1];
		v2.z += Mathf.Sin(Time.time*1.5f*WiggleSpeed[2]/10f)*WiggleIntensity[2];	
		
		transform.localPosition = v2;
	}
}
