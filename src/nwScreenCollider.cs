/*
 * Sizes a box collider once to the screen's pixel size times mult on x and y, keeping z.
 */
using UnityEngine;

public class nwScreenCollider : MonoBehaviour {

	public BoxCollider col;
	public Vector2 mult = Vector2.one;

	void Start () {
		
		Vector3 v2 = col.size;
		
		v2.x = Screen.width*mult.x;
		v2.y = Screen.height*mult.y;

		col.size = v2;
	}
	
	void Update () {
	
	}
}
