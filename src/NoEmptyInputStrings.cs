/*
 * Keeps a button non-interactable while the bound text is exactly empty; whitespace-only text
 * still enables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoEmptyInputStrings : MonoBehaviour 
{
	public Button oButtonToDisble;

	public void OnTextChange(string a_sText)
	{
		if (a_sText == string.Empty)
		{
			oButtonToDisble.interactable = false;
		}
		else
		{
			oButtonToDisble.interactable = true;
		}
	}
}
