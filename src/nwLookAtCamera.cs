/*
 * Each LateUpdate turns the object toward the main camera by slerping from its current rotation by
 * speed * deltaTime, clamped to 1; at speed 8 and 60 fps that is about 13% per frame. It skips the
 * turn when the camera is within 0.001 units.
 */
using UnityEngine;

public class nwLookAtCamera : MonoBehaviour {
	
	Transform mTrans;
	public float speed = 8f;
	
	
	void Start () {
		mTrans = transform;
	}
	
	
	Quaternion starRot = Quaternion.identity;
	
	/// <summary>
	/// Make the object point at its target.
	/// </summary>
	
	void LateUpdate ()
	{
		

		Vector3 dest = Camera.main.transform.position - mTrans.position;
		float mag = dest.magnitude;
		
		if (mag > 0.001f)
		{
			Quaternion lookRot = Quaternion.LookRotation(dest);
			
			if(lookRot.IsValid() && lookRot.IsValid())
			{
				starRot = Quaternion.Slerp(mTrans.rotation, lookRot, Mathf.Clamp01(speed * Time.deltaTime));
			
				if(starRot.IsValid()  && starRot.IsValid())
					mTrans.rotation = starRot;
			}
		}
	}
}
