/*
 * Shows the highest recorded speed and the average speed of the latest metrics moment in two UI
 * texts, each rounded to two decimals, e.g. 3.14159 becomes 3.14.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayMetrics : MonoBehaviour {

    public Metrics oMetrics;
    public Text MaxSpeedText;
    public Text AverageSpeedText;
    public GameObject BallControlObject;
    BallControl oBallControl;
    // Use this for initialization
    void Start () {
        oBallControl = BallControlObject.GetComponent<BallControl>();
    }
	
	public void RefreshMetrics () {
        MaxSpeedText.text = (Mathf.Round(oMetrics.fHighestSpeed * 100) / 100).ToString();


        // Divides the last moment's distance by its time passed, e.g. 30 over 12 gives 2.5, so at
        // least one moment must exist.
        float fAverageSpeed = (float)oMetrics.GetMoment(oMetrics.MomentsCount()-1).dDistance / (float)oMetrics.GetMoment(oMetrics.MomentsCount() - 1).dTimePassed;
        AverageSpeedText.text = (Mathf.Round(fAverageSpeed * 100) / 100).ToString();
    }
}
