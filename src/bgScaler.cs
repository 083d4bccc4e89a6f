using UnityEngine;
public class bgScaler : MonoBehaviour {	// Use this for initialization
void Start () {
float X = Screen.width;
float Y = Screen.height;
if(X < 100 || Y < 100) {
Destroy(this);
};
// Scale equals the screen size in pixels, e.g. 1280x720 gives (1280,720,1).
transform.localScale = new Vector3(X,Y,1);
///make sure this dies~
Destroy(this);
}


}
