/*
 * Aims the object at mTrans each LateUpdate, in the editor too, whenever mTrans is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class nwLookAtTarget: MonoBehaviour
{
	public Transform mTrans;
    void LateUpdate ()
	{
		if (mTrans)
		{
			transform.LookAt(mTrans);
		}
	}
}
