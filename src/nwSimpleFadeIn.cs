/*
 * Fades a set of widgets in after a delay each time the object is enabled. Each widget stops at 1,
 * or at its own alpha at enable time when useItemAlpha is set.
 */
using UnityEngine;

public class nwSimpleFadeIn : MonoBehaviour {

	public UIWidget [] widgetsToFade;
	public float delay=0, fadeSpeed = 2f;
	public bool hideAtStart = true;
	
	float began;
	float [] maxAlphas;
	float nAlpha;

	public bool useItemAlpha;
	
	void Awake () {
		maxAlphas = new float[widgetsToFade.Length];
	}

	void OnEnable () {
	
		began = Time.time;
		nAlpha = 1;
		int i = 0;
		foreach (UIWidget wd in widgetsToFade) {
			maxAlphas[i] = wd.alpha;
			if(!useItemAlpha)
				maxAlphas[i] = 1;
			i++;
		}
		
		if (hideAtStart) {
			foreach (UIWidget wd in widgetsToFade) {
				wd.alpha = 0 ;
			}
			// Without hideAtStart, nAlpha starts at 1, so widgets jump straight to their maximum.
			nAlpha = 0;
		}
	}
	
	void Update () {
		
		if ((Time.time - began) < delay)
			return;
		
		// Disables itself two seconds after the delay; fadeSpeed 2 reaches full alpha in half a
		// second.
		if((Time.time - (began+delay))>2)
			enabled = false;
		
		nAlpha += fadeSpeed * Time.deltaTime;
		int i =0;
		foreach (UIWidget wd in widgetsToFade) {
			wd.alpha = Mathf.Clamp(nAlpha, 0 , maxAlphas[i]);
			i++;
		}
	}
}
