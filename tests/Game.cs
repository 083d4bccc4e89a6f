// Test helper: a fresh start of the game with the player's scenes, and the player's commands.
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	/// <summary>Forgets all state, registers the player's scenes and loads the given one.</summary>
	internal static void Start(string scene)
	{
		Engine.Reset();
		Scenes.Register();
		Engine.LoadNow(scene);
	}

	internal static string Do(params string[] command) => Commands.Run(command);
}
