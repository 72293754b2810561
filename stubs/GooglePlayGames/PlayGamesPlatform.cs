// Stand-in for the Google Play Games plug-in's missing parts (sign-in service): the platform that
// Activate installs as Social.Active, with the profile's user; the client types the plug-in's own
// PlayGamesClientFactory (src/GooglePlayGames) names.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : LocalPlatform
	{
		public static bool DebugLogEnabled;

		public static PlayGamesPlatform Activate()
		{
			var platform = new PlayGamesPlatform();
			Social.Active = platform;
			return platform;
		}

		public void SignOut() { SignOutUser(); }
		public void ShowLeaderboardUI(string lbId) { Debug.Log("PlayGamesPlatform.ShowLeaderboardUI " + lbId); }
	}
}

namespace GooglePlayGames.BasicApi
{
	public interface IPlayGamesClient { }
	public class DummyClient : IPlayGamesClient { }
}

namespace GooglePlayGames.OurUtils
{
	internal static class Namespace { }
}

namespace GooglePlayGames.Android
{
	internal static class Namespace { }
}
