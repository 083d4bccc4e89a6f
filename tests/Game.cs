// Test helper: a fresh start of the game with the player's scenes, and the player's commands.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	/// <summary>Forgets all state, registers the player's scenes and loads the given one (the boot scene of
	/// the free build when freemium, as the player's start argument gives it).</summary>
	internal static void Start(string scene, bool freemium = false)
	{
		Engine.Reset();
		Program.freemium = freemium;
		Scenes.Register();
		Engine.LoadNow(scene);
	}

	internal static string Do(params string[] command) => Commands.Run(command);

	/// <summary>Loads a level as the menu leaves it (galaxy, its level list, award thresholds), with a seed for
	/// the scripts' draws, and lets the character land.</summary>
	internal static void Play(string level, string galaxy = "Hello World", int seed = 0)
	{
		Start("LVL_" + level);
		UnityEngine.Random.InitState(seed);
		PlayerPrefs.SetString("currentGalaxy", galaxy);
		PlayerPrefs.SetString("galaxy_history", string.Join("&", Scenes.Galaxies.First(g => g.name == galaxy).levels.Select(l => "LVL_" + l)));
		for (int i = 0; i < 3; i++) PlayerPrefs.SetInt("award" + i, 30 + 15 * i);
		Do("wait", "3");
	}

	/// <summary>Presses each key in turn, letting the character walk its step.</summary>
	internal static void Keys(string keys)
	{
		foreach (char k in keys) { Do("key", k.ToString()); Do("wait", "0.5"); }
	}

	/// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
	internal static bool Until(Func<bool> done, float seconds = 10f)
	{
		for (float t = 0; t < seconds && !done(); t += 1f / 30f) Engine.Step(1f / 30f);
		return done();
	}

	internal static GameObject Go(string name) => Engine.objects.First(g => !g.destroyed && g.name == name);
	internal static bool Shown(string name) => GameObject.Find(name) != null;
	internal static nwMAIN Main => GameObject.Find("_MAIN SCRIPT").GetComponent<nwMAIN>();
	internal static nwGUI Gui => GameObject.Find("USER INTERFACE").GetComponent<nwGUI>();
	internal static string S(float f) => f.ToString(CultureInfo.InvariantCulture);
	internal static void NoErrors() => Assert.True(Engine.errors.Count == 0, string.Join("\n", Engine.errors));

	/// <summary>Every request the game makes goes to this port on 127.0.0.1, through the standard http_proxy setting.</summary>
	internal static int ProxyPort;

	[ModuleInitializer]
	internal static void PointHttpAtThisMachine()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		ProxyPort = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ProxyPort);
	}
}

/// <summary>A listener on the proxy port: records each request line and body, answers with the given reply.</summary>
sealed class Listener : IDisposable
{
	readonly TcpListener tcp = new TcpListener(IPAddress.Loopback, Game.ProxyPort);
	internal readonly BlockingCollection<(string line, string body)> requests = new BlockingCollection<(string, string)>();

	internal Listener(Func<string, (int status, string body)> reply)
	{
		tcp.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				using TcpClient c = await tcp.AcceptTcpClientAsync();
				var s = c.GetStream();
				var buf = new byte[65536];
				string req = "";
				int n, head;
				while ((head = req.IndexOf("\r\n\r\n")) < 0 && (n = s.Read(buf, 0, buf.Length)) > 0) req += Encoding.ASCII.GetString(buf, 0, n);
				int len = 0;
				foreach (string h in req.Substring(0, head).Split("\r\n"))
					if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) len = int.Parse(h.Substring(15).Trim());
				while (req.Length - head - 4 < len && (n = s.Read(buf, 0, buf.Length)) > 0) req += Encoding.ASCII.GetString(buf, 0, n);
				string line = req.Substring(0, req.IndexOf("\r\n"));
				var (status, body) = reply(line);
				s.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status} X\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}"));
				requests.Add((line, WebUtility.UrlDecode(req.Substring(head + 4))));
			}
		});
	}

	/// <summary>Runs frames until a request whose line or body holds the given text arrives (at most 10 s).</summary>
	internal (string line, string body) Next(string text = "")
	{
		for (int i = 0; i < 200; i++)
		{
			if (requests.TryTake(out var r, 50) && (r.line.Contains(text) || r.body.Contains(text))) return r;
			Engine.Step(1f / 30f);
		}
		throw new TimeoutException("no request");
	}

	public void Dispose() => tcp.Stop();
}
