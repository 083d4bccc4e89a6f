/*
 * Scrolls _AnimTex on a set of shared materials each physics step, with index 3 running in
 * reverse. The negated offset is mirrored onto the first shared material of qub_character when it
 * has a renderer.
 */
using UnityEngine;

public class tronMaterialAnimator : MonoBehaviour {
	
	
	public Material[] tronMaterials;
	
	Renderer charRend;
	
	bool charExists;
	
	Vector2 offset = Vector2.zero;
	
	void Start () {
		
		// Without qub_character, charRend stays null and charExists false.
		GameObject charObj = GameObject.Find("qub_character");
		if(charObj != null)
			charRend = charObj.GetComponent(typeof(Renderer)) as Renderer;
		if(charRend != null)
			charExists = true;
		
	}
	
	void FixedUpdate () {
	

		
		// The character gets the offset from the previous step, because it is read before the loop
		// advances it.
		if(charExists)
			charRend.sharedMaterials[0].SetTextureOffset("_AnimTex",-offset);
		
		// The offset advances once per material, so each material gets a different value; with
		// four materials x moves 0.4 per second.
		for(int q=0;q<tronMaterials.Length; q++)
		{
			offset.x =  offset.x + Time.deltaTime*.1f;
			offset.y =  offset.y + Time.deltaTime*.05f;
			
			// Rounding to three decimals keeps steps such as 0.02*0.05 = 0.001 exact.
			offset.x  = Mathf.Round(offset.x * 1000)/1000;
			offset.y  = Mathf.Round(offset.y * 1000)/1000;
			
			if(q!=3)
				tronMaterials[q].SetTextureOffset("_AnimTex",offset);
			else
				tronMaterials[q].SetTextureOffset("_AnimTex",-offset);
		}
		
	}
}
