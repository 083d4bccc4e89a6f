/*
 * Pulses the loading label's alpha between 0 and 0.4 on a sine wave, one cycle every π seconds.
 */
using UnityEngine;

public class sinTrans : MonoBehaviour {
	
	public UILabel loading;
	void Update () {
		
		loading.alpha = (Mathf.Sin(Time.time * 2) + 1) / 5;
		
	}
}
