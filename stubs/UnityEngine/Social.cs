// Stand-in for the engine's Social API (the platform's sign-in service, Game Center style): the local
// user, name and friends come from the sign-in profile file; reports answer true and are logged.
using System;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		IUserProfile[] friends { get; }
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	/// <summary>The platform stand-in: its user is the profile's user once authenticated.</summary>
	public class LocalPlatform : ISocialPlatform
	{
		public ILocalUser localUser { get; } = new ProfileUser();

		class UserProfile : IUserProfile
		{
			public string id { get; set; }
			public string userName { get; set; }
		}

		class ProfileUser : ILocalUser
		{
			public bool authenticated { get; private set; }
			public string id { get { return authenticated ? (string)SignInProfile.User["id"] : "0"; } }
			public string userName { get { return authenticated ? (string)SignInProfile.User["name"] : "Lerpz"; } }
			public IUserProfile[] friends { get; private set; } = new IUserProfile[0];

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Social.localUser.Authenticate " + userName);
				// Always succeeds and calls back at once. A real platform calls back later and may
				// report failure.
				callback(true);
			}

			internal void SignOut() { authenticated = false; friends = new IUserProfile[0]; }

			public void LoadFriends(Action<bool> callback)
			{
				friends = SignInProfile.Friends.Select(f => (IUserProfile)new UserProfile { id = (string)f["id"], userName = (string)f["name"] }).ToArray();
				callback(authenticated);
			}
		}

		protected void SignOutUser() { ((ProfileUser)localUser).SignOut(); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new LocalPlatform();
		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social.ReportScore " + score + " to " + board);
			callback(true);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
			callback(true);
		}

		public static void ShowAchievementsUI() { Debug.Log("Social.ShowAchievementsUI"); }
		public static void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI"); }
	}
}
