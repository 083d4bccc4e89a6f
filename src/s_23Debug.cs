/*
 * Schedules its own GameObject for destruction, then sets stored local rotations after 1 s and
 * local positions 0.5 s later, index by index; rot and pos must be at least as long as their
 * object arrays.
 */
using UnityEngine;
using System.Collections;

public class s_23Debug : MonoBehaviour {
	
	public GameObject[] obj_pos;
	public Vector3[] pos;
	
	public GameObject[] obj_rot;
	public Vector3[] rot;
	
	IEnumerator Start () {
		
		Destroy(gameObject);
	
		yield return new WaitForSeconds(1);
		
		for(int x=0;x<obj_rot.Length;x++)
			obj_rot[x].transform.localEulerAngles = rot[x];
		
		yield return new WaitForSeconds(0.5f);
		for(int x=0;x<obj_pos.Length;x++)
			obj_pos[x].transform.localPosition = pos[x];
	}
}
