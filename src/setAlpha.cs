/*
 * Applies the configured alpha to xSprite when set_Alpha is called, and does nothing if no sprite
 * is assigned.
 */
using UnityEngine;

public class setAlpha : MonoBehaviour {

	public float alpha = 0f;
	public UISprite xSprite;	
	
	public void set_Alpha(){
		if(xSprite != null)
			xSprite.alpha = alpha;
	}
	
}
