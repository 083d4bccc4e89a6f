/*
 * Pushes the object back by distance on Awake, then eases it toward its starting position each
 * frame and removes itself ten seconds after load.
 */
using UnityEngine;

public class cameraZoomIn : MonoBehaviour {
Vector3 targetPos;
public float duration = 2;
public float distance = 100;
public float speed = 3;
public UIPanel gameUI;
float speed2;
public float gameUI_fadeIn = 2;
// Use this for initialization
void Awake() {
targetPos = transform.position;
transform.Translate(0, 0, -distance);
}

void Update () {
speed2 += Time.deltaTime/2;
speed2 = Mathf.Clamp(speed2, 0, speed);
// The assigned alpha is negative until gameUI_fadeIn seconds after load, then grows by one per
// second.
gameUI.alpha = Time.timeSinceLevelLoad - gameUI_fadeIn;
transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime*2 * speed2);
if(Time.timeSinceLevelLoad >10) {
Destroy(this);
};
}
}
