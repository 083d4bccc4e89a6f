/*
 * Rewinds, enables and replays the tweener whenever this object is enabled.
 */
using UnityEngine;

public class resetTweenOnEnable : MonoBehaviour {

	public UITweener tweener;

	void OnEnable () {
		tweener.Reset();
		tweener.enabled = true;
		tweener.Play();
	}
}
