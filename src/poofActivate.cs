/*
 * From two seconds into the level onward, activates objToActivate as soon as collisionObj drops
 * below world y 1, then disables itself.
 */
using UnityEngine;

public class poofActivate : MonoBehaviour {
	public GameObject objToActivate;
	public Transform collisionObj;
	
	void Update(){
		
		if(Time.timeSinceLevelLoad<2)return;
		
		if(collisionObj.transform.position.y < 1){
		
		objToActivate.SetActive(true);
		
		this.enabled = false;
		
		}
	
	}
	
}
