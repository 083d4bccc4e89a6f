/*
 * Fades a UI widget by how far a target sits horizontally, mirrored when invert is set.
 */
using UnityEngine;

public class nwMenuArrow : MonoBehaviour {

	public bool invert = false;

	UIWidget uiTex;
	float SW;
	public Transform target;

	void Start () {
		uiTex = GetComponent(typeof(UIWidget)) as UIWidget;
		SW = (Screen.width / 2f);
	}

	void FixedUpdate () {
		if (!invert) {
			// Alpha runs from 0.01 to about 0.677; with SW 400 and x 100, 0.5/1.5+0.01 ≈ 0.343.
			uiTex.alpha = Mathf.Clamp01 ((SW + target.localPosition.x) / 1000f) / 1.5f + 0.01f;
		} else {
			uiTex.alpha = Mathf.Clamp01 ((-SW - target.localPosition.x) / 1000f) / 1.5f + 0.01f;
		}
	}

}
