/*
 * Destroys its own GameObject as soon as Start runs.
 */
using UnityEngine;

public class overrideCamFollow : MonoBehaviour {
	
	public nwLookAtObject lookAt;
	
	void Start () {

		Destroy(gameObject);
	}
}
