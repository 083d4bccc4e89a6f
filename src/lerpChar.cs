/*
 * Follows the character at reduced scale and removes itself at the finish.
 */
using UnityEngine;

public class lerpChar : MonoBehaviour {

	public nwCharacter characterObj;

	void LateUpdate () {
		if (characterObj.inFinish) Destroy(this);

		// The target is the character position divided by five, e.g. (10,0,5) gives (2,0,1).
		if ((!characterObj.inAir)&&(!characterObj.justRespawned)) this.transform.position = Vector3.Lerp(this.transform.position, characterObj.transform.position/5f, Time.deltaTime);
	}
}
