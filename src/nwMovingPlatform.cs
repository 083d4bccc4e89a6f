/*
 * Moves an object back and forth between its starting local position and a point travelDistance
 * along direction, and restyles its block and platform children. Start caches the positions, waits
 * briefly, then copies the main script's level material and applies it down the hierarchy. Update
 * pauses while the main script reports dragging or rotating, ramps motion back in afterwards and
 * eases near each end. FixedUpdate publishes the world displacement since the previous physics
 * step in liveDirection.
 */
using UnityEngine;
using System.Collections;

public class nwMovingPlatform : MonoBehaviour {
	
	public Vector3 direction;
	public int travelDistance = 5;
	public float speed = 1;
	
	[System.NonSerialized]
	public float newDir;

	// Vectors
	Vector3 initialPos, normalizedDir, destination, previousPosition;
	[System.NonSerialized]
	public Vector3 liveDirection;
	
	// Object
	GameObject character_orient;
	public bool autoAttach = false;
	nwMAIN mainScript;

	//Material
	Material newMat;
	[System.NonSerialized]
	public float targetD = 10f;

	float rTime, D, rtTime;
	
	/// <summary>
	/// Depth-first: any child named exactly "block", or whose name contains "platform"
	/// (case-insensitive), gets the shared material and the MovingPlatform tag.
	/// </summary>
	void setChildProperties(Transform tf)
	{
		for (int i=0;i<tf.childCount;i++) {
			
			if(tf.GetChild(i).childCount > 0)
				setChildProperties(tf.GetChild(i));
			
			if(tf.GetChild(i).gameObject.name.ToLower() == "block" || tf.GetChild(i).gameObject.name.ToLower().Contains("platform")){
				
				if(tf.GetChild(i).renderer!=null) tf.GetChild(i).renderer.sharedMaterial = newMat;
				tf.GetChild(i).tag = "MovingPlatform";
				
				BoxCollider b = tf.GetChild(i).GetComponent(typeof(BoxCollider)) as BoxCollider;
				if (b != null) {
					if(tf.GetChild(i).gameObject.name.ToLower() == "block")
						b.size = Vector3.one;
					// A child named "movingplatform" also passes the platform test above, so it
					// gets the slightly larger collider.
					if(tf.GetChild(i).gameObject.name.ToLower() == "movingplatform")
						b.size = Vector3.one*1.1f;
				}
			}
		}
	}
	
	IEnumerator Start () {
		
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		initialPos = transform.localPosition;
		previousPosition = transform.position;
		normalizedDir = direction.normalized;
		destination = initialPos+(direction.normalized) * travelDistance;
		
		yield return new WaitForSeconds(0.1f);
		
		// Set Custom Material
		newMat = new Material(mainScript.LEVEL_MATERIAL);
		Texture2D texture = new Texture2D(2,2);
		texture.SetPixel(0,0,new Color(0.9f,0.9f,0.9f));
		texture.SetPixel(0,1,new Color(0.9f,0.9f,0.9f));
		texture.SetPixel(1,0,new Color(0.9f,0.9f,0.9f));
		texture.SetPixel(1,1,new Color(0.9f,0.9f,0.9f));
		texture.Apply();
		
		newMat.SetTexture("_AO",texture);
		newMat.SetFloat("_Glow1",0.2f);

		// Apply Custom Material to all children
		setChildProperties(transform);
	}
	
	void Update () {
		
		if (mainScript.isDragging || mainScript.isRotating) {
			rtTime = Time.time;
			return;
		} else {
			// rTime climbs from 0 to 1 over a third of a second after dragging ends; 0.1 s later
			// it is 0.3.
			rTime = Mathf.Clamp01((Time.time - rtTime)*3f);
		}

		// newDir starts at 0, which takes the else branch; the platform is still at initialPos, so
		// the first frame flips it to 1.
		if (newDir == 1) {
			D = Vector3.Distance(transform.localPosition, destination);
			if(D <= 0.03f){
				newDir = -1;
			}
			// Speed scales with the remaining distance clamped to 1, so the platform slows within
			// one unit of an end and turns at 0.03.
			transform.localPosition += normalizedDir * Time.deltaTime * 3f * Mathf.Clamp01(D) * speed * rTime;
		} else {
			D = Vector3.Distance(transform.localPosition, initialPos);
			if(D <= 0.03f){
				newDir = 1;
			}
			transform.localPosition -= normalizedDir * Time.deltaTime * 3f * Mathf.Clamp01(D) * speed * rTime;
		}

		targetD = D;
	}
	
	void FixedUpdate () {
		liveDirection = transform.position - previousPosition;
		previousPosition = transform.position;
	}
}
