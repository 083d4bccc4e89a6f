/*
 * Hides ten randomly picked fragment renderers, one every 0.1 seconds, then destroys this object;
 * the same child may be picked more than once.
 */
using System;
using System.Collections;
using UnityEngine;
public class fragement_Delete : MonoBehaviour {
public GameObject frags;
// Use this for initialization
IEnumerator Start () {
int i = 0;
while(i <10) {
frags.transform.GetChild(UnityEngine.Random.Range(0, frags.transform.childCount)).gameObject.renderer.enabled = false; 
yield return new WaitForSeconds(0.1f);
i++;
}
Destroy(this.gameObject);
}
}
