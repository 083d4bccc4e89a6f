/*
 * After 0.51 s, assigns one of three shared materials to every non-null object in the matching
 * list, sets that material's _Alpha to 0, then removes itself.
 */
using UnityEngine;
using System.Collections;

public class tronMaterialAssign : MonoBehaviour {
	
	
	public Material mat_blue;
	public Material mat_cyan;
	public Material mat_purple;
	
	public GameObject[] blueGameObjects;
	public GameObject[] cyanGameObjects;
	public GameObject[] purpleGameObjects;
	
	IEnumerator Start () {
		
		yield return new WaitForSeconds(.51f);
		
		foreach(GameObject gg in blueGameObjects){
			if(gg!=null){
				gg.renderer.sharedMaterial = mat_blue;
				// sharedMaterial is the common asset, so _Alpha changes for every renderer using
				// it.
				gg.renderer.sharedMaterial.SetFloat("_Alpha",0);
			}
		}
		foreach(GameObject gg in cyanGameObjects){
			if(gg!=null){
				gg.renderer.sharedMaterial = mat_cyan;
				gg.renderer.sharedMaterial.SetFloat("_Alpha",0);
			}
		}
		foreach(GameObject gg in purpleGameObjects){
			if(gg!=null){
				gg.renderer.sharedMaterial = mat_purple;
				gg.renderer.sharedMaterial.SetFloat("_Alpha",0);
			}
		}
		
		Destroy(this);
	}
}
