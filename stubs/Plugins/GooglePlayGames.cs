// Plain stand-in for the Google Play Games sign-in SDK: Activate makes it the Social platform; it
// signs a local user in on request and records the progress and scores reported while signed in.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation { }
	public class TurnBasedMatch { }
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		internal readonly List<(string id, double progress)> progress = new List<(string, double)>();
		internal readonly List<(long score, string board)> scores = new List<(long, string)>();
		internal int shownAchievements, shownLeaderboards;

		public static PlayGamesPlatform Activate()
		{
			if (!(Social.Active is PlayGamesPlatform p)) Social.Active = p = new PlayGamesPlatform();
			return p;
		}

		public ILocalUser localUser => this;
		public bool authenticated { get; private set; }
		public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
		public void SignOut() => authenticated = false;

		public void ReportProgress(string achievementID, double value, Action<bool> callback)
		{
			if (authenticated) progress.Add((achievementID, value));
			callback?.Invoke(authenticated);
		}
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (authenticated) scores.Add((score, board));
			callback?.Invoke(authenticated);
		}
		public void ShowAchievementsUI() => shownAchievements++;
		public void ShowLeaderboardUI() => shownLeaderboards++;
	}
}
