using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the figures of one moment of a run.
/// </summary>
public class UI_Scores : MonoBehaviour
{
	public Text oTimeText;
	public Text oSpeedText;
	public Text oDistanceText;
	public Text oPiecesText;
	public Text oAirTimeText;

	public void DisplayMoment(Moment a_oMoment)
	{
		oTimeText.text = Round((float)a_oMoment.dTimePassed);
		oSpeedText.text = Round(a_oMoment.vVelocity.magnitude);
		oDistanceText.text = Round((float)a_oMoment.dDistance);
		oPiecesText.text = a_oMoment.iPieces.ToString();
		oAirTimeText.text = Round((float)a_oMoment.dAirTime);
	}

	/// <summary>
	/// Two decimals, as DisplayMetrics rounds.
	/// </summary>
	string Round(float a_fValue)
	{
		return (Mathf.Round(a_fValue * 100) / 100).ToString();
	}
}
