/*
 * Checks invites and joined friends against a copied profile, the platform reports after a far
 * throw, and sharing a result, mostly by reading the program's log.
 */
using System;
using System.IO;
using Xunit;

public class FriendsAndSharingTests {

	[Fact]
	public void InvitedFriendsAreRecordedAndCountAsJoinedOnceTheyHaveTheGame() {
		// The profile is copied to a fresh temporary file so the test can edit it without touching
		// the one beside the tests.
		string profile = Path.Combine(Path.GetTempPath(), "javelin-profile-" + Guid.NewGuid().ToString("N") + ".json");
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Facebook", "profile.json"), profile);
		using (var server = new ScoresServerRun()) {
			GameRun game = server.Game(profile);
			game.Throw();
			game.Run("tap Login;wait 1;tap LoginFacebook;wait 3;tap ShowLeaderBoards;wait 2;tap InviteFriends;wait 1");
			Assert.Equal(new[] { "100000000000002" }, game.Manager.pendingInvites.Keys);
			// Marks the invited friend as having the game by adding installed after that friend's
			// name; the text must match exactly or nothing changes, and signing in again then
			// reads the edited profile.
			File.WriteAllText(profile, File.ReadAllText(profile).Replace("\"name\": \"Sam Hill\"", "\"name\": \"Sam Hill\", \"installed\": true"));
			game.Run("wait 11");
			game.Manager.LoginFacebook();
			game.Run("wait 2");
			Assert.Contains("100000000000002", game.Manager.joinedInvitedFriends);
		}
	}

	[Fact]
	public void AFarThrowIsReportedToThePlatformsLeaderboardAndAchievements() {
		using (var server = new ScoresServerRun()) {
			GameRun game = server.Game();
			game.Run("tap GameMenuButton;wait 1;tap Settings;wait 1;tap Login;wait 1;tap LoginGooglePlayGames;wait 2;tap Continue;wait 1");
			game.Manager.currentJavelinType = GameManager.JavelinType.SuperJavelin;
			// The super javelin is set on both the manager and the player so the throw passes 70.
			game.Manager.player.SetJavelin(GameManager.JavelinType.SuperJavelin);
			float distance = game.Throw();
			Assert.True(distance > 70f, "distance " + distance);
			// The score goes in hundredths: 72.456 rounds to 72.46 and is reported as 7246.
			Assert.Contains("Social.ReportScore " + (long)(100f * Math.Round(distance, 2)) + " to YOUR_GPG_LEADERBOARD_BEST_THROW_ID", game.Log.ToString());
			Assert.Contains("Social.ReportProgress YOUR_GPG_ACHIEVEMENT_70M_THROW_ID 100", game.Log.ToString());
			game.Run("tap ShowLeaderBoards;wait 2;tap ShowSocialLeaderboards;frames 2");
			Assert.Contains("PlayGamesPlatform.ShowLeaderboardUI", game.Log.ToString());
		}
	}

	[Fact]
	public void SharingTheResultWritesItsPictureAndSharesTheDistance() {
		var game = new GameRun();
		float distance = game.Throw();
		game.Run("tap ShareResults;wait 1");
		string path = Path.Combine(game.DataPath, "JavelinResult.png");
		Assert.True(new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.RGB24, false).LoadImage(File.ReadAllBytes(path)));
		// The distance is written with two decimals in the run's culture, which is invariant by
		// default.
		Assert.Contains("com.selsaren.share.Share.LaunchShare(Share, I threw " + distance.ToString("0.00") + " meters", game.Log.ToString());
		Assert.NotNull(UnityEngine.GameObject.Find("ResultWindow(Clone)/buttonsContainer"));
	}
}
