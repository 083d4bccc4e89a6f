/*
 * Runs a rating prompt driven by the stored "rate" flag. Start shows the popup three seconds in
 * when the flag is 9 and a completion flag is set, then sets the flag to -1 so it does not return.
 * The rate path thanks the user and then hooks UniRate callbacks. The share paths open an external
 * page and also thank the user. thankYou changes the text, waits, plays the close tween and hides
 * the popup.
 */
using UnityEngine;
using System.Collections;

public class nwRatePopup : MonoBehaviour {
	
	public GameObject popup;
	public TweenPosition closeTween;
	bool sayTnx = false, user_rated = false;

	public UILabel textLabel, dnText;
	public UITweener dnTextTween;

	void Start () {
		if (PlayerPrefs.GetInt ("rate", 0) == 9 && PlayerPrefs.GetInt ("hello_world_done", 0) == 1) {
			Invoke("enablePopup", 3f);
			PlayerPrefs.SetInt("rate", -1);
		}
	}
	
	public void enablePopup(){
		popup.SetActive (true);
	}
	
	void rateRemind(){
		PlayerPrefs.SetInt("rate", -1);
	}
	
	void noRate(){
		PlayerPrefs.SetInt("rate", -1);
	}

	void rate () {

		Debug.Log ("Rated");
		StartCoroutine (thankYou ());
		// rate2 runs 0.1 s later, after the thank-you text is already showing.
		Invoke ("rate2", 0.1f);

		PlayerPrefs.SetInt ("rate", 10);
	}

	void rate2 () {

		UniRate.Instance.OnUserAttemptToRate += rated;
		UniRate.Instance.OnUserDeclinedToRate += noRate;
		UniRate.Instance.OnUserWantReminderToRate += rateRemind;
		UniRate.Instance.LogEvent (true);

		sayTnx = true;
	}

	void rated () {
		user_rated = true;
		StartCoroutine (thankYou ());
	}
	
	IEnumerator thankYou () {

		textLabel.text = "THANK YOU!";
		yield return new WaitForSeconds (2f);
		closeTween.enabled = true;
		yield return new WaitForSeconds (1f);
		popup.SetActive (false);
	}

	/// <summary>
	/// Once the attempt-to-rate callback has fired, regaining focus replays the dnText thank-you
	/// tween.
	/// </summary>
	void OnApplicationFocus (bool focusStatus) {

		if (!user_rated)
			return;

		if (focusStatus) {
			dnText.text = "Thank You!";
			dnTextTween.Reset();
			dnTextTween.enabled = true;
			dnTextTween.Play();
		}
	}

	void fb () {
		Application.OpenURL ("https://www.facebook.com/examplegame");
		StartCoroutine (thankYou ());
	}

	void twitter () {
		Application.OpenURL ("https://twitter.com/examplegame");
		StartCoroutine (thankYou ());
	}
	
	/// <summary>
	/// Sets the flag to -1, plays the close tween and destroys this object a quarter second later.
	/// </summary>
	IEnumerator closePanel () {

		PlayerPrefs.SetInt("rate", -1);
		closeTween.enabled = true;
		yield return new WaitForSeconds (0.25f);
		Destroy (gameObject);
	}
}
