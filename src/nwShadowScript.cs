/*
 * Keeps a shadow under the character. Start finds the character, the level and the main script,
 * then parents the shadow to the level. Update fades the shadow, then casts a ray down from the
 * character to place it on the surface below. The shadow does nothing if a lookup failed, is
 * destroyed when the level finishes, and freezes while the view is dragged or rotated.
 */
using UnityEngine;

public class nwShadowScript : MonoBehaviour {
	
	public static float shadowScale = 1.0f;
	
	Vector3 tp;
	nwMAIN mainScript;
	nwCharacter charScript;
	
	GameObject LEVEL;
	RaycastHit ray1;
	
	/// <summary>
	/// A mask of 1 limits the raycast to layer 0.
	/// </summary>
	LayerMask terrainLayerMask, defaultMask = 1;
	
	GameObject CHARACTER;
	
	Vector3 P1, P2;
	float D, D2;
	Color shadowColor;
	
	void Start () {
		
		shadowColor = Color.black;
		transform.localScale = new Vector3 (1.25f, 1.25f, 1.25f);
		shadowColor.a = 1;
		
		// LOCATE CHARACTER
		CHARACTER = GameObject.Find ("CHARACTER");
		transform.localPosition = Vector3.zero;
		
		LEVEL = GameObject.Find ("LEVEL");
		
		GameObject mainObject = GameObject.Find ("_MAIN SCRIPT");
		if (mainObject != null)
			mainScript = mainObject.GetComponent (typeof(nwMAIN)) as nwMAIN;

		if ((mainScript == null) || (CHARACTER == null) || (LEVEL == null))
			return;

		// Link to 'LEVEL' empty game object
		transform.parent = LEVEL.transform;

		charScript = mainScript.charScript;
	}
	
	void Update () {

		// Without the lookups Start made, there is nothing to follow.
		if (charScript == null)
			return;

		// Destroy shadow if level completed
		if (mainScript.LEVEL_FINISHED)
			Destroy (gameObject);
		
		// Freeze shadow while dragging
		if (mainScript.isDragging || mainScript.isRotating) {
			return;
		}
		
		// Get positions
		P1 = CHARACTER.transform.position;
		// D is 1 once the last move, vertical rotation and collision are old enough, and nears 2
		// right after any of them; 0.1 s after a move it is 1.7.
		D = 2 - Mathf.Clamp01 ((Time.time - charScript.charMoveTime) * 3f) * Mathf.Clamp01 (Time.time - mainScript.vertRotTime - 0.1f) * Mathf.Clamp01 (Time.time - charScript.collisionTime - 0.2f);
		
		D2 = Mathf.Lerp (D2, D, Time.deltaTime * 10f);
		
		// Alpha is 2 - D2, so a settled shadow is opaque; D2 lerps toward D to smooth the fade.
		shadowColor.a = (2 - D2);
		renderer.material.SetColor ("_Color", shadowColor);
		
		// Placement is skipped while the character stays where it was last placed.
		if (P1 == P2)
			return;
		
		if (Physics.Raycast (P1 + Vector3.up / 2f, Vector3.down, out ray1, 1.25f, defaultMask)) {
			
			// The shadow is hidden over these tagged objects.
			if (ray1.collider.tag == "Switch" || ray1.collider.tag == "Portal" || ray1.collider.tag == "Crumbling" || ray1.collider.tag == "Finish") {
				renderer.enabled = false;
				return;
			}
			renderer.enabled = true;
			
			tp = P1;
			// The shadow is lifted 0.03 above the hit point.
			tp.y = ray1.point.y + 0.03f;
			
			transform.position = tp;
			transform.LookAt (P1 - Vector3.up * 3);
			
		} else {
			renderer.enabled = false;
		}
		
		P2 = P1;
		
		return;
	}
}
