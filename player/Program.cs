// The start: the host's part of the engine. Registers the game's scenes and assets, loads the boot
// scene (the free build with the argument "freemium") and obeys typed commands from standard input,
// printing what changed.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

static class Program
{
	const string PrefsFile = "playerprefs.txt";

	/// <summary>The build's pay model setting: the start argument "freemium" boots the free build.</summary>
	internal static bool freemium;

	static void Main(string[] args)
	{
		freemium = args.Contains("freemium");
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		PlayerPrefs.Load(PrefsFile);
		int errors = 0;
		Engine.sceneLoaded = name => Console.WriteLine("loaded scene " + name);
		Scenes.Register();
		Engine.LoadNow("start");
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0) continue;
			if (a[0] == "quit") break;
			try { Console.Write(Commands.Run(a)); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine("? " + line); }
			foreach (string e in Engine.errors.Skip(errors)) Console.Error.WriteLine("error: " + string.Join(" ", e.Split('\n').Take(2)).Trim());
			errors = Engine.errors.Count;
			PlayerPrefs.Save(PrefsFile);
		}
		if (Application.quitRequested) Console.WriteLine("the game quit");
		PlayerPrefs.Save(PrefsFile);
	}
}
