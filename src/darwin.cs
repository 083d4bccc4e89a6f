/*
 * When the Player enters this trigger and the level has stars to collect, records the entry time
 * on the main script.
 */
using UnityEngine;

public class darwin : MonoBehaviour {
nwMAIN mainScript;
// Use this for initialization
void Start () {
mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
}

void OnTriggerEnter (Collider col) {
if(col.tag == "Player" && mainScript.starsCollectedMax > 0){
mainScript.darwinCheckTime = Time.time;
}
}
}
