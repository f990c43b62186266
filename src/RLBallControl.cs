/*
 * Runs a ball through a chain of runs and records it. While bBallRunning is set, FixedUpdate
 * samples the ball every 0.1 s of fixed time into a Moment. Each Moment goes to the score UI,
 * Metrics, the drop guide and four graph series. The ball moves on to the next run once it rests
 * in the goal or has spent about a second there. NextRun hands over to LoadRun until the last run,
 * where EndRun freezes the ball, shows results and enables the slider that replays recorded
 * moments. Pieces and distance accumulate across runs until EndRunScreenHidden resets all state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RLBallControl : MonoBehaviour
{
    //Variables
    public bool bBallRunning;
    public RigidbodyConstraints oStatic;
    public BallBehaviour oCurrentBallBehaviour;
    /// <summary>
    /// Fixed-time seconds since StartRun; it keeps counting across chained runs and is zeroed only
    /// in EndRunScreenHidden.
    /// </summary>
    double dCurrentTime = 0;
    /// <summary>
    /// Starts at zero, so the first FixedUpdate of a run records a moment at once.
    /// </summary>
    float fMomentTimer = 0;
    VBRGlobal.GraphTypes oCurrentGraphType;

    #region Variables
    [Header("Reference Variables")]
    public GameObject BallPrefab;
    public GameObject oEndOfRunMessage;
    public UI_Scores oUIScores;
    public GameObject oBallDropGuide;
    public GameObject oHideAtEnd;
    public Metrics oMetrics;
    public Camera oMainCamera;
    public WMG_Series oVelocityTimeGraphSeries;
    public WMG_Axis_Graph oVelocityTimeGraph;
    public Scrollbar oRunSlider;
    public Image oRunSliderBackgroundImage;
    public Text oBallStatsText;
    public GameObject ScorePanel;
    #endregion
    #region Private Variables
    /// <summary>
    /// Totals from earlier runs in the chain; CreateMoment adds the current ball's own counts so
    /// graphs keep rising across runs.
    /// </summary>
    int iAggPieces = 0;
    double dAggDistance = 0;
    /// <summary>
    /// Seconds the ball may stay in the goal before the next run is forced; reset to 1 whenever a
    /// run advances.
    /// </summary>
    float fGoalTime = 1;
    /// <summary>
    /// Seconds until Update switches to the next graph type.
    /// </summary>
    float fGraphTimer = 3;
    /// <summary>
    /// The four series are kept the same length and share x values, the run time of each moment.
    /// </summary>
    List<Vector2> oGraphPieces = new List<Vector2>();
    List<Vector2> oGraphSpeed = new List<Vector2>();
    List<Vector2> oGraphDistance = new List<Vector2>();
    List<Vector2> oGraphAirtime = new List<Vector2>();
    public List<ParticleSystem> oFireworks = new List<ParticleSystem>();
    /// <summary>
    /// Camera type carried from a destroyed ball to the next one created by SpawnBall.
    /// </summary>
    VBRGlobal.CameraType oKeepingTrackOfCameraTypeBetweenRuns = VBRGlobal.CameraType.Regular;
    #endregion
    #region External Scripts
    public LoadRun oLoadRun;
    #endregion

    void Start()
    {
        oRunSlider.interactable = false;
        // Half alpha marks the slider as disabled until EndRun restores full alpha.
        oRunSliderBackgroundImage.color = new Color(oRunSliderBackgroundImage.color.r, oRunSliderBackgroundImage.color.g, oRunSliderBackgroundImage.color.b, .5f);
    }


    void FixedUpdate()
    {
        if (bBallRunning)
        {
            dCurrentTime += Time.fixedDeltaTime;
            fMomentTimer -= Time.fixedDeltaTime;
            if (fMomentTimer <= 0)
            {
                CreateMoment();
                fMomentTimer = 0.1f;
            }
            // A sleeping ball in the goal moves on immediately, without waiting out fGoalTime.
            if(oCurrentBallBehaviour.oThisRigidbody.IsSleeping() && oCurrentBallBehaviour.bInGoal)
            {
                NextRun();
            }

            if(oCurrentBallBehaviour.bInGoal)
            {
                fGoalTime -= Time.deltaTime;
                if(fGoalTime <= 0)
                {
                    fGoalTime = 1;
                    NextRun();
                }
            }
        }
    }

    void Update()
    {
        fGraphTimer -= Time.deltaTime;
        if(fGraphTimer <= 0)
        {
            // Steps through the four graph types cyclically, e.g. type 3 wraps to 0.
            SetGraph(((int)oCurrentGraphType + 1) % 4) ;
            fGraphTimer = 3;
        }
    }

    void CreateMoment()
    {
        oMetrics.fRunTime = (float)dCurrentTime;
        Moment oMoment = new Moment(oCurrentBallBehaviour.tTransform.position
            , oCurrentBallBehaviour.oThisRigidbody.velocity
            , dCurrentTime
            , iAggPieces + oCurrentBallBehaviour.sPiecesTouched.Count
            , oMetrics.fAirTime
            , dAggDistance + oCurrentBallBehaviour.dDistanceTravelled);
        oUIScores.DisplayMoment(oMoment);
        oMetrics.AddMoment(oMoment);
        oBallDropGuide.GetComponent<BallDropGuide>().AddPoint(oMoment.vPosition);
    
        // Once Metrics holds more than 100 moments, each series drops its oldest point before
        // adding a new one, so the series stay at 100 points.
        if(oMetrics.MomentsCount() > 100)
        {
            oGraphSpeed.RemoveAt(0);
            oGraphPieces.RemoveAt(0);
            oGraphAirtime.RemoveAt(0);
            oGraphDistance.RemoveAt(0);
        }

        oGraphSpeed.Add(new Vector2(oMetrics.fRunTime, oMoment.vVelocity.magnitude));
        oGraphPieces.Add(new Vector2(oMetrics.fRunTime, oMoment.iPieces));
        oGraphAirtime.Add(new Vector2(oMetrics.fRunTime, (float)oMoment.dAirTime));
        oGraphDistance.Add(new Vector2(oMetrics.fRunTime, (float)oMoment.dDistance));
        // Redraws the current graph so the new point and axis limits show.
        SetGraph((int)oCurrentGraphType);
    }

    public void SetGraph(int a_iGraphType)
    {
        oCurrentGraphType = (VBRGlobal.GraphTypes)a_iGraphType;
        if (oCurrentGraphType == VBRGlobal.GraphTypes.SPEED)
        {
            oVelocityTimeGraph.yAxisMaxValue = 80;
            oVelocityTimeGraph.yAxisTitleString = "Speed";
            oVelocityTimeGraphSeries.pointValues = oGraphSpeed;

        }
        else if (oCurrentGraphType == VBRGlobal.GraphTypes.DISTANCE)
        {
            // Leaves headroom above the distance so far, e.g. 42.7 gives a maximum of 52.
            oVelocityTimeGraph.yAxisMaxValue = (int)oMetrics.fDistanceTravelled + 10; 
            oVelocityTimeGraph.yAxisTitleString = "Distance";
            oVelocityTimeGraphSeries.pointValues = oGraphDistance;
        }
        else if (oCurrentGraphType == VBRGlobal.GraphTypes.AIRTIME)
        {
            oVelocityTimeGraph.yAxisMaxValue = (int)oMetrics.fAirTime+1;
            oVelocityTimeGraph.yAxisTitleString = "Airtime";
            oVelocityTimeGraphSeries.pointValues = oGraphAirtime;
        }
        else if (oCurrentGraphType == VBRGlobal.GraphTypes.PIECES)
        {
            // A pieces graph needs at least two points; with fewer, the next type is chosen, and
            // the other types always draw, so the recursion stops.
            if (oGraphPieces.Count > 1)
            {
                // Axis top is one above the latest pieces value, e.g. 7 gives 8.
                oVelocityTimeGraph.yAxisMaxValue = (int)oGraphPieces[oGraphPieces.Count - 1].y + 1;
                oVelocityTimeGraph.yAxisTitleString = "Pieces";
                oVelocityTimeGraphSeries.pointValues = oGraphPieces;
            }
            else
            {
                SetGraph(((int)oCurrentGraphType + 1) % 4);
            }
        }
    }

    public void SwitchCameraButton()
    {
        // Toggles between Regular and ThirdPerson, swapping which camera object is active.
        if(oCurrentBallBehaviour.oCameraType == VBRGlobal.CameraType.Regular)
        {
            oCurrentBallBehaviour.oCameraType = VBRGlobal.CameraType.ThirdPerson;
            oCurrentBallBehaviour.tThisCamera.gameObject.SetActive(true);
            oMainCamera.gameObject.SetActive(false);
        }
        else if(oCurrentBallBehaviour.oCameraType == VBRGlobal.CameraType.ThirdPerson)
        {
            oCurrentBallBehaviour.oCameraType = VBRGlobal.CameraType.Regular;
            oCurrentBallBehaviour.tThisCamera.gameObject.SetActive(false);
            oMainCamera.gameObject.SetActive(true);
        }
        else if(oCurrentBallBehaviour.oCameraType == VBRGlobal.CameraType.Regular)
        {
            oCurrentBallBehaviour.oCameraType = VBRGlobal.CameraType.FirstPerson;
            oCurrentBallBehaviour.tThisCamera.gameObject.SetActive(true);
            oMainCamera.gameObject.SetActive(false);
        }
    }

    public void NextRun()
    {
        fGoalTime = 1;
        // Adds this ball's counts to the totals before the ball is destroyed.
        iAggPieces += oCurrentBallBehaviour.sPiecesTouched.Count;
        dAggDistance += oCurrentBallBehaviour.dDistanceTravelled;
        // More runs remain while the current index is below the last index of vNewRuns.
        if(oLoadRun.iCurrentRun < oLoadRun.vNewRuns.Count - 1)
        {
            if(oCurrentBallBehaviour)
            {
                // Saves the camera choice so SpawnBall can restore it on the next ball.
                oKeepingTrackOfCameraTypeBetweenRuns = oCurrentBallBehaviour.oCameraType;
                oCurrentBallBehaviour.Destroy();
            }
            oLoadRun.StartNextRun();
        }
        else
        {                        
            // On the last run the ball goes to the end position and the chain finishes.
            oCurrentBallBehaviour.Destroy();            
            oLoadRun.PutBallAtEnd();  
            EndRun();
        }
    }

    public void EndRun()
    {
        // Returns to the main camera before the final moment is recorded.
        oCurrentBallBehaviour.oCameraType = VBRGlobal.CameraType.Regular;
        oCurrentBallBehaviour.tThisCamera.gameObject.SetActive(false);
        oMainCamera.gameObject.SetActive(true);
        // Records the resting end position as the last moment.
        CreateMoment(); 
        fMomentTimer = 0.1f;
        oEndOfRunMessage.SetActive (true);
        oEndOfRunMessage.GetComponent<DisplayMetrics>().RefreshMetrics();
        AudioManager.PlayAudioClip("Success",false);
        for (int i = 0; i < oFireworks.Count; i++)
        {
            oFireworks[i].Play();
        }
        oRunSlider.interactable = true;
        oRunSliderBackgroundImage.color = new Color(oRunSliderBackgroundImage.color.r, oRunSliderBackgroundImage.color.g, oRunSliderBackgroundImage.color.b, 1f);
        
        // One slider step per recorded moment.
        oRunSlider.numberOfSteps = oMetrics.MomentsCount();
        oCurrentBallBehaviour.bActive = false;
        // Applies the oStatic constraints so the ball stays where RunSliderChange places it.
        oCurrentBallBehaviour.oThisRigidbody.constraints = oStatic;
        oHideAtEnd.SetActive(false);
        bBallRunning = false;
    }

    public void EndRunScreenHidden()
    {
        oRunSlider.value = 1;
        oVelocityTimeGraph.xAxisNumTicks = 2;
        oVelocityTimeGraph.xAxisLabels.Add("0");
        oVelocityTimeGraph.xAxisLabels.Add("1");
        oVelocityTimeGraph.xAxisLabels.Clear();
        oVelocityTimeGraphSeries.pointValues.Clear();
        oMetrics.ResetMoments();
        oVelocityTimeGraph.gameObject.SetActive(false);
        ScorePanel.SetActive(false);
        oGraphSpeed.Clear();
        oGraphPieces.Clear();
        oGraphAirtime.Clear();
        oGraphDistance.Clear();

        

        // Clears the per-chain totals so the next chain starts from zero.
        oMetrics.fHighestSpeed = 0;
        oMetrics.fAirTime = 0;
        dCurrentTime = 0;
        iAggPieces = 0;
        dAggDistance = 0;
    }

    public void RunSliderChange()
    {
        // Maps the slider to a moment index, e.g. a value of 0.5 with 21 moments gives 10. Max
        // keeps the index at 0 when there are no moments.
        int iIndex = Mathf.Max((int)(oRunSlider.value * (oMetrics.MomentsCount() - 1)),0);
        oCurrentBallBehaviour.tTransform.position = oMetrics.GetMoment(iIndex).vPosition;
        oUIScores.DisplayMoment(oMetrics.GetMoment(iIndex));
    }

    public void StartRun()
    {
        // Removes the previous path before the ball starts recording again.
        oBallDropGuide.GetComponent<BallDropGuide>().ClearLine();
        bBallRunning = true;
        ScorePanel.SetActive(true);
    }


    public void SpawnBall(Vector3 a_vPosition)
    {
        // Becomes the ball that FixedUpdate, CreateMoment and NextRun all read.
        GameObject oBall = Instantiate(BallPrefab, a_vPosition, Quaternion.identity);
        oCurrentBallBehaviour = oBall.GetComponent<BallBehaviour>();
        // Restores a non-Regular camera carried over from the previous run.
        if(oKeepingTrackOfCameraTypeBetweenRuns != VBRGlobal.CameraType.Regular)
        {
            oCurrentBallBehaviour.tThisCamera.gameObject.SetActive(true);
            oCurrentBallBehaviour.oCameraType = oKeepingTrackOfCameraTypeBetweenRuns;
        }
    }
}
