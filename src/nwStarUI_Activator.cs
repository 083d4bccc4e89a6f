/*
 * ACTIVATE shows objToActivate and restarts every tweener in scriptsToActivate. One second later,
 * disableStuff hides those objects and disables the tweeners again.
 */
using UnityEngine;

public class nwStarUI_Activator : MonoBehaviour {

	public GameObject[] objToActivate;
	public UITweener[] scriptsToActivate;

	public void ACTIVATE(){

		foreach(GameObject o in objToActivate){
			o.SetActive(true);
		}
		foreach(UITweener o in scriptsToActivate){
			o.enabled = true;
			o.Reset();
			o.Play();
		}
		
		Invoke("disableStuff", 1.0f);

	}
	void disableStuff(){
		foreach(GameObject o in objToActivate){
			o.SetActive(false);
		}
		foreach(UITweener o in scriptsToActivate){
			o.enabled = false;
		}
	}

}
