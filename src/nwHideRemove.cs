using UnityEngine;
using System.Collections;

/// <summary>
/// After time seconds removes or hides the object; removeObject takes priority.
/// </summary>
public class nwHideRemove : MonoBehaviour
{
	public float time;
	public bool removeObject;
	public bool hideObject=true;
	// Use this for initialization
	IEnumerator Start ()
	{
		yield return new WaitForSeconds(time);
		
		if(removeObject)
		{
			Destroy(gameObject);
		}
		else if(hideObject) 
		{
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
