/*
 * Plays the intro or start video while the next scene (MAIN, or LVL_S_00 when intro is false)
 * loads, activating it only when both are done.
 */
using UnityEngine;
using System.Collections;

public class nwGameStart : MonoBehaviour
{
	public bool intro=true;
	private bool vidDone=false;
	AsyncOperation asLevelLoad;
	// Use this for initialization
	void Start ()
	{
		Screen.sleepTimeout=  SleepTimeout.NeverSleep;
		AudioListener.volume=1;
		PlayerPrefs.SetInt("soundOn",0);
		StartCoroutine(loadLevel());
		StartCoroutine(PlayVideoCoroutine());
	}
	IEnumerator PlayVideoCoroutine()
	{
		{
			string videoFile="intro.mp4";
			if(!intro)
				videoFile="start.mp4";
			
			if(intro)
				Handheld.PlayFullScreenMovie(videoFile, Color.black, FullScreenMovieControlMode.CancelOnInput,FullScreenMovieScalingMode.AspectFill);
			else
				Handheld.PlayFullScreenMovie(videoFile, Color.black, FullScreenMovieControlMode.Hidden,FullScreenMovieScalingMode.AspectFill);
			yield return new WaitForEndOfFrame();
		}
		
		// Marks the video done after at least one half-second wait, once the scene is over a
		// second old, or after five waits.
		for(int i=0;i<5;i++)
		{
			yield return new WaitForSeconds(0.5f);
			
			if(Time.timeSinceLevelLoad>1f)
				break;
		}
		
		vidDone=true;

	}
	IEnumerator loadLevel()
	{
		
		string levelToLoad="MAIN";
		if(!intro)
			levelToLoad="LVL_S_00";
		
		asLevelLoad=Application.LoadLevelAsync(levelToLoad);
		asLevelLoad.allowSceneActivation=false;
		
		// While activation is held back, progress stops near 0.9, so 0.89 means loading has
		// finished.
		while(asLevelLoad.progress<0.89f || !vidDone)
		{
			yield return new WaitForSeconds(0.5f);
		}
		asLevelLoad.allowSceneActivation=true;
	}
}
