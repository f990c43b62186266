/*
 * Checks rules that hold across the game's text formats and decisions. These include save text
 * read under different number cultures, kept server codes, decryption and share-code round trips,
 * refused run names, the settings version wipe, and the building plane picked from camera pitch
 * and yaw. The rest cover the achievements earned from sliders, touched pieces and speed, and
 * imports from server replies. Local helpers filter earned achievements and feed a made-up server
 * reply straight into the import box for one frame.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void SaveTextSurvivesEscapeAndContinue()
	{
		using Play p = Play.Builder();
		// Saved on a device that writes decimal commas, read on one that does not, then on the first again.
		CultureInfo.CurrentCulture = Play.Comma();
		p.Do("click ControlObject BuyPiece Trampoline_1X1", "value PieceBounciness 0.75", "click ControlObject BuyPiece Corner_1X1",
			"click ControlObject NextVariationButton", "click ControlObject Rotate90", "value PieceFriction 0.25", "click ControlObject BuyPiece WaterWheel",
			"value PieceSpeed 0.25", "value GravitySlider 0.75", "value BounceSlider 0.25", "value FrictionSlider 0.5", "key Escape");
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string sSave = p.Save();
		// Three {P} markers follow the three pieces.
		Assert.Equal(3, Regex.Matches(sSave, "{P}").Count);
		p.Do("click MainMenu ContinueGame", "frames 1");
		Assert.Matches(@"Corner_1X1 active .* turned \(0, 45, 0\).*\n  Variation1\n", p.Do("show Corner_1X1"));
		Assert.Contains("eulerAngleVelocity = (0, 0, -10)", p.Do("show WaterWheel WaterWheelBehaviour"));
		Assert.Contains("GravitySlider: slider 0.75", p.Do("show PhysicsPanel"));
		p.Do("key Escape");
		// Reopening and saving under invariant culture must give identical text.
		Assert.Equal(sSave, p.Save());
		CultureInfo.CurrentCulture = Play.Comma();
		p.Do("click MainMenu ContinueGame", "frames 1");
		Assert.Contains("eulerAngleVelocity = (0, 0, -10)", p.Do("show WaterWheel WaterWheelBehaviour"));
	}

	[Fact]
	public void ServerCodeSurvivesOpenEscapeAndContinue()
	{
		using Play p = new Play();
		p.SaveRun("Run A");
		// Sharing gives the run server code 1. Opening it makes it the current run.
		p.Do("click MainMenu HighScoresButton", "click \"SaveRow(Clone)\" ShareButton", "frames 1", "click \"SaveRow(Clone)\" OpenButton", "frames 1", "key Escape");
		foreach (int i in new[] { 1, 2 })
		{
			// The code must stay in currentrun.vbr and in {G} field 9 through two rounds of
			// Continue and Escape.
			Assert.Contains("Svr#:1{S}", p.Lines("currentrun.vbr")[0]);
			Assert.Equal("1", Regex.Split(p.Save(), "{G}")[9]);
			p.Do("click MainMenu ContinueGame", "frames 1", "key Escape");
		}
	}

	[Theory]
	[InlineData("not base-64!")]
	[InlineData("AAAAAAAAAAA=")]
	public void SaveTextThatWillNotDecryptIsRefused(string sText)
	{
		// Neither row may decrypt, and the output is always the empty string on failure.
		Assert.False(DESEncryption.TryDecrypt(sText, "YOUR_SAVE_PASSWORD", out string s));
		Assert.Equal(string.Empty, s);
	}

	/// <summary>
	/// 36 is 1 times 36 plus 0, so it reads 10 in base 36.
	/// </summary>
	[Fact]
	public void ShareCodeIsTheNodeIdInBase36() => Assert.Equal("10", VBRGlobal.EncodeServerCode(36));

	[Theory]
	[InlineData("10", "36")]
	[InlineData("", "Error")]
	[InlineData("1234567", "Error")]
	[InlineData("a", "Error")]
	public void ShareCodeDecodesToTheNodeIdOrError(string sCode, string sNode) => Assert.Equal(sNode, VBRGlobal.DecodeServerCode(sCode));

	[Theory]
	[InlineData("\"   \"", "A blank name is not allowed.")]
	[InlineData("My-run", "Only numbers and letters are allowed. Please choose a different name.")]
	[InlineData("Big ShitRun", "Inappropriate language. Please choose a different name.")]
	public void RunNamesAreRefused(string sName, string sMessage)
	{
		using Play p = Play.Builder();
		p.RunIntoTin();
		// Each refused name shows its notice, keeps the save button and writes no run.
		p.Do("text RunNameField " + sName, "click EndOfRunMessage SaveButton");
		Assert.Equal(sMessage, p.Text("NotifyText"));
		Assert.Contains("SaveButton: button", p.Do("show EndOfRunMessage"));
		Assert.Empty(p.Lines("saves.vbr"));
	}

	[Fact]
	public void SettingsLinesAreKeptAndAnOldVersionWipesAllData()
	{
		using Play p = new Play();
		p.Do("click MainMenu SettingsButton", "text UserName Alice", "click SettingsPanel closeNewPanel");
		p.SaveRun("Run A");
		p.Do("click MainMenu ContinueGame", "click PauseMenuControl OpenMenu", "toggle LeftHand on", "click ControlObject SwapControlsButtons 2", "key Escape");
		string[] a = p.Lines("settings.vbr");
		Assert.Equal(new[] { "22", "Alice", "True", "2" }, a.Where((s, i) => i != 2));
		Assert.Matches(@"^(\w+{N})+$", a[2]);
		p.Restart();
		Assert.Equal(a.Take(4), p.Lines("settings.vbr").Take(4));
		// A stored version of 21 makes the restart reset the settings to defaults, leave only
		// empty lines in saves.vbr and disable Continue.
		a[0] = "21";
		File.WriteAllLines(Path.Combine(p.sData, "settings.vbr"), a);
		p.Restart();
		Assert.Equal(new[] { "22", "Unknown", "", "False", "1" }, p.Lines("settings.vbr"));
		Assert.DoesNotContain(p.Lines("saves.vbr"), s => s != "");
		Assert.Contains("Continue: button (disabled)", p.Do("show MainMenu"));
	}

	[Theory]
	[InlineData(30, 0, "XYf")]
	[InlineData(30, 180, "XYb")]
	[InlineData(30, 270, "YZf")]
	[InlineData(30, 90, "YZb")]
	[InlineData(60, 180, "ZXf")]
	[InlineData(300, 90, "ZXb")]
	public void BuildingPlaneFollowsCameraPitchAndYaw(float fPitch, float fYaw, string sPlane)
	{
		using Play p = Play.Builder();
		// The pivot is turned directly, and one frame lets the axis cube mark the plane.
		GameObject.Find("cameraPivot").transform.eulerAngles = new Vector3(fPitch, fYaw, 0);
		string s = p.Do("frames 1", "show AxisCube");
		// Yaw picks the XY or YZ plane and its side at pitch 30. Pitch 60 picks ZXf and pitch 300
		// picks ZXb in these rows.
		Assert.Matches("\n  " + sPlane + ": material Selected\n", s);
		Assert.Single(Regex.Matches(s, "Selected"));
	}

	// The joystick is dragged right and up; the piece moves on the plane the camera faces.
	[Theory]
	[InlineData(30, 0, 1, 1, 0)]
	[InlineData(30, 180, -1, 1, 0)]
	[InlineData(30, 270, 0, 1, 1)]
	[InlineData(30, 90, 0, 1, -1)]
	[InlineData(60, 0, 1, 0, 1)]
	[InlineData(300, 0, 1, 0, -1)]
	public void MovementJoystickMovesOnTheBuildingPlane(float fPitch, float fYaw, int iX, int iY, int iZ)
	{
		using Play p = Play.Builder();
		p.Do("click PauseMenuControl OpenMenu", "click ControlObject SwapControlsButtons 1", "click PauseMenuControl CloseMenu", "click ControlObject BuyPiece Straight_1X1");
		GameObject.Find("cameraPivot").transform.eulerAngles = new Vector3(fPitch, fYaw, 0);
		Vector3 v = p.Pos("Straight_1X1");
		// One frame before the drag lets the building plane follow the new turn.
		p.Do("frames 1", "pointer down MovementJoystick 1700 200", "pointer drag MovementJoystick 1780 240", "frames 50", "pointer up MovementJoystick 1780 240");
		Vector3 d = p.Pos("Straight_1X1") - v;
		// Only the signs are compared. For example, yaw 180 flips x, and pitch 60 trades y for z.
		Assert.Equal((iX, iY, iZ), (Math.Sign(d.x), Math.Sign(d.y), Math.Sign(d.z)));
	}

	/// <summary>
	/// Keeps the earned names that appear in the list and sorts them, so the order earned does not
	/// matter.
	/// </summary>
	static string[] Earned(Play p, string sAmong) => p.Earned().Where(sAmong.Split(' ').Contains).OrderBy(s => s).ToArray();

	/// <summary>
	/// Empty entries are dropped, so an empty expectation becomes an empty array.
	/// </summary>
	static string[] Sorted(string s) => s.Split(' ', StringSplitOptions.RemoveEmptyEntries).OrderBy(x => x).ToArray();

	[Theory]
	[InlineData("1", "0", "0", "Polybutadiene SlipnSlide Weightless")]
	[InlineData("0", "1", "1", "TonneOfBricks FrictionBurn PrettyHeavyDude")]
	[InlineData("0.5", "0.5", "0.5", "")]
	public void AchievementsOfTheBallSliders(string sBounce, string sFriction, string sGravity, string sExpected)
	{
		using Play p = Play.Builder();
		// The extreme slider settings each earn three achievements, and the middle settings earn
		// none.
		p.Do("value BounceSlider " + sBounce, "value FrictionSlider " + sFriction, "value GravitySlider " + sGravity);
		p.RunIntoTin();
		Assert.Equal(Sorted(sExpected), Earned(p, "Polybutadiene SlipnSlide Weightless TonneOfBricks FrictionBurn PrettyHeavyDude"));
	}

	[Theory]
	[InlineData("Trampoline_1X1", "HoleInOne Sprung")]
	[InlineData("Drop_1X1 Ramp_1X1", "TheBureaucrat")]
	[InlineData("WaterWheel", "HoleInOne WindFarm Carpenter")]
	[InlineData("Straight_1X1 Funnel", "")]
	[InlineData("Straight_1X1 Corner_1X1 Ramp_1X1 Drop_1X1 Funnel Tube_1X1 Spiral Trampoline_1X1 Trampoline_Diag_1X1 WaterWheel", "KitchenSink")]
	public void AchievementsOfThePiecesTouched(string sPieces, string sExpected)
	{
		using Play p = Play.Builder();
		string[] a = sPieces.Split(' ');
		// Every listed piece is bought, the ball spawned and each piece hit, then the ball is
		// placed in the tin.
		p.Do(a.Select(s => "click ControlObject BuyPiece " + s).ToArray());
		p.Do("click ControlObject SpawnBall");
		p.Do(a.Select(s => "hit \"Ball(Clone)\" " + s).ToArray());
		p.Do("move \"Ball(Clone)\" 0 -5.5 0", "hit \"Ball(Clone)\" Tin", "frames 1");
		// Touching all ten piece types earns KitchenSink.
		Assert.Equal(Sorted(sExpected), Earned(p, "HoleInOne Sprung TheBureaucrat WindFarm Carpenter KitchenSink"));
	}

	[Theory]
	[InlineData(0, "Turtle SaneMax Cowboy")]
	[InlineData(3000, "MadMax Speed RunForestRun")]
	public void AchievementsOfSpeedAndTime(int iFrames, string sExpected)
	{
		using Play p = Play.Builder();
		// A run ended at once earns the slow achievements. A run left for 3000 frames earns the
		// fast ones.
		p.RunIntoTin(iFrames);
		Assert.Equal(Sorted(sExpected), Earned(p, "Turtle SaneMax Cowboy MadMax Speed RunForestRun"));
	}

	/// <summary>Hands the import box a server reply as ServerConnect.Load leaves it, and lets it run one frame.</summary>
	static string Import(Play p, string sBody, string sReply)
	{
		// The code field gets 5, which the tests then expect as the run's code.
		p.Do("click MainMenu HighScoresButton", "click MyRunsPanel InputCodeButton", "text CodeField 5");
		UI_InputCode oImport = GameObject.Find("InputCodePanel").GetComponent<UI_InputCode>();
		oImport.oServerConnect.sLoadResponse = sBody;
		oImport.oServerConnect.sLoadResponseFull = sReply;
		// The reply fields are set by hand and bLoading is raised, so one frame makes the box act
		// on the reply.
		oImport.bLoading = true;
		return p.Do("frames 1", "show SaveHolder");
	}

	// As the server replies: a missing value is an empty list.
	static string Field(string sName, string sValue) => "\"" + sName + "\":" + (sValue == null ? "[]" : "[{\"value\":\"" + sValue + "\"}]");

	/// <summary>
	/// Builds a reply with title, body, data and user fields. A null title or user gives an empty
	/// list.
	/// </summary>
	static string Reply(string sTitle, string sUser, string sData) =>
		"{" + Field("title", sTitle) + ",\"body\":[{\"value\":\"c2F\\\\/2ZQ==\",\"format\":\"plain_text\",\"summary\":\"\"}]," + Field("field_data", sData) + "," + Field("field_user", sUser) + "}";

	[Theory]
	[InlineData("Run A", "Bob", "Run A", "Bob")]
	[InlineData("Run A", null, "Run A", "UnknownUser")]
	[InlineData(null, "Bob", "UnknownRunName", "Bob")]
	public void ImportReadsNameAndUserFromTheReply(string sTitle, string sUser, string sRunName, string sUserName)
	{
		using Play p = new Play();
		string s = Import(p, "c2F\\/2ZQ==", Reply(sTitle, sUser, "Test"));
		// A missing title or user is replaced by UnknownRunName or UnknownUser.
		Assert.Contains($"RunName: \"{sRunName}\"\n    User: \"{sUserName}\"\n", s);
		Assert.Contains("Code: \"5\"", s);
		Assert.DoesNotContain("Screenshot: image", s);
		// Saves field 5 holds the body with its \/ escape stored as a plain slash, once the Svr#:5
		// marker is removed.
		Assert.Equal("c2F/2ZQ==", Regex.Split(p.Lines("saves.vbr")[0], "{S}")[5].Replace("Svr#:5", ""));
	}

	[Fact]
	public void ImportOfAnErrorReplyAddsNoRun()
	{
		using Play p = new Play();
		// An Error body shows a notice and stores no run.
		Assert.DoesNotContain("SaveRow", Import(p, "Error", ""));
		Assert.Equal("There was a problem downloading the run.", p.Text("NotifyText"));
		Assert.Empty(p.Lines("saves.vbr"));
	}
}
