/*
 * Bends the antenna down while something is just above it, then springs it back. checkIfUnder
 * records only changes between blocked and clear, stamping the time; LateUpdate then drives the
 * root's y rotation for 3 seconds after each change.
 */
using UnityEngine;

public class nwAntennaCollider : MonoBehaviour {
	[System.NonSerialized]
	public GameObject antennaEnd, antennaRoot;
	[System.NonSerialized]
	public bool isUnder = false;
	[System.NonSerialized]
	public nwCharacter charScript;
	nwMAIN mainScript;
	float timeSet = 0, timeSetU;
	RaycastHit RC;
	float ang; 
	bool doStuff;
	LayerMask defMask = 1;

	void Awake () {
		antennaRoot = GameObject.Find("Antenna1");
		antennaEnd = GameObject.Find("Antenna_E");
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		// defMask (1) covers layer 0 only, so moving this object to layer 8 keeps the cast from
		// hitting it.
		transform.gameObject.layer = 8;
	}
	
	
	public void checkIfUnder(){
		// Casts a sphere of radius 0.3 upward for 0.5 units, starting half a unit below the
		// antenna root.
		if (Physics.SphereCast(antennaRoot.transform.position - Vector3.up/2f, 0.3f, Vector3.up, out RC, 0.5f, defMask)){
		if (isUnder) return;
			ang = antennaRoot.transform.localEulerAngles.y;
			isUnder = true;
		}else{
			if (!isUnder) return;
			isUnder = false;
			timeSetU = Time.time;
		}
		timeSet = Time.time;
		
	}
	Vector3 currentAngle = Vector3.zero;
	void LateUpdate () {
		if (mainScript.LEVEL_FINISHED || charScript == null || charScript.antennaAnim == null || antennaRoot == null) {
			Destroy(this);
			return;
		}
		if (Time.time - timeSet < 3f){
			if (isUnder) ang = Mathf.LerpAngle(ang, -70f, Time.deltaTime*21f);
			else {
				currentAngle = antennaRoot.transform.localEulerAngles;
				
				// Springing back follows the root angle plus the antennaAnim curve, sampled by
				// time since clearing and scaled to 65 degrees.
				ang = Mathf.LerpAngle(ang, antennaRoot.transform.localEulerAngles.y + charScript.antennaAnim.Evaluate(Time.time - timeSetU)*65f, Time.deltaTime*25f);
			}
			currentAngle.y = ang;
			antennaRoot.transform.localEulerAngles = currentAngle;

		}
	}
}
