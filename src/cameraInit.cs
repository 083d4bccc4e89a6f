using UnityEngine;

public class cameraInit : MonoBehaviour {
public float zoomOut;
	// Use this for initialization
	void Start () {
	// Pulls the main camera back along local z by zoomOut, once at start.
	Camera.main.transform.localPosition += new Vector3(0,0,-zoomOut);
	}
}
