/*
 * Removes its object at start once the stored rate flag reads 10 or -1.
 */
using UnityEngine;

public class nwRate : MonoBehaviour {

	void Start () {
		if(PlayerPrefs.GetInt("rate", 0) == 10 || PlayerPrefs.GetInt("rate", 0) == -1) Destroy(gameObject);
	}
}
