using UnityEngine;
using System.Collections;

/// <summary>
/// Picks the second child's texture by the enum order of springDir, and turns off its trigger
/// briefly after each entry.
/// </summary>
public class nwSpringBoard : MonoBehaviour {
	
	public enum springDirection{UNI, DUAL, MULTI};

	public Texture[] springTextures;
	public springDirection springDir = springDirection.UNI;
	
	void Start () {
		Renderer rnd = transform.GetChild (1).GetComponent (typeof(Renderer)) as Renderer;
		rnd.material.mainTexture = springTextures [(int)springDir];
	}

	public void playSound () {
		audio.Play ();
	}

	/// <summary>
	/// Unity runs this as a coroutine; the collider stays off for 0.6 s in total before turning
	/// back on.
	/// </summary>
	IEnumerator OnTriggerEnter (Collider col) {
		
		collider.enabled = false;
		yield return new WaitForSeconds (0.1f);
		yield return new WaitForSeconds (0.5f);
		collider.enabled = true;
	}
	
}
