using UnityEngine;

public class bindAnimation : MonoBehaviour {
	public Animation ac1;
	public Animation ac2;
	string a1;
	string b1;
	public float setSpeed2 = 1;
	// Use this for initialization
	void Start () {
		a1 = ac1.clip.name;
		b1 = ac2.clip.name;
		ac2.animation[b1].speed *= setSpeed2;
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame ac1 copies ac2's clip time, so setSpeed2 sets the pace for both.
		ac1.animation[a1].time = ac2.animation[b1].time;
	}
}
