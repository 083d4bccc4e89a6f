/*
 * Shrinks local scale on the chosen axes by aspect ratio times dpiMul, capped at 1, e.g.
 * 1024/768*0.7 ≈ 0.93.
 */
using UnityEngine;
public class dpiScaler : MonoBehaviour {
public bool X;
public bool Y;
public float dpiMul = 0.7f; 
void Start () {
Vector3 v = transform.localScale;
if(X) v.x *= Mathf.Clamp01((float)Screen.width/(float)Screen.height * dpiMul);
if(Y) v.y *= Mathf.Clamp01((float)Screen.width/(float)Screen.height * dpiMul);
transform.localScale = v;
Destroy(this);
}
}
