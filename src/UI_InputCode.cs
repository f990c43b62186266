using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sends a typed share code to the server and turns the reply into a local saved run.
/// </summary>
public class UI_InputCode : MonoBehaviour {

	// This script takes the text from the inputfield when the confirm button is pressed

	public InputField oText;
	public ExternalFiles oExternalFiles;
	public GameObject oInvalidCode;
	public ServerConnect oServerConnect;
	public UI_MyRunsMenu oMyRunsMenu;
	public Notify oNotification;

	public bool bLoading = false;

	void Update()
	{
		//If the server has loaded a run and is pending
		if (bLoading == true && oServerConnect.sLoadResponse != string.Empty)
		{
			//First cancel the notifaction
			oNotification.FinishLoading ();

			//Setting the UI text as string so I don't need to rename variables
			string sConvertedCode = oText.text;
			//Clear the code text field
			oText.text = string.Empty;
			//When a code is confirmed close the input field
			gameObject.SetActive (false);
			//Turn off the loading bool
			bLoading = false;
			//Turn bool used for determining if the run has been found on
			bool bFoundRun = false;
			//Check if the server returned an error becasue the code is wrong
			if (oServerConnect.sLoadResponse != "Error")
			{
				//Remove backslashes from the run string
				string sJSONRunData = oServerConnect.sLoadResponse.Replace (@"\", string.Empty);

				//Get the username of the run being downloaded

				string sUsername = string.Empty;
				// The fields are cut from the raw reply text, not parsed as JSON. Each value is
				// the text between a start marker and the next end marker. If either marker is
				// missing, a placeholder is used.
				string sUserNameParsingString = "field_user\":[{\"value\":\"";
				string sEndOfUserNameParsingString = "\"}]}";
				if (oServerConnect.sLoadResponseFull.Contains(sUserNameParsingString) && oServerConnect.sLoadResponseFull.Contains(sEndOfUserNameParsingString))
				{
					// The search for the end marker begins at the start marker.
					sUsername = oServerConnect.sLoadResponseFull.Substring(oServerConnect.sLoadResponseFull.IndexOf(sUserNameParsingString) + sUserNameParsingString.Length, 
						(oServerConnect.sLoadResponseFull.IndexOf(sEndOfUserNameParsingString, oServerConnect.sLoadResponseFull.IndexOf(sUserNameParsingString)) - (oServerConnect.sLoadResponseFull.IndexOf(sUserNameParsingString) + sUserNameParsingString.Length)));

				}
				else
				{
					sUsername = "UnknownUser";
				}
				//Get the runname of the run being downloaded
				string sRunname = string.Empty;
				string sRunnameParsingString = "title\":[{\"value\":\"";
				string sEndOfRunameParsingString = "\"}],\"";

                if (oServerConnect.sLoadResponseFull.Contains(sRunnameParsingString) && oServerConnect.sLoadResponseFull.Contains(sEndOfRunameParsingString))
				{
					// The search for the end marker begins at the start marker, so a matching end
					// marker earlier in the reply is not picked up.
					sRunname = oServerConnect.sLoadResponseFull.Substring(oServerConnect.sLoadResponseFull.IndexOf(sRunnameParsingString) + sRunnameParsingString.Length, 
																		 (oServerConnect.sLoadResponseFull.IndexOf(sEndOfRunameParsingString, oServerConnect.sLoadResponseFull.IndexOf(sRunnameParsingString)) - 
						                                                 (oServerConnect.sLoadResponseFull.IndexOf(sRunnameParsingString) + sRunnameParsingString.Length)));

				}
				else
				{
					sRunname = "UnknownRunName";
				}

				//Message from the user
				string sMessage = string.Empty;
				// The message gets no placeholder, so a run without one is saved with an empty
				// message.
				string sMessageParsingString = "field_data\":[{\"value\":\"";
				string sEndOfMessageParsingString = "\"}],\"";
				if (oServerConnect.sLoadResponseFull.Contains (sMessageParsingString) && oServerConnect.sLoadResponseFull.Contains (sEndOfMessageParsingString)) 
				{
					sMessage = oServerConnect.sLoadResponseFull.Substring (
						oServerConnect.sLoadResponseFull.IndexOf (sMessageParsingString) + sMessageParsingString.Length, 
						(oServerConnect.sLoadResponseFull.IndexOf (sEndOfMessageParsingString, oServerConnect.sLoadResponseFull.IndexOf (sMessageParsingString)) - 
							(oServerConnect.sLoadResponseFull.IndexOf (sMessageParsingString) + sMessageParsingString.Length)));
				}

				if (sJSONRunData != string.Empty && sUsername != string.Empty && sRunname != string.Empty)
				{ 
					if (sMessage == "Test")
					{
						sMessage = string.Empty;
					}
					//Remove backslashes from the message
					sMessage = sMessage.Replace (@"\", string.Empty);
					// The decoded server code is added to the run data after "Svr#:".
					// NewExistingCode then records it so that ConfirmButton refuses the same code
					// next time.
					oExternalFiles.Save(sJSONRunData + "Svr#:" + sConvertedCode, false, sRunname, sUsername, true, sMessage);
					oMyRunsMenu.oLoadSaves.NewExistingCode (sConvertedCode);
					oMyRunsMenu.oLoadSaves.LoadScores();
					//If everything is found tell the end of the void in this file
					bFoundRun = true;
				}
			}
			//If the run code was wrong tell the user there was an issue
			if (bFoundRun == false)
			{
                // Covers both an "Error" reply and a reply with empty run data.
                oNotification.TurnOn ("There was a problem downloading the run.");
			}
		}
	}
		

	public void ConfirmButton()
	{
		// Codes are matched in upper case, so typing in lower case still finds codes that are
		// already recorded.
		oText.text = oText.text.ToUpper ();
		if (!oMyRunsMenu.oLoadSaves.oExistingCodes.Contains (oText.text)) 
		{
			//Decode the run code
			string ConvertedCode = VBRGlobal.DecodeServerCode(oText.text);

			//If the code is correctly decoded start the system to find the run
			if (ConvertedCode != "Error")
			{
				//Ask the server for the run code
				oServerConnect.Load(ConvertedCode);
				//Turn on the loading bool
				bLoading = true;
				//Turn the loading notification on
				oNotification.Loading("Downloading run"); 
            }
            else //If there is an error turn the notification on
            {
                oNotification.TurnOn("Invalid code.");
            }
		} 
		else 
		{
			oNotification.TurnOn("You've already downloaded this run.");
		}
	} 

	//Could be added to cancel button on the character limit makes this redundant
	public void CancelButton()
	{
		oText.text = string.Empty;
		gameObject.SetActive (false);	
	}


}
