/*
 * A message box. TurnOn shows plain text. Loading hides the close button, and Update animates
 * trailing dots every 0.30 s until FinishLoading hides the box and restores the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class Notify : MonoBehaviour 
{
	public Text oNotifyText;
	public Button oCloseButton;
	public Text oButtonText;
	bool bLoading = false;
	int iLoadingState = 3;
	float fLoadingTimer = 0.30f;
	public RectTransform oRollingBallPos1;
	public RectTransform oRollingBallPos2;
	public RectTransform oBallImage;

	public void TurnOn(string a_sText)
	{
		oNotifyText.text = a_sText;
		gameObject.SetActive(true);
	}

	public void Loading(string sLoadingText)
	{
		gameObject.SetActive(true);
		oNotifyText.text = sLoadingText + "...";
		oCloseButton.gameObject.SetActive(false);
		iLoadingState = 3;
		bLoading = true;
	}

	public void FinishLoading()
	{
		bLoading = false;
		iLoadingState = 0;
		oCloseButton.gameObject.SetActive(true);
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (bLoading)
		{
			fLoadingTimer -= Time.deltaTime;
			if (fLoadingTimer <= 0.0f)
			{	
				// Starting from Loading's "X..." at state 3, the first tick appends a dot, passes
				// 3 and strips every '.' in the text, including any in the message, leaving "X".
				// Then "X.", "X.." and "X..." follow before it wraps again.
				iLoadingState++;

				oNotifyText.text = oNotifyText.text + ".";
				if (iLoadingState > 3)
				{
					iLoadingState = 0;
					oNotifyText.text = oNotifyText.text.Replace(".",string.Empty);
				}
				fLoadingTimer = 0.30f;
			}
		}
	}
}
