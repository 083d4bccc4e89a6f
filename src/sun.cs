/*
 * Shifts the object left at start by 150 units per point of aspect ratio above 0.75; 16:9 moves it
 * about 154 units.
 */
using UnityEngine;

public class sun : MonoBehaviour {
	
	void Start () {
		
		Vector3 nnpos = transform.localPosition;
		nnpos.x -= ((float)Screen.width / (float)Screen.height - .75f) * 150;
		transform.localPosition = nnpos;
		
	}
}
