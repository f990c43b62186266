/*
 * Drives the run linker through a scripted Play session. Each test goes through Linker, which
 * saves runs, opens the runs list in its multi-select overlay, selects the runs and starts the
 * linker. The test then sends clicks, hits, bounds entries and frame steps, and checks positions,
 * texts and active states. Every session is disposed through using.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunLinkerTests
{
	/// <summary>
	/// This overload fixes the invariant culture, so tests that don't pass a culture all see the
	/// same device culture.
	/// </summary>
	static Play Linker(params string[] sNames) => Linker(CultureInfo.InvariantCulture, sNames);

	/// <summary>Saves runs of one straight piece each, selects them in order and starts the run linker on a device of that culture.</summary>
	static Play Linker(CultureInfo oDevice, params string[] sNames)
	{
		Play p = new Play();
		foreach (string s in sNames) p.SaveRun(s);
		p.Do("click MainMenu HighScoresButton", "click MyRunsPanel MegaRunOverlay True");
		// Rows are numbered from 1 in save order. Selecting them in that order fixes the order in
		// which the linker chains the runs, so "Run A" always comes first.
		for (int i = 1; i <= sNames.Length; i++) p.Do($"click \"SaveRow(Clone)#{i}\" SelectButton");
		// The culture is set only after saving and selecting, so only the linker's start and the
		// steps after it run under the device culture.
		CultureInfo.CurrentCulture = oDevice;
		// One frame lets the linker load the grids before anything is read.
		p.Do("click MyRunsPanel RunLinkerButton", "frames 1");
		return p;
	}

	// Also the rule of LoadRun's chaining: each next grid is moved so that its ball drop point sits
	// on the previous run's tin, and its pieces move with it.
	[Fact]
	public void ChosenRunsArePlacedEndToStart()
	{
		using Play p = Linker(Play.Comma(), "Run A", "Run B", "Run C");
		Assert.Equal("Run A by Unknown", p.Text("RunName"));
		// The ball starts at the first run's spawner, which carries no "#" suffix.
		Play.AssertNear(p.Pos("Ball Spawner"), p.Pos("Ball(Clone)"));
		for (int i = 1; i <= 3; i++)
		{
			// Each run's only piece sits one unit below its own spawner, which shows the piece
			// moved with its grid. For the second and third runs, the spawner also sits on the tin
			// of the run before.
			Play.AssertNear(p.Pos("Ball Spawner#" + i) + Vector3.down, p.Pos("Straight_1X1#" + i));
			if (i > 1) Play.AssertNear(p.Pos("Tin#" + (i - 1)), p.Pos("Ball Spawner#" + i));
		}
	}

	[Fact]
	public void BallRollsThroughEachRunInTurn()
	{
		using Play p = Linker("Run A", "Run B");
		// Hitting the first tin and waiting 60 frames hands the ball to Run B. Only x and z are
		// compared, so the ball lies straight above or below that tin.
		p.Do("hit \"Ball(Clone)\" Tin", "frames 60");
		Assert.Equal("Run B by Unknown", p.Text("RunName"));
		Vector3 vTin = p.Pos("Tin"), vBall = p.Pos("Ball(Clone)");
		Assert.Equal(new Vector2(vTin.x, vTin.z), new Vector2(vBall.x, vBall.z));
		// After the handover, the finished run's tin has its collider disabled.
		Assert.Contains("enabled = False", p.Do("show Tin MeshCollider"));
		p.Do("hit \"Ball(Clone)\" Tin", "frames 60");
		// Hitting the last run's tin does not end the linked run. Only entering the bounds trigger
		// brings up the end message.
		Assert.StartsWith("EndOfRunMessage inactive", p.Do("show EndOfRunMessage"));
		p.Do("enter \"Ball(Clone)\" RLBounds", "frames 1");
		Assert.StartsWith("EndOfRunMessage active", p.Do("show EndOfRunMessage"));
	}

	[Fact]
	public void EndPanelShowsMetricsGraphAndRunSlider()
	{
		using Play p = Linker("Run A", "Run B");
		Vector3 vStart = p.Pos("Ball(Clone)");
		// The slider is set through the host directly, so the test can read that it was not
		// interactable while the run was still playing.
		Assert.Contains("not interactable", p.oHost.Run("value RunSlider 0"));
		// The first bounds entry moves the ball into Run B. The distance is read 30 frames into
		// Run B, before the second entry ends the whole run.
		p.Do("frames 30", "enter \"Ball(Clone)\" RLBounds", "frames 30");
		float fDistance = p.Number("Distance");
		p.Do("enter \"Ball(Clone)\" RLBounds", "frames 1");
		Assert.True(p.Number("Distance") >= fDistance, "the last run's distance counts");
		Assert.True(p.Number("MaxSpeed") > 0 && p.Number("AverageSpeed") > 0);
		// The graph's first point is at x 0.02, y 0. This matches the 0.02 the time field shows
		// once the slider is set back to 0.
		Assert.Contains("pointValues = [{ x: 0.02, y: 0 }, {", p.Do("show Series WMG_Series"));
		Assert.Contains("playing", p.Do("show Success"));
		Assert.Contains("playing", p.Do("show Fireworks1"));
		Assert.StartsWith("HideAtEnd inactive", p.Do("show HideAtEnd"));
		p.Do("value RunSlider 0");
		Play.AssertNear(vStart, p.Pos("Ball(Clone)"));
		Assert.Equal("0.02", p.Text("Time"));
		// Hiding the end screen hides both the message and the slider.
		p.Do("click ControlObject EndRunScreenHidden");
		Assert.StartsWith("EndOfRunMessage inactive", p.Do("show EndOfRunMessage"));
		Assert.StartsWith("RunSlider inactive", p.Do("show RunSlider"));
	}

	[Fact]
	public void SwitchCameraFollowsTheBallIntoTheNextRun()
	{
		using Play p = Linker("Run A", "Run B");
		p.Do("click ControlObject SwitchCameraButton");
		Assert.Contains("oCameraType = ThirdPerson", p.Do("show \"Ball(Clone)\" BallBehaviour"));
		p.Do("enter \"Ball(Clone)\" RLBounds", "frames 1");
		// The third-person camera choice survives the move into the next run. Further switches
		// toggle between the ball camera and the main camera.
		Assert.Contains("oCameraType = ThirdPerson", p.Do("show \"Ball(Clone)\" BallBehaviour"));
		Assert.StartsWith("BallCamera active", p.Do("show BallCamera"));
		p.Do("click ControlObject SwitchCameraButton");
		Assert.StartsWith("BallCamera inactive", p.Do("show BallCamera"));
		Assert.StartsWith("Main Camera active", p.Do("show \"Main Camera\""));
		p.Do("click ControlObject SwitchCameraButton");
		Assert.StartsWith("BallCamera active", p.Do("show BallCamera"));
	}

	[Fact]
	public void RestartPlaysTheRunsAgainAndCloseReturnsToTheMenu()
	{
		using Play p = Linker("Run A", "Run B");
		// Two bounds entries finish both runs, then Restart starts again from the first run with
		// the end message hidden.
		p.Do("enter \"Ball(Clone)\" RLBounds", "frames 1", "enter \"Ball(Clone)\" RLBounds", "frames 1", "click ControlObject Restart", "frames 1");
		Assert.StartsWith("EndOfRunMessage inactive", p.Do("show EndOfRunMessage"));
		Assert.Equal("Run A by Unknown", p.Text("RunName"));
		Play.AssertNear(p.Pos("Ball Spawner"), p.Pos("Ball(Clone)"));
		// Closing the run brings back the main menu.
		p.Do("click ControlObject CloseRunButton", "frames 1");
		Assert.StartsWith("MainMenu active", p.Do("show MainMenu"));
	}
}
