/*
 * Shows a character pop-up: SHOW picks a random texture, restarts the popIn tween, then reveals
 * the scene object named selfieHolder, plays appear, idle and hide clips on this object's
 * Animation, and deactivates the holder.
 */
using UnityEngine;
using System.Collections;

public class popChar : MonoBehaviour {

	public TweenPosition 	popIn;
	public UITexture 		charRend;
	public Texture[] 		chartextures;
	private Animation _anim;
	private GameObject _instanceObject;
	/// <summary>
	/// Lookup is lazy; if selfieHolder is not found, _anim stays null, so the next call searches
	/// again.
	/// </summary>
	private void init()
	{
		if(_anim != null)
		{
			return;
		}

		_instanceObject = GameObject.Find("selfieHolder");

		if(_instanceObject == null)
		{
			return;
		}
		_anim = gameObject.GetComponent(typeof(Animation)) as Animation;
	}

	public void SHOW()
	{
		charRend.mainTexture = chartextures[UnityEngine.Random.Range(0, chartextures.Length)];
		popIn.Reset();
		popIn.enabled = true;
		popIn.Play();
		popIn.gameObject.SetActive(true);
		SHOW(0);

	}

	public void SHOW(float delay)
	{
		init();
		if(_anim == null)
		{
			return;
		}

		StartCoroutine(ACTION(delay));
	}

	IEnumerator ACTION(float delay)
	{
		yield return new WaitForSeconds(delay);

		_instanceObject.SetActive(true);
		_anim.Play("selfieAppear");
		yield return new WaitForSeconds(1.2f);
		_anim.Play("selfieIdle");
		// Idle and hide each last 0.3 to 1.3 seconds.
		yield return new WaitForSeconds(0.3f + Random.value);
		_anim.Play("selfieHide");
		yield return new WaitForSeconds(0.3f + Random.value);
		if(_instanceObject != null)
		{
			_instanceObject.SetActive(false);
		}

	}
}
