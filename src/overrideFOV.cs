/*
 * Applies newFov to theCam once, then destroys its own GameObject.
 */
using UnityEngine;

public class overrideFOV : MonoBehaviour {

	public Camera theCam;
	public float newFov = 40.0f;
	void Start () {
		theCam.fieldOfView = newFov;
		Destroy(gameObject);
	}
}
