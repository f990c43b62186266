// Plays the example host the way a user types into it; each test gets a fresh data folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
	public readonly string sData = Path.Combine(Path.GetTempPath(), "marble-tests-" + Guid.NewGuid().ToString("N"));
	public Host oHost;

	public Play(bool bWeb = false)
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		oHost = new Host(sData, bWeb);
	}

	/// <summary>A device culture that writes 0,5 and reads a point as a thousands separator.</summary>
	public static CultureInfo Comma()
	{
		CultureInfo c = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		c.NumberFormat.NumberDecimalSeparator = ",";
		c.NumberFormat.NumberGroupSeparator = ".";
		return c;
	}

	/// <summary>Runs the lines and returns what they print; a script error fails the test.</summary>
	public string Do(params string[] sLines)
	{
		string s = string.Concat(sLines.Select(oHost.Run));
		Assert.DoesNotContain("error:", s);
		Assert.DoesNotContain("? ", s);
		return s;
	}

	/// <summary>Starts the host again on the same data folder, as the next start of the game.</summary>
	public void Restart(bool bWeb = false)
	{
		oHost.Dispose();
		oHost = new Host(sData, bWeb);
	}

	public void Dispose()
	{
		oHost.Dispose();
		Directory.Delete(sData, true);
	}

	// ---- what the screen and the data files show

	public string[] Lines(string sFile) => File.ReadAllLines(Path.Combine(sData, sFile));

	static readonly Regex oAt = new Regex(@" at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\) turned \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");

	Vector3 At(string sObject, int i)
	{
		Match m = oAt.Match(Do("show \"" + sObject + "\""));
		Assert.True(m.Success, sObject);
		float F(int g) => float.Parse(m.Groups[g].Value, CultureInfo.InvariantCulture);
		return new Vector3(F(i), F(i + 1), F(i + 2));
	}

	public Vector3 Pos(string sObject) => At(sObject, 1);
	public Vector3 Turn(string sObject) => At(sObject, 4);

	/// <summary>The first text an object shows.</summary>
	public string Text(string sObject) => Regex.Match(Do("show \"" + sObject + "\""), "\"(.*)\"").Groups[1].Value;

	public float Number(string sObject) => float.Parse(Text(sObject), CultureInfo.InvariantCulture);

	/// <summary>The decrypted save text of a line of a runs file.</summary>
	public string Save(string sFile = "currentrun.vbr", int iLine = 0)
	{
		string s = Regex.Split(Lines(sFile)[iLine], "{S}")[5];
		Assert.True(DESEncryption.TryDecrypt(s.Substring(0, s.IndexOf("Svr#:")), "YOUR_SAVE_PASSWORD", out string sPlain));
		return sPlain;
	}

	/// <summary>Names of the achievements a panel shows ticked.</summary>
	public static string[] Ticked(string sShow)
	{
		string[] a = sShow.Split('\n').Select(s => s.Trim()).ToArray();
		return Enumerable.Range(0, a.Length - 1).Where(i => a[i + 1] == "Tick").Select(i => a[i]).ToArray();
	}

	// ---- short flows

	/// <summary>A new game, in the builder.</summary>
	public static Play Builder(bool bWeb = false)
	{
		Play p = new Play(bWeb);
		p.Do("click MainMenu NewGame", "frames 1");
		return p;
	}

	public static void AssertNear(Vector3 vExpected, Vector3 vActual) => Assert.True((vExpected - vActual).magnitude < 0.02f, vExpected + " != " + vActual);

	/// <summary>In the builder: a ball run that ends at rest in the tin.</summary>
	public void RunIntoTin(int iFrames = 0) =>
		Do("click ControlObject SpawnBall", "frames " + iFrames, "move \"Ball(Clone)\" 0 -5.5 0", "hit \"Ball(Clone)\" Tin", "frames 1");

	/// <summary>From the main menu: a new run with one piece, rolled into the tin, saved, back to the menu.</summary>
	public void SaveRun(string sName, string sPiece = "Straight_1X1")
	{
		Do("click MainMenu NewGame", "click ControlObject BuyPiece " + sPiece);
		RunIntoTin();
		Do("text RunNameField " + sName, "click EndOfRunMessage SaveButton", "key Escape");
	}

	/// <summary>Clicks through the achievements shown after a run; returns those stored in the settings file.</summary>
	public string[] Earned()
	{
		for (int i = 0; i < 19; i++) Do("mouse 10 10 down", "frames 1", "mouse 10 10 up", "frames 1");
		return Lines("settings.vbr")[2].Split("{N}", StringSplitOptions.RemoveEmptyEntries);
	}
}
