/*
 * Hides the first listed object when Everyplay recording is unsupported.
 */
using UnityEngine;

public class everyPlayPauseMenu : MonoBehaviour {
public GameObject[] objList;
// Use this for initialization
void Start () {
if(!Everyplay.IsRecordingSupported()) {
objList[0].SetActive(false);
Destroy(this);
}
}
}
