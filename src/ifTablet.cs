/*
 * Shows the tablet or the phone variant depending on the physical screen width.
 */
using UnityEngine;

public class ifTablet : MonoBehaviour {

	public GameObject tabletObject;
	public GameObject phoneObject;

	void Awake () {
		
		// Width in inches: 1536 px at 264 dpi is about 5.8, so the tablet object is shown.
		if ((Screen.width/Screen.dpi) > 5f)
		{
			if (tabletObject != null) tabletObject.SetActive(true);
			if (phoneObject != null) phoneObject.SetActive(false);
		}
		else
		{
			if (tabletObject != null) tabletObject.SetActive(false);
			if (phoneObject != null) phoneObject.SetActive(true);
		}

	}
}
