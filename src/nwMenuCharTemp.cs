/*
 * Queues the idle clip a hundred times, each copy starting after the previous one.
 */
using UnityEngine;

public class nwMenuCharTemp : MonoBehaviour {

	void Start () {
		for(int i=0;i<100;i++) animation.PlayQueued("idle", QueueMode.CompleteOthers);
	}
	
	void Update () {
	
	}
}
