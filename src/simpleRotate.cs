/*
 * Spins the object every frame by speed degrees per second around X, Y and Z; speed needs at least
 * three entries.
 */
using UnityEngine;

public class simpleRotate : MonoBehaviour {
	
	public float[] speed = new float[3];
	
	void Start () {
		
		
	}
	
	void Update () {
	
		transform.Rotate(speed[0] * Time.deltaTime, speed[1] * Time.deltaTime,  speed[2] * Time.deltaTime);
		
	}
}
