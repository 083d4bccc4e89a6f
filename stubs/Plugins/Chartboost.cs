// Plain stand-in for the Chartboost ad SDK: there is no ad to show here. Showing more apps fails
// at once (didFailToLoadMoreApps); nothing else is raised by itself.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { NoAdFound = 6 }

	public class CBLocation
	{
		CBLocation() { }
		public static readonly CBLocation Default = new CBLocation();
	}

	public class Chartboost : MonoBehaviour
	{
		public static event Action<CBLocation> didCacheMoreApps;
		public static event Action<CBLocation> didClickMoreApps;
		public static event Action<CBLocation> didCloseMoreApps;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

		public static void setShouldDisplayLoadingViewForMoreApps(bool shouldDisplay) { }
		public static void showInterstitial(CBLocation location) { }
		public static void showMoreApps(CBLocation location) => didFailToLoadMoreApps?.Invoke(location, CBImpressionError.NoAdFound);
	}
}
