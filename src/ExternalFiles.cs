/*
 * Keeps the player's settings, saved runs and in-progress run in three line-based stores, as files
 * on native builds and as PlayerPrefs strings on web builds. Awake picks the platform and runs a
 * one-time setup that checks the stored format version, creates missing stores, then loads saves
 * and settings into memory. Each change method updates the in-memory fields and rewrites the whole
 * matching store; only ReadLinesFromFile and WriteLinesToFile choose between disk and PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using System.IO;


public class ExternalFiles : MonoBehaviour {

	private bool bInitialised = false;

	/// <summary>
	/// Format version that the first settings line must equal; any other value, or none, wipes all
	/// stored data at startup.
	/// </summary>
	int iCurrentExternalFilesVersion = 22;

	string sSettingsFileName = "settings.vbr";
	string sCurrentRunFileName = "currentrun.vbr";
	string sSaveFileName = "saves.vbr";
	string sSettingsFilePath = string.Empty;
	string sCurrentRunFilePath = string.Empty;
	string sSaveFilePath = string.Empty;

	/// <summary>
	/// In-memory copy of the saved runs, in stored order; every save method rewrites the whole
	/// saves store from it.
	/// </summary>
	List<PlayerControl.SavedRun> oSaves = new List<PlayerControl.SavedRun>();
	
	int iExternalFilesVersion = 1;
	public string sUserName = "Unknown User";
	public List<string> sAchievementsComplete = new List<string>();
	public bool bNeedsNewUsername = false;

	bool bLeftHanded = true;
	VBRGlobal.Controls oSavedControls = VBRGlobal.Controls.JOYSTICKANDSWIPE;

	// Use this for initialization
	void Awake () {
		if(VBRGlobal.bWebBuild)
		{
			VBRGlobal.oPlatform = VBRGlobal.Platform.PC;
		}
		else{
			VBRGlobal.oPlatform = VBRGlobal.Platform.MOBILE;
		}

		InitiateFileData ();
	}

	void InitiateFileData()
	{
		if (!bInitialised) {

			sSettingsFilePath = Application.persistentDataPath + "/" + sSettingsFileName;
			sCurrentRunFilePath = Application.persistentDataPath + "/" + sCurrentRunFileName;
			sSaveFilePath = Application.persistentDataPath + "/" + sSaveFileName;
		
			// Runs before the existence checks, so a missing or outdated settings store is first
			// reset by ClearAllData, which writes fresh settings, a blank current run and an empty
			// saves store.
			CheckExternalFilesVersion ();
			
			if(!VBRGlobal.bWebBuild)
			{
				if (!File.Exists (sSettingsFilePath)) {
					File.Create (sSettingsFilePath).Dispose ();
					bNeedsNewUsername = true;
				}
				if (!File.Exists (sCurrentRunFilePath)) {
					File.Create (sCurrentRunFilePath).Dispose ();
				}
				if (!File.Exists (sSaveFilePath)) {
					File.Create (sSaveFilePath).Dispose ();
				}
			}
			else{
				// On web builds each store is a PlayerPrefs key named mbr plus the file name
				// without its extension, e.g. mbrsettings.
				if(!PlayerPrefs.HasKey("mbrsettings"))
				{
					PlayerPrefs.SetString("mbrsettings", string.Empty);
					bNeedsNewUsername = true;
					ClearSettings();
					SaveSettings();
					PlayerPrefs.Save();
				}
				if(!PlayerPrefs.HasKey("mbrsaves"))
				{
					PlayerPrefs.SetString("mbrsaves", string.Empty);
					PlayerPrefs.Save();
				}
				if(!PlayerPrefs.HasKey("mbrcurrentrun"))
				{
					PlayerPrefs.SetString("mbrcurrentrun", string.Empty);
					PlayerPrefs.Save();
				}
			}

			// Saves load before settings; the bInitialised flag makes later calls, such as from
			// LoadCurrentRun, skip all of this.
			LoadSaves();
			LoadSettings ();
			bInitialised = true;
		}
	}

	/// <summary>
	/// Removes only the first save whose save text matches, then rewrites the store even when
	/// nothing matched.
	/// </summary>
	public void DeleteSave(string sSave)
	{
		for(int i = 0; i < oSaves.Count; i++)
		{
			if(oSaves[i].sSave == sSave)
			{
				oSaves.Remove(oSaves[i]);
				break;
			}
		}

		SaveSaves();
	}

	public void ReplaceSave(PlayerControl.SavedRun oSave, PlayerControl.SavedRun oNewSave)
	{
		for(int i = 0; i < oSaves.Count; i++)
		{
			if(oSaves[i].sSave == oSave.sSave)
			{
				oSaves[i] = oNewSave;
				break;
			}
		}
		
		SaveSaves();
	}

	public List<PlayerControl.SavedRun> LoadSaves()
	{
		// Rebuilds the list from storage, skipping blank lines such as the empty tail a web store
		// ends with, and returns the component's own list.
		oSaves.Clear();
		string[] sLines = ReadLinesFromFile (sSaveFilePath);
		for(int i = 0; i < sLines.Length; i++)
		{
			if(sLines[i] != string.Empty)
			{
				oSaves.Add(StringToSave(sLines[i]));
			}
		}

		return oSaves;
	}

	PlayerControl.SavedRun StringToSave(string a_sSave)
	{
		// Fields split on the save divider in the order SaveToString writes them: date, mine flag,
		// username, run name, complete flag, save text with its Svr# server part, screenshot;
		// flags read 1 as true.
		string[] sComponents = Regex.Split(a_sSave, VBRGlobal.sSaveDiv);
		return new PlayerControl.SavedRun (sComponents[5], 0, DateTime.Parse (sComponents [0]), (sComponents [1] == "1"), sComponents [2], sComponents [3], (sComponents [4] == "1"), sComponents[6]);
	}

	public int SavesSize()
	{
		int iSize = 0;
		for (int i = 0; i < oSaves.Count; i++) {
			// Estimates bytes at two per character, e.g. two saves of 150 characters give 600.
			iSize += SaveToString(oSaves[i]).Length * 2;
		}
		return iSize;
	}

	string SaveToString(PlayerControl.SavedRun a_oSave)
	{
		string sIsMine = "1";
		if(!a_oSave.bMine){
			sIsMine = "0";
		}

		string sIsComplete = "1";
		if(!a_oSave.bComplete){
			sIsComplete = "0";
		}

		// An empty screenshot is written as none, so that field is never blank in storage.
		if(a_oSave.sScreenshot == string.Empty)
		{
			a_oSave.sScreenshot = "none";
		}

		return a_oSave.dtDate.ToString("yyyy-MM-dd HH:mm") + VBRGlobal.sSaveDiv + sIsMine + VBRGlobal.sSaveDiv + a_oSave.sUsername + VBRGlobal.sSaveDiv + a_oSave.sRunname + VBRGlobal.sSaveDiv + sIsComplete + VBRGlobal.sSaveDiv + a_oSave.sSave + "Svr#:" + a_oSave.sServerCode + VBRGlobal.sSaveDiv + a_oSave.sScreenshot;
	}

	void SaveSaves()
	{
		string[] sSaveStrings = new string[oSaves.Count];
		for (int i = 0; i < sSaveStrings.Length; i++) {
			sSaveStrings[i] = SaveToString(oSaves[i]);
		}
		WriteLinesToFile (sSaveFilePath, sSaveStrings);
	}

	public void Save(string a_sSave, bool a_bMine, string a_sRunName, string a_sUserName, bool a_bComplete, string a_sScreenshot)
	{
		oSaves.Add(new PlayerControl.SavedRun(a_sSave, 0, DateTime.Now, a_bMine, a_sUserName, a_sRunName, a_bComplete, a_sScreenshot));
		SaveSaves();
	}

	public void ClearSaves()
	{
		oSaves.Clear();
		SaveSaves();
	}

	void ClearSettings()
	{
		iExternalFilesVersion = iCurrentExternalFilesVersion;
		sUserName = "Unknown";
		sAchievementsComplete = new List<string>();
		bLeftHanded = false;
		oSavedControls = VBRGlobal.Controls.JOYSTICKANDSWIPE;
		bNeedsNewUsername = true;
		SaveSettings ();
	}

	void CheckExternalFilesVersion()
	{
		bool bValid = false;
		// Stored data counts as valid only if the settings store exists and its first line parses
		// to the current version.
		if((!VBRGlobal.bWebBuild && File.Exists(sSettingsFilePath)) || PlayerPrefs.HasKey("mbrsettings"))
		{
			if(ReadLinesFromFile(sSettingsFilePath).Length > 0)
			{
				int iVersion;
				string sVersion = ReadLinesFromFile(sSettingsFilePath)[0];
				if(sVersion != string.Empty && int.TryParse(sVersion, out iVersion) && iVersion == iCurrentExternalFilesVersion)
				{
					bValid = true;
				}
			}
		}
		if(!bValid){
			ClearAllData();
		}
	}

	public void SaveUserName(string a_sName)
	{
		sUserName = a_sName;
		SaveSettings ();
	}

	public void SaveNewAchievement(string a_sName)
	{
		sAchievementsComplete.Add (a_sName);
		SaveSettings ();
	}

	public bool LeftHanded()
	{
		return bLeftHanded;
	}

	public void SaveHandedness(bool a_bLeftHand)
	{
		bLeftHanded = a_bLeftHand;
		SaveSettings ();
	}

	public void SavePreferredControls(VBRGlobal.Controls a_oSavedControls)
	{
		oSavedControls = a_oSavedControls;
		SaveSettings ();
	}

	public VBRGlobal.Controls GetControls()
	{
		return oSavedControls;
	}

	void SaveSettings()
	{
		// Settings layout: version, username, achievements each followed by {N}, handedness as
		// True or False, controls as the enum's integer.
		string[] sSettingsLines = new string[5];
		sSettingsLines [0] = iExternalFilesVersion.ToString ();
		sSettingsLines [1] = sUserName;
		string sAchievements = string.Empty;
		for (int i = 0; i < sAchievementsComplete.Count; i++) {
			sAchievements += sAchievementsComplete[i] + "{N}";
		}
		sSettingsLines [2] = sAchievements; 
		sSettingsLines [3] = bLeftHanded.ToString ();
		sSettingsLines [4] = ((int)oSavedControls).ToString ();
		WriteLinesToFile (sSettingsFilePath, sSettingsLines);
	}

	void LoadSettings()
	{
		string[] sSettingsLines = ReadLinesFromFile (sSettingsFilePath);
		// An empty store leaves the defaults; a non-empty one must hold all five lines, since each
		// index is read without a check.
		if (sSettingsLines.Length > 0) {
			iExternalFilesVersion = int.Parse (sSettingsLines [0]);
			sUserName = sSettingsLines [1];

			if(sSettingsLines[2].Length > 0)
			{
				string[] sAchievements = Regex.Split(sSettingsLines[2], "{N}");
				for (int i = 0; i < sAchievements.Length; i++) {
					if(sAchievements[i] != string.Empty)
					{
						sAchievementsComplete.Add (sAchievements[i]);
					}
				}
			}
			bLeftHanded = bool.Parse(sSettingsLines[3]);

			oSavedControls = (VBRGlobal.Controls)int.Parse(sSettingsLines[4]);
		}
	}

	public void SaveCurrentRun(PlayerControl.SavedRun a_oRun)
	{
		string[] sRun = new string[1];
		sRun [0] = SaveToString (a_oRun);
		WriteLinesToFile (sCurrentRunFilePath, sRun);
	}

	public PlayerControl.SavedRun LoadCurrentRun()
	{
		// Sets up paths and stores even if this runs before Awake; the flag makes it do nothing
		// otherwise.
		InitiateFileData ();
		string[] sRun = ReadLinesFromFile (sCurrentRunFilePath);
		if (sRun.Length > 0 && sRun [0] != string.Empty) {
			return StringToSave(sRun[0]);
		}
		// With no stored run, returns a blank, incomplete run marked as the player's own, with the
		// current username and no screenshot.
		return new PlayerControl.SavedRun(string.Empty, 0, DateTime.Now, true, sUserName, string.Empty, false, "none");
	}

	public void ClearAllData()
	{
		// Settings reset first so the blank current run is built with the reset username.
		ClearSettings ();
		SaveCurrentRun (new PlayerControl.SavedRun (sUserName));
		oSaves.Clear ();
		SaveSaves ();
	}

	string[] ReadLinesFromFile(string a_sFilepath)
	{
		if(!VBRGlobal.bWebBuild)
		{
			return File.ReadAllLines(a_sFilepath);
		}
		else
		{
			// Forms the PlayerPrefs key from the text between the last slash and the last dot,
			// e.g. a path ending in /saves.vbr gives mbrsaves.
			string sPath = "mbr" + a_sFilepath.Substring(a_sFilepath.LastIndexOf("/") + 1, a_sFilepath.LastIndexOf(".") - (a_sFilepath.LastIndexOf("/") + 1));
			string sFile = PlayerPrefs.GetString(sPath);
			return Regex.Split(sFile, VBRGlobal.sPlayerPrefsLineDivider);
		}
	}

	void WriteLinesToFile(string a_sFilepath, string[] a_sLines)
	{
		if(!VBRGlobal.bWebBuild)
		{
			File.WriteAllLines(a_sFilepath, a_sLines);
		}
		else
		{
			string sPath = "mbr" + a_sFilepath.Substring(a_sFilepath.LastIndexOf("/") + 1, a_sFilepath.LastIndexOf(".") - (a_sFilepath.LastIndexOf("/") + 1));
			string sFile = string.Empty;
			// Every line, the last included, is followed by the divider, so splitting the stored
			// string yields one extra empty element.
			for(int i = 0; i < a_sLines.Length; i++)
			{
				sFile += a_sLines[i];
				if( i < a_sLines.Length)
				{
					sFile += VBRGlobal.sPlayerPrefsLineDivider;
				}
			}
			PlayerPrefs.SetString(sPath, sFile);
			PlayerPrefs.Save();
		}
	}

}
