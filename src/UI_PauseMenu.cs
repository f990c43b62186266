using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pause menu. While it is open, the swipe camera is locked to this object.
/// </summary>
public class UI_PauseMenu : MonoBehaviour {

    //This script is used for the pause menu

	//The hidepanels object for the click off pause
    public GameObject oHidePanel;
	//The hide panels start button for the click off pause
    public GameObject oStartRunButton;
	//The pausemenu which opens 
    public GameObject oPauseMenu;
	//The achievement window
	public GameObject oAchievements;

	public ExternalFiles oExternalFiles;
	public PlayerControl oPlayerControl;
	public SwipeCamera oSwipeCamera;

	public Toggle oLeftHand;

    void Start ()
    {
		//Starting just sets up what the buttons should be initially
		InitialiseButtons ();
    }

	//This function is used to load the current settings for when the menu opens
	private void InitialiseButtons()
	{
        //This checks the external files to determine if it needs to be turned on because it was saved or off if it was last saved as off
		oLeftHand.isOn = oExternalFiles.LeftHanded ();
	}

	//This function is used for the pause button when used to open up the menu
    public void OpenMenu ()
    {
		// Locks camera swiping so touches on the menu do not also move the camera. CloseMenu
		// unlocks it with the same object.
		oSwipeCamera.UILock (gameObject);
		//Turn the pause menu
		oPauseMenu.SetActive(true);
		//Turn off the hide panel for the click off pause
		oHidePanel.SetActive(false);
		//Turn off the hide panels start button for the click off pause
		oStartRunButton.SetActive(false);
	}

	//This function is used for the reset button when pressed in the pause menu
    public void UI_ResetButton()
    {
		//This calls the reset button on the ball's player controller
        oPlayerControl.ResetRun();
		//This calls the close pause menu button
		CloseMenu();
    }

	//This function is used for the close pause menu button when pressed in the pause menu or if the hide panel background is pressed
	public void CloseMenu()
	{
		oSwipeCamera.UIUnlock (gameObject);
		//This closes the pause menu
		oPauseMenu.SetActive(false);
		//This closes the click off pause
		oHidePanel.SetActive(true);
		//This closes the hide panels start button for the click off pause
		oStartRunButton.SetActive(true);
	}
		
	//This function is used for the achievement button when pressed in the pause menu
	public void AchievementsButton()
	{
		// The pause menu is hidden but the camera stays locked, because CloseMenu is not called.
		oAchievements.SetActive (true);
		oPauseMenu.SetActive (false);
	}

	//This function is used for the close achievement button when pressed in the pause menu
	public void CloseAchievementsButton()
	{
		oAchievements.SetActive (false);
		oPauseMenu.SetActive (true);
	}
}
