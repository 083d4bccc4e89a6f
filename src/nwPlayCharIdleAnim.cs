/*
 * Each enable sets the referenced animation to loop and restarts its idle clip.
 */
using UnityEngine;

public class nwPlayCharIdleAnim : MonoBehaviour {

	public Animation mAnim;
	void OnEnable () {
	
		mAnim.wrapMode = WrapMode.Loop;
		mAnim.Play ("idle");
	}
}
