/*
 * End-to-end checks of the run builder. Each test opens a fresh Play session in the builder and
 * drives it with text commands through Do. It then reads back positions, turns, shown state,
 * on-screen text and the saved files. Private helpers switch to the joystick control scheme, hold
 * a joystick drag, and pull the last piece's fields out of the save text. Every session is
 * disposed through using, and the tests rely on the commands of one Do call running in the order
 * given, with frames commands giving the game time to act.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class BuilderTests
{
	/// <summary>
	/// True when every coordinate lies on the half-unit grid and within 5 of the origin: doubling
	/// must land within 0.01 of a whole number, so 1.5 (3.0) passes, 1.3 (2.6) fails, and 5.5 fails
	/// the bound.
	/// </summary>
	static bool OnGrid(Vector3 v) => new[] { v.x, v.y, v.z }.All(f => Math.Abs(f * 2 - Math.Round(f * 2)) < 0.01 && Math.Abs(f) <= 5);

	/// <summary>The joystick-and-swipe scheme, chosen in the pause menu (the mobile build starts without the movement joystick).</summary>
	static void JoystickScheme(Play p) => p.Do("click PauseMenuControl OpenMenu", "click ControlObject SwapControlsButtons 1", "click PauseMenuControl CloseMenu");

	/// <summary>The saved fields of the last piece: name, position, rotation, variation, bounce or speed, friction.</summary>
	static string[] LastPiece(Play p) => Regex.Split(Regex.Split(p.Save(), "{P}").Reverse().Skip(1).First(), "{V}");

	/// <summary>
	/// Presses the movement joystick at (1700, 200), holds it moved by the given offset for iFrames
	/// frames, then releases it at the same spot.
	/// </summary>
	static void Drag(Play p, int iDX, int iDY, int iFrames) =>
		p.Do("pointer down MovementJoystick 1700 200", $"pointer drag MovementJoystick {1700 + iDX} {200 + iDY}", "frames " + iFrames, $"pointer up MovementJoystick {1700 + iDX} {200 + iDY}");

	[Fact]
	public void StorePlacesPiecesAtTheOutOfTheSelectedOrLastPiece()
	{
		using Play p = Play.Builder();
		// With nothing selected yet, the first piece goes one unit below the ball spawner.
		p.Do("click ControlObject BuyPiece Drop_1X1");
		Play.AssertNear(p.Pos("Ball Spawner") + Vector3.down, p.Pos("Drop_1X1"));
		// The new piece is placed from the selected one, so each purchase chains down from the
		// previous piece.
		p.Do("click ControlObject BuyPiece Straight_1X1");
		Play.AssertNear(p.Pos("Drop_1X1") + Vector3.down, p.Pos("Straight_1X1"));
		// A ramp goes one unit forward of the straight rather than below it.
		p.Do("click ControlObject BuyPiece Ramp_1X1");
		Play.AssertNear(p.Pos("Straight_1X1") + Vector3.forward, p.Pos("Ramp_1X1"));
		// Deleting the selected ramp makes the straight the reference again, so the corner takes
		// the ramp's former place and becomes selected.
		p.Do("click ControlObject DestroySelected", "click ControlObject BuyPiece Corner_1X1");
		Play.AssertNear(p.Pos("Straight_1X1") + Vector3.forward, p.Pos("Corner_1X1"));
		Assert.Contains("Corner_1X1: material Selected", p.Do("show Grid"));
	}

	[Fact]
	public void JoystickMovesTheSelectedPieceSnapsItAndKeepsItInTheGrid()
	{
		using Play p = Play.Builder();
		// The movement joystick has to be switched on before it can be dragged.
		JoystickScheme(p);
		p.Do("click ControlObject BuyPiece Straight_1X1");
		Vector3 v = p.Pos("Straight_1X1");
		// The drag is 80 right and 40 up. While it is held, the piece shows its MovePlane marker.
		p.Do("pointer down MovementJoystick 1700 200", "pointer drag MovementJoystick 1780 240", "frames 50");
		Assert.Contains("MovePlane", p.Do("show Straight_1X1"));
		p.Do("pointer up MovementJoystick 1780 240");
		Vector3 vMoved = p.Pos("Straight_1X1");
		// After release the piece has gone at least one unit right and some way up, then snapped
		// onto the grid.
		Assert.True(vMoved.x >= v.x + 1 && vMoved.y > v.y, v + " -> " + vMoved);
		Assert.True(OnGrid(vMoved), vMoved.ToString());
		// A long drag to the right pushes the piece to the grid edge, where x stops at 5, the
		// bound OnGrid allows.
		Drag(p, 100, 0, 400);
		Assert.Equal(5, p.Pos("Straight_1X1").x);
	}

	[Fact]
	public void GizmoDragMovesTheSelectedPieceOnTheGrid()
	{
		using Play p = Play.Builder();
		// The second straight gets the name suffix #2 and stays selected. The 300 frames let the
		// camera settle on it before the screen drag.
		p.Do("click ControlObject BuyPiece Straight_1X1", "click ControlObject BuyPiece Straight_1X1", "frames 300");
		Vector3 v = p.Pos("Straight_1X1#2"), vOther = p.Pos("Straight_1X1");
		// The unselected neighbour's handle is under the pointer too.
		p.Do("mouse 1000 700 down", "frames 1", "mouse 1000 550", "frames 1", "mouse 1000 550 up", "frames 1");
		Vector3 vMoved = p.Pos("Straight_1X1#2");
		Assert.True(vMoved.y < v.y, v + " -> " + vMoved);
		Assert.Equal(vOther, p.Pos("Straight_1X1"));
		Assert.True(OnGrid(vMoved), vMoved.ToString());
		// The save must hold the snapped x and y straight after the piece name.
		Assert.Contains($"Straight_1X1{{V}}{vMoved.x}{{V}}{vMoved.y}{{V}}", p.Save());
	}

	[Fact]
	public void RotateAndNextVariationChangeTheSelectedPiece()
	{
		using Play p = Play.Builder();
		p.Do("click ControlObject BuyPiece Straight_1X1");
		// A straight has a single variation, so its variation button stays disabled.
		Assert.Contains("NextVariation: button (disabled)", p.Do("show SelectedPanel"));
		p.Do("click ControlObject BuyPiece Corner_1X1", "click ControlObject Rotate90");
		// One Rotate90 click is read back as a 45 degree turn about y.
		Assert.Equal(new Vector3(0, 45, 0), p.Turn("Corner_1X1"));
		p.Do("click ControlObject NextVariationButton");
		// The corner cycles through its variations: 0, then 1, then back to 0.
		Assert.Matches(@"Corner_1X1.*\n  Variation1\n", p.Do("show Corner_1X1"));
		Assert.Equal("1", LastPiece(p)[8]);
		p.Do("click ControlObject NextVariationButton");
		Assert.Matches(@"Corner_1X1.*\n  Variation0\n", p.Do("show Corner_1X1"));
	}

	[Fact]
	public void PieceSlidersSetBounceFrictionAndSpeed()
	{
		using Play p = Play.Builder();
		// Each tuple is a piece, the one slider it should offer, and the save field that slider
		// writes.
		foreach (var (sPiece, sSlider, iField) in new[] { ("Trampoline_1X1", "PieceBounciness", 9), ("Straight_1X1", "PieceFriction", 10), ("SpinningSpool", "PieceSpeed", 9) })
		{
			p.Do("click ControlObject BuyPiece " + sPiece);
			string s = p.Do("show SelectedPanel");
			// Exactly one of the three piece sliders may show for each piece type.
			Assert.Single(Regex.Matches(s, "Piece(Bounciness|Friction|Speed): slider"));
			Assert.Contains(sSlider + ": slider", s);
			p.Do("value " + sSlider + " 0.25");
			Assert.Equal("0.25", LastPiece(p)[iField]);
		}
		// The spool's speed value of 0.25 must show up as this spin velocity.
		Assert.Contains("eulerAngleVelocity = (0, -50, 0)", p.Do("show SpinningSpool WaterWheelBehaviour"));
	}

	[Fact]
	public void DeleteRemovesTheSelectedPiece()
	{
		using Play p = Play.Builder();
		p.Do("click ControlObject BuyPiece Straight_1X1", "click ControlObject BuyPiece Corner_1X1", "click ControlObject DestroySelected");
		// The deleted piece must be gone from the grid and the save, and the selected panel
		// hidden, while the other piece remains.
		Assert.DoesNotContain("Corner_1X1", p.Do("show Grid"));
		Assert.StartsWith("SelectedPanel inactive", p.Do("show SelectedPanel"));
		Assert.DoesNotContain("Corner_1X1", p.Save());
		Assert.Contains("Straight_1X1", p.Save());
	}

	[Fact]
	public void IntersectingPiecesTurnRedAndBlockARun()
	{
		using Play p = Play.Builder();
		// The pieces are made to touch through a trigger enter. One frame lets both switch to the
		// red material.
		p.Do("click ControlObject BuyPiece Straight_1X1", "click ControlObject BuyPiece Corner_1X1", "enter Straight_1X1 Corner_1X1", "frames 1");
		Assert.Contains("material Red", p.Do("show Straight_1X1"));
		Assert.Contains("material Red", p.Do("show Corner_1X1"));
		p.Do("click ControlObject SpawnBall");
		// The run is refused with a notice, and no ball is spawned.
		Assert.Equal("Pieces are intersecting. Can not start run.", p.Text("NotifyText"));
		Assert.DoesNotContain("Ball(Clone)", p.Do("find Ball"));
		// The notice is dismissed first. After the trigger exit, the materials go back to default
		// and a run can start.
		p.Do("click Notify FinishLoading", "exit Straight_1X1 Corner_1X1", "frames 1");
		Assert.Contains("material Default", p.Do("show Straight_1X1"));
		p.Do("click ControlObject SpawnBall");
		Assert.Contains("Ball(Clone)", p.Do("find Ball"));
	}

	[Fact]
	public void BallSlidersSetBounceFrictionAndGravity()
	{
		using Play p = Play.Builder();
		// Gravity slider 1 is saved as -19.6. The three ball values follow the first six {G}
		// fields in the order gravity, bounce, friction.
		p.Do("value BounceSlider 0.25", "value FrictionSlider 0.75", "value GravitySlider 1");
		Assert.Equal(new[] { "-19.6", "0.25", "0.75" }, Regex.Split(p.Save(), "{G}").Skip(6).Take(3));
		p.Do("click ControlObject SpawnBall", "frames 9");
		// -3.92 is -19.6 times 0.2 seconds of fall.
		Assert.Contains("velocity (0, -3.92, 0)", p.Do("show \"Ball(Clone)\""));
	}

	[Fact]
	public void UndoRevertsTheLastEdit()
	{
		using Play p = Play.Builder();
		// Two 45 degree turns are made and one is undone, leaving 45.
		p.Do("click ControlObject BuyPiece Straight_1X1", "click ControlObject Rotate90", "click ControlObject Rotate90", "click ControlObject UndoButton");
		Assert.Equal(45, p.Turn("Straight_1X1").y);
		// A state met twice: undo still steps back one edit at a time.
		p.Do("value GravitySlider 0.8", "value GravitySlider 0.5", "value GravitySlider 0.8", "value BounceSlider 0.9", "click ControlObject UndoButton", "click ControlObject UndoButton");
		Assert.EndsWith("slider 0.5\n", p.Do("show GravitySlider"));
		// Back to the empty run, no going piece stays selected.
		p.Do("click ControlObject UndoButton", "click ControlObject UndoButton", "click ControlObject UndoButton");
		Assert.StartsWith("SelectedPanel inactive", p.Do("show SelectedPanel"));
	}

	[Fact]
	public void ResetInThePauseMenuGoesBackToTheRunAsOpened()
	{
		using Play p = Play.Builder();
		// Escape and Continue reopen the run with the straight. The spiral is added after that
		// point.
		p.Do("click ControlObject BuyPiece Straight_1X1", "key Escape", "click MainMenu ContinueGame", "click ControlObject BuyPiece Spiral");
		// Reset must restore the run as last opened, dropping the spiral, and close the pause
		// menu.
		p.Do("click PauseMenuControl OpenMenu", "click PauseMenuControl UI_ResetButton");
		string s = p.Do("show Grid");
		Assert.Contains("Straight_1X1", s);
		Assert.DoesNotContain("Spiral", s);
		Assert.StartsWith("PauseMenu inactive", p.Do("show PauseMenu"));
	}

	[Fact]
	public void BallRunShowsLiveStatsAndCyclesTheGraphs()
	{
		using Play p = Play.Builder();
		p.Do("click ControlObject SpawnBall");
		// Starting a run hides the build controls and shows the camera switch.
		Assert.StartsWith("HideDuringRun inactive", p.Do("show HideDuringRun"));
		Assert.StartsWith("SwitchCamera active", p.Do("show SwitchCamera"));
		p.Do("frames 20");
		// After 20 frames the shown speed is 39.2, ten times a fall velocity of 3.92, which is 9.8
		// times 0.4 seconds.
		Assert.Equal(0.41f, p.Number("Time"));
		Assert.Equal(39.2f, p.Number("Speed"));
		Assert.Contains("line of 3 points", p.Do("show BallDropGuide"));
		// The same moment is plotted as a point on the graph series.
		Assert.Contains("{ x: 0.41, y: 39.2", p.Do("show Series WMG_Series"));
		Assert.Contains("SpeedMarker", p.Do("show GraphMarker"));
		// The graph marker moves on from speed to distance to airtime at every 150-frame wait.
		p.Do("frames 150");
		Assert.Contains("DistanceMarker", p.Do("show GraphMarker"));
		p.Do("frames 150");
		Assert.Contains("AirtimeMarker", p.Do("show GraphMarker"));
	}

	[Fact]
	public void RunIntoTheTinPlaysSuccessAndFireworks()
	{
		using Play p = Play.Builder();
		p.RunIntoTin();
		// Ending in the tin shows the end panel and plays the success sound and fireworks. The
		// start button reads Start Run again.
		Assert.StartsWith("EndOfRunMessage active", p.Do("show EndOfRunMessage"));
		Assert.Contains("playing", p.Do("show Success"));
		Assert.Contains("playing", p.Do("show Fireworks1"));
		Assert.Contains("playing", p.Do("show Fireworks5"));
		Assert.Equal("Start Run", p.Text("StartRunText"));
	}

	[Fact]
	public void EndPanelShowsTopAndAverageSpeed()
	{
		using Play p = Play.Builder();
		p.Do("click ControlObject SpawnBall", "frames 30");
		// The shown speed is ten times the ball's downward velocity, so -3.5 would read as 35.
		float fSpeed = -float.Parse(Regex.Match(p.Do("show \"Ball(Clone)\""), @"velocity \(0, ([-\d.]+), 0\)").Groups[1].Value) * 10;
		// The ball is placed over the tin and the tin hit is raised to end the run.
		p.Do("move \"Ball(Clone)\" 0 -5.5 0", "hit \"Ball(Clone)\" Tin", "frames 1");
		float fAverage = p.Number("AverageSpeed");
		Assert.InRange(fAverage, 25, 35);
		// The top speed must match the last speed read before the ball was moved, within 0.1.
		Assert.InRange(p.Number("MaxSpeed"), fSpeed - 0.1f, fSpeed + 0.1f);
	}

	[Fact]
	public void AchievementsAreShownOneByOneAndStored()
	{
		using Play p = Play.Builder();
		p.RunIntoTin();
		// The four achievements this run earns appear one at a time, in this order.
		foreach (string s in new[] { "SaneMax", "Turtle", "Cowboy", "YayFirstRun" })
		{
			Assert.Equal(new[] { s }, Play.Ticked(p.Do("show GeneralAchv")));
			Assert.EndsWith(s + "{N}", p.Lines("settings.vbr")[2]);
			p.Do("mouse 10 10 down", "frames 1", "mouse 10 10 up", "frames 1");
		}
		Assert.StartsWith("GeneralAchv inactive", p.Do("show GeneralAchv"));
		// Once all four are shown, the panel closes and the line holds all four in order.
		Assert.Equal("SaneMax{N}Turtle{N}Cowboy{N}YayFirstRun{N}", p.Lines("settings.vbr")[2]);
	}

	[Fact]
	public void HittingPiecesPlaysTheirSounds()
	{
		using Play p = Play.Builder();
		p.Do("click ControlObject BuyPiece Straight_1X1", "click ControlObject BuyPiece Funnel", "click ControlObject SpawnBall");
		// Hitting a wooden piece plays both an impact sound and a rolling sound. The funnel plays
		// a plastic impact instead.
		p.Do("hit \"Ball(Clone)\" Straight_1X1", "frames 1");
		Assert.Contains("playing", p.Do("show WoodImpact06(Clone)"));
		Assert.Contains("playing", p.Do("show WoodRoll04(Clone)"));
		p.Do("hit \"Ball(Clone)\" Funnel", "frames 1");
		Assert.Contains("playing", p.Do("show PlasticImpact01(Clone)"));
		// Once the ball parts from both pieces, the rolling sound must be gone within two frames.
		p.Do("part \"Ball(Clone)\" Straight_1X1", "part \"Ball(Clone)\" Funnel", "frames 2");
		Assert.DoesNotContain("Roll04(Clone)", p.Do("find Roll"));
		p.Do("hit \"Ball(Clone)\" Tin", "frames 1");
		Assert.Contains("playing", p.Do("show MetalImpact14(Clone)"));
	}

	[Fact]
	public void RunSliderScrubsThroughTheMomentsAfterTheRun()
	{
		using Play p = Play.Builder();
		p.Do("click ControlObject SpawnBall");
		Vector3 vStart = p.Pos("Ball(Clone)");
		// During a run the slider is not interactable. The reply of the host's Run is read
		// directly.
		Assert.Contains("not interactable", p.oHost.Run("value RunSlider 0"));
		// After the run ends in the tin, position 0 of the slider shows the first sampled step.
		p.Do("frames 30", "move \"Ball(Clone)\" 1 -5 1", "hit \"Ball(Clone)\" Tin", "frames 1", "value RunSlider 0");
		Assert.Equal(vStart.y, p.Pos("Ball(Clone)").y);
		Assert.Equal("0.01", p.Text("Time"));
		p.Do("value RunSlider 1");
		// Position 1 returns the ball to where it was moved before the tin hit, at time 0.63.
		Play.AssertNear(new Vector3(1, -5, 1), p.Pos("Ball(Clone)"));
		Assert.Equal("0.63", p.Text("Time"));
		// The next run is sampled from its first step too.
		p.Do("click EndOfRunMessage HideGUI");
		// Samples from the earlier run must not stay at the front of the next run's slider.
		p.RunIntoTin(30);
		p.Do("value RunSlider 0");
		Assert.Equal("0.01", p.Text("Time"));
	}

	[Fact]
	public void SwitchCameraTogglesTheBallCamera()
	{
		using Play p = Play.Builder();
		p.Do("click ControlObject SpawnBall", "click ControlObject SwitchCameraButton");
		// The first click puts the ball in third-person camera mode with its own camera. The
		// second click returns to the main camera.
		Assert.Contains("oCameraType = ThirdPerson", p.Do("show \"Ball(Clone)\" BallBehaviour"));
		Assert.StartsWith("BallCamera active", p.Do("show BallCamera"));
		p.Do("click ControlObject SwitchCameraButton");
		Assert.StartsWith("BallCamera inactive", p.Do("show BallCamera"));
		Assert.StartsWith("Main Camera active", p.Do("show \"Main Camera\""));
	}

	[Fact]
	public void BallLostThroughTheFloorEndsTheRunUnsolved()
	{
		using Play p = Play.Builder();
		// Entering the BallKiller trigger ends the run without success: no sound, no fireworks, no
		// achievements, and the run is not marked complete.
		p.Do("click ControlObject SpawnBall", "frames 10", "enter \"Ball(Clone)\" BallKiller", "frames 1");
		Assert.StartsWith("EndOfRunMessage active", p.Do("show EndOfRunMessage"));
		Assert.DoesNotContain("playing", p.Do("show Success"));
		Assert.DoesNotContain("playing", p.Do("show Fireworks1"));
		Assert.StartsWith("GeneralAchv inactive", p.Do("show GeneralAchv"));
		Assert.Contains("bRunComplete = False", p.Do("show ControlObject PlayerControl"));
	}

	[Fact]
	public void SaveStoresTheRunUnderItsName()
	{
		using Play p = Play.Builder();
		p.Do("click ControlObject BuyPiece Straight_1X1");
		p.RunIntoTin();
		// After saving, the panel shows Saved! and drops its save button.
		p.Do("text RunNameField My run 1", "click EndOfRunMessage SaveButton");
		Assert.Contains("SavedText: \"Saved!\"", p.Do("show EndOfRunMessage"));
		Assert.DoesNotContain("SaveButton", p.Do("show EndOfRunMessage"));
		string[] a = Regex.Split(p.Lines("saves.vbr").Single(), "{S}");
		// Fields 1 to 4 of the single stored run are read as 1, the default user name Unknown, the
		// typed name and 1. The piece data is stored with it.
		Assert.Equal(new[] { "1", "Unknown", "My run 1", "1" }, a.Skip(1).Take(4));
		Assert.StartsWith("iVBORw0KGgo", a[6]);
		Assert.Contains("Straight_1X1", p.Save("saves.vbr"));
	}

	[Fact]
	public void EndPanelSwitchesViewsAndCloses()
	{
		using Play p = Play.Builder();
		p.RunIntoTin();
		p.Do("click EndOfRunMessage ShowTrackButton");
		string s = p.Do("show EndOfRunMessage");
		// The track view swaps the run stats for moment and view stats and shows the graph and run
		// slider. The stats button swaps back.
		Assert.Contains("MomentStats", s);
		Assert.Contains("ViewStats", s);
		Assert.DoesNotContain("RunStats", s);
		Assert.StartsWith("Graph active", p.Do("show Graph"));
		Assert.StartsWith("RunSlider active", p.Do("show RunSlider"));
		p.Do("click EndOfRunMessage ShowStatsButton");
		s = p.Do("show EndOfRunMessage");
		Assert.Contains("RunStats", s);
		Assert.DoesNotContain("MomentStats", s);
		// Hiding the panel after a run restores the build controls, removes the ball and hides the
		// slider and score panel.
		p.Do("click EndOfRunMessage ShowTrackButton", "click EndOfRunMessage HideGUI");
		Assert.StartsWith("RunSlider inactive", p.Do("show RunSlider"));
		Assert.StartsWith("EndOfRunMessage inactive", p.Do("show EndOfRunMessage"));
		Assert.StartsWith("HideDuringRun active", p.Do("show HideDuringRun"));
		Assert.StartsWith("StartRunButton active", p.Do("show StartRunButton"));
		Assert.StartsWith("ScorePanel inactive", p.Do("show ScorePanel"));
		Assert.DoesNotContain("Ball(Clone)", p.Do("find Ball"));
	}

	[Fact]
	public void PauseMenuShowsAchievementsAndSetsTheLeftHand()
	{
		using Play p = Play.Builder();
		p.RunIntoTin();
		p.Do("click EndOfRunMessage HideGUI", "click PauseMenuControl OpenMenu");
		Assert.StartsWith("PauseMenu active", p.Do("show PauseMenu"));
		Assert.StartsWith("HideDuringRun inactive", p.Do("show HideDuringRun"));
		Assert.StartsWith("StartRunButton inactive", p.Do("show StartRunButton"));
		p.Do("toggle LeftHand on");
		Assert.Equal("True", p.Lines("settings.vbr")[3]);
		p.Do("click PauseMenuControl AchievementsButton");
		string s = p.Do("show AchievementPanel");
		p.Do("click PauseMenuControl CloseAchievementsButton", "click PauseMenuControl CloseMenu");
		Assert.StartsWith("HideDuringRun active", p.Do("show HideDuringRun"));
		JoystickScheme(p);
		Assert.Equal(new Vector3(220, 200, 0), p.Pos("MovementJoystick"));
		Assert.Equal(new[] { "SaneMax", "Turtle", "Cowboy", "YayFirstRun" }, Play.Ticked(s));
		// The panel lists 19 achievements, of which the four earned are ticked.
		Assert.Equal(19, Regex.Matches(s, "\n    \\w+\n").Count);
	}

	[Fact]
	public void ControlSchemesShowTheirJoysticksAndAreStoredWithTheHand()
	{
		using Play p = Play.Builder();
		// The build starts with no movement joystick.
		Assert.StartsWith("MovementJoystickParent inactive", p.Do("show MovementJoystickParent"));
		p.Do("click PauseMenuControl OpenMenu");
		foreach (var (i, bCamera, bMovement) in new[] { (2, true, true), (1, false, true), (0, true, false) })
		{
			p.Do("click ControlObject SwapControlsButtons " + i);
			Assert.Equal(i.ToString(), p.Lines("settings.vbr")[4]);
			Assert.StartsWith("CameraJoystickParent " + (bCamera ? "active" : "inactive"), p.Do("show CameraJoystickParent"));
			Assert.StartsWith("MovementJoystickParent " + (bMovement ? "active" : "inactive"), p.Do("show MovementJoystickParent"));
		}
		// The left hand survives a restart, and it puts the camera joystick at x 1700.
		p.Do("toggle LeftHand on", "key Escape");
		p.Restart();
		p.Do("click MainMenu ContinueGame", "frames 1");
		Assert.Contains("toggle on", p.Do("show LeftHand"));
		Assert.Equal(new Vector3(1700, 200, 0), p.Pos("CameraJoystick"));
		// The mobile build starts in the regular scheme; the web build keeps the stored one.
		using Play w = Play.Builder(true);
		w.Do("click PauseMenuControl OpenMenu", "click ControlObject SwapControlsButtons 2", "key Escape");
		w.Restart(true);
		w.Do("click MainMenu ContinueGame", "frames 1");
		Assert.StartsWith("CameraJoystickParent active", w.Do("show CameraJoystickParent"));
	}

	[Fact]
	public void EscapeSavesTheRunAndReturnsToTheMenu()
	{
		using Play p = Play.Builder();
		// MoveY -0.5 puts the piece half a unit down. Escape saves the run, and Continue must
		// restore that exact position.
		p.Do("click ControlObject BuyPiece Straight_1X1", "click ControlObject MoveY -0.5");
		Vector3 v = p.Pos("Straight_1X1");
		p.Do("key Escape");
		Assert.StartsWith("MainMenu active", p.Do("show MainMenu"));
		p.Do("click MainMenu ContinueGame", "frames 1");
		Assert.Equal(v, p.Pos("Straight_1X1"));
	}
}
