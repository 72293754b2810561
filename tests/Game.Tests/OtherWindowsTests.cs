/*
 * Tests the super-skill info, game info, in-game help, coach, rating, recording and splash-screen
 * windows, checking texts, log lines and what a restart reads back.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class OtherWindowsTests {

	[Fact]
	public void TheSuperSkillWindowShowsItsDetailsAndRemembersItWasRead() {
		var game = new GameRun();
		game.Throw();
		game.Run("tap Continue;wait 3;tap SuperSkillInfoButton;wait 1");
		// The window shows the all-time best rounded to a whole number.
		Assert.Contains("Alltime best +" + Mathf.RoundToInt(game.Manager.AlltimeBestResult), game.Texts);
		game.Run("tap ShowDetails;wait 2");
		Assert.Contains("SuperSkillInfoWindow(Clone)/headingText: My Super Skill", game.Texts);
		Assert.Contains("Best throw", game.Texts);
		Assert.Contains("TOTAL", game.Texts);
		game.Run("tap Continue;wait 1");
		// After the details and Continue, superSkillLearned is saved, as Restart shows.
		Assert.True(game.Restart().Manager.superSkillLearned);
	}

	[Fact]
	public void TheGameInfoWindowOpensItsLinks() {
		var game = new GameRun();
		game.Run("tap GameMenuButton;wait 1;tap GameInfo;wait 1;tap PrivacyPolicy;frames 2");
		Assert.Contains("OpenURL http", game.Log.ToString());
	}

	[Fact]
	public void TheInGameHelpComesOnTheFirstThrowAndTheHelpButtonAfterIt() {
		var game = new GameRun();
		// Before the first throw the help is up and the help button absent; after it, the reverse
		// holds, and the button brings the help back.
		Assert.NotNull(GameObject.Find("InGameHelp"));
		Assert.Null(GameConsole.Item("HelpButton"));
		game.Throw();
		game.Run("tap Continue;wait 3");
		Assert.Null(GameObject.Find("InGameHelp"));
		game.Run("tap HelpButton;wait 1");
		Assert.NotNull(GameObject.Find("InGameHelp"));
	}

	[Fact]
	public void TheCoachSpeaksBeforeTheRunAndAfterTheThrow() {
		var game = new GameRun();
		game.Run("wait 1");
		Assert.Contains("CoachMessage: Coach: Welcome!", game.Texts);
		game.Throw();
		game.Run("tap Continue;wait 2");
		Assert.Contains("CoachMessage: Coach: Nice first throw!", game.Texts);
	}

	[Fact]
	public void TheRatingWindowComesAfterGoodThrowsOnALaterStart() {
		var game = new GameRun();
		// One 16-tap throw, a restart, five more 16-tap throws and then a 20-tap throw bring up
		// the rating window.
		game.Throw(16);
		game = game.Restart();
		for (int i = 0; i < 5; i++) {
			game.Throw(16);
			game.Run("tap Continue;wait 3");
		}
		game.Throw(20);
		game.Run("tap Continue;wait 2");
		Assert.NotNull(GameConsole.Item("RateWindow(Clone)/Rate"));
		game.Run("tap Rate;wait 3");
		Assert.Contains("OpenURL market://", game.Log.ToString());
		Assert.Contains("Score: Throw!", game.Texts);
		// Rating is saved, so askRating is off after Restart.
		Assert.False(game.Restart().Manager.askRating);
	}

	[Fact]
	public void WithRecordingOnAThrowIsRecordedAndItsVideoPlays() {
		var game = new GameRun();
		game.Throw();
		// ShowVideo is absent until recording is switched on in the settings.
		Assert.Null(GameConsole.Item("ShowVideo"));
		game.Run("tap Continue;wait 3;tap GameMenuButton;wait 1;tap Settings;wait 1;tap ToggleRecording;frames 2;tap Continue;wait 1");
		Assert.True(game.Manager.IsRecordingEnabled());
		game.Throw();
		Assert.Contains("Everyplay.StartRecording", game.Log.ToString());
		game.Run("tap ShowVideo;frames 2");
		Assert.Contains("Everyplay.PlayLastRecording", game.Log.ToString());
	}

	[Fact]
	public void AClickOnTheSplashScreenSavesAScreenshot() {
		// Level 1 is the splash screen; a touch at 640, 360 saves a PNG whose first byte is 0x89,
		// as the PNG signature has it, and which decodes to 2560 by 1440.
		var game = new GameRun(1);
		game.Run("touch 640 360");
		byte[] png = File.ReadAllBytes(Path.Combine(game.DataPath, "screenshot.png"));
		Assert.Equal(0x89, png[0]);
		var screenshot = new Texture2D(1, 1, TextureFormat.RGB24, false);
		Assert.True(screenshot.LoadImage(png));
		Assert.Equal((2560, 1440), (screenshot.width, screenshot.height));
	}
}
