/*
 * After a 0.1 s wait, makes this object a child of parentTarget at that target's position with
 * unit scale. Then it moves each objToPosition entry onto the targetPosition entry with the same
 * index.
 */
using UnityEngine;
using System.Collections;

public class parentPosition : MonoBehaviour {
	public GameObject   parentTarget;
	
	public GameObject[] objToPosition;
	public GameObject[] targetPosition;
	
	private Vector3 pos;
	
	IEnumerator Start () {
		
		yield return new WaitForSeconds(0.1f);
		
		transform.parent = parentTarget.transform;
		
		transform.localScale      = Vector3.one;

		this.transform.position = parentTarget.transform.position;
		
		// targetPosition is read by the same index, so it must hold at least as many entries as
		// objToPosition.
		for (int i=0; i<objToPosition.Length; i++){
			objToPosition[i].transform.position      = targetPosition[i].transform.position;
			objToPosition[i].transform.localScale    = Vector3.one;
		}
	}
	
}
