using UnityEngine;

public class optionsCharacterTmp : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Plays the default clip of the attached Animation.
	/// </summary>
	void OnEnable () {
		animation.Play();
	}
}
