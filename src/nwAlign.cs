/*
 * On start, optionally sets local x from the anchor's x shifted left by xOffset times its
 * magnitude, then removes itself.
 */
using UnityEngine;

public class nwAlign : MonoBehaviour {
	public UIAnchor alignBy;
	public float xOffset;
	public bool x = false , y = false;
	void Start () {
		Vector3 vp = transform.localPosition;
		// For example, anchor x 400 with offset 0.1 gives 360, and anchor x -400 gives -440.
		if (x) vp.x = alignBy.transform.localPosition.x - alignBy.transform.localPosition.x*xOffset * Mathf.Sign(alignBy.transform.localPosition.x);
		transform.localPosition = vp;
		Destroy(this);
	}
	
	
	void Update () {
	
	}
}
