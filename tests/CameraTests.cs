/*
 * Checks how the builder camera turns and zooms under keys, joysticks, swipes, the wheel and
 * pinches, how it follows the selected piece, and how the axis cube marks the building plane the
 * camera faces. Each test runs in a fresh Play builder session.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
	[Fact]
	public void CameraJoystickAndHiddenJoystickTurnTheCamera()
	{
		using Play p = Play.Builder();
		// From the starting pitch of 30 and yaw 0, ten frames of each key give yaw 350 and pitch
		// 40.
		p.Do("key d 10", "key w 10");
		Assert.Equal(new Vector3(40, 350, 0), p.Turn("cameraPivot"));
		// Pressing the screen places the hidden joystick base under the pointer without turning
		// the camera.
		p.Do("mouse 300 300 down", "frames 4");
		Assert.Equal(new Vector3(300, 300, 0), p.Pos("JoystickBase"));
		Assert.Equal(new Vector3(40, 350, 0), p.Turn("cameraPivot"));
		// Holding it 200 pixels up for 60 frames raises the pitch to 85. Release hides the base
		// again.
		p.Do("mouse 300 500", "frames 60");
		Assert.Equal(new Vector3(85, 350, 0), p.Turn("cameraPivot"));
		p.Do("mouse 300 300 up", "frames 1");
		Assert.StartsWith("JoystickBase inactive", p.Do("show JoystickBase"));
	}

	[Fact]
	public void SwipeTurnsTheCamera()
	{
		using Play p = Play.Builder();
		// Scheme 1 is switched on so that screen drags act as swipes.
		p.Do("click PauseMenuControl OpenMenu", "click ControlObject SwapControlsButtons 1", "click PauseMenuControl CloseMenu");
		p.Do("mouse 100 100 down", "frames 1", "mouse 200 100", "frames 1", "mouse 200 100 up", "frames 10");
		Vector3 v = p.Turn("cameraPivot");
		// A right swipe of 100 pixels turns only the yaw. An upward swipe of 60 lowers the pitch.
		Assert.Equal(30, v.x);
		Assert.InRange(v.y, 3, 20);
		p.Do("mouse 100 100 down", "frames 1", "mouse 100 160", "frames 1", "mouse 100 160 up", "frames 10");
		Assert.InRange(p.Turn("cameraPivot").x, 10, 27);
	}

	[Fact]
	public void KeyboardTurnsTheCameraInTheWebBuild()
	{
		using Play p = Play.Builder(true);
		p.Do("key a 50", "key w 50");
		// In the web build, 50 frames of each key move the camera by only 2 degrees each way, and
		// the keys can be pressed together.
		Assert.Equal(new Vector3(32, 2, 0), p.Turn("cameraPivot"));
		p.Do("key w+a 50");
		Assert.Equal(new Vector3(34, 4, 0), p.Turn("cameraPivot"));
	}

	[Fact]
	public void WheelAndPinchZoomTheCamera()
	{
		using Play p = Play.Builder();
		p.Do("wheel 1", "frames 1");
		Assert.Contains("localPosition = (0, 0, -9.5)", p.Do("show \"Main Camera\" Transform"));
		// Two touches moving apart by 20 pixels pinch the camera in to -5, with a field of view of
		// 50.
		p.Do("touch 100 100 -10 0 200 100 10 0", "frames 1");
		Assert.Contains("localPosition = (0, 0, -5)", p.Do("show \"Main Camera\" Transform"));
		Assert.Contains("fieldOfView = 50", p.Do("show \"Main Camera\" Camera"));
	}

	[Fact]
	public void CameraFollowsTheSelectedPiece()
	{
		using Play p = Play.Builder();
		p.Do("click ControlObject BuyPiece Straight_1X1", "frames 300");
		// After 300 frames the camera pivot sits within 0.05 of the piece.
		Assert.True((p.Pos("cameraPivot") - p.Pos("Straight_1X1")).magnitude < 0.05f);
	}

	[Fact]
	public void AxisCubeMarksTheBuildingPlaneOfTheCamera()
	{
		using Play p = Play.Builder();
		Assert.Matches(@"\n  XYf: material Selected\n", p.Do("show AxisCube"));
		// Ninety frames of d turn the yaw to 270, where the YZ front face alone is marked.
		p.Do("key d 90");
		string s = p.Do("show AxisCube");
		Assert.Matches(@"\n  YZf: material Selected\n", s);
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(s, "Selected"));
	}
}
