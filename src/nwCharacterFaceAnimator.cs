/*
 * Plays frame animations on a sprite-sheet material by moving its main texture offset across a
 * grid of columns by rows cells. After an optional delay, Start scales the texture to one cell,
 * and startPlayer runs a single updateTiling loop. That loop shows a frame, advances index and
 * waits 1/framesPerSecond seconds. setAnimation selects a named frame range from the four built in
 * Awake, so Awake must run first. Ranges flagged idleAfter return to idle when they finish, and
 * the others loop.
 */
using UnityEngine;
using System.Collections;

public class nwCharacterFaceAnimator : MonoBehaviour {
	
	//Tiling Size
	public int columns = 2;
	public int rows = 2;
	public float framesPerSecond = 10f;
	public Material targetMaterial;
	public float delay;
	public bool stopAtLastFrame;
	
	private faceAnimation[] faceAnims = new faceAnimation[4];
	
	private int startFrame = 0;
	private int endFrame = 0;
	
	private faceAnimation currentAnim;
	
	[System.Serializable]
	public class faceAnimation
	{
		public string animationName = string.Empty;
		public int startFrame = 0;
		public int endFrame = 10;
		public bool idleAfter = false;
		
		public faceAnimation ()
		{
		}

		public faceAnimation (string anim, int start, int end, bool idle)
		{
			animationName = anim;
			startFrame = start;
			endFrame = end;
			idleAfter = idle;
		}
		
		
	}
	
	void Awake ()
	{
		faceAnims [0] = new faceAnimation ("idle", 1, 64, false);
		
		faceAnims [1] = new faceAnimation ("idle_look", 70, 96, true);
		
		faceAnims [2] = new faceAnimation ("end", 90, 160, true);
		
		faceAnims [3] = new faceAnimation ("end2", 110, 160, true);
		
	
	}
	
	/// <summary>
	/// Leaves the current range unchanged when no entry matches the name.
	/// </summary>
	public void setAnimation (string animName)
	{
		for (int a = 0; a < faceAnims.Length; a++) {
			if (faceAnims [a].animationName == animName) {
				
				currentAnim = faceAnims [a];
				index = currentAnim.startFrame;
				startFrame = currentAnim.startFrame;
				endFrame = currentAnim.endFrame;
				break;
			}
		}
	}
	
	private Animation characterAnimation;
	
	
	IEnumerator Start ()
	{	
		yield return new WaitForSeconds (delay);
		
		
		Vector2 size = new Vector2 (1f / columns, 1f / rows);
		
		targetMaterial.SetTextureScale ("_MainTex", size);
		
		startPlayer ();
		
		
	
		
	}
	
	public void startPlayer ()
	{
		setAnimation ("idle");
		playFrame ();
		// Stopping by name first keeps only one updateTiling loop running, because coroutines
		// started by name can only be stopped by name.
		StopCoroutine ("updateTiling");
		StartCoroutine ("updateTiling");
	}





	IEnumerator updateTiling ()
	{
		
		
		
		while (true) {
			if (index > endFrame) {
				if (currentAnim.idleAfter) {
					
					
					setAnimation ("idle");
					
					
				} else {
					index = startFrame;
				}
				
			}
			
			
			playFrame ();
			
			
			index++;
			yield return new WaitForSeconds (1f / framesPerSecond);
		}
	}


	private int index = 0;
	
	private int reverse_index = 0;
	
	private void playFrame ()
	{
		// With a 2x2 grid, index 1 gives reverse_index 3 and offset (0, 0.5), and index 4 gives
		// reverse_index 0 and offset (0.5, 0).
		reverse_index = (rows * columns) - index;
		Vector2 offset = new Vector2 (1.0f - ((float)(reverse_index + 1) / columns) + reverse_index / columns, (float)(reverse_index / columns) / (float)rows);
		targetMaterial.SetTextureOffset ("_MainTex", offset);
	}
}
