// Stand-in for the Unity engine's WWW and Social: WWW makes a real HTTP GET (through the proxy that
// http_proxy names), Social hands each call to the active platform.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class WWW
	{
		/// <summary>
		/// Requests still on their way, so a host can let them finish before it goes on.
		/// </summary>
		public static int Pending;
		volatile bool Done;

		public WWW(string Url)
		{
			Interlocked.Increment(ref Pending);
			var Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
			Client.GetAsync(Url).ContinueWith(Task =>
			{
				try
				{
					error = Task.IsFaulted ? Task.Exception.GetBaseException().Message : Task.IsCanceled ? "timed out" : Task.Result.IsSuccessStatusCode ? null : ((int)Task.Result.StatusCode).ToString();
				}
				finally
				{
					Client.Dispose();
					Done = true;
					Interlocked.Decrement(ref Pending);
				}
			});
		}

		public string error { get; private set; }
		public bool isDone => Done;

		public static string EscapeURL(string Text) => WebUtility.UrlEncode(Text);
	}

	public static class Social
	{
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser => Active.localUser;
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ReportScore(long Score, string Board, Action<bool> Callback) => Active.ReportScore(Score, Board, Callback);
		public static void ReportProgress(string Achievement, double Progress, Action<bool> Callback) => Active.ReportProgress(Achievement, Progress, Callback);
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> Callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
		void ReportScore(long Score, string Board, Action<bool> Callback);
		void ReportProgress(string Achievement, double Progress, Action<bool> Callback);
	}
}
