/*
 * A pickup that registers itself with the nwMAIN object named "_MAIN SCRIPT" in Start. When a
 * Player-tagged collider enters, it marks itself collected there, updates the counters and plays
 * its effects.
 */
using UnityEngine;

public class nwCollectable : MonoBehaviour {
	
	public int score = 100;
	public GameObject collectMesh;
	public ParticleSystem particlesCollect;
	public ParticleSystem particlesAfter;
	
	public bool mustBeCollected = true;
	
	private nwMAIN mainScript;
	
	
	private bool collected;
	
	void Start(){
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		mainScript.starList.Add(this, false);
	}
	
	
	void OnTriggerEnter(Collider col){

		if(col.tag == "Player"){
			// Ignores the pickup while the main script reports rotation or dragging, and the
			// collected flag blocks repeated triggers.
			if(!collected && !mainScript.beingRotated && !mainScript.isRotating && !mainScript.isDragging){
				collected = true;
		
				audio.Play();
				particlesCollect.gameObject.SetActive(true);
				particlesAfter.gameObject.SetActive(true);
				collectMesh.renderer.enabled = false;
				mainScript.starsCollectedMax++;
				mainScript.starsCollected++;
				mainScript.starList[this] = true;
				mainScript.lastStar = this;
				collider.enabled = false;
			
				
			
			}
		}
	}
	
	/// <summary>
	/// Restores the visuals and the collider but does not change the nwMAIN counters or the
	/// starList entry.
	/// </summary>
	public void enableStar(){
		particlesCollect.gameObject.SetActive(false);
		particlesAfter.gameObject.SetActive(false);
		collider.enabled = true;
		collectMesh.renderer.enabled = true;
		collected = false;
	}
	
	void removeStar(){
		
	}
	
	
}
