/*
 * Plays competitions end to end through GameRun against a local scores server, and checks how an
 * opponent is chosen and when the daily limit refuses a start. OpponentsRow records real throws
 * with the game's own packing and wraps them as a COMP row that seeds the server. ReadyToCompete
 * signs in and opens the competition window. ClosesAndPosts checks that Continue on the last
 * window posts the player's own row.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class CompetitionTests {

	/// <summary>Another player's COMP row, packed by the game's own code from three real throws, the first
	/// of them thrown after a single step, so with no recorded taps.</summary>
	static (Row, List<float>) OpponentsRow() {
		var game = new GameRun();
		game.Throw();
		game.Run("tap Continue;wait 3");
		var packed = new List<Dictionary<string, object>>();
		var distances = new List<float>();
		for (int i = 0; i < 3; i++) {
			// The first recorded throw gets one tap and the others twenty; each record is packed
			// straight after its throw, before Continue moves on.
			distances.Add(game.Throw(i == 0 ? 1 : 20));
			packed.Add(game.Manager.PackCompetitionThrowRecord(new CompetitionThrowRecord(game.Manager.GetCurrentThrowRecord())));
			game.Run("tap Continue;wait 3");
		}
		// A whole super skill comes back from the JSON as a whole number.
		var appData = new Dictionary<string, object> { { "pn", "Kim P" }, { "cc", "SE" }, { "ss", (float)System.Math.Round(game.Manager.player.superSkill) }, { "tt", 1 }, { "st", 0 }, { "jt", 0 }, { "ct", packed } };
		// s holds the best of the three distances as text, and d holds the packed data as JSON.
		var row = new Row { gid = "javelin2", sct = "COMP", pid = "200", s = distances.Max().ToString(), d = MiniJSON.Json.Serialize(appData), saved = 1 };
		return (row, distances);
	}

	static GameRun ReadyToCompete(ScoresServerRun server) {
		GameRun game = server.Game();
		game.Throw();
		game.Run("tap Login;wait 1;tap LoginFacebook;wait 3;tap Continue;wait 3;tap CompetitionButton;wait 4");
		return game;
	}

	/// <summary>Continue on the finished window ends the competition and posts the player's throws.</summary>
	static void ClosesAndPosts(GameRun game, ScoresServerRun server) {
		game.Run("tap Continue;wait 3");
		Assert.Equal(GameManager.CompetitionMode.None, game.Manager.currentCompetitionMode);
		// Single fails on zero or on more than one matching row, so exactly one post under the
		// player's id is required, and its ct list must hold at least one throw.
		Row posted = server.Rows.Single(r => r.sct == "COMP" && r.pid == "100000000000004");
		Assert.Contains("\"ct\":[{", posted.d);
	}

	[Fact]
	public void ACompetitionAgainstARecordedOpponentIsPlayedToTheEndAndPosted() {
		var (row, distances) = OpponentsRow();
		// The recorded row is the server's only row, so the search has just this opponent to find.
		using (var server = new ScoresServerRun(new List<Row> { row })) {
			GameRun game = ReadyToCompete(server);
			Assert.Contains("CompetitionWindow(Clone)/normalContent/competitorNameText: Kim P", game.Texts);
			game.Run("tap StartCompetition;wait 3");
			Assert.Equal(GameManager.CompetitionMode.VSOne, game.Manager.currentCompetitionMode);
			var opponents = new List<float>();
			// Six turns, three each, with the order read from IsCompetitorsTurn; on the
			// competitor's turn the replay is waited out before its score is taken, and every turn
			// ends on the result window.
			for (int turn = 0; turn < 6; turn++) {
				if (game.Manager.IsCompetitorsTurn()) {
					game.Run("wait 14");
					opponents.Add(Score.Instance.score);
				} else {
					game.Throw();
				}
				Assert.Contains("CompetitionResultWindow(Clone)", game.Texts);
				game.Run("tap Continue;wait 3");
			}
			for (int i = 0; i < 3; i++) {
				// Replays are compared in order with the recorded throws, within 1.5 either way.
				Assert.InRange(opponents[i], distances[i] - 1.5f, distances[i] + 1.5f);
			}
			Assert.Contains("CompetitionFinishedWindow(Clone)/competitorNameText: Kim P", game.Texts);
			ClosesAndPosts(game, server);
		}
	}

	[Fact]
	public void ACompetitionAloneAfterAFailedSearchIsPlayedToTheEndAndPosted() {
		using (var server = new ScoresServerRun()) {
			GameRun game = ReadyToCompete(server);
			// With no rows the search fails, so the alone mode is started directly on the window.
			game.Manager.competitionWindow.StartAlone();
			game.Run("wait 3");
			Assert.Equal(GameManager.CompetitionMode.Alone, game.Manager.currentCompetitionMode);
			for (int turn = 0; turn < 3; turn++) {
				game.Throw();
				game.Run("tap Continue;wait 3");
			}
			Assert.Contains("CompetitionFinishedWindow(Clone)", game.Texts);
			ClosesAndPosts(game, server);
		}
	}

	[Fact]
	public void TheNearestSkillIsChosenAndFriendsCountFiveCloser() {
		var (row, _) = OpponentsRow();
		using (var server = new ScoresServerRun()) {
			GameRun game = server.Game();
			game.Throw();
			game.Run("tap Login;wait 1;tap LoginFacebook;wait 3");
			GameManager gm = game.Manager;
			// With CSM at 70 the gaps are 2 for Near, 6.5 for Friend, 10, 8 and 15; taking five
			// off the friend's 6.5 leaves 1.5, which beats Near's 2, so the friend's id is
			// expected.
			gm.AlltimeBestResult = 90f;
			gm.CSM = 70f;
			var data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(row.d);
			gm.CompetitionList.Add("300", "Near", 72f, data);
			gm.CompetitionList.Add("100000000000001", "Friend", 76.5f, data);
			gm.CompetitionList.Add("400", "Far", 80f, data);
			gm.CompetitionList.Add("500", "Below", 62f, data);
			gm.CompetitionList.Add("700", "Farther", 85f, data);
			gm.FetchCompetitor();
			Assert.False(gm.FetchingCompetitorFailed());
			Assert.Equal("100000000000001", gm.targetCompetitionEntry.playerId);

			// After an entry whose data holds only a name and another at 88 are added, the search
			// must report failure and clear the target.
			gm.CompetitionList.Add("600", "Unreadable", 70f, new Dictionary<string, object> { { "pn", "Unreadable" } });
			gm.CompetitionList.Add("800", "Far", 88f, data);
			gm.FetchCompetitor();
			Assert.True(gm.FetchingCompetitorFailed());
			Assert.Null(gm.targetCompetitionEntry);
		}
	}

	[Fact]
	public void AFailedSearchSaysSoAndOffersNoStart() {
		var game = new GameRun();
		game.Throw();
		// Without the server and without signing in, the search finds no competitor, so the window
		// says so and has no start button.
		game.Run("tap Continue;wait 3;tap CompetitionButton;wait 4");
		Assert.Contains("normalContent/searchFailedText: No competitor found", game.Texts);
		Assert.Null(GameConsole.Item("StartCompetition"));
	}

	[Fact]
	public void WithoutSigningInTheSixthCompetitionOfADayIsRefused() {
		var game = new GameRun();
		game.Throw();
		game.Run("tap Continue;wait 3");
		GameManager gm = game.Manager;
		// The count and tcccs are set together from the same number through PlayerControl.Calc;
		// five gives the NomoreCompetitions mode, and four, after SetWindow, gives any other mode.
		gm.todaysCompetitionCount = 5;
		gm.tcccs = PlayerControl.Calc(5f, gm.tccut);
		game.Run("tap CompetitionButton;wait 2");
		Assert.Equal(CompetitionWindowController.CompetitionWindowMode.NomoreCompetitions, gm.competitionWindow.currentMode);
		gm.todaysCompetitionCount = 4;
		gm.tcccs = PlayerControl.Calc(4f, gm.tccut);
		gm.competitionWindow.SetWindow();
		Assert.NotEqual(CompetitionWindowController.CompetitionWindowMode.NomoreCompetitions, gm.competitionWindow.currentMode);
	}
}
