using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Settings and helpers shared by every scene.
/// </summary>
public static class VBRGlobal
{
	public enum Platform { NONE, PC, MOBILE, DESKTOP }
	public static Platform oPlatform;

	public enum Controls { NORMAL, JOYSTICKANDSWIPE, TWINSTICKS }
	public static Controls oControls;

	public enum PlaneAxis { XYf, XYb, YZf, YZb, ZXf, ZXb }

	public enum GraphTypes { SPEED, DISTANCE, AIRTIME, PIECES }

	public enum CameraType { Regular, ThirdPerson, FirstPerson, FixedWithForwardCamera }

	public static bool bRunLinker;
	/// <summary>
	/// False for the mobile build.
	/// </summary>
	public static bool bWebBuild;
	public static List<PlayerControl.SavedRun> oRuns = new List<PlayerControl.SavedRun>();

	public static int iOneUnitEqualsXCMs = 10;
	/// <summary>
	/// Speed at which the roll sounds reach full pitch.
	/// </summary>
	public static float fMaxVelocity = 20.0f;

	// Used as Regex.Split patterns; none can occur in base-64 text, numbers or share codes.
	public static string sSaveDiv = "{S}";
	public static string sGlobalDiv = "{G}";
	public static string sPieceDiv = "{P}";
	public static string sPropDiv = "{V}";
	public static string sPlayerPrefsLineDivider = "{L}";

	/// <summary>
	/// A number of a save. Saves are written in the invariant culture; older ones were written in
	/// the device's own, so a number that is not invariant is read in that.
	/// </summary>
	public static float ParseFloat(string a_sValue)
	{
		float fValue;
		return float.TryParse(a_sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : float.Parse(a_sValue);
	}

	static string[] sBadWords = { "fuck", "shit", "bitch", "bastard", "wanker", "dickhead" };

	const string sCodeDigits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	const int iMaxCodeLength = 6;

	public static bool ContainsBadWords(string a_sText)
	{
		string sText = a_sText.ToLowerInvariant();
		for (int i = 0; i < sBadWords.Length; i++)
		{
			if (sText.Contains(sBadWords[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The share code is the node id in base 36, e.g. 35 gives "Z" and 36 gives "10".
	/// </summary>
	public static string EncodeServerCode(int a_iNodeId)
	{
		string sCode = string.Empty;
		do
		{
			sCode = sCodeDigits[a_iNodeId % 36] + sCode;
			a_iNodeId /= 36;
		}
		while (a_iNodeId > 0);

		return sCode;
	}

	/// <summary>
	/// Returns the node id as a decimal string, or "Error" for a code that cannot be one.
	/// </summary>
	public static string DecodeServerCode(string a_sCode)
	{
		if (string.IsNullOrEmpty(a_sCode) || a_sCode.Length > iMaxCodeLength)
		{
			return "Error";
		}

		// Six base-36 digits can exceed int, so the id is built as a long.
		long lNodeId = 0;
		for (int i = 0; i < a_sCode.Length; i++)
		{
			int iDigit = sCodeDigits.IndexOf(a_sCode[i]);
			if (iDigit < 0)
			{
				return "Error";
			}
			lNodeId = lNodeId * 36 + iDigit;
		}

		return lNodeId.ToString();
	}
}
