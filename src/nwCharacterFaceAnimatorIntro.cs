/*
 * On each frame, picks a sprite-sheet cell from the playback time of the introAnim clip and sets
 * the material's texture offset to that cell.
 */
using UnityEngine;

public class nwCharacterFaceAnimatorIntro : MonoBehaviour {
	
	//Tiling Size
	public int columns = 2;
	public int rows = 2;
	public float framesPerSecond = 10f;
	public Material targetMaterial;
	public float delay;
	public bool stopAtLastFrame;
	
	public Animation introAnim;
	
	
	void Start ()
	{
		
		
	
		
	}

	 
	
	private int index = 0;
	private int lastIndex = 0;
	
	void Update(){
		
		
		// Halfway through with 4 cells, 0.5*4*1.3 = 2.6, which rounds to 3 and is shown as cell 4
		// after the increment.
		index = Mathf.RoundToInt(introAnim["introAnim"].time / introAnim["introAnim"].length * (rows * columns) * 1.3f);
			if(index == lastIndex) return;
				lastIndex = index;
		
		if(index > (rows * columns)){
			if(stopAtLastFrame) return;
			index = 1;
		}
			
		index++;
		
		int reverse_index = (rows * columns) - index;
		Vector2 offset = new Vector2 (1.0f - ((float)(reverse_index + 1) / columns) + reverse_index / columns, (float)(reverse_index / columns) / (float)rows);
		targetMaterial.SetTextureOffset ("_MainTex", offset);
	}
}
