/*
 * Destroys its own GameObject on Start, so the object lasts only until the end of its first frame.
 */
using UnityEngine;

public class showVungleAD : MonoBehaviour {

	void Start () {
	
		Destroy(gameObject);
	}
	
}
