/*
 * Keeps a script and an object off from Awake until enableStuff runs. Start calls it after delay
 * seconds unless manualEnable is set, which leaves the call to other code. enableStuff also plays
 * the audio source if it is enabled.
 */
using System.Collections;
using UnityEngine;
public class delayedEnable : MonoBehaviour {
public MonoBehaviour Script2Enable;
public GameObject Object2Enable;
public AudioSource audioToPlay;
public float delay;
public bool manualEnable = false;
// Use this for initialization

void Awake () {

if(Script2Enable != null) {
Script2Enable.enabled = false;
};
if(Object2Enable != null) {
Object2Enable.SetActive(false);
};
}

IEnumerator Start () {
if(manualEnable) yield break;

yield return new WaitForSeconds(delay);
enableStuff();

}
public void enableStuff() {
if(Script2Enable != null) {
Script2Enable.enabled = true;
};
if(Object2Enable != null) {
Object2Enable.SetActive(true);
};
if(audioToPlay != null && audioToPlay.enabled) {
audioToPlay.Play();
};
}

// Update is called once per frame
void Update () {

}

}
