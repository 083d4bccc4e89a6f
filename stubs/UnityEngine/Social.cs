// Stand-in for the Unity engine's Social API. Until a platform is activated there is nothing to
// sign in to: the default local user stays signed out and every report fails.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Static Social calls forward to Active, which Reset sets back to a new offline platform; it
	/// passes false to any callback and skips a null one.
	/// </summary>
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		sealed class Offline : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser => this;
			public bool authenticated => false;
			public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
			public void ReportProgress(string id, double progress, Action<bool> callback) => callback?.Invoke(false);
			public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
			public void ShowAchievementsUI() { }
			public void ShowLeaderboardUI() { }
		}

		public static ISocialPlatform Active { get; internal set; } = new Offline();
		public static ILocalUser localUser => Active.localUser;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
		internal static void Reset() => Active = new Offline();
	}
}
