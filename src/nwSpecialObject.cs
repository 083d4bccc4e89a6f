/*
 * Runs a hidden collectible. A per-galaxy preference records whether pieceID was found, and a
 * found piece is destroyed at start. While present, its tint fades in as the character approaches.
 * Touching the player saves the find, counts pieces 1 to 4, reports 25 percent per piece to an
 * achievement chosen by galaxy, and shows a count message.
 */
using UnityEngine;

public class nwSpecialObject : MonoBehaviour {

	public int pieceID = 1;
	public Renderer SREND;
	[System.NonSerialized]
	public GameObject character;
	public float distDiv = 1.0f, timeSinceLevelLoad = 3.0f;

	float D = 3.0f;
	string currentGalaxy;
	nwGUI nwUI;
	bool trg;
	Color abc = Color.white, aw = Color.black;

	void Start () {

		// Spaces become underscores and the case is lowered, so "High Grounds" gives the key
		// prefix "high_grounds".
		currentGalaxy = PlayerPrefs.GetString ("currentGalaxy", string.Empty).Replace (" ", "_").ToLower ();
		nwUI = GameObject.Find ("USER INTERFACE").GetComponent(typeof(nwGUI)) as nwGUI;

		if (PlayerPrefs.GetInt (currentGalaxy + "_H" + pieceID.ToString (), 0) > 0)
			Destroy (gameObject);

		aw.a = 0.02f;

		character = GameObject.Find ("CHARACTER");
		if (character == null)
			Destroy (this);

		D = 3.0f / distDiv;
	}
	
	void Update () {
		// Target alpha is 1 at the object and 0 at distance D; with distDiv 1, 1.5 units away
		// gives 0.5.
		abc.a = Mathf.Lerp (abc.a, Mathf.Clamp01 ((D - Vector3.Distance (character.transform.position, transform.position)) / D), Time.deltaTime * 2f);

		// The tint stays invisible for the first timeSinceLevelLoad seconds of the level.
		if (Time.timeSinceLevelLoad < timeSinceLevelLoad)
			abc.a = 0;

		SREND.material.SetColor ("_TintColor", abc + aw);
	}

	void OnTriggerEnter (Collider col) {
		// trg lets the trigger fire only once.
		if (col.tag == "Player" && !trg) {
			trg = true;
			Invoke ("showAch", 0.2f);
		}
	}

	void showAch () {
		
		SREND.enabled = false;
		int n = 0;
		
		PlayerPrefs.SetInt (currentGalaxy + "_H" + pieceID.ToString (), 1);
		for (int i=1; i<=4; i++) {
			n += PlayerPrefs.GetInt (currentGalaxy + "_H" + i.ToString (), 0);
		}
		
		float f = n * 25;
		
		string ach; 
		if (currentGalaxy == "high_grounds") {
			ach = "heisenberg";
		} else if (currentGalaxy == "earth") {
			ach = "boson";
		} else if (currentGalaxy == "core") {
			ach = "bridge";
		} else if (currentGalaxy == "tr0n") {
			ach = "lightyear";
		} else {
			ach = "bang";
		}

		nwUI.nwSocial.ReportProgress (ach, f, delegate(bool result) {});
		
		nwUI.customText.text = n.ToString () + "/4 Hidden objects found!";
		nwUI.customText.gameObject.SetActive (true);
		audio.Play ();
		collider.enabled = false;
	}

}
