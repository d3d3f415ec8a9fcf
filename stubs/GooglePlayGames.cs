// Stand-in for Google Play Games' Unity plug-in: once activated it is Social's platform; sign-in answers not signed in,
// and the leaderboards and the scores reported to them are written to the console.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance = new PlayGamesPlatform ();
		public static void Activate () { Social.Active = Instance; }
		public ILocalUser localUser { get { return this; } }

		public void Authenticate (System.Action<bool> callback)
		{
			Debug.Log ("Google Play Games: sign-in tried, not signed in");
			callback (false);
		}

		public void ReportScore (long score, string board, System.Action<bool> callback)
		{
			Debug.Log ("Google Play Games: score " + score + " reported to " + board + ", not signed in");
			callback (false);
		}

		public void ShowLeaderboardUI () { Debug.Log ("Google Play Games: leaderboards shown"); }
		public void ShowLeaderboardUI (string leaderboardId) { Debug.Log ("Google Play Games: leaderboard " + leaderboardId + " shown"); }
	}
}
