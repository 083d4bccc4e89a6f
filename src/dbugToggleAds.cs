/*
 * Pressing destroys every other GameObject except one named toggleCB, then reloads the start
 * scene; the label reads CB+Vungle when the asys pref is missing or cb.
 */
using UnityEngine;

public class dbugToggleAds : MonoBehaviour {
public UILabel LBL;

void Start() {
if(PlayerPrefs.GetString("asys", "cb") == "cb") {
LBL.text = "CB+Vungle";
};
}

void OnPress (bool dn) {
if(!dn) return;
try{
object[] fuse = GameObject.FindObjectsOfType(typeof(GameObject));
foreach(object l in fuse) {
GameObject L = (GameObject)l;
if(L != this.gameObject && L.name != "toggleCB") {
Destroy(L);
};
};

} catch {};
Application.LoadLevel("start");
}
}
