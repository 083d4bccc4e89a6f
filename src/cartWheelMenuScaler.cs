using UnityEngine;

public class cartWheelMenuScaler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	// Scale is about 1.03 at x=0, 0.87 at x=2, and 0.7 from |x|=4 on.
	float scale = 0.7f + Mathf.Clamp01 (1-Mathf.Abs(transform.position.x)/4)/3;
	transform.localScale = new Vector3(scale,scale,scale);
	}
}
