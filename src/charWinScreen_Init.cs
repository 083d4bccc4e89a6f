/*
 * Sets up the win-screen character: Start clones CHARACTER under char_holder together with the
 * time medal, moves that subtree to layer 11 and caches the renderers; each later enable replays
 * the landing clip and reapplies the main script's materials.
 */
using System.Collections;
using UnityEngine;


public class charWinScreen_Init : MonoBehaviour {
GameObject CHARACTER;
GameObject charHolder;
Animation mAnim;
GameObject timeMedal;
Renderer meshRender;
public Transform charHolderTF;
nwMAIN mainScript;
SkinnedMeshRenderer winCharMeshRenderer;
void OnEnable() {
// The first enable happens before Start, so nothing is cached yet and the sequence is skipped.
if(mAnim == null) return;
StartCoroutine("playAnims");
meshRender.materials = mainScript.charMaterials;
sUpdate();
}
IEnumerator playAnims() {
meshRender.enabled = false;
yield return new WaitForSeconds(0.4f);
mAnim.Stop();
string suffix = string.Empty;
// Two or more stars append the count, e.g. three stars plays fallWin3; otherwise plain fallWin
// plays.
if(mainScript.starsCollected > 1) {
suffix = mainScript.starsCollected.ToString();

};
(mainScript.gameObject.GetComponent(typeof(nwCharacterFaceAnimator)) as nwCharacterFaceAnimator).setAnimation("end");
mAnim.Play ("fallWin" + suffix);
meshRender.enabled = true;
yield return new WaitForSeconds(2.4f);

mAnim.CrossFade("idle", 0.3f);
mAnim.wrapMode = WrapMode.Loop;

}
// Use this for initialization
void Start () {
mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
charHolder = GameObject.Find("char_holder");
CHARACTER = GameObject.Find("CHARACTER");
// The name lookup finds the scene's original; only the clone is reparented and animated.
CHARACTER = Instantiate(CHARACTER) as GameObject;
timeMedal = GameObject.Find("timeMedal");
mAnim = CHARACTER.animation;

CHARACTER.transform.parent = charHolder.transform;
CHARACTER.transform.localPosition = Vector3.zero;
CHARACTER.transform.localScale = Vector3.one;
CHARACTER.transform.localEulerAngles = Vector3.zero;
timeMedal.transform.parent = charHolder.transform;
timeMedal.transform.localPosition = Vector3.zero;
timeMedal.transform.localScale = Vector3.one;
timeMedal.transform.localEulerAngles = Vector3.zero;
timeMedal.SetActive(false);
// Walks each child of char_holder's parent, setting layer 11 and finding the qub_character mesh.
for(int i = 0; i < charHolder.transform.parent.childCount; i++) {
recursiveFix(charHolder.transform.parent.GetChild(i));
};
charHolder.SetActive(false); charHolder.SetActive(true);
transform.parent = charHolderTF;
transform.localPosition = new Vector3(0,-50,0);
transform.localEulerAngles = new Vector3(0,0,0);
}

void sUpdate() {
// Bounds take a size, so this box spans 5 by 5 by 55 around the local origin.
winCharMeshRenderer.localBounds = new Bounds(Vector3.zero, new Vector3(5,5,55));
}

void recursiveFix(Transform TT) {
for(int i = 0; i < TT.childCount; i++) {
        			Transform T = TT.GetChild(i);
					T.gameObject.layer = 11;
					// The recursion runs before the name check, so if several objects are named
					// qub_character, the last one visited wins.
					if(T.childCount > 0) recursiveFix(T);
					if(T.gameObject.name == "qub_character"){
					winCharMeshRenderer = T.gameObject.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
					meshRender = T.gameObject.renderer;
					}
   
};
}

}
