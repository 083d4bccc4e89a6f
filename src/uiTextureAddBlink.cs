using UnityEngine;

/// <summary>
/// Pulses the UITexture brightness for the tutorial pointer.
/// </summary>
public class uiTextureAddBlink : MonoBehaviour {

    //tutorial Pointer anim
	
	UITexture uiT;
	Color abc = Color.white;
	
	// Use this for initialization
	void Start () {
	
		uiT = GetComponent<UITexture>();
	}
	
	
	// Update is called once per frame
	void Update () {
	
		// Grey level runs 0..1 with period 2π/5 ≈ 1.26 s. Alpha stays at 1.
		abc.b = abc.g = abc.r = (Mathf.Sin(Time.time*5)+1)/2;
		uiT.color = abc;
	}
}
