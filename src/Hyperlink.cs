/*
 * A clickable text link. Pressing shows an underline, and clicking opens sURL and recolours the
 * text and underline. Start can first append device details to the URL as query parameters.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hyperlink : MonoBehaviour 
{
	public string sURL;
	public Text oText;
	public Image oUnderline;
	public bool bBallRunOnlySupportLink = false;

	Color oClickedColour = new Color(0.33f,0.1f,0.545f);

	// Use this for initialization
	void Start () 
	{
		if (bBallRunOnlySupportLink)
		{
			string sDeviceType = WWW.EscapeURL(SystemInfo.deviceType.ToString());
			string sDeviceModel = WWW.EscapeURL(SystemInfo.deviceModel);
			string sOS = WWW.EscapeURL(SystemInfo.operatingSystem);
			string sVersion = WWW.EscapeURL(Application.version);
			// Each value is URL-escaped before it is appended. Because a '?' is added here, sURL
			// must not hold a query string yet, and this runs only once, in Start.
			sURL += "?issue=yes&platform=" + sDeviceType + "&device=" + sDeviceModel + "&os=" + sOS + "&app_version=" + sVersion;
		}
	}
	
	public void MouseDown () 
	{
		oUnderline.gameObject.SetActive(true);
	}

	public void MouseUp () 
	{
		oUnderline.gameObject.SetActive(false);
	}

	public void ClickLink()
	{
		//send to web site
		Application.OpenURL(sURL);
		oText.color = oClickedColour;
		oUnderline.color = oClickedColour;
	}
}
