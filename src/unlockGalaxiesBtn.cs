/*
 * Shows targetObj whenever this object is enabled while nwAdManager.vungleVidReady is true.
 */
using UnityEngine;

public class unlockGalaxiesBtn : MonoBehaviour {

    public GameObject targetObj;

	//logic
	void OnEnable(){
		if(nwAdManager.vungleVidReady)
		targetObj.SetActive(true);
	}
}
