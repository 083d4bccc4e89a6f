using UnityEngine;

public class parentToChar : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Snaps to the character's origin if the character is found. The component removes itself
		// either way.
		GameObject charObj = GameObject.Find ("CHARACTER_SYSTEM");
		if (charObj != null) {
			this.transform.parent = charObj.transform;
			this.transform.localPosition = Vector3.zero;
		}

		Destroy(this);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
