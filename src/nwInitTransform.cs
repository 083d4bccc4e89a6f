using UnityEngine;

/// <summary>
/// Applies local transform values in Awake, before other scripts' Start, then removes only this
/// component.
/// </summary>
public class nwInitTransform : MonoBehaviour
{
	public bool setPos=false;
	public bool setScale=false;
	public bool setRotation=false;
	
	public Vector3 initPosition;
	public Vector3 initScale=Vector3.one;
	public Vector3 initRotation;
	
	
	// Use this for initialization
	void Awake ()
	{
		if(setPos)
			transform.localPosition=initPosition;
		
		if(setScale)
			transform.localScale=initScale;
		
		if(setRotation)
			transform.localEulerAngles=initRotation;
	}
	
	// Use this for initialization
	void Start ()
	{
		Destroy(this);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
