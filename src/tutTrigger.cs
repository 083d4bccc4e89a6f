/*
 * When a collider enters while _rotDum's local Z rotation is about 180 degrees, activates
 * objToActivate and destroys this trigger object so it fires only once.
 */
using UnityEngine;

public class tutTrigger : MonoBehaviour {
	
	public GameObject _rotDum;
	public GameObject objToActivate;
	
	void OnTriggerEnter(){
		if(Mathf.Approximately(_rotDum.transform.localEulerAngles.z,180))
		{
			objToActivate.SetActive(true);
			Destroy(gameObject);
		}
	}
}
