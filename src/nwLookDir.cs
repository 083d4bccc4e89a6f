/*
 * Holds a rotation of 89.9 degrees about direction for two seconds after the main script's
 * rotateTime. It does the same for two seconds after the object moves, which FixedUpdate detects
 * by comparing each position with the previous step once the last window has expired.
 */
using UnityEngine;

public class nwLookDir : MonoBehaviour 
{
	nwMAIN mainScript;
	public Vector3 direction;
	
	void Start () {
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
	}
	
	Quaternion ABC;
	float changeTime;
	void Update () {
		if(Time.time - mainScript.rotateTime < 2 || Time.time - changeTime < 2){
			ABC = Quaternion.AngleAxis(89.9f,direction);
			if(ABC.IsValid())
				transform.rotation = ABC;
		}
	}
	
	int itr = 0;
	Vector3 tp = Vector3.zero;
	void FixedUpdate(){
		if(Time.time - changeTime > 2f && tp != transform.position)
		{
			changeTime = Time.time;
		}
		tp = transform.position;
	}
}
