using UnityEngine;

public class testerase : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// Logs the world position every frame.
		Debug.Log(transform.position);
	}
}
