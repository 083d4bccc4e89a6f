using UnityEngine;

public class popChar : MonoBehaviour {

	public TweenPosition 	popIn;
	public UITexture 		charRend;
	public Texture[] 		chartextures;
	public void SHOW () {
		// The integer Range excludes its maximum, so every texture can be picked. The array must
		// not be empty.
		charRend.mainTexture = chartextures[UnityEngine.Random.Range(0, chartextures.Length)];
		popIn.Reset();
		popIn.enabled = true;
		popIn.Play();
		popIn.gameObject.SetActive(true);
	}
}
