/*
 * Runs the game against a local scores server. Each test starts a ScoresServerRun, sometimes
 * seeded with rows, and opens a game from it. ThrowAndLogin throws and then taps through a login.
 * The test then checks the manager's player fields, the rows the server holds, or the on-screen
 * texts. Reopening a game from an earlier run's DataPath checks what a later start picks up.
 * Theories run once with no culture and once with "de-DE".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

public class SignInAndScoresTests {

	/// <summary>
	/// The throw comes before the login, so a score already exists when sign-in happens; provider
	/// is the name of the login button tapped, and taps sets the run-up length.
	/// </summary>
	static GameRun ThrowAndLogin(ScoresServerRun server, string provider = "LoginFacebook", int taps = 20, string profile = null, string data = null, string culture = "") {
		GameRun game = server.Game(profile, data, culture);
		game.Throw(taps);
		game.Run("tap Login;wait 1;tap " + provider + ";wait 3");
		return game;
	}

	static string Profile(string id, string name, string friendId, string friendName) {
		// A fresh temp file per call keeps parallel or repeated tests from sharing a profile; its
		// path goes to server.Game as the profile argument.
		string path = Path.Combine(Path.GetTempPath(), "javelin-profile-" + Guid.NewGuid().ToString("N") + ".json");
		// The single friend is marked installed, and the "Oslo, Norway" location is what later
		// makes the country code "NO".
		File.WriteAllText(path, "{\"id\":\"" + id + "\",\"name\":\"" + name + "\",\"location\":{\"name\":\"Oslo, Norway\"},"
			+ "\"friends\":{\"data\":[{\"id\":\"" + friendId + "\",\"name\":\"" + friendName + "\",\"installed\":true}]}}");
		return path;
	}

	[Theory]
	[InlineData("")]
	[InlineData("de-DE")]
	public void SigningInWithFacebookTakesTheProfileAndPostsTheThrow(string culture) {
		using (var server = new ScoresServerRun()) {
			GameRun game = ThrowAndLogin(server, culture: culture);
			Assert.Equal("Morgan Lake", game.Manager.PlayerName);
			Assert.Equal("100000000000004", game.Manager.PlayerId);
			Assert.Equal("FI", game.Manager.PlayerCountryCode);
			// Single also fails if the throw was posted twice to a top list whose type starts with
			// "WDT_".
			Row posted = server.Rows.Single(r => r.top && r.sct.StartsWith("WDT_"));
			Assert.Equal("100000000000004", posted.pid);
			// The expected score uses the invariant culture, so under "de-DE" the posted value
			// must still use a dot.
			Assert.Equal(Score.Instance.score.ToString(CultureInfo.InvariantCulture), posted.s);
		}
	}

	[Fact]
	public void TheLeaderboardsShowTheListsReadBackFromTheServerAndToggle() {
		using (var server = new ScoresServerRun()) {
			GameRun game = ThrowAndLogin(server);
			game.Run("tap ShowLeaderBoards;wait 2");
			Assert.Contains("LeaderboardsWindow(Clone)/headerText: Daily World Top", game.Texts);
			// The player's own row shows the name as "Morgan L", not the full profile name.
			Assert.Contains("nameTextFriend: Morgan L", game.Texts);
			game.Run("tap ToggleHighscoreList;wait 2");
			Assert.Contains("LeaderboardsWindow(Clone)/headerText: Friends Top", game.Texts);
		}
	}

	[Fact]
	public void AListSwitchedWhileALongOneIsBuiltShowsOnlyItsOwnRows() {
		// The list type ends with the year and day of the year, for example "d40" on the fortieth
		// day.
		string country = "CDT_FI_" + DateTime.Now.Year + "d" + DateTime.Now.DayOfYear;
		// Forty seeded rows, with ids 200–239 and scores 100–139, make the country list long.
		var rows = Enumerable.Range(0, 40).Select(i => new Row { gid = "javelin2", top = true, sct = country, pid = "" + (200 + i), s = "" + (100 + i), d = "{\"pn\":\"P" + i + "\",\"cc\":\"FI\"}" }).ToList();
		using (var server = new ScoresServerRun(rows)) {
			GameRun game = ThrowAndLogin(server);
			// The short 0.4 s wait leaves the country list still being built when it is switched
			// away.
			game.Run("tap ShowLeaderBoards;wait 2;tap ToggleHighscoreList;wait 0.4");
			Assert.Contains("headerText: Daily Country Top", game.Texts);
			game.Run("tap ToggleHighscoreList;wait 2");
			Assert.Contains("headerText: Friends Top", game.Texts);
			// Only score entries under highScoreList count as rows; any leftover country rows
			// would push this past the friends count.
			int shownRows = game.Texts.Split('\n').Count(line => line.Contains("highScoreList/entryPrefab(Clone)/score"));
			Assert.Equal(game.Manager.FriendAlltimeTop.Count, shownRows);
		}
	}

	[Fact]
	public void FriendsSeeEachOthersThrowsInOrder() {
		using (var server = new ScoresServerRun()) {
			// With 14 taps Morgan's throw is shorter than Alex's 20-tap throw, so Alex is expected
			// first.
			GameRun morgan = ThrowAndLogin(server, taps: 14);
			string morganData = morgan.DataPath;
			ThrowAndLogin(server, taps: 20, profile: Profile("100000000000001", "Alex Rivers", "100000000000004", "Morgan Lake"));
			Assert.Equal(new[] { "100000000000001", "100000000000004" }, GameManagerFriendDaily());
			Assert.Equal("NO", GameRun.Current.Manager.PlayerCountryCode);

			// Reopening from Morgan's saved data without a profile must keep the same order seen
			// from Alex's side.
			morgan = server.Game(null, morganData);
			morgan.Run("wait 3");
			Assert.Equal("100000000000004", morgan.Manager.PlayerId);
			Assert.Equal(new[] { "100000000000001", "100000000000004" }, GameManagerFriendDaily());
		}
	}

	/// <summary>
	/// Reads the latest game's friend daily list as player ids, top to bottom.
	/// </summary>
	static string[] GameManagerFriendDaily() {
		HighScoreList list = GameRun.Current.Manager.FriendDailyTop;
		return Enumerable.Range(0, list.Count).Select(i => list.GetPlayerId(i)).ToArray();
	}

	[Fact]
	public void TheNextStartSignsInByItselfAndLogoutReturnsToMe() {
		using (var server = new ScoresServerRun()) {
			GameRun game = ThrowAndLogin(server);
			// No Login tap follows, so the id must come back from the saved data alone.
			game = server.Game(null, game.DataPath);
			game.Run("wait 2");
			Assert.Equal("100000000000004", game.Manager.PlayerId);
			game.Run("tap GameMenuButton;wait 1;tap Settings;wait 1;tap Logout;wait 1");
			Assert.Equal("Me", game.Manager.PlayerId);
			Assert.Equal(GameManager.SocialProvider.None, game.Manager.socialProvider);
		}
	}

	[Fact]
	public void SigningInWithGooglePlayGamesLoadsTheFriends() {
		using (var server = new ScoresServerRun()) {
			GameRun game = ThrowAndLogin(server, "LoginGooglePlayGames");
			Assert.Equal(GameManager.SocialProvider.GooglePlayGames, game.Manager.socialProvider);
			Assert.Equal("Morgan Lake", game.Manager.PlayerName);
			Assert.True(game.Manager.IsFriend("100000000000001"));
			// Signing in through this provider also posts a "PB_" row under Morgan's id.
			Assert.Contains(server.Rows, r => r.sct.StartsWith("PB_") && r.pid == "100000000000004");
		}
	}

	[Theory]
	[InlineData("")]
	[InlineData("de-DE")]
	public void YesterdaysThrowsMakeALeagueThatTheTrophiesWindowLists(string culture) {
		// A separate GameRun is used only to get the ranking date that the seeded rows are keyed
		// on.
		DateTime day = new GameRun().Manager.GetRankingTopDate(0);
		string pb = "PB_" + day.Year + "d" + day.DayOfYear;
		var rows = new List<Row> {
			new Row { gid = "javelin2", sct = pb, pid = "100000000000004", s = "70.5", d = "{\"pn\":\"Morgan L\",\"cc\":\"FI\"}" },
			new Row { gid = "javelin2", sct = pb, pid = "200", s = "80.25", d = "{\"pn\":\"Kim P\",\"cc\":\"SE\"}" },
			new Row { gid = "javelin2", sct = pb, pid = "300", s = "60", d = "{\"pn\":\"Lee W\",\"cc\":\"NO\"}" },
		};
		using (var server = new ScoresServerRun(rows)) {
			GameRun game = ThrowAndLogin(server, culture: culture);
			game.Run("tap Continue;wait 3");
			Assert.Equal(1, game.Manager.GetPlayersRankingLeague());
			game.Run("tap TrophyButton;wait 2");
			string texts = game.Texts;
			// Kim's 80.25 beats Morgan's 70.5 and Lee's 60, so the window must list them in that
			// order.
			int kim = texts.IndexOf("nameText: Kim P"), morgan = texts.IndexOf("nameTextFriend: Morgan L"), lee = texts.IndexOf("nameText: Lee W");
			Assert.True(kim >= 0 && kim < morgan && morgan < lee, texts);
			// Unlike the invariant check on the posted score, this expects 80.25 in the current
			// culture's format.
			Assert.Contains("scoreText: " + 80.25f.ToString("0.00"), texts);
		}
	}
}
