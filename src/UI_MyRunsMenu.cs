using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Saved runs screen: choosing runs to chain, importing runs by code, and deleting runs.
/// </summary>
public class UI_MyRunsMenu : MonoBehaviour {

	//This script stores methods required for the myruns menu

	public GameObject oMainMenu;
	public GameObject oAreYouSure;
	public GameObject oAreYouSureOnlyOne;
	public LoadSaves oLoadSaves;
	public GameObject oInputField;
	public Button oRunLinkerButton;

	public ExternalFiles oExternalFiles;
    public Notify oNotification;

	public AudioSource oUIClick02;

	/// <summary>
	/// Holds the runs in the order they were selected, which is the order RunLinkerButton plays
	/// them in. Selecting the same save twice adds it twice.
	/// </summary>
	List<UI_Save> oSelectedSavesList = new List<UI_Save>();


	private void Start()
    {
		//When the object opens up the run linker button must be set to the correct state
		RunLinkerButtonOnOff ();
    }
    private void Update()
    {
        //When pressing back on an android device it is interpreted as being the same input as the escape key so I check escape instead
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButton();
        }
    }

	//------------General Functionality--------------------------------------

	//This function is used in the all back
	public void BackButton()
	{
		
		oMainMenu.SetActive (true);
		gameObject.SetActive (false);
		//Close the areyousure if back is pressed
		oAreYouSure.SetActive(false);
        oAreYouSureOnlyOne.SetActive(false);

        //When pressing back this is used to stop the Loading... notification
        oNotification.FinishLoading();
		//When pressing the back button on an android close the input code panel if it is open
		oInputField.SetActive (false);
	}

	public void ClearAllButton()
    {
		//Pull up the are you sure prompt
		oAreYouSure.SetActive (true);
	}


	//--------------------------------------------------------------------------


	//------------Run Linker Functionality--------------------------------------
	//This function is called on the select button on the save object
	public void SelectSave(UI_Save a_oSave)
    {
        //Play a click noise when an item is selected
		oUIClick02.Play ();

        //Add the save object which has been selected to a list of saves to be loaded on the run linker
        oSelectedSavesList.Add(a_oSave);
	
		//Update the run linker button state and ensure it only becomes usable if there are at least 2 saves
		RunLinkerButtonOnOff ();
    }

	//This function is called on the deselect button in the save object 
    public void DeselectSave(UI_Save a_oSave)
    {
		//Play a click noise when an item is deselected
		oUIClick02.Play ();

        //When a save is deselected it needs to be removed from the selected saves list
        oSelectedSavesList.Remove(a_oSave);

		//Update the run linker button state and ensure it only becomes usable if there are at least 2 saves
		RunLinkerButtonOnOff ();
    }

	//This function is used to turn the run linker button on a off
	//It only becomes usable when there are 2 or more runs selected in the list
	private void RunLinkerButtonOnOff()
	{
		//If the list has 2 or more runs in it allow the button to be useable
		if (oSelectedSavesList.Count > 1) 
		{
			oRunLinkerButton.interactable = true;
		} 
		else//Otherwise make the button unuseable
		{
			oRunLinkerButton.interactable = false;
		}
	}

	//This function is called when the run linker button is used
	//It controlls the loading of a built runs list to be run in the track
	public void RunLinkerButton()
    {
		oNotification.Loading ("Loading");

		//Clear the run linker playername list so 2 runs build cant be pulled
		VBRGlobal.oRuns.Clear ();

        //This loop goes through the save objects and builds a list of runs to be used in the playerlinker and then loads its
        for (int i = 0; i < oSelectedSavesList.Count; i++)
        {

            VBRGlobal.oRuns.Add(oSelectedSavesList[i].oThisSave);
        }

        //The run playlist is run in an external scene so it will load as this scene is unloaded here
        SceneManager.LoadSceneAsync(2);
    }
	//-----------------------------------------------------------------------------

	//------------Import Functionality-------------------------------------------

	//This function is called when the input code button is pressed
	public void InputCodeButton()
	{
		//If the save size is larger than the avaliable size on the server and the build is to the web dont allow anymore runs to be downloaded
		if (oExternalFiles.SavesSize () >= 800000 && VBRGlobal.bWebBuild) 
		{
			//Notify the user for the reasoning for not being able to download the run
			oNotification.TurnOn ("Your run list is full. Please delete one before adding more.");
		} 
		else 
		{
			//Open the code input
			oInputField.SetActive (true);
		}
	}

	//--------------------------------------------------------------------------

	public void ShowImSureDeleteOne()
    {
		oAreYouSureOnlyOne.SetActive (true);
    }


	//------------ImSureWindow / Clean up savefile------------------
	public void ImSureDeleteOne()
    {
        // LoadScores runs after the delete so the list on screen no longer shows the deleted save.
        oLoadSaves.DeleteReadySave();
		oLoadSaves.LoadScores();
		oAreYouSureOnlyOne.SetActive(false);
    }

	//This function is used to delete all the save games with the music saved
	public void ImSure()
    {
        //first clear all the saves
		oExternalFiles.ClearSaves ();
		//Clear the existing codes list
		oLoadSaves.oExistingCodes.Clear ();
		//Rebuild the scores after clearing all the run linkers
		oLoadSaves.LoadScores();
		//Close the window
		oAreYouSure.SetActive(false);
    }

	//This function is used to close the imsurewindow if no button is pressed
	public void NotSure()
    {
		oAreYouSure.SetActive(false);
    }

	//This function is used to close the imsurewindow for singular deletetions if no button is pressed
	public void NotSureOnlyOne()
    {
        oAreYouSureOnlyOne.SetActive(false);
    }
}
