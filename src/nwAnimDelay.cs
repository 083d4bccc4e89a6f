/*
 * Holds the Animation's default clip almost still for delay seconds, then plays it at normal speed
 * and removes itself.
 */
using UnityEngine;
using System.Collections;

public class nwAnimDelay : MonoBehaviour {

	public Animation anim;
	public float delay;
	
	IEnumerator Start () {
		Debug.Log(anim.clip.name);
		anim[anim.clip.name].speed = 0.01f;
		yield return new WaitForSeconds(delay);
		anim[anim.clip.name].speed = 1f;
		anim.Play ();
		Destroy (this);
	}

}
