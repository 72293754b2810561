/*
 * Tests what the super skill unlocks, activating and keeping a goodie, the unpaid vitamins, the
 * interstitial ad, rage and the grand stand. AddSkill reaches the private bonus method by
 * reflection.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GoodiesTests {

	/// <summary>Adds to today's super-skill bonus as the game's every-tenth-throw bonus does; it counts from the next throw.</summary>
	static void AddSkill(GameRun game, float bonus) {
		// GetMethod finds the method only by this name and binding; if the method is renamed it
		// returns null and Invoke throws.
		typeof(GameManager).GetMethod("AddSuperSkillBonus", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(game.Manager, new object[] { DateTime.Now, bonus });
		game.Run("tap Continue;wait 3");
	}

	[Fact]
	public void AJavelinUnlockedBySkillIsActivatedUsedAndKept() {
		var game = new GameRun();
		game.Throw();
		// A bonus of 140 after one throw is enough for the advanced javelin but not for the pro
		// one.
		AddSkill(game, 140f);
		game.Run("tap GoodiesButton;wait 1;tap ShowJavelinsMenu;wait 1;tap ShowAdvancedJavelinMenu;wait 1;tap ActivateAdvancedJavelin;wait 1");
		Assert.Equal(GameManager.JavelinType.AdvancedJavelin, game.Manager.currentJavelinType);
		Assert.Equal("AdvancedJavelin(Clone)", game.Manager.player.javelin.name);
		game.Run("tap ShowJavelinsMenu;wait 1;tap ShowProJavelinMenu;wait 1");
		Assert.Null(GameConsole.Item("ActivateProJavelin"));
		// The chosen javelin is saved, so after Restart the player holds it again.
		game = game.Restart();
		Assert.Equal("AdvancedJavelin(Clone)", game.Manager.player.javelin.name);
	}

	[Fact]
	public void AGoodieUnlocksAtItsLimitRounded() {
		var game = new GameRun();
		game.Run("tap GoodiesButton;wait 1;tap ShowJavelinsMenu;wait 1");
		game.Manager.player.superSkill = 259.4f;
		// 259.4 keeps the item hidden and 259.6 shows it, so the skill is rounded before the limit
		// is checked.
		game.Run("tap ShowAdvancedJavelinMenu;wait 1");
		Assert.Null(GameConsole.Item("ActivateAdvancedJavelin"));
		game.Manager.player.superSkill = 259.6f;
		// The javelins menu is reopened before the page, so the page is shown afresh with the new
		// skill.
		game.Run("tap ShowJavelinsMenu;wait 1;tap ShowAdvancedJavelinMenu;wait 1");
		Assert.NotNull(GameConsole.Item("ActivateAdvancedJavelin"));
	}

	[Fact]
	public void AGoodiesPageOffersOnlyItsOwnButtonsAndWhatTheSkillUnlocks() {
		var game = new GameRun();
		// A skill of 400 offers the super shoes on none of the three pages and shows no GoodieLine
		// text, while the basic shoes can still be activated.
		game.Manager.player.superSkill = 400f;
		game.Run("tap GoodiesButton;wait 1");
		Assert.Null(GameConsole.Item("ActivateSuperShoes"));
		game.Run("tap ShowShoesMenu;wait 1");
		Assert.Null(GameConsole.Item("ActivateSuperShoes"));
		game.Run("tap ShowSuperShoesMenu;wait 1");
		Assert.Null(GameConsole.Item("ActivateSuperShoes"));
		Assert.DoesNotContain("GoodieLine", game.Texts);
		game.Run("tap ShowShoesMenu;wait 1;tap ShowBasicShoesMenu;wait 1;tap ActivateBasicShoes;wait 1");
		Assert.Equal(GameManager.ShoeType.BasicShoes, game.Manager.currentShoeType);
	}

	[Fact]
	public void TheVitaminsStayUnpaidAndAdsStillShow() {
		var game = new GameRun();
		game.Run("tap GoodiesButton;wait 1;tap ShowMentalGoodiesMenu;wait 1;tap ShowVitaminsMenu;wait 1;tap ActivateVitamins;wait 1");
		// The purchase is refused as unpaid, ads still run and restoring finds nothing, so the
		// vitamins stay unreceived.
		Assert.Contains("refused (unpaid)", game.Log.ToString());
		Assert.Contains("JavelinMain.ShowAds()", game.Log.ToString());
		game.Run("tap Continue;wait 1;tap GameMenuButton;wait 1;tap Settings;wait 1;tap RestorePurchases;wait 1");
		Assert.Contains("nothing to restore", game.Log.ToString());
		Assert.False(game.Manager.AreVitaminsReallyReceived());
	}

	[Fact]
	public void TheFifteenthThrowShowsAnInterstitial() {
		var game = new GameRun();
		// Each round waits 88 frames and runs up 28 steps without the throw button; the ad must
		// not show before the fifteenth round ends.
		for (int i = 0; i < 15; i++) {
			Assert.DoesNotContain("ShowInterstitialAd", game.Log.ToString());
			game.Run("frames 88");
			game.RunUp(28);
			game.Run("wait 3");
		}
		Assert.Contains("JavelinMain.ShowInterstitialAd()", game.Log.ToString());
	}

	[Fact]
	public void WithRageOnAThrowIsARageThrow() {
		var game = new GameRun();
		game.Throw();
		game.Run("tap Continue;wait 3");
		game.Throw();
		// Rage is switched on between a throw and its Continue, so the next screen is the rage
		// one, with bloom on.
		game.Manager.isRageGoodieEnabled = true;
		game.Run("tap Continue;wait 1");
		Assert.Contains("Score: Rage!!!", game.Texts);
		Assert.True(Camera.main.GetComponent<FastBloom>().enabled);
	}

	[Fact]
	public void TheGrandStandFillsWithSpectators() {
		var game = new GameRun();
		game.Manager.isGrandStandGoodieEnabled = true;
		game.Manager.SetupGrandStand();
		game.Run("frames 5");
		// Between 50 and 600 spectators, both included, must be present after five frames.
		Assert.InRange(game.Manager.grandStand.spectators.Count, 50, 600);
	}
}
