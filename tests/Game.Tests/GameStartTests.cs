/*
 * Checks the first screen's text and that CSM is clamped: with a best of 80, 95 becomes 82 and 40
 * becomes 60.
 */
using UnityEngine;
using Xunit;

public class GameStartTests {

	[Fact]
	public void TheGameStartsWithItsLevelAndClampsTheSkillSetting() {
		var game = new GameRun();
		Assert.Contains("Score: Throw!", game.Texts);
		game.Manager.AlltimeBestResult = 80f;
		game.Manager.CSM = 95f;
		Assert.Equal(82f, game.Manager.CSM);
		game.Manager.CSM = 40f;
		Assert.Equal(60f, game.Manager.CSM);
	}
}
