/*
 * Boots from the start scene and checks that the menu replaces it only after the hold-back, with
 * the build settings stored in PlayerPrefs and an eye texture buffer present.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootSceneStoresBuildSettingsAndLoadsMenu()
	{
		Game.Start("start");
		// The loaded menu waits for the movie's hold-back before it takes over.
		Game.Do("wait", "0.8");
		Assert.Equal("start", Application.loadedLevelName);
		// That is four seconds after the start in all.
		Game.Do("wait", "3.2");
		Assert.Equal("MAIN", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("paymodel", -1));
		Assert.Equal("google", PlayerPrefs.GetString("targetPlatform", ""));
		Assert.Equal("?p=GOOGLE&v=1.035", PlayerPrefs.GetString("crashStr", ""));
		Assert.Equal(1.035f, PlayerPrefs.GetFloat("gameVer", 0f));
		Assert.NotNull(GameObject.Find("eyeTextureBuffer"));
	}
}
