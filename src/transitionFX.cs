/*
 * Plays a one-shot flash. Each Start call restarts the timer, the _TintColor alpha rises and falls
 * along half a sine over 1/speed seconds, and the object deactivates after 2/speed seconds.
 */
using UnityEngine;

public class transitionFX : MonoBehaviour {
	
	float startTime;
	Vector3 localscale;
	
	
	Color nwcol;
	public float speed = 1;
	
	
	void Awake(){
		localscale = transform.localScale;
	}
	
	public void Start () {
	
		startTime = Time.time;
		nwcol = renderer.material.GetColor("_TintColor");
		
		
	}
	
	void Update () {
	
		// With speed 1, alpha is 0 at the start, 1 at 0.5 s and 0 from 1 s until deactivation at 2
		// s.
		float sinCol = Mathf.Sin(Mathf.Clamp01(speed *(Time.time - startTime)) * Mathf.PI);
		nwcol.a = sinCol;
		
		Vector3 local = localscale;
		local.y = local.y * (sinCol + 1.5f)/2;//ring
		renderer.material.SetColor("_TintColor",nwcol);
		
		if(Time.time - startTime > 2/speed)
			gameObject.SetActive(false);
	
	}
}
