/*
 * Rotates the object each frame by per-axis speeds in degrees per second.
 */
using UnityEngine;

public class nwSpinAndOrient : MonoBehaviour {

	public float []rotateSpeed = new float[3];
	
	void Start () {
		
	}
	
	void Update () {
		
		transform.Rotate (rotateSpeed [0] * Time.deltaTime, rotateSpeed [1] * Time.deltaTime, rotateSpeed [2] * Time.deltaTime);
	}
}
