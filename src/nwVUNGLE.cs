/*
 * Keeps one persistent component that calls VungleAndroid.init. Instance creates that component on
 * first access, and Start destroys the GameObject of any later duplicate.
 */
using UnityEngine;

public class nwVUNGLE : MonoBehaviour {


	private static nwVUNGLE instance;
	
	public static nwVUNGLE Instance{
		get{
			if (instance == null) {
				GameObject nwLIVE_SYSTEM = new GameObject("_nwVUNGLE");
				instance = nwLIVE_SYSTEM.AddComponent<nwVUNGLE>();
				DontDestroyOnLoad(nwLIVE_SYSTEM);
			}
			return instance;
		}
	}
	
	void Start () {
		// Destroy Duplicates
		if(instance == null || instance == this){
			DontDestroyOnLoad(this);
			
			VungleAndroid.init("VUNGLE_APP_ID");

			instance = this;
		}else{
			Destroy(gameObject);
		}
	}
	




}
