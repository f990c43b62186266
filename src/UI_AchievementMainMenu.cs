using UnityEngine;

/// <summary>
/// Swaps between the achievements and settings panels; exactly one of them is shown after either
/// call.
/// </summary>
public class UI_AchievementMainMenu : MonoBehaviour 
{
	public GameObject oAchievementsPanel;
	public GameObject oSettingsPanel;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void AchievementsOpen()
	{
		oAchievementsPanel.SetActive(true);
		oSettingsPanel.SetActive(false);
	}
	
	public void AchievementsClose()
	{
		oAchievementsPanel.SetActive(false);
		oSettingsPanel.SetActive(true);
	}
}
