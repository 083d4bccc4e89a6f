/*
 * Bobs each listed object up and down around the local position captured in Start, using a sine
 * wave in FixedUpdate.
 */
using UnityEngine;

public class sineMove : MonoBehaviour {
	
	public GameObject[] objToMove;
	Vector3[] objPos;
	
	public float speed = 2;
	public float height = 1;
	public float freq = 10;
	
	void Start () {
	
		objPos = new Vector3[objToMove.Length];
				
		for(var c=0; c<objToMove.Length; c++){
			
			objPos[c] = objToMove[c].transform.localPosition;

		}
		
	}
	
	void FixedUpdate () {
		
		
		for(var c=0; c<objToMove.Length; c++){
		
			// c/freq becomes float division, so each object lags the previous one by 1/freq
			// radians, for example 0.1 with freq 10; height is the amplitude.
			objToMove[c].transform.localPosition =objPos[c] + Vector3.up * ( Mathf.Sin(Time.time * speed  + c/freq) * height);

		}
	}
}
