/*
 * On each enable, sets the material's render queue to the value recorded in Awake plus queueOrder.
 */
using UnityEngine;

public class renderQueueOrder : MonoBehaviour {
	
	public int queueOrder;
	private int origOrd;
	
	void Awake () {
		origOrd = renderer.material.renderQueue;
	}
	void OnEnable () {
		renderer.material.renderQueue = origOrd + queueOrder;
	}
}
