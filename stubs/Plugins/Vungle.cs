// Plain stand-in for the Vungle ad SDK: no video is ever cached, so none is available or played.
using System;

public static class VungleAndroid
{
	public static void init(string appId) { }
	public static bool isVideoAvailable() => false;
	public static void playModalAd() { }
}

public static class VungleAndroidManager
{
	public static event Action onCachedAdAvailableEvent;
}
