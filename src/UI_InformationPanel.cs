using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Information screen; Escape and the back button both return to the main menu.
/// </summary>
public class UI_InformationPanel : MonoBehaviour {

	public GameObject oMainMenu;

	public void BackButton()
	{
		oMainMenu.SetActive (true);
		gameObject.SetActive (false);
	}
	private void Update()
	{
		//When pressing back on an android device it is interpreted as being the same input as the escape key so I check escape instead
		if (Input.GetKeyDown (KeyCode.Escape) == true) 
		{
			BackButton ();
		}
	}
}
