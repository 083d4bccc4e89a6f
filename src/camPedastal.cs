using UnityEngine;

/// <summary>
/// Eases the camera target and a look-at point toward the character, only while grounded and not
/// moving fast.
/// </summary>
public class camPedastal : MonoBehaviour {
public float charLookAtLerp;
public float mult = 1;
[System.NonSerialized]
public GameObject lookAt;
GameObject character;
public GameObject camTarget;
Vector3 bias = Vector3.zero;
Vector3 goldy = Vector3.zero;
Vector3 LDD = Vector3.zero;
nwCharacter characterObj;
Vector3 cpY = Vector3.zero;
Vector3 blah = Vector3.one; // so we can dampen out the little jump it makes at the start;
// Use this for initialization
void Start () {
if(camTarget == null) {
Destroy(this);
return;
};

		///Get the world "center";
		lookAt = GameObject.Find("_LEVELCENTER");
		if(lookAt == null) {
		Destroy(this);
		return;
		};
		LDD = lookAt.transform.localPosition;
		///Get Player/character info;
		character = GameObject.Find("CHARACTER_SYSTEM");
		characterObj = character.GetComponent(typeof(nwCharacter)) as nwCharacter;
	bias = Vector3.zero;	
goldy = transform.position;
}

// Update is called once per frame
void Update () {
if(characterObj.inFinish) {
//we're ending~
Destroy(this);
};
///Don't do anything if we're really fast (so that it's not disorienting)
if(characterObj.mainCharController.velocity.sqrMagnitude > 10*10) {
// Skipped above 10 units per second (squared speed over 100).
return;
};
///Don't do stuff if we;'re in the air; only do this stuff while below, above a little lip, or kinda flat
if(characterObj.inAir || characterObj.springboard || characterObj.justRespawned ) {
return;
};


cpY = character.transform.position - bias/3;
cpY.x = bias.x;
cpY.z = 0;
// Height is clamped to -3..9 and then squared, so the sign is lost: y=2 gives 4*mult/10.
cpY.y = Mathf.Clamp(cpY.y/3, -1, 3) * 3;
cpY.y*=cpY.y;
cpY.y *=mult;
cpY.y/=10;
// goldy creeps toward that height at deltaTime/5; the camera target then sits halfway between
// goldy and its old spot.
goldy = Vector3.Lerp(goldy, cpY, Time.deltaTime / 5);
camTarget.transform.position = Vector3.Lerp(goldy, camTarget.transform.position, .5f );

///Set look at position
Vector3 targ = lookAt.transform.InverseTransformPoint(character.transform.position);
// Weights the old smoothed point 3:1 against the new x and z; y is not pre-weighted.
targ.x  = (blah.x * 3 + targ.x ) / 4;
targ.z = (blah.z * 3 + targ.z ) / 4;
blah= Vector3.Lerp(blah, targ, Time.deltaTime);
// charLookAtLerp 0 keeps the start position, 1 uses the smoothed character point.
lookAt.transform.localPosition = Vector3.Lerp(LDD, blah, charLookAtLerp);

}
}
