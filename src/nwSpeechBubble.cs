/*
 * Shows a random line in a speech bubble and plays its animation. After hideBubbleIn seconds, it
 * fades the panel out over half a second and deactivates the object.
 */
using UnityEngine;

public class nwSpeechBubble : MonoBehaviour {

	public string [] trashTosay;
	public UILabel speechLabel;
	public Animation animations;
	public float hideBubbleIn = 100f; // seconds

	UIPanel panel;
	bool fadeout = false;
	float alpha = 1f;
	void Start () {
		// The bubble starts at a hundredth of its size.
		animations.gameObject.transform.localScale = Vector3.one/100f;
		panel = GetComponent(typeof(UIPanel)) as UIPanel;
	}

	public void showSpeech () {

		speechLabel.text = string.Empty;
		speechLabel.text = trashTosay[Random.Range(0, trashTosay.Length)];
		animations.Play ();
		Invoke ("hideBubble", hideBubbleIn);
	}

	void hideBubble () {
		fadeout = true;
	}

	void Update () {
		if (fadeout) {
			alpha -= Time.deltaTime*2f;
			panel.alpha = alpha;
			if(alpha <= 0)
				gameObject.SetActive(false);
		}
	}
}
