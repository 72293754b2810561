/*
 * Tests the game menu, the sound switch, the language choice and exit through taps, keys and calls
 * on the manager.
 */
using UnityEngine;
using Xunit;

public class MenuAndLanguageTests {

	[Fact]
	public void TheGameMenuOpensAndEscapeClosesIt() {
		var game = new GameRun();
		game.Run("tap GameMenuButton;wait 1");
		Assert.True(game.Manager.IsGameMenuOn());
		Assert.NotNull(GameConsole.Item("GameMenuWindow(Clone)/Settings"));
		game.Run("key Escape;wait 1");
		Assert.False(game.Manager.IsGameMenuOn());
		Assert.Null(GameConsole.Item("GameMenuWindow(Clone)/Settings"));
	}

	[Fact]
	public void TheSettingsWindowTurnsTheSoundOffAndOn() {
		var game = new GameRun();
		game.Run("tap GameMenuButton;wait 1;tap Settings;wait 1;tap ToggleSounds;frames 2");
		// ToggleSounds mutes by setting the listener volume to 0 and restores it to 1.
		Assert.Equal(0f, AudioListener.volume);
		game.Run("tap ToggleSounds;frames 2");
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void ALanguageChosenInTheWindowChangesTheTextsAndIsSaved() {
		var game = new GameRun();
		Assert.Contains("Score: Throw!", game.Texts);
		game.Run("tap GameMenuButton;wait 1;tap Settings;wait 1;tap ChangeLanguage;wait 1;tap LanguageEntry-fi;wait 2");
		Assert.Contains("Score: Heitä!", game.Texts);
		game = game.Restart();
		// After Restart the saved language comes back, in the coach's message too.
		game.Run("wait 1");
		Assert.Contains("Score: Heitä!", game.Texts);
		Assert.Contains("CoachMessage: Valmentaja: ", game.Texts);
	}

	[Fact]
	public void ExitGameEndsTheProgram() {
		var game = new GameRun();
		game.Run("tap GameMenuButton;wait 1;tap ExitGame");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void AnUnofferedLanguageIsIgnoredAndAMissingKeyShowsItself() {
		var game = new GameRun();
		game.Manager.ChangeLanguage("sv");
		// xx is not offered, so sv stays; a missing key comes back as the key between ** and **.
		game.Manager.ChangeLanguage("xx");
		Assert.Equal("sv", game.Manager.languageCode);
		Assert.Equal("Kasta!", STools.GetTextValue("Game_Throw!"));
		Assert.Equal("** Game_No such text**", STools.GetTextValue("Game_No such text"));
	}
}
