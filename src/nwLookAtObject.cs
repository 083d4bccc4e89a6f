/*
 * Turns the object toward the object named targetName, raising or lowering the aim as
 * "CHARACTER_SYSTEM" moves vertically. One second after Start, getCharPos moves the reference
 * point to the midpoint of the character and the target. The component removes itself once
 * LEVEL_FINISHED is set.
 */
using UnityEngine;

public class nwLookAtObject : MonoBehaviour {
	
	Transform mTrans;
	public float speed = 8f;
	GameObject targetObject;
	public string targetName;
	
	GameObject character;
	Vector3 charInitPos;
	
	nwMAIN mainScript;
	
	
	void Start () {
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		mTrans = transform;
		targetObject = GameObject.Find(targetName);
		
		character = GameObject.Find("CHARACTER_SYSTEM");
		
		charInitPos = character.transform.position;
		
		Invoke("getCharPos", 1f);
	}
	
	void getCharPos(){	
		charInitPos = (character.transform.position + targetObject.transform.position)/2;
	}
	

	float smoothY;
	Quaternion lookRot2;
	
	/// <summary>
	/// Make the object point at its target.
	/// </summary>
	
	void LateUpdate ()
	{
		// Destroy takes effect after the current frame's updates, so the rest of this call still
		// runs.
		if(mainScript.LEVEL_FINISHED)
			Destroy(this);
		
		// Only height change counts: 6 units up gives 6 / 3 = 2, squared to 4, with the sign kept,
		// and 6 units down gives -4. smoothY eases toward that value, clamped to ±5, and half of
		// it raises the aim.
		Vector3 dPos 	= character.transform.position - charInitPos;
		dPos.x	= 0;
		dPos.z  = 0;
		
		float Ysign = Mathf.Sign(dPos.y);
		
		dPos.y /= 3;
		dPos.y *= dPos.y;
		
		dPos.y = Mathf.Abs(dPos.y)*Ysign;
		
		smoothY = Mathf.Lerp(smoothY, Mathf.Clamp(dPos.y,-5,5), Time.deltaTime*0.5f );
		
		Vector3 dest = targetObject.transform.position + new Vector3(0, smoothY/2, 0);
		
		
		//ROTATE THE OBJECT INSTEAD OF LOOKAT
		
		dest -= mTrans.position;
		
		float mag = dest.magnitude;
		
		if (mag > 0.001f)
		{
			Quaternion lookRot = Quaternion.LookRotation(dest);
			lookRot2 = Quaternion.Slerp(mTrans.rotation, lookRot, Mathf.Clamp01(speed * Time.deltaTime));
			
			if(lookRot.IsValid())
			{
				mTrans.rotation = lookRot2;
			}else{
				Debug.LogError("problem");
			}
		}
		
	}
}
