using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootSceneStoresBuildSettingsAndLoadsMenu()
	{
		Game.Start("start");
		Game.Do("wait", "4");
		Assert.Equal("MAIN", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("paymodel", -1));
		Assert.Equal("google", PlayerPrefs.GetString("targetPlatform", ""));
		Assert.Equal("?p=GOOGLE&v=1.035", PlayerPrefs.GetString("crashStr", ""));
		Assert.Equal(1.035f, PlayerPrefs.GetFloat("gameVer", 0f));
		Assert.NotNull(GameObject.Find("eyeTextureBuffer"));
	}
}
