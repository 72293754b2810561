/*
 * Plays a game without a server and checks the throw distance, result texts, next-throw reset, an
 * overstep, and the best result surviving a restart.
 */
using UnityEngine;
using Xunit;

public class ThrowTests {

	[Fact]
	public void AThrowLandsWithADistanceThatFollowsTheRunAndTheResultWindowShowsIt() {
		var game = new GameRun();
		float distance = game.Throw(20);
		Assert.True(distance > 30f, "distance " + distance);
		Assert.Contains("ResultWindow(Clone)/headingGoldenText: Result " + distance.ToString("0.00") + " m", game.Texts);
		Assert.Contains("Today's First Result " + distance.ToString("0.00") + " m!", game.Texts);

		// A 12-tap run must still land, but shorter than the 20-tap one.
		float shorterRun = new GameRun().Throw(12);
		Assert.True(shorterRun > 0f && shorterRun < distance, shorterRun + " after a shorter run, " + distance + " after the full one");
	}

	[Fact]
	public void ContinueLoadsTheLevelForTheNextThrow() {
		var game = new GameRun();
		game.Throw();
		game.Run("tap Continue;wait 3");
		Assert.Equal(1, game.Manager.GetThrowNumber());
		Assert.Equal(PlayerControl.ThrowPhase.Starting, game.Manager.player.GetCurrentThrowPhase());
		Assert.Contains("Score: Throw!", game.Texts);
		Assert.DoesNotContain("ResultWindow", game.Texts);
	}

	[Fact]
	public void AnOverstepScoresNothingAndTheThrowStartsAgain() {
		var game = new GameRun();
		game.Run("frames 88");
		game.RunUp(28);
		Assert.Contains("Score: Stepped over!", game.Texts);
		// An overstep leaves the score at 0 and never becomes the all-time best.
		Assert.Equal(0f, Score.Instance.score);
		game.Run("wait 3");
		Assert.Contains("Score: Throw!", game.Texts);
		Assert.Equal(0f, game.Manager.AlltimeBestResult);
	}

	[Theory]
	[InlineData("")]
	[InlineData("de-DE")]
	public void TheBestIsSavedAndLoadedOnTheNextStart(string culture) {
		var game = new GameRun(culture: culture);
		float distance = game.Throw();
		game = game.Restart();
		Assert.Equal(distance, game.Manager.AlltimeBestResult);
		// The super-skill distance is stored under today's date in the manager's own format.
		Assert.Equal(distance, game.Manager.superSkillDistances[game.Manager.FormatAsDate(System.DateTime.Now)]);
		// Shows twice the distance, rounded: 41.3 m becomes 83.
		Assert.Contains("SuperSkillText: Super Skill: " + Mathf.RoundToInt(2 * distance), game.Texts);
	}
}
