using UnityEngine;

/// <summary>
/// Swaps between two panels. Both fields must be set in the inspector.
/// </summary>
public class UI_MenuPanel : MonoBehaviour {

    //this script makes UI panels appear and disappear

	public GameObject oldPanel; //this is the panel you are opening the new panel from
    public GameObject newPanel; //this is the panel that will open

    public void OpenNewPanel() 
    {
        oldPanel.SetActive(false); //this turns of the original panel
        newPanel.SetActive(true); //this turns on the new panel
    }

    public void closeNewPanel()
    {
        newPanel.SetActive(false); //this turns off the new panel
        oldPanel.SetActive(true); //this turns on the original panel
    }
}
