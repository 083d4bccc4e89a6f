using UnityEngine;

/// <summary>
/// Placeholder with no behaviour.
/// </summary>
public class nwGuideArrowAnim : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
