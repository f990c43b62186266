/*
 * Drives a results screen. ShowTrackButton and ShowStatsButton swap between a stats view and a
 * view with graph, scrollbar and view-stats control. SaveButton checks the typed run name before
 * passing it to PlayerControl.UISave. After a save, the save button is replaced by saved text
 * until ResetSaveButton or Activate brings it back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class EndRunPanel : MonoBehaviour 
{
	public GameObject oRunStatsPanel;
	public GameObject oMomentStatsPanel;
	public GameObject oGraph;
	public GameObject oScrollBar;
	public GameObject oViewStats;

	public GameObject oInputRunName;
	public GameObject oSaveButton;
	public GameObject oSavedText;
	public PlayerControl oPlayerControl;
	public InputField oRunName;

	public Notify oNotification;

	public void ShowTrackButton()
	{
		oRunStatsPanel.SetActive(false);
		oMomentStatsPanel.SetActive(true);
		oGraph.SetActive(true);
		oScrollBar.SetActive(true);
		oViewStats.SetActive(true);
	}

	public void ShowStatsButton()
	{
		oRunStatsPanel.SetActive(true);
		oMomentStatsPanel.SetActive(false);
		oGraph.SetActive(false);
		oScrollBar.SetActive(false);
		oViewStats.SetActive(false);
	}

	public void ResetSaveButton()
	{
		oSavedText.SetActive(false);
		oSaveButton.SetActive(true);
	}

	public void SaveButton()
	{
		// The checks run in order and stop at the first failure. A name made only of spaces counts
		// as blank because of Trim.
		if (oRunName.text.Trim() == string.Empty) 
		{
			oNotification.TurnOn("A blank name is not allowed.");
		}
		else if (oRunName.text != Regex.Replace(oRunName.text, @"[^a-zA-Z0-9 ]", string.Empty)) 
		{
			oNotification.TurnOn("Only numbers and letters are allowed. Please choose a different name.");
		}
		else if (VBRGlobal.ContainsBadWords(oRunName.text)) 
		{
			oNotification.TurnOn("Inappropriate language. Please choose a different name.");
		}
		else
		{
			oSavedText.SetActive(true);
			oSaveButton.SetActive(false);
			oPlayerControl.UISave(oRunName.text.Replace(VBRGlobal.sSaveDiv, "UnknownChar"));
			// The input field is cleared and hidden after a save, and ResetSaveButton does not
			// show it again.
			oRunName.text = string.Empty;
			oInputRunName.SetActive(false);
		}
	}

	public void Activate(bool a_bSuccess)
	{
		// Shows the save button again whatever a_bSuccess is.
		oSaveButton.SetActive(true);
	}
}
