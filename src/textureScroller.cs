/*
 * Scrolls a texture property on a material at 0.15 units per second times speedX and speedY, and
 * uses this renderer's material when none is assigned.
 */
using UnityEngine;

public class textureScroller : MonoBehaviour {
  	
	private Vector2 offset;
  	 
	public Material mat;

	public float speedX = 1f, speedY = 4;
	
	public string paramName = "_AnimTex";
	
	void Start(){
		if(mat==null)
			mat = renderer.material;
	}
	
  void Update () {
    // The offset keeps growing and is never wrapped.
    offset.x =  offset.x + Time.deltaTime*.15f*speedX;
	offset.y =  offset.y + Time.deltaTime*.15f*speedY;
    mat.SetTextureOffset(paramName, offset);
  }
}
