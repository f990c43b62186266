/*
 * Runs one ball run from start to replay. StartRun spawns a ball once no grid pieces intersect.
 * FixedUpdate then advances the run clock and records a Moment every ten physics steps. EndRun
 * stops the run when the ball sleeps or has stayed in the goal for a second. Each Moment feeds the
 * score display, the metrics store, the drop-guide path and four graph series, which Update cycles
 * through every three seconds. A successful end checks achievements and shows new ones one per
 * click, the slider then scrubs the ball through the recorded moments, and EndRunScreenHidden
 * clears it all for the next StartRun.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class BallControl : MonoBehaviour
{
    [Header("Reference Variables")]
    public GameObject ControlObject;
    public GameObject BallPrefab;
    public GameObject BallSpawner;
    public GameObject oEndOfRunMessage;
    public PieceControl oPieceControl;
    public PlayerControl oPlayerControl;
    public Text oStartEndRunText;
    public Transform tGrid;
    public UI_Scores oUIScores;
    public GameObject oHideDuringRun;
    public GameObject oBallDropGuide;
    public Button oSwitchCamera;
    public Metrics oMetrics;
    public Camera oMainCamera;
    public WMG_Series oVelocityTimeGraphSeries;
    public WMG_Axis_Graph oVelocityTimeGraph;
    public Scrollbar oRunSlider;
    public Image oRunSliderBackgroundImage;
    public Achievements oAchievements;
    public GameObject ScorePanel;
    public GameObject PiecesIntersectingObject;
    public GameObject PopupPrefab;
    public GameObject RunCompleteScreen;
    public GameObject RunIncompleteScreen;
    public GameObject oGeneralAchvObject;
    /// <summary>
    /// Achievement objects awarded by the last successful run, in award order.
    /// DisplayNextAchievement swaps each shown entry for its copy, and only EndRunScreenHidden
    /// empties the list.
    /// </summary>
    private List<GameObject> oNewAchievements = new List<GameObject>();

    public Button oSaveRunButton;

    /// <summary>
    /// True from StartRun until EndRun. It gates recording in FixedUpdate, the achievement
    /// click-through in Update and the start/stop choice in SpawnBall.
    /// </summary>
    public bool bBallRunning;
    /// <summary>
    /// Set true by StartRun and false only by EndRunScreenHidden, so it stays true through the
    /// end-of-run screen until teardown.
    /// </summary>
    public bool bRunHasControl;
    public RigidbodyConstraints oStatic;
    public BallBehaviour oCurrentBallBehaviour;

    public GlobalPhysics GlobalPhysicsScript;
    public RectTransform oGraphSliderLine;

    /// <summary>
    /// Counts physics steps, not seconds. It starts at 1 so the first step records a moment, then
    /// reloads to 10.
    /// </summary>
    private float fMomentTimer = 1;


    /// <summary>
    /// Run clock in seconds, advanced by the fixed step. StartRun sets it to -0.01, so at a 0.02 s
    /// step the first moment is stamped 0.01 s.
    /// </summary>
    public double dCurrentTime;
    /// <summary>
    /// Index of the moment the replay slider last selected.
    /// </summary>
    public int iMoment;

    /// <summary>
    /// Seconds until Update moves the graph on to the next of its four types.
    /// </summary>
    private float fGraphTimer = 3f;

    /// <summary>
    /// Per-run graph series of (run time, value) points. CreateMoment appends to all four together
    /// and EndRunScreenHidden clears them.
    /// </summary>
    private List<Vector2> oGraphPieces = new List<Vector2>();
    private List<Vector2> oGraphSpeed = new List<Vector2>();
    private List<Vector2> oGraphDistance = new List<Vector2>();
    private List<Vector2> oGraphAirtime = new List<Vector2>();
    private VBRGlobal.GraphTypes oCurrentGraphType;

    /// <summary>
    /// Seconds the ball must stay in the goal before FixedUpdate ends the run as a success. It is
    /// reset to 1 on expiry and in StartRun.
    /// </summary>
    private float fGoalTime = 1f;
    public Notify oNotificationObject;

    public UI_GraphMarker oGraphMarker;

    /// <summary>
    /// Piece selected when the run started, restored by EndRunScreenHidden.
    /// </summary>
    private Transform tKeepSelected;

    public Sprite oAchvBackgrnd;

    /// <summary>
    /// Position in oNewAchievements of the achievement now on screen.
    /// </summary>
    private int iAchievementIndex;


    private void Awake()
    {
        // The container is active only between Awake and Start, so components under it get their
        // Awake calls, which Unity makes only on active objects, before it is hidden.
        oGeneralAchvObject.SetActive(true);
    }

    void Start()
    {
        oGeneralAchvObject.SetActive(false);
    }

    void FixedUpdate()
    {
        if (bBallRunning)
        {
            dCurrentTime += Time.fixedDeltaTime;
            // One tick per physics step, and with the reload to 10 a moment is recorded every 10
            // steps, e.g. every 0.2 s at a 0.02 s step.
            fMomentTimer--;
            if (fMomentTimer <= 0)
            {
                CreateMoment();
                fMomentTimer = 10;
            }
            // A sleeping rigidbody means the ball has come to rest, and the run counts as a
            // success only if it rests in the goal.
            if (oCurrentBallBehaviour.oThisRigidbody.IsSleeping())
            {
                EndRun(true, oCurrentBallBehaviour.bInGoal);
            }
            if (oCurrentBallBehaviour.bInGoal)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this counts down
                // one second of physics time while the ball stays in the goal.
                fGoalTime -= Time.deltaTime;
                if (fGoalTime <= 0)
                {
                    fGoalTime = 1;
                    EndRun(true, true);
                }
            }
        }
    }

    void CreateMoment()
    {
        // fRunTime is written first so it matches this moment's time stamp and the time tests in
        // CheckAchievements.
        oMetrics.fRunTime = (float)dCurrentTime;
        Moment oMoment = new Moment(
                                oCurrentBallBehaviour.tTransform.position,
                                oCurrentBallBehaviour.oThisRigidbody.velocity,
                                dCurrentTime,
                                oCurrentBallBehaviour.sPiecesTouched.Count,
                                oMetrics.fAirTime,
                                oCurrentBallBehaviour.dDistanceTravelled);
        // The snapshot fans out to the score display, the metrics list and the drop-guide path,
        // then to the four graph lists before the current graph is redrawn.
        oUIScores.DisplayMoment(oMoment);
        oMetrics.AddMoment(oMoment);
        oBallDropGuide.GetComponent<BallDropGuide>().AddPoint(oMoment.vPosition);

        // Speed is plotted as velocity magnitude, e.g. a velocity of (3, -4, 0) is plotted as 5.
        oGraphSpeed.Add(new Vector2(oMetrics.fRunTime, (oMoment.vVelocity.magnitude)));
        oGraphPieces.Add(new Vector2(oMetrics.fRunTime, (oMoment.iPieces)));
        oGraphAirtime.Add(new Vector2(oMetrics.fRunTime, ((float)oMoment.dAirTime)));
        oGraphDistance.Add(new Vector2(oMetrics.fRunTime, ((float)oMoment.dDistance)));
        SetGraph((int)oCurrentGraphType);
    }

    private void Update()
    {
        fGraphTimer -= Time.deltaTime;
        if (fGraphTimer <= 0f)
        {
            // Cycles the graph types 0, 1, 2, 3, 0 every 3 seconds, whether or not a run is going.
            SetGraph((((int)oCurrentGraphType) + 1) % 4);
            fGraphTimer = 3f;
        }

        if (!bBallRunning)
        {
            // After a successful run, each left click hides the achievement on screen and shows
            // the next. After the last one the whole container is hidden, but the list stays until
            // EndRunScreenHidden.
            if (oNewAchievements.Count > 0)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    oNewAchievements[iAchievementIndex].SetActive(false);

                    if (iAchievementIndex < (oNewAchievements.Count - 1))
                    {
                        iAchievementIndex++;
                        DisplayNextAchievement();
                    } else
                    {
                        oGeneralAchvObject.SetActive(false);
                    }
                }
            }
        }
    }
    private void DisplayNextAchievement()
    {
        // Clones the entry under the achievement container with the shared background sprite. The
        // clone is stored back in the list so later hiding and destroying act on it, not on the
        // source.
        GameObject goNewAchv = Instantiate(oNewAchievements[iAchievementIndex]);
        // The "(Clone)" suffix is removed so the name given to SaveNewAchievement matches the
        // source object's name.
        goNewAchv.name = goNewAchv.name.Replace("(Clone)", string.Empty);
        goNewAchv.transform.SetParent(oGeneralAchvObject.transform);
        goNewAchv.GetComponent<Image>().overrideSprite = oAchvBackgrnd;

        goNewAchv.GetComponent<RectTransform>().localPosition = Vector3.zero;
        goNewAchv.GetComponent<RectTransform>().localScale = Vector3.one;
        goNewAchv.SetActive(true);
        oNewAchievements[iAchievementIndex] = goNewAchv;
        ControlObject.GetComponent<ExternalFiles>().SaveNewAchievement(goNewAchv.name);
    }

    public void SetGraph(int a_iGraphType)
    {
        // Fits the y-axis per type: Speed is fixed at 80, and Distance is the whole part of the
        // total plus 10, so 23.7 gives 33. Airtime is its whole part plus 1, so 2.4 gives 3, and
        // Pieces is the last point's count plus 1.
        oCurrentGraphType = (VBRGlobal.GraphTypes)a_iGraphType;
        oGraphMarker.ChangeGraphs(oCurrentGraphType);
        if (oCurrentGraphType == VBRGlobal.GraphTypes.SPEED)
        {
            oVelocityTimeGraph.yAxisMaxValue = 80f;
            oVelocityTimeGraph.yAxisTitleString = "Speed";
            oVelocityTimeGraphSeries.pointValues = oGraphSpeed;
        }
        else if (oCurrentGraphType == VBRGlobal.GraphTypes.DISTANCE)
        {
            oVelocityTimeGraph.yAxisMaxValue = (int)oMetrics.fDistanceTravelled + 10;
            oVelocityTimeGraph.yAxisTitleString = "Distance";
            oVelocityTimeGraphSeries.pointValues = oGraphDistance;
        }
        else if (oCurrentGraphType == VBRGlobal.GraphTypes.AIRTIME)
        {
            oVelocityTimeGraph.yAxisMaxValue = (int)oMetrics.fAirTime + 1;
            oVelocityTimeGraph.yAxisTitleString = "Airtime";
            oVelocityTimeGraphSeries.pointValues = oGraphAirtime;
        }
        else if (oCurrentGraphType == VBRGlobal.GraphTypes.PIECES)
        {
            // With fewer than two piece points it moves on to the next type. Only this branch
            // recurses, and (PIECES + 1) % 4 is never PIECES, so it recurses at most once.
            if (oGraphPieces.Count > 1)
            {
                oVelocityTimeGraph.yAxisMaxValue = (int)oGraphPieces[oGraphPieces.Count - 1].y + 1;
                oVelocityTimeGraph.yAxisTitleString = "Pieces";
                oVelocityTimeGraphSeries.pointValues = oGraphPieces;
            }
            else
            {
                SetGraph((((int)oCurrentGraphType) + 1) % 4);
            }
        }
    }

    //BUTTONS
    public void SwitchCameraButton()
    {
        // Toggles between the main camera and the ball's own camera. Regular becomes ThirdPerson
        // with the ball camera on, and ThirdPerson returns to Regular with the main camera on.
        if (oCurrentBallBehaviour.oCameraType == VBRGlobal.CameraType.Regular)
        {
            oCurrentBallBehaviour.oCameraType = VBRGlobal.CameraType.ThirdPerson;
            oCurrentBallBehaviour.tThisCamera.gameObject.SetActive(true);
            oMainCamera.gameObject.SetActive(false);
        }
        else if (oCurrentBallBehaviour.oCameraType == VBRGlobal.CameraType.ThirdPerson)
        {
            oCurrentBallBehaviour.oCameraType = VBRGlobal.CameraType.Regular;
            oCurrentBallBehaviour.tThisCamera.gameObject.SetActive(false);
            oMainCamera.gameObject.SetActive(true);
        }
        else if (oCurrentBallBehaviour.oCameraType == VBRGlobal.CameraType.Regular)
        {
            oCurrentBallBehaviour.oCameraType = VBRGlobal.CameraType.FirstPerson;
            oCurrentBallBehaviour.tThisCamera.gameObject.SetActive(true);
            oMainCamera.gameObject.SetActive(false);
        }
    }
    public void EndRun(bool bShowPopup, bool a_bSuccess = true)
    {
        //end of run, used to update the ball's camera in update
        oStartEndRunText.text = "Start Run";
        oCurrentBallBehaviour.oCameraType = VBRGlobal.CameraType.Regular;
        oCurrentBallBehaviour.tThisCamera.gameObject.SetActive(false);
        oMainCamera.gameObject.SetActive(true);
        // Records a final Moment so the metrics end with the ball's state at the stop, before the
        // ball is frozen with oStatic.
        CreateMoment();
        oCurrentBallBehaviour.oThisRigidbody.constraints = oStatic;
        // Reset so the next run records its first moment on its first physics step.
        fMomentTimer = 1;
        oSwitchCamera.gameObject.SetActive(false);
        oSaveRunButton.gameObject.SetActive(true);
        oGraphSliderLine.gameObject.SetActive(true);
        oRunSlider.interactable = true;
        oRunSliderBackgroundImage.color = new Color(
                    oRunSliderBackgroundImage.color.r,
                    oRunSliderBackgroundImage.color.g,
                    oRunSliderBackgroundImage.color.b,
                    1);
        // Cleared before EndRunScreenHidden runs below, since that method's guard would otherwise
        // call EndRun again.
        bBallRunning = false;
        oCurrentBallBehaviour.StopAudio();
        if (bShowPopup)
        {
            oStartEndRunText.transform.parent.gameObject.SetActive(false);
            oEndOfRunMessage.GetComponent<DisplayMetrics>().RefreshMetrics();
            // One slider step per recorded moment, so scrubbing lands on whole moments.
            oRunSlider.numberOfSteps = oMetrics.MomentsCount();
            oCurrentBallBehaviour.bActive = false;
            // Only a success plays the sound, marks the player's run complete and checks
            // achievements. A failure just calls Activate(false) on the same panel.
            if (a_bSuccess)
            {
                AudioManager.PlayAudioClip("Success", false);
                oPlayerControl.bRunComplete = true;
                CheckAchievements();
                oPlayerControl.PlayParticleSystems(true, false);
                oEndOfRunMessage.GetComponent<EndRunPanel>().Activate(true);
            }
            else
            {
                oEndOfRunMessage.GetComponent<EndRunPanel>().Activate(false);
            }
        }
        else
        {
            EndRunScreenHidden();
        }

    }

    /// <summary>
    /// Returns from a run to building. It ends a still-running run quietly, destroys the ball,
    /// empties the graph, metrics and achievement list, hides run-only UI and restores the
    /// selection saved by StartRun. It works both during a run and after EndRun.
    /// </summary>
    public void EndRunScreenHidden()
    {
        if (bBallRunning)
            EndRun(false, false);
        oRunSlider.value = 1;
        // Unity's object test is false for destroyed objects, so this also skips a ball that is
        // already gone.
        if (oCurrentBallBehaviour)
            oCurrentBallBehaviour.Destroy();
        oStartEndRunText.transform.parent.gameObject.SetActive(true);
        oHideDuringRun.SetActive(true);

        oVelocityTimeGraph.xAxisNumTicks = 2;
        oVelocityTimeGraph.xAxisLabels.Add("0");
        oVelocityTimeGraph.xAxisLabels.Add("1");
        oVelocityTimeGraph.xAxisLabels.Clear();
        oVelocityTimeGraphSeries.pointValues.Clear();

        oMetrics.ResetMoments();

        oVelocityTimeGraph.gameObject.SetActive(false);
        oStartEndRunText.transform.parent.gameObject.SetActive(true);
        oGraphSliderLine.gameObject.SetActive(false);
        oPlayerControl.bRunComplete = false;
        // Only the shown ones are copies; the rest are still the achievement panel's own rows.
        for (int i = 0; i < oNewAchievements.Count && i <= iAchievementIndex; i++)
            Destroy(oNewAchievements[i]);
        oNewAchievements.Clear();
        ScorePanel.SetActive(false);
        bRunHasControl = false;
        oGraphSpeed.Clear();
        oGraphPieces.Clear();
        oGraphAirtime.Clear();
        oGraphDistance.Clear();
        oMetrics.fHighestSpeed = 0;
        oMetrics.fAirTime = 0;

        if (tKeepSelected)
        {
            oPieceControl.SetSelected(tKeepSelected);
        }
    }


    void CheckAchievements()
    {
        // Called only from EndRun's success path after its final CreateMoment, so the last moment
        // exists. Each award is kept only when SetAchievment returns an object, and each kept
        // award plays the particle effect.
        if (oMetrics.GetMoment(oMetrics.MomentsCount() - 1).iPieces == 1)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("HoleInOne");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }

        // Average speed is final distance over final time. For example, 120 units in 10 s gives
        // 12, which earns neither MadMax (above 20) nor SaneMax (below 5).
        float fSpeed = ((float)oMetrics.GetMoment(oMetrics.MomentsCount() - 1).dDistance) /
                        ((float)oMetrics.GetMoment(oMetrics.MomentsCount() - 1).dTimePassed);

        if (fSpeed > 20)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("MadMax");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }

        if (fSpeed < 5)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("SaneMax");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }

        if (oCurrentBallBehaviour.sPiecesTouched.Count > 0
            &&
            oCurrentBallBehaviour.bSprungAchv)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("Sprung");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }

        // Counts prefab names found among the touched pieces, each prefab once. Ten different
        // names are needed, so touching one kind of piece many times does not count.
        if (oCurrentBallBehaviour.sPiecesTouched.Count >= 10)
        {
            int iTopTen = 0;
            for (int i = 0; i < oPlayerControl.oPiecesPrefabs.Count; i++)
            {
                for (int j = 0; j < oCurrentBallBehaviour.sPiecesTouched.Count; j++)
                {
                    if (oCurrentBallBehaviour.sPiecesTouched[j].name == oPlayerControl.oPiecesPrefabs[i].name)
                    {
                        iTopTen++;
                        break;
                    }
                }
                if (iTopTen >= 10)
                {
                    GameObject goNewAchv = oAchievements.SetAchievment("KitchenSink");
                    if (goNewAchv)
                    {
                        oNewAchievements.Add(goNewAchv);
                        oPlayerControl.PlayParticleSystems(false, true);
                    }
                    break;
                }
            }
        }

        bool bWatchPlease = false;
        bool bStillWatchPlease = false;
        // Skips the last 10 moments. A moment above 50 sets the flag and a later one below 50
        // clears it, so it ends set only when the latest scanned moment not exactly at 50 was
        // above 50. Speeds 30, 55, 40, 52 qualify, but 30, 55, 60, 40 do not, and runs of 10 or
        // fewer moments never qualify.
        for (int i = 0; i < oMetrics.MomentsCount() - 10; i++)
        {
            if (oMetrics.GetMoment(i).vVelocity.magnitude > 50)
            {
                bWatchPlease = true;
                bStillWatchPlease = true;
            }
            if (bWatchPlease)
            {
                if (oMetrics.GetMoment(i).vVelocity.magnitude < 50)
                {
                    bStillWatchPlease = false;
                }
            }
        }
        if (bStillWatchPlease)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("Speed");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        // Turtle needs every recorded moment at speed 12 or below.
        bool bTurtle = true;
        for (int i = 0, iMomentsCount = oMetrics.MomentsCount(); i < iMomentsCount; i++)
        {
            if (oMetrics.GetMoment(i).vVelocity.magnitude > 12)
            {
                bTurtle = false;
            }
        }

        if (bTurtle)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("Turtle");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }

        // Slider extremes are compared exactly: friction at 1 or 0, gravity at 1 or at most 0.1,
        // and bounce at 1 or 0.
        if (GlobalPhysicsScript.FrictionSlider.value == 1)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("FrictionBurn");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        if (GlobalPhysicsScript.FrictionSlider.value == 0)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("SlipnSlide");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        if (GlobalPhysicsScript.GravitySlider.value == 1)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("PrettyHeavyDude");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        if (GlobalPhysicsScript.GravitySlider.value <= .1f)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("Weightless");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        if (GlobalPhysicsScript.BounceSlider.value == 1)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("Polybutadiene");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        if (GlobalPhysicsScript.BounceSlider.value == 0)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("TonneOfBricks");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        if (oCurrentBallBehaviour.sPiecesTouched.Count > 0
            &&
            oCurrentBallBehaviour.bBureauAchv)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("TheBureaucrat");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }

        // fRunTime holds the last moment's time: 8 s or less earns Cowboy, and 60 s or more earns
        // RunForestRun.
        if (oMetrics.fRunTime <= 8)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("Cowboy");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        if (oMetrics.fRunTime >= 60)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("RunForestRun");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        {
            // Requested on every successful run with no condition, and added only when
            // SetAchievment returns an object.
            GameObject goNewAchv = oAchievements.SetAchievment("YayFirstRun");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        if (oCurrentBallBehaviour.sPiecesTouched.Count > 0
            &&
            oCurrentBallBehaviour.bWheelAchv)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("WindFarm");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }
        if (oCurrentBallBehaviour.sPiecesTouched.Count > 0
            &&
            oCurrentBallBehaviour.bCarpenterAchv)
        {
            GameObject goNewAchv = oAchievements.SetAchievment("Carpenter");
            if (goNewAchv)
            {
                oNewAchievements.Add(goNewAchv);
                oPlayerControl.PlayParticleSystems(false, true);
            }
        }

        // Starts the click-through at the first award, and Update handles the rest.
        if (oNewAchievements.Count > 0)
        {
            oGeneralAchvObject.SetActive(true);
            iAchievementIndex = 0;
            DisplayNextAchievement();
        }
    }

    public void RunSliderChange()
    {
        // Maps the slider's 0–1 value to a moment index by truncating, e.g. 0.5 with 21 moments
        // gives 10. The ball is then moved to that moment's position and its values are shown.
        iMoment = (int)Mathf.Max((oRunSlider.value * (oMetrics.MomentsCount() - 1)), 0);
        Vector3 vLocalPosition = oGraphSliderLine.anchoredPosition;
        // The marker line's x runs from -78 at slider 0 to 35 at slider 1.
        vLocalPosition.x = ((113f * oRunSlider.value) - 78f);
        oGraphSliderLine.anchoredPosition = vLocalPosition;
        oCurrentBallBehaviour.tTransform.position = oMetrics.GetMoment(iMoment).vPosition;
        oUIScores.DisplayMoment(oMetrics.GetMoment(iMoment));
    }

    void StartRun()
    {
        // Does nothing while any grid pieces intersect. Otherwise the replay slider stays disabled
        // and dimmed until EndRun restores it.
        if (!PiecesAreIntersecting())
        {
            oEndOfRunMessage.SetActive(true);

            oBallDropGuide.GetComponent<BallDropGuide>().ResetLine();
            bRunHasControl = true;
            oVelocityTimeGraph.gameObject.SetActive(true);
            oStartEndRunText.transform.parent.gameObject.SetActive(false);
            GameObject oBall = Instantiate(BallPrefab, BallSpawner.transform.position, Quaternion.identity);
            oCurrentBallBehaviour = oBall.GetComponent<BallBehaviour>();
            // The clock and goal timer are reset here so each run's moments and goal wait start
            // from zero.
            dCurrentTime = -.01;
            fGoalTime = 1;

            // Saved before clearing so EndRunScreenHidden can restore it.
            tKeepSelected = oPieceControl.GetCurrentSelection();
            oPieceControl.ClearSelected();
            oHideDuringRun.SetActive(false);
            // Emptied so the AddPoint calls in CreateMoment draw the ball's path starting at
            // vertex 0.
            oBallDropGuide.GetComponent<BallDropGuide>().ClearLine();
            bBallRunning = true;
            oSwitchCamera.gameObject.SetActive(true);
            oSaveRunButton.gameObject.SetActive(false);
            ScorePanel.SetActive(true);
            oRunSlider.interactable = false;
            oRunSliderBackgroundImage.color = new Color(
                        oRunSliderBackgroundImage.color.r,
                        oRunSliderBackgroundImage.color.g,
                        oRunSliderBackgroundImage.color.b,
                        .5f);
        }
    }

    bool PiecesAreIntersecting()
    {
        for (int i = 0; i < tGrid.childCount; i++)
        {
            // Every grid child except the one named HorizontalPlane must carry SnappingUnits,
            // since the call is made on it directly. The first intersecting child shows a notice
            // and ends the check.
            if (tGrid.GetChild(i).name != "HorizontalPlane")
            {
                if (tGrid.GetChild(i).GetComponent<SnappingUnits>().IsIntersecting())
                {
                    oNotificationObject.TurnOn("Pieces are intersecting. Can not start run.");
                    return true;
                }
            }
        }
        return false;
    }

    public void SpawnBall()
    {
        // Start/stop toggle. A running run is stopped as a failure with no popup, which goes
        // straight to the teardown in EndRunScreenHidden.
        if (!bBallRunning)
            StartRun();
        else
        {
            EndRun(false, false);
        }
    }
}
