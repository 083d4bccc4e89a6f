/*
 * Shows a popup offering to unlock a galaxy, and animates it open and closed with tweens on the
 * panel and a character. enablePopup fills in the galaxy texture and name, then plays the opening
 * tweens; close plays the closing tweens in a coroutine.
 */
using UnityEngine;
using System.Collections;

public class nwBuyPopup : MonoBehaviour {
	public GameObject popup;
	public TweenPosition closeTween, charTween, charCloseTween;
	public TweenScale openTween;
	public UILabel galaxyName;
	public Renderer buyMat;
	public UILabel textLabel;
	/// <summary>
	/// False only during the half-second close coroutine, so enablePopup is ignored until closing
	/// finishes.
	/// </summary>
	bool panelClosed = true;

	// Use this for initialization
	void Start () {
		charTween.gameObject.SetActive (false);
	}

	public void enablePopup(Galaxy G) {
		if (!panelClosed)
			return;

		buyMat.sharedMaterial.mainTexture = G.galaxyTexture;
		galaxyName.text = "Unlock [ff0000]" + G.galaxyName;
		popup.transform.localPosition = Vector3.zero;
		// Starts at one tenth scale at the local origin before the open scale tween plays.
		popup.transform.localScale = Vector3.one / 10f;

		charTween.gameObject.SetActive (true);
		charTween.enabled = true;
		charTween.Reset ();
		charTween.Play ();

		openTween.enabled = true;
		openTween.Reset ();
		openTween.Play ();

		popup.SetActive (true);
	}

	void rate() {
		print ("Rated");
		StartCoroutine (thankYou());
	}
	void rated () {
		StartCoroutine (thankYou());
	}

	IEnumerator thankYou() {
		textLabel.text = "THANK YOU!";

		yield return new WaitForSeconds(2);
		closeTween.enabled = true;

		yield return new WaitForSeconds(1);

		popup.SetActive (false);
	}

	public void close() {
		StartCoroutine (closePanel());
	}

	IEnumerator closePanel() {

		panelClosed = false;
		PlayerPrefs.SetInt ("rate", -1);
		closeTween.enabled = true;

		charCloseTween.enabled = true;
		charCloseTween.Reset ();
		charCloseTween.Play ();

		yield return new WaitForSeconds(.5f);
		panelClosed = true;
		charTween.gameObject.SetActive (false);
	}
}
