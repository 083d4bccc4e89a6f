/*
 * Switches to the next clip on each release and wraps around with a modulo.
 */
using UnityEngine;

public class nwMusic : MonoBehaviour {
	
	public AudioClip[] clips;
	public AudioSource aSource;
	int id = -1;

	void Awake() {
	}

	void OnPress (bool isDown) {
		if (isDown)
			return;
		// id starts at -1, so the first release plays clips[0].
		id++;
		aSource.clip = clips [id % clips.Length];
		aSource.Play ();

	}

}
