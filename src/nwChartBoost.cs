/*
 * Component whose OnEnable callback is empty, so enabling it does nothing.
 */
using UnityEngine;

public class nwChartBoost : MonoBehaviour {
	
	void OnEnable(){
		
	}
	
}
