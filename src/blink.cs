using UnityEngine;

public class blink : MonoBehaviour {
	public UIWidget widget;
	public float speed;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	// Sine plus one gives alpha from 0 to 2, one cycle every 2π/speed seconds.
	widget.alpha = Mathf.Sin(Time.time * speed) + 1;
	}
}
