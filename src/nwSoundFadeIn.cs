/*
 * Raises the audio volume from zero each frame until it reaches maxVol, then removes itself.
 */
using UnityEngine;

public class nwSoundFadeIn : MonoBehaviour {
	
	public float maxVol = 0.5f, speedMult = 1;
	
	void Awake () {
		audio.volume = 0;
	}
	
	void Update () {
		audio.volume += speedMult * Time.deltaTime;
		if (audio.volume >= maxVol)
			Destroy (this);
	}
}
