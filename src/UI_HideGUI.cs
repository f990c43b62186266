using UnityEngine;

/// <summary>
/// Closes the end-of-run screen and puts back the state that screen changed.
/// </summary>
public class UI_HideGUI : MonoBehaviour {

	public GameObject oGUIToHide;
	public BallControl oBallControl;
	public EndRunPanel oEndRunPanel;

	public void HideGUI() {
		//Turn off the GUI object 
		oGUIToHide.SetActive(false);
		//Turn the Save button back on
		oEndRunPanel.ResetSaveButton();
		//Because automatic mode was turned on I have to turn it off here too
		oBallControl.EndRunScreenHidden();
	}
}
