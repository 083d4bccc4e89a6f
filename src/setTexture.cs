/*
 * Swaps this renderer's material texture once at start, then removes the component.
 */
using UnityEngine;

public class setTexture : MonoBehaviour {
	
	public Texture2D newTexture;

	void Start () {
	
		renderer.material.mainTexture = newTexture;
		
		Destroy(this);
		
	}
	
}
