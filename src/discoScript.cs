/*
 * Runs a disco sequence over the current level. Start clones the level object, found by the scene
 * name, as a raised, slightly shrunk overlay without a collider that renders with the disco
 * material, then plays the tween and sets the character dancing. finishDancing reverses the tween,
 * waits two seconds, returns the character to idle and destroys the overlay and this object.
 * Update starts the finish when the main script is rotated or its disco flag clears. It drives
 * everything from DT, blending floor alpha, ambient colour, camera pull-back and music volume.
 */
using System;
using System.Collections;
using UnityEngine;
public class discoScript : MonoBehaviour {
nwMAIN mainScript;
public AnimationCurve acrv;
public Material discoMaterial;
GameObject levelGameObject;
GameObject levelGameObjectInstance;
public TweenPosition tweener;
[System.NonSerialized] public Color defaultAmbient;
[System.NonSerialized] public Color ambG;
[System.NonSerialized] public Vector3 camPos;
[System.NonSerialized] public Vector3 camPos2;
float DT;
bool disco;
AudioSource gameMusic;
bool ended;
float EC;
IEnumerator Start () {
discoMaterial.SetFloat("_Alpha", 0);

mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
levelGameObject = GameObject.Find(Application.loadedLevelName);
defaultAmbient = RenderSettings.ambientLight;
ambG = defaultAmbient * 0.75f;
ambG.b *= 1.5f;

levelGameObjectInstance = Instantiate(levelGameObject) as GameObject;
levelGameObjectInstance.renderer.enabled = false;
try{
gameMusic = GameObject.Find("music").GetComponent(typeof(AudioSource)) as AudioSource;
}catch {};
disco = true;
levelGameObjectInstance.collider.enabled = false;
levelGameObjectInstance.transform.parent = levelGameObject.transform.parent;
levelGameObjectInstance.transform.localRotation = levelGameObject.transform.localRotation;
levelGameObjectInstance.transform.transform.position = levelGameObject.transform.position;
// The small lift and the 0.99 scale keep the overlay's surface apart from the original level's.
levelGameObjectInstance.transform.transform.position += Vector3.up / 30;
levelGameObjectInstance.transform.localScale *= 0.99f;
levelGameObjectInstance.renderer.castShadows = false;
levelGameObjectInstance.renderer.receiveShadows = false;
camPos = Camera.main.transform.localPosition;
camPos2 = camPos + new Vector3(0,0,-5); 
tweener.gameObject.SetActive(true);
tweener.enabled = true;
tweener.Play();
levelGameObjectInstance.renderer.material = discoMaterial;
levelGameObjectInstance.renderer.enabled = true;
yield return new WaitForSeconds(1);
mainScript.charScript.charAnim = nwCharacter.CHARACTER_ANIM.DANCE;
// If a finish already began during the first second, the 12.5 second timer is skipped.
if(!ended){
yield return new WaitForSeconds(12.5f);
StartCoroutine(finishDancing());
};
}

IEnumerator  finishDancing() {
ended = true;
StopCoroutine("Start");
// Swaps direction, so the tween now runs from its current position back to its original start.
tweener.to = tweener.from;
tweener.from = tweener.transform.localPosition;
tweener.Reset();
tweener.enabled = true;
tweener.Play();
disco = false;
yield return new WaitForSeconds(2);
mainScript.charScript.startIdle();
Destroy(levelGameObjectInstance); Destroy(gameObject);
}

void Update () {
//anythin pops off, let's make the player stop dancing.
if(!ended && mainScript.beingRotated) {
ended = true;
StartCoroutine(finishDancing());
};
if(!ended && !mainScript.disco) {
ended = true;
StartCoroutine(finishDancing());
}
if(disco) {
// DT climbs half a unit per second up to 2 while dancing. Afterwards it drops to at most 1 and
// falls one per second, e.g. 3 seconds of disco gives 1.5.
DT = Mathf.Clamp(DT+Time.deltaTime/2,0,2);
} else {
DT = Mathf.Clamp(DT-Time.deltaTime,0,1);
} 
//main code
mainScript.charScript.char_orientTarget = Vector3.Lerp(mainScript.charScript.char_orientTarget, Vector3.zero, Mathf.Clamp01(DT-1));
Camera.main.transform.localPosition = camPos *(1-EC) + EC * camPos2;
///dance floor animation
float Fo2 = discoMaterial.mainTextureOffset.x;
// Each step is round(deltaTime*250)/1000, e.g. a 16 ms frame gives round(4)/1000 = 0.004.
Fo2 += Mathf.Round(Time.deltaTime*250)/1000;
discoMaterial.mainTextureOffset = new Vector2(Fo2, Fo2);
if(DT <= 1) {
// Floor alpha stays zero until DT reaches 0.5 and is 0.5 at DT 1; above DT 1 it is left unchanged.
discoMaterial.SetFloat("_Alpha", Mathf.Clamp01(DT-0.5f));
};
RenderSettings.ambientLight = Color.Lerp (defaultAmbient, ambG, Mathf.Clamp01(DT));
EC = acrv.Evaluate(DT);
if(gameMusic != null) {
// Volume is 0.2 at DT 0 and silent once DT reaches 1.
gameMusic.volume = Mathf.Clamp01(1-DT)/5;
}
}
}
