/*
 * Animates a sprite sheet on targetMesh by scaling its texture to one cell and stepping the
 * texture offset through the cells. updateTiling moves index forwards or in reverse once every
 * 1/framesPerSecond seconds and calls playFrame. Start and OnEnable restart it unless manualStart
 * is set, in which case the object starts inactive and waits for startPlayer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class nwSpritePlayDefault : MonoBehaviour {
	
	public GameObject targetMesh;
	public int seqLastFrame = 1000;
	public bool manualStart;
	public bool reversePlay;
	public bool sharedMaterial;
	public int indexOffset;
	public bool noScale;
	public Vector2 tileOffset;
	public bool playOnce;
	public bool hideAfterPlay;
	public bool deleteAfterPlay;
	public int columns = 2;
	public int rows = 2;
	
	public float framesPerSecond = 10.0f;
	public int stopAtFrame = -1;
		
	private int index = 0;

	void Start () {
		// With 2 columns and 2 rows each cell is half the texture wide and high, and tileOffset is
		// added to that scale.
		Vector2 size = new Vector2(1.0f/columns, 1.0f/rows);
		if(!noScale){
			if(!sharedMaterial){
				targetMesh.renderer.material.SetTextureScale ("_MainTex", size + tileOffset);
			}else{
				targetMesh.renderer.sharedMaterial.SetTextureScale ("_MainTex", size + tileOffset);
			}
		}
		if(!manualStart){
			
			index = 0 + indexOffset;
			StopCoroutine ("updateTiling");
			StartCoroutine ("updateTiling");
		}else{
			gameObject.SetActive(false);
		}


	}
	
	public void startPlayer(){
		index = 1 + indexOffset;
		
		StopCoroutine ("updateTiling");
		StartCoroutine ("updateTiling");
	}

	void OnEnable () {
		if(!manualStart){
			
			index = 0 + indexOffset;
			
			gameObject.SetActive(true);
			StopCoroutine ("updateTiling");
			StartCoroutine ("updateTiling");
		}
	}
	
	public void goToFrame(int FRAME){
		index = FRAME;
		playFrame();
	}
	
	IEnumerator updateTiling () {
				
		while(true){
		
			// A positive stopAtFrame ends playback once index reaches it. The default of -1 never
			// does.
			if(stopAtFrame > 0 && stopAtFrame <= index){
				yield break;
			}
			
			if(!reversePlay){
				// Forwards playing:
				if (index > rows * columns || index > seqLastFrame) {
					if(deleteAfterPlay){
						Destroy(this.gameObject);
					}
					if(hideAfterPlay){
						this.gameObject.SetActive(false);
					}
					if(playOnce)yield break;
					index = 1;
				}
				playFrame();
				index++;
			}else{
				// Reversed playing:
				if (index <= 0) {
					if(deleteAfterPlay){
						Destroy(this.gameObject);
					}
					if(hideAfterPlay){
						this.gameObject.SetActive(false);
					}
					if(playOnce)yield break;
					// In reverse, a seqLastFrame below 999 restarts play from that frame, and
					// otherwise play restarts from the last cell.
					if(seqLastFrame < 999){
						index = seqLastFrame;
					}else{
						index = rows * columns;
					}
				}
				playFrame();
				index--;
			}
			
			
			// Wait for next frame
			yield return new WaitForSeconds (1.0f / framesPerSecond);
		}
		

	}
	
	void playFrame(){
		
		// Frame 1 is the top-left cell, and frames read left to right, then downward. On a 2x2
		// sheet, index 1 gives indexProper 3 and offset (0, 0.5), index 2 gives (0.5, 0.5), and
		// index 3 gives (0, 0). The integer division indexProper/columns picks the row.
		int indexProper = rows * columns - index;
		
		Vector2 offset = new Vector2((1.0f - ((indexProper+1f)/columns)) + (indexProper/columns), ((indexProper/columns)) * 1.0f/rows);
		
		if(sharedMaterial){
			targetMesh.renderer.sharedMaterial.SetTextureOffset ("_MainTex", offset);
		}else{
			targetMesh.renderer.material.SetTextureOffset ("_MainTex", offset);
		}
		
	}

}
