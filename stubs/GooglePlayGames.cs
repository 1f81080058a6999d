// Stand-in for GooglePlayGames (a sign-in service): sign-in succeeds as a local player, reported
// scores and achievement progress are kept per id, and the UIs write what was reported.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static PlayGamesPlatform Instance { get; internal set; }
		public static bool DebugLogEnabled;
		public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
		public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration Configuration) => Instance ??= new PlayGamesPlatform();

		public static PlayGamesPlatform Activate()
		{
			InitializeInstance(null);
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser => this;

		public void Authenticate(Action<bool> Callback) => Callback?.Invoke(true);

		// A leaderboard keeps the best score and an achievement its furthest progress.
		public void ReportScore(long Score, string Board, Action<bool> Callback)
		{
			Scores[Board] = Math.Max(Score, Scores.GetValueOrDefault(Board, long.MinValue));
			Callback?.Invoke(true);
		}

		public void ReportProgress(string Achievement, double Progress, Action<bool> Callback)
		{
			Achievements[Achievement] = Math.Max(Progress, Achievements.GetValueOrDefault(Achievement));
			Callback?.Invoke(true);
		}

		public void ShowAchievementsUI()
		{
			Console.WriteLine("Achievements:");
			foreach (var Entry in Achievements)
				Console.WriteLine("  " + Entry.Key + " " + Entry.Value);
		}

		public void ShowLeaderboardUI(string Board)
		{
			Console.WriteLine("Leaderboard " + Board + ": " + (Scores.TryGetValue(Board, out long Score) ? Score.ToString() : "no score"));
		}
	}
}
