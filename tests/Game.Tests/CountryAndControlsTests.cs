/*
 * Drives the country grid and the controls editor with synthetic touches. ScreenPoint turns an
 * object's world position into screen pixels through the main camera, and Touch drags sideways
 * from that point, so a small move counts as a tap.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CountryAndControlsTests {

	static Vector3 ScreenPoint(string name) { return Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position); }

	static void Touch(GameRun game, Vector3 at, float moveX) {
		game.Run("drag " + at.x + " " + at.y + " " + (at.x + moveX) + " " + at.y + ";wait 1");
	}

	[Fact]
	public void ACountryPickedFromTheGridIsSetShownAndSaved() {
		var game = new GameRun();
		// The long upward drag scrolls the grid and must not choose a country, so US stays set.
		game.Run("tap CountryButton;wait 2;drag 700 100 700 600;frames 2");
		Assert.Equal("US", game.Manager.PlayerCountryCode);
		Touch(game, ScreenPoint("CountryEntry-FI"), 1f);
		Assert.Equal("FI", game.Manager.PlayerCountryCode);
		Assert.Equal("CountryFlag-fi", GameObject.Find("CountryButton").GetComponentInChildren<SpriteRenderer>().sprite.name);
		// Restart reads the same data folder, so FI must have been saved.
		Assert.Equal("FI", game.Restart().Manager.PlayerCountryCode);
	}

	[Fact]
	public void ATouchThatMovesLessThanThreeMillimetresIsATap() {
		var game = new GameRun();
		game.Run("tap CountryButton;wait 2");
		// A 27-pixel move is refused as a tap and a 25-pixel one accepted, so at the run's dpi
		// three millimetres falls between them.
		Touch(game, ScreenPoint("CountryEntry-AD"), 27f);
		Assert.Equal("US", game.Manager.PlayerCountryCode);
		Touch(game, ScreenPoint("CountryEntry-AD"), 25f);
		Assert.Equal("AD", game.Manager.PlayerCountryCode);
	}

	static Touch Finger(TouchPhase phase, Vector3 at) { return new Touch(0, phase, at, Vector2.zero); }

	[Fact]
	public void ACanceledTouchLeavesTheNextTapOnTheSameFingerWhole() {
		var game = new GameRun();
		game.Run("tap CountryButton;wait 2");
		Vector3 entry = ScreenPoint("CountryEntry-AD");
		// Finger 0 goes down 100 pixels above the entry and is canceled; the later tap on the same
		// finger must still choose AD.
		Input.QueueTouches(new[] { new[] { Finger(TouchPhase.Began, entry + Vector3.up * 100) }, new[] { Finger(TouchPhase.Canceled, entry + Vector3.up * 100) } });
		game.Run("frames 2");
		Touch(game, entry, 1f);
		Assert.Equal("AD", game.Manager.PlayerCountryCode);
	}

	[Fact]
	public void AButtonHeldStillInAdjustingCanStillBeDragged() {
		var game = new GameRun();
		game.Run("tap GameMenuButton;wait 1;tap AdjustControls;wait 1");
		Vector3 from = ScreenPoint("ThrowButton");
		var frames = new List<Touch[]> { new[] { Finger(TouchPhase.Began, from) } };
		// 240 stationary frames keep the finger held still before one 100-pixel move left and the
		// release; the button must end 100 pixels left, to one decimal place.
		frames.AddRange(Enumerable.Repeat(new[] { Finger(TouchPhase.Stationary, from) }, 240));
		Vector3 to = from - new Vector3(100, 0, 0);
		frames.Add(new[] { new Touch(0, TouchPhase.Moved, to, to - from) });
		frames.Add(new[] { Finger(TouchPhase.Ended, to) });
		Input.QueueTouches(frames);
		game.Run("frames " + frames.Count);
		Assert.Equal(from.x - 100, ScreenPoint("ThrowButton").x, 1);
	}

	[Fact]
	public void TheThrowButtonIsScaledToFifteenMillimetres() {
		new GameRun();
		Bounds bounds = GameObject.Find("ThrowButton").collider.bounds;
		float widthPx = Camera.main.WorldToScreenPoint(bounds.max).x - Camera.main.WorldToScreenPoint(bounds.min).x;
		// Pixels over dpi give inches, and inches times 25.4 give millimetres; at 254 dpi, 150
		// pixels is 15 mm.
		Assert.Equal(15f, widthPx / Screen.dpi * 25.4f, 1);
	}

	[Fact]
	public void AThrowButtonMovedInAdjustingStaysThereForTheNextThrows() {
		var game = new GameRun();
		game.Run("tap GameMenuButton;wait 1;tap AdjustControls;wait 1");
		Vector3 from = ScreenPoint("ThrowButton");
		// After the drag, Continue closes the editor; both coordinates must come back unchanged
		// after Restart.
		game.Run("drag " + from.x + " " + from.y + " " + (from.x - 100) + " " + from.y + ";tap Continue;wait 1");
		game = game.Restart();
		Assert.Equal(from.x - 100, ScreenPoint("ThrowButton").x, 1);
		Assert.Equal(from.y, ScreenPoint("ThrowButton").y, 1);
	}
}
