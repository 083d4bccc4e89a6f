// Plain stand-in for the Supersonic ad SDK: there is no rewarded video here; no event is raised.
using System;
using System.Collections.Generic;

public static class Supersonic
{
	public static void init() { }
	public static void initRewardedVideo(string appKey, string userId) { }
	public static void showRewardedVideo() { }
}

public static class SupersonicEvents
{
	public static event Action<Dictionary<string, object>> onRVInitSuccessEvent;
	public static event Action<string> onRVInitFailEvent;
}
