/*
 * On Awake, puts this object under the chosen transform, the main camera, or an object named
 * "LEVEL MAIN" when one exists.
 */
using UnityEngine;

public class nwReparent : MonoBehaviour {

	public enum enumTarget{NONE, CAMERA, LEVEL};

	public enumTarget specialTarget = enumTarget.NONE;
	public Transform reparentTo;

	void Awake () {

		/* To Make Things More Readable */

		if (specialTarget == enumTarget.NONE) {
			// With NONE and no transform assigned, the object keeps its current parent.
			if (reparentTo != null)
				transform.parent = reparentTo;

		} else if (specialTarget == enumTarget.CAMERA) {
			this.transform.parent = Camera.main.transform;

		} else if (specialTarget == enumTarget.LEVEL) {
			GameObject levelTemp = GameObject.Find ("LEVEL MAIN");

			if (levelTemp != null) {
				transform.parent = levelTemp.transform;
			}
		}
	}

}
