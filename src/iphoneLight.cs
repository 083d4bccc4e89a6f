/*
 * Enables the assigned light and turns shadows off on lights on direct children only.
 */
using UnityEngine;

public class iphoneLight : MonoBehaviour {

	public Light xlight;

	void Start () {
		
		if (xlight != null) xlight.gameObject.SetActive(true);
		
		for (int l = 0; l < this.transform.childCount; l++)
		{
			var lT = transform.GetChild(l).gameObject.GetComponent(typeof(Light)) as Light;
			if (lT != null) lT.shadows = LightShadows.None;
		}
		
	}

	void Update () {
	
	}
}
