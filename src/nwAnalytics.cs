/*
 * Sends events and screen views as form posts to the analytics collect endpoint through a
 * persistent singleton that is created on first use. Each send builds a form and adds the shared
 * fields, then MakeRequest posts it and a coroutine waits for the result and logs any error.
 */
using UnityEngine;
using System.Collections;



public class nwAnalytics : MonoBehaviour
{

	const string TRACKING_URL 			= "http://www.google-analytics.com/collect";
	#region Singleton
	
	private static nwAnalytics _instance;
	
	public static nwAnalytics Instance
	{
		get
		{
			// If no instance exists on first access, a new GameObject with this component is
			// created; its Start then keeps it across scenes.
			if(_instance == null)
			{
				GameObject go = new GameObject();
				go.name = "nwAnalytics";
				nwAnalytics inst = go.AddComponent(typeof(nwAnalytics)) as nwAnalytics;
				_instance = inst;
			}
			
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}
	#endregion

	private string customerID = string.Empty;
	[System.NonSerialized]
	public string dataString = string.Empty;
	
	void Start ()
	{
		DontDestroyOnLoad(this);
		// Start reassigns Instance, so a component placed in a scene replaces one that was created
		// on first use.
		Instance = this;
		customerID = SystemInfo.deviceUniqueIdentifier;
		// When the device gives no ID, a fallback is built by hashing the current time and a
		// random number.
		if (customerID.Length == 0) {
			string rndstr = (Time.time * 1000f).ToString()+new System.Random().Next();
			customerID = "rnd."+ rndstr.GetHashCode ();
		}
	}

	public void dispatchData() {
	}



	public void sendEventWith(string category, string action, string buttonName, long value) 
	{
		// dataString is a pipe-separated text log of the send, and MakeRequest clears it again at
		// the end of every send.
		dataString += "|&t=e";
		dataString += "&c="+category;
		dataString += "&a="+action;
		dataString += "&n="+buttonName;
		dataString += "&v="+value.ToString();

		WWWForm _params = new WWWForm();
		AddDefaultFields(ref _params);
		
		_params.AddField("t", "event");
		_params.AddField("ec", category);
		_params.AddField("el", buttonName);
		_params.AddField("ea", action);
		_params.AddField("ev", value.ToString());
		MakeRequest(_params);
	}

	public void setStartSession(bool _start) {
	}


	public void sendView(string view)
	{
		dataString += "|&t=v";
		dataString += "&v="+view;
		
		WWWForm _params = new WWWForm();
		AddDefaultFields(ref _params);
		
		_params.AddField("t", "appview");
		_params.AddField("cd", view);
		MakeRequest(_params);
	}
	
	void MakeRequest(WWWForm _params) {
		// A WWW given a form sends a POST; the request starts here, and the coroutine only waits
		// for it and reports errors.
		WWW www = new WWW(TRACKING_URL, _params);
	
        StartCoroutine(WaitForRequest(www));
		dataString = string.Empty;
	}
	
	IEnumerator WaitForRequest(WWW www)
	{
		yield return www;
		// check for errors
		if (www.error != null)
		{
			Debug.Log("WWW Error: " + www.error);
		}    
	}

	private void AddDefaultFields(ref WWWForm _params)
	{
		// "v" is the protocol version; the tid, cid and app fields are the same on every hit.
		_params.AddField("v", 1);		
		string acid = PlayerPrefs.GetString("targetPlatform",string.Empty) == "ios" ? "UA-00000000-1" : "UA-00000000-6";
		if (PlayerPrefs.GetString("targetPlatform",string.Empty) == "ios"){
			if (PlayerPrefs.GetInt("paymodel",0) == 1) acid = "UA-00000000-6";
			else acid = "UA-00000000-1";
		}
		_params.AddField("tid", "UA-00000000-6");
		_params.AddField("cid", SystemInfo.deviceUniqueIdentifier);
		_params.AddField("an", "TwistyPlanets");
		_params.AddField("av", PlayerPrefs.GetFloat("gameVer", 1.1f).ToString());
		_params.AddField("aid", "com.example.twistyplanets");
		_params.AddField("aiid", "com.example.twistyplanets");
	}
}
