/*
 * On Start, applies one alpha value to whichever of the panel, widget and sprite are assigned,
 * then removes the component.
 */
using UnityEngine;

public class setAlphaAtStart : MonoBehaviour {

public UIPanel panel;
public UIWidget widget;
public UISprite sprite;

public float alpha = 1f;

	void Start () {
	
		if(panel != null)
			panel.alpha = alpha;
		if(widget != null)
			widget.alpha = alpha;
		if(sprite != null)
			sprite.alpha = alpha;
		Destroy(this);
	}
	
}
