/*
 * Plays the character's entry: it rides attachForm through a portal animation, detaches and falls,
 * then settles into idle, with sounds timed by waits. Update scales the character root from
 * scaleCurve.
 */
using UnityEngine;
using System.Collections;

public class introScript : MonoBehaviour {

	public nwCharacter charScript;
	public Transform attachForm;
	public Transform charRoot;

	public GameObject charOrient;
	public AudioClip fall;
	public AnimationCurve scaleCurve;

	private Vector3 xScale = Vector3.zero;

	IEnumerator Start () {
		
		charScript.isAttached = true;
		charScript.extraY = 0.5f;
		
		charScript.attachedTransform = attachForm.transform;
		yield return new WaitForSeconds(2f);
		
		charScript.charAnimations.Stop();
		charScript.charAnimations.Play("portal");
		audio.Play();
		
		yield return new WaitForSeconds(1.5f);
		
		
		charScript.isAttached = false;
		charScript.charAnimations.Play("fall2");
		
		yield return new WaitForSeconds(0.2f);
		
		audio.clip = fall;
		audio.Play();
		
		yield return new WaitForSeconds(1f);
		
		charScript.charAnimations.Play("idle1");
		
		yield return new WaitForSeconds(0.5f);
		
		charScript.startIdle();

	}
	
	void Update () {

		// The curve is sampled from 0 to 1 between 2.25 s and 3.25 s of level time, e.g. at 2.75 s
		// it reads 0.5.
		xScale.x = xScale.y = xScale.z = scaleCurve.Evaluate(Mathf.Clamp01(Time.timeSinceLevelLoad-2.25f));
		charRoot.transform.localScale = xScale;

	}
}
