using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_MainMenu : MonoBehaviour {

	public GameObject ohighscorespanel; //This is the panel containing the high scores for each law 
	public GameObject oSettingsPanel;
	public GameObject oInformationPanel;
	public Button oContinueButton;
	public ExternalFiles oExternalFiles;
	public Notify oNotification;


	/// <summary>
	/// Continue is greyed out when the stored current run has an empty save string, meaning nothing
	/// has been played yet.
	/// </summary>
	private void Start()
    {
		//The run_linker boolean is only needed in the my_runs_menu at eh moment.
		VBRGlobal.bRunLinker = false;

		//Only turn the continue button on if there is a save file saved
		if (oExternalFiles.LoadCurrentRun().sSave == string.Empty) 
		{
			oContinueButton.interactable = false;
		}
    }

	private void Update()
    {
		//When pressing back on an android device it is interpreted as being the same input as the escape key so I check escape instead
		if (Input.GetKeyDown (KeyCode.Escape))
        {
			QuitGame();
        }
    }

    public void NewGame() //This function is called when the new game button is pressed
    {
		oNotification.Loading ("Loading");
		//When a New Game is asked for it will create a new save file with off the username.
		oExternalFiles.SaveCurrentRun (new PlayerControl.SavedRun (oExternalFiles.sUserName));
		LoadLevel(1); //This would load the first level
    }

    public void LoadLevel(int LevelNumber) //This function can be called if about to load different levels and can load specific or current level in the progression
    {
        SceneManager.LoadSceneAsync(LevelNumber); //current level is called as 0 and the next level as 1
    }


    public void ContinueGame() //This function is called when the continue game button is pressed
    {
		oNotification.Loading ("Loading");
        //This function will load the current level for the saved game or the first level if a new game has been chosen
        //The scene is called from memory and the scene loader object accessed form there will load the saved scene and begin the game at the last checkpoint
        SceneManager.LoadSceneAsync(1); //Must use iteger as cant build from scene if too stubborn
    }


    public void QuitGame() //This function is called when the quite game button is pressed
    {
        // This has no effect in the editor or on web builds.
        Application.Quit(); //This function quites the game in a build
    }


    public void Information () //This function is called when the information button is pressed 
	{
		oInformationPanel.SetActive (true); //This turns the information panel on 
		gameObject.SetActive (false); //This turns the game object the script is attached to off 
	}


    public void HighScoresButton() //This function is called when the high scores button is pressed 
	{
		ohighscorespanel.SetActive (true); //This turns the high scores panel on
		gameObject.SetActive (false); //This turns the game object the script is attached to off
	}


	public void SettingsButton() //This function is called when the settings button is pressed 
	{
		oSettingsPanel.SetActive(true); //This turns the settings panel on 
		gameObject.SetActive (false); //This turns the game object the script is attached to off 
	}
}
