using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void EveryLevelLoadsAndRunsWithoutErrors()
	{
		foreach (var g in Scenes.Galaxies)
			foreach (string l in g.levels)
			{
				Game.Start("LVL_" + l);
				Game.Do("wait", "4");
				Assert.True(Engine.errors.Count == 0, l + ": " + string.Join("\n", Engine.errors));
			}
	}
}
