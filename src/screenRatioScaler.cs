/*
 * Multiplies the scale once by the aspect ratio plus bias, clamped to min and max, then removes
 * itself; 16:9 with bias 0 gives about 1.78.
 */
using UnityEngine;

public class screenRatioScaler : MonoBehaviour {
	
	
	public float bias;
	public float max =100, min = .5f, mult = 1;
	
	void Start () {
		
		float ratio = (float)Screen.width / (float)Screen.height;
		
		Vector3 newScale = transform.localScale;
		
		newScale *= Mathf.Clamp(ratio + bias,min,max);
		
		transform.localScale = newScale;	
	
		Destroy(this);
	}
	
	void Update () {
	
	}
}
