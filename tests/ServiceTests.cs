/*
 * Checks the game's outgoing web requests through a Listener that answers each request with the
 * status and body its function returns and records the request. The tests cover the analytics hits
 * sent on start and on a screen view, a second start that must not send the new-user event again,
 * and the free build's fetch of its ad setting. Each test creates the listener before Game.Start
 * so the startup requests are captured.
 */
using UnityEngine;
using Xunit;

public class ServiceTests
{
	[Fact]
	public void AnalyticsSendsMeasurementProtocolHits()
	{
		using var proxy = new Listener(line => (200, "ok"));
		Game.Start("start");
		// Next is given a marker and returns the request line and form body of a recorded request
		// containing it.
		var (line, body) = proxy.Next("ea=NEW_USER");
		Assert.Equal("POST http://www.google-analytics.com/collect HTTP/1.1", line);
		string[] fields = body.Split('&');
		foreach (string f in new[] { "v=1", "tid=UA-00000000-6", "cid=" + SystemInfo.deviceUniqueIdentifier, "av=1.035", "t=event", "ec=USER_EVENT", "ea=NEW_USER", "el=NEW_USER", "ev=1" })
			Assert.Contains(f, fields);
		Assert.Contains(fields, f => f.StartsWith("an=") && f.Length > 3);
		Assert.Contains(fields, f => f.StartsWith("aid=") && f.Length > 4);
		// The start also stores a 36-character UID in PlayerPrefs.
		Assert.Equal(36, PlayerPrefs.GetString("UID", "").Length);

		nwAnalytics.Instance.sendView("/Earth");
		fields = proxy.Next("cd=/Earth").body.Split('&');
		Assert.Contains("t=appview", fields);
		Assert.Contains("cd=/Earth", fields);
		Assert.Equal("", nwAnalytics.Instance.dataString);
	}

	[Fact]
	public void SecondStartSendsNoNewUser()
	{
		using var proxy = new Listener(line => (200, "ok"));
		Game.Start("start");
		proxy.Next("ea=NEW_USER");
		string uid = PlayerPrefs.GetString("UID", "");
		Engine.LoadNow("start");
		proxy.Next("TPI");
		// The pause lets any late request arrive before the whole record is searched for a second
		// NEW_USER hit.
		System.Threading.Thread.Sleep(300);
		Assert.DoesNotContain(proxy.requests, r => r.body.Contains("ea=NEW_USER"));
		Assert.Equal(uid, PlayerPrefs.GetString("UID", ""));
	}

	[Theory]
	[InlineData(200, "1239", "1239", 9)]
	[InlineData(200, "12345", "none", 0)]
	[InlineData(500, "", "5550", 0)]
	public void FreeBuildReadsTheFourDigitAdSetting(int status, string reply, string stored, int content)
	{
		// Only the ad-config request gets the case's status and reply. A four-digit reply is
		// stored with content 9, a five-digit one leaves adString unset, and a 500 leaves "5550".
		using var proxy = new Listener(line => line.Contains("adconfig") ? (status, reply) : (200, "ok"));
		Game.Start("start", freemium: true);
		// The flag is cleared so that the loop below waits for this run's answer.
		nwAdManager.adManagerReady = false;
		proxy.Next("GET http://adconfig.example/TP.php ");
		while (!nwAdManager.adManagerReady) Engine.Step(1f / 30f);
		Assert.Equal(stored, PlayerPrefs.GetString("adString", "none"));
		Assert.Equal(content, PlayerPrefs.GetInt("contentAvailable", -1));
	}
}
