/*
 * Hides the widget briefly whenever the sine falls below -0.8, once every 2π seconds.
 */
using UnityEngine;

public class nwRecBlink : MonoBehaviour {

	public UIWidget wd;
	
	void Update () {
		wd.alpha = Mathf.Clamp01((1 + Mathf.Sin(Time.time))*5);
	}
}
