/*
 * Shows the "more games" button and opens the Chartboost more-apps screen. The object disables
 * itself when "contentAvailable" is 9; otherwise each enable shows the label, binds the Chartboost
 * callbacks once and plays the tween.
 */
using UnityEngine;

public class nwGetMoreGames : MonoBehaviour
{
	public UIWidget LABEL;
	public UITweener tw;
	
	
	
	public UILabel debugLabel;
	public UITweener debugLabelTweener;
	
	private bool eventsBound=false;
	
	void noApps(ChartboostSDK.CBLocation loc,ChartboostSDK.CBImpressionError err)
	{
		debugLabel.text=err.ToString();
		debugLabelTweener.Reset();
		debugLabelTweener.enabled=true;
		debugLabelTweener.Play();
		
	}
	
	public void unloadEvents()
	{
		if(eventsBound)
		{
			ChartboostSDK.Chartboost.didCacheMoreApps -= didCacheMoreApps;
			ChartboostSDK.Chartboost.didFailToLoadMoreApps -=noApps;
			eventsBound=false;
		}
	}
	
	void OnEnable()
	{
		
		if(PlayerPrefs.GetInt("contentAvailable",0)==9)
		{
			gameObject.SetActive(false);
			return;
		}
		
		LABEL.gameObject.SetActive(true);
		
		
		// eventsBound stops handlers being added twice across repeated enables; unloadEvents
		// removes them and resets it.
		if(!eventsBound)
		{
			ChartboostSDK.Chartboost.didCacheMoreApps += didCacheMoreApps;
			ChartboostSDK.Chartboost.didFailToLoadMoreApps +=noApps;
		}
		eventsBound=true;
			
		ChartboostSDK.Chartboost.setShouldDisplayLoadingViewForMoreApps(true);
		
		tw.Reset();
		tw.enabled=true;
		tw.Play();
		
	}
	void didCacheMoreApps(ChartboostSDK.CBLocation cbl)
	{
		if(LABEL==null)
			return;
		
		LABEL.gameObject.SetActive(true);
		
		tw.enabled=true;
		tw.Play();
	}
	public void showAds()
	{
		if(nwAdManager.moreAppsOpen)
			return;
		
		// The shared flag set here blocks repeat taps and the nwGameCenter buttons while the
		// screen is open.
		nwAdManager.moreAppsOpen=true;
		
		Debug.Log("get more games");
		
		ChartboostSDK.Chartboost.showMoreApps(ChartboostSDK.CBLocation.Default);
	}
}
