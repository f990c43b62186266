using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// One row of the saved-runs list: shows the run and holds its open, share, delete and
/// run-linker select buttons.
/// </summary>
public class UI_Save : MonoBehaviour
{
	public PlayerControl.SavedRun oThisSave;

	public Text oRunNameText;
	public Text oUserNameText;
	public Text oDateText;
	public Text oCodeText;
	public GameObject oCompleteMark;
	public Image oScreenshot;

	public GameObject oRegularButtons;
	public GameObject oSelectButton;
	public GameObject oDeselectButton;

	public UI_MyRunsMenu oMyRunsMenu;
	public ServerConnect oServerConnect;

	ExternalFiles oExternalFiles;
	LoadSaves oLoadSaves;
	Notify oNotification;

	/// <summary>
	/// Set while waiting for the server to answer an upload.
	/// </summary>
	bool bSharing = false;

	public void Activate(ExternalFiles a_oExternalFiles, PlayerControl.SavedRun a_oSave, LoadSaves a_oLoadSaves, Notify a_oNotification)
	{
		oExternalFiles = a_oExternalFiles;
		oThisSave = a_oSave;
		oLoadSaves = a_oLoadSaves;
		oNotification = a_oNotification;

		oRunNameText.text = oThisSave.sRunname;
		oUserNameText.text = oThisSave.sUsername;
		oDateText.text = oThisSave.dtDate.ToString("yyyy-MM-dd HH:mm");
		oCompleteMark.SetActive(oThisSave.bComplete);
		oCodeText.text = oThisSave.sServerCode;

		if (!string.IsNullOrEmpty(oThisSave.sScreenshot) && oThisSave.sScreenshot != "none")
		{
			Texture2D oTexture = new Texture2D(2, 2);
			oTexture.LoadImage(Convert.FromBase64String(oThisSave.sScreenshot));
			oScreenshot.sprite = Sprite.Create(oTexture, new Rect(0, 0, oTexture.width, oTexture.height), new Vector2(0.5f, 0.5f));
		}
	}

	void Update()
	{
		if (bSharing && oServerConnect.sCreateResponse != string.Empty)
		{
			bSharing = false;
			oNotification.FinishLoading();

			string sCode = oServerConnect.sCreateResponse;
			if (sCode == "Error")
			{
				oNotification.TurnOn("There was a problem uploading the run.");
			}
			else
			{
				// SavedRun is a struct, so this is a copy; ReplaceSave finds the old one by its
				// save text.
				PlayerControl.SavedRun oNewSave = oThisSave;
				oNewSave.sServerCode = sCode;
				oExternalFiles.ReplaceSave(oThisSave, oNewSave);
				oThisSave = oNewSave;
				oLoadSaves.NewExistingCode(sCode);
				oCodeText.text = sCode;
			}
		}
	}

	/// <summary>
	/// In run-linker mode the row shows the select control instead of the regular buttons.
	/// </summary>
	public void MegaRunOverlay(bool a_bOn)
	{
		// A selected row leaves the run linker's list with its select controls.
		if (oDeselectButton.activeSelf) oMyRunsMenu.DeselectSave(this);
		oRegularButtons.SetActive(!a_bOn);
		oSelectButton.SetActive(a_bOn);
		oDeselectButton.SetActive(false);
	}

	public void SelectButton()
	{
		oMyRunsMenu.SelectSave(this);
		oSelectButton.SetActive(false);
		oDeselectButton.SetActive(true);
	}

	public void DeselectButton()
	{
		oMyRunsMenu.DeselectSave(this);
		oSelectButton.SetActive(true);
		oDeselectButton.SetActive(false);
	}

	public void DeleteButton()
	{
		oLoadSaves.SaveReadyForDelete(this);
		oMyRunsMenu.ShowImSureDeleteOne();
	}

	public void ConfirmDelete()
	{
		oExternalFiles.DeleteSave(oThisSave.sSave);
		if (!string.IsNullOrEmpty(oThisSave.sServerCode))
		{
			oLoadSaves.RemoveExistingCode(oThisSave.sServerCode);
			if (oThisSave.bMine)
			{
				oServerConnect.DeleteSave(oThisSave.sServerCode);
			}
		}
	}

	public void ShareButton()
	{
		// A run with a code is already shared, and its code is already shown.
		if (string.IsNullOrEmpty(oThisSave.sServerCode))
		{
			bSharing = true;
			oNotification.Loading("Uploading");
			oServerConnect.Create(oThisSave);
		}
	}

	public void OpenButton()
	{
		oNotification.Loading("Loading");
		oExternalFiles.SaveCurrentRun(oThisSave);
		SceneManager.LoadSceneAsync(1);
	}
}
