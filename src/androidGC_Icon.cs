using UnityEngine;

public class androidGC_Icon : MonoBehaviour {
public UITexture tex;
public Texture androidTex;
	// Use this for initialization
	void Start () {
		// Swaps in the Android texture once; the component then removes itself.
		tex.mainTexture = androidTex;
		Destroy(this); //no need for this script to stay alive after
	}
}
