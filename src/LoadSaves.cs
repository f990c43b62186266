/*
 * Builds the list of saved runs. LoadScores removes the rows under tSaveHolder, creates one row
 * from the template for each run returned by ExternalFiles.LoadSaves, stacks the rows downward and
 * sizes the scroll content to fit. Server codes of loaded runs are collected in oExistingCodes
 * without duplicates. Deleting takes two steps: SaveReadyForDelete stores a row, and
 * DeleteReadySave confirms it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadSaves : MonoBehaviour 
{
	public GameObject oUISaveTemplate;
	public ExternalFiles oExternalFile;
	public Transform tSaveHolder;
	public List<string> oExistingCodes = new List<string>();
	public Notify oNotification;
	public GameObject oMegarunOverlay;
	public GameObject oMegarunTitle;
	public GameObject oRegularButtons;
	public GameObject oRegularTitle;
	public List<UI_Save> oSaves = new List<UI_Save>();
	public GameObject ScrollPanel;
	float fGap = 30.0f;

	public RectTransform oRunsScrollablePanel;

	 int iRunsLoaded;

	public RectTransform Guide;
	// Use this for initialization
	void Start () 
	{
		LoadScores();
	}

	public void LoadScores()
	{
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in tSaveHolder)
		{
			children.Add(child.gameObject);
		}
		
		// Destroy is deferred to the end of the frame, so the old rows still exist while the new
		// ones are created.
		children.ForEach(child => Destroy(child));

		List<PlayerControl.SavedRun> oFile = oExternalFile.LoadSaves();
		iRunsLoaded = oFile.Count;
		float fSizeY = oUISaveTemplate.GetComponent<RectTransform>().rect.height;

		oSaves.Clear();

		for (int i = 0; i < oFile.Count; i++)
		{
			GameObject newRun = Instantiate(oUISaveTemplate, Vector3.zero,new Quaternion());
			newRun.transform.SetParent(tSaveHolder, false);
			// Row i sits (height + fGap) * i below the first row. With a 100-unit template, rows
			// land at 0, -130 and -260.
			newRun.transform.localPosition = new Vector3(0, 0 - (fSizeY + fGap)*i, 0);
			oSaves.Add(newRun.GetComponent<UI_Save>());
			oSaves[oSaves.Count - 1].Activate(oExternalFile, oFile[i], this, oNotification);

			// Runs with an empty server code are not recorded. oExistingCodes is not cleared on
			// reload, so codes from earlier loads stay until RemoveExistingCode drops them.
			if (oFile[i].sServerCode != string.Empty)
			{
				NewExistingCode(oFile[i].sServerCode);
			}
		}
		// The content height is one row pitch per run plus the y size of oRunsScrollablePanel. For
		// example, 3 runs at 130 plus 200 gives 590.
		ScrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollPanel.GetComponent<RectTransform>().sizeDelta.x, (fSizeY + fGap)*iRunsLoaded + oRunsScrollablePanel.sizeDelta.y);
	}

	public void MegaRunOverlay(bool a_bOn)
	{
		oMegarunOverlay.SetActive(a_bOn);
		oMegarunTitle.SetActive(a_bOn);
		oRegularButtons.SetActive(!a_bOn);
		oRegularTitle.SetActive(!a_bOn);

		for (int i = 0; i < oSaves.Count; i++)
		{
			oSaves[i].MegaRunOverlay(a_bOn);
		}
	}

	public void NewExistingCode(string a_sCode)
	{
		if (!oExistingCodes.Contains(a_sCode))
		{
			oExistingCodes.Add(a_sCode);
		}
	}

	public void RemoveExistingCode(string a_sCode)
	{
		if (oExistingCodes.Contains(a_sCode))
		{
			oExistingCodes.Remove(a_sCode);
		}
	}
	UI_Save oSaveForDeletion;
	public void SaveReadyForDelete(UI_Save oSave)
	{
		oSaveForDeletion = oSave;
	}
	
	public void DeleteReadySave()
	{
		// SaveReadyForDelete must have been called first. The stored row is cleared afterwards, so
		// a second call has nothing staged.
		oSaveForDeletion.ConfirmDelete();
		oSaveForDeletion = null;
	}

}
