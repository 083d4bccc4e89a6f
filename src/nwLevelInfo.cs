/*
 * Carries three public integer settings and destroys itself in Start.
 */
using UnityEngine;

public class nwLevelInfo : MonoBehaviour {
	public int optimalSteps;
	public int optimalTime;
	public int levelScore = 1000;
	
	void Start(){
		Destroy(this);
	}
}
