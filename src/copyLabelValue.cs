/*
 * Hides the target label for half a second, then shows it with the source label's text copied in.
 */
using UnityEngine;
using System.Collections;

public class copyLabelValue : MonoBehaviour {
public UILabel labelFrom;
public UILabel labelTo;
// Use this for initialization
IEnumerator Start () {
labelTo.gameObject.SetActive(false);
yield return new WaitForSeconds(0.5f);
labelTo.gameObject.SetActive(true);
labelTo.text = labelFrom.text; 
}
	
}
