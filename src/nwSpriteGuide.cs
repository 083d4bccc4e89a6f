/*
 * Plays a looping guide that cross-fades between the two sprite animations rotate1 and rotate2,
 * and replays the arrow animation before each one. Start makes both sprites and the plate
 * transparent, and START must then be called to begin playAnim. playAnim switches the shared fade
 * flag, and FixedUpdate reads it to ease the two sprites' alphas in opposite directions.
 * globalAlphaMult scales the alpha of everything drawn here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class nwSpriteGuide : MonoBehaviour {

	public nwSpritePlayDefault rotate1;
	public nwSpritePlayDefault rotate2;
	public GameObject          bgPlate;
	public GameObject          arrowGuide;
	public Animation           arrowAnimation;

	private int   fade;
	
	private Color currentColor1;
	private Color fadedColor;
	private Color fullColor;

	private Color globalColorMult;
	[System.NonSerialized]
	public float globalAlphaMult = 1.0f;

	private Color currentColor2 = new Color(1,1,1,1);

	// Use this for initialization
	void Start () {

		fadedColor = new Color(1,1,1,0);
		fullColor = globalColorMult = new Color(1,1,1,1);

		arrowAnimation.wrapMode = WrapMode.Once;
		arrowAnimation["ronArrowGuide"].speed = 0.6f;
		arrowAnimation.Stop();

		rotate2.renderer.material.color = new Color(1,1,1,0);
		rotate1.renderer.material.color = new Color(1,1,1,0);
		bgPlate.renderer.material.color = new Color(1,1,1,0);
		
		rotate1.gameObject.SetActive(true);
		rotate2.gameObject.SetActive(true);

	}

	// Not in Start() to be available for client-scripts extending nw
	public void START(){
		StartCoroutine(playAnim());
	}
	
	/// <summary>
	/// Each pass takes 5 seconds. rotate1 plays while rotate2 is held on frame 1, then after 1.5 s
	/// the view fades to rotate2, and the same happens with the roles swapped.
	/// </summary>
	IEnumerator playAnim(){
		yield return new WaitForSeconds(0.1f);
		while (true) {
			arrowAnimation.Play();
			yield return new WaitForSeconds(0.1f);
			
			rotate1.startPlayer();
			rotate2.goToFrame(1);

			yield return new WaitForSeconds(1.5f);
			fade = 1;

			yield return new WaitForSeconds(0.9f);
			arrowAnimation.Play();
			yield return new WaitForSeconds(0.1f);
			
			rotate2.startPlayer();
			
			yield return new WaitForSeconds(1.5f);
			fade = 0;
			
			rotate1.goToFrame(1);
			yield return new WaitForSeconds(0.9f);
		}
	}
	

	void FixedUpdate () {

		globalColorMult.a = globalAlphaMult;
	
		// Icon transition CAUTION
		if(fade == 1){
			// Lerp by deltaTime*4 closes a fixed share of the remaining gap on each step, for
			// example 8% with a 0.02 s step, so the fade eases out instead of ending at a set
			// time.
			currentColor1 = Color.Lerp(currentColor1, fadedColor, Time.deltaTime * 4.0f);
			currentColor2.a = 1.0f - currentColor1.a;
			rotate1.renderer.material.color = currentColor1 * globalColorMult;
			rotate2.renderer.material.color = currentColor2 * globalColorMult;
		}else{
			currentColor1 = Color.Lerp(currentColor1, fullColor, Time.deltaTime * 4.0f);
			currentColor2.a = 1.0f - currentColor1.a;
			rotate1.renderer.material.color = currentColor1 * globalColorMult;
			rotate2.renderer.material.color = currentColor2 * globalColorMult;
		}
		
		bgPlate.renderer.material.color = globalColorMult/2.0f;
		arrowGuide.renderer.material.color = Color.green * globalAlphaMult;

	}
}
