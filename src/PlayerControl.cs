/*
 * Runs the editing scene for a single run. It keeps the grid of pieces, the ball dropper and the
 * tin goal, and converts all of them to and from an encrypted save string. Save writes the global
 * positions and physics, then one entry per piece. Load destroys the current pieces and rebuilds
 * them from that string. Every SaveStep pushes a save onto an undo list capped at 50 and writes it
 * through ExternalFiles as the current run. Awake must run Load and SaveStep first, because that
 * first entry is the base that undo never goes below.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

public class PlayerControl : MonoBehaviour
{
    [System.Serializable]
    public struct SavedRun
    {
        public string sSave;
        public double dTime;
        public DateTime dtDate;
        public bool bMine;
        public bool bComplete;
        public string sServerCode;
        public string sUsername;
        public string sRunname;
        public string sScreenshot;

        public SavedRun(string a_sUsername)
        {
            sSave = string.Empty;
            dTime = 0.0f;
            dtDate = DateTime.Now;
            bMine = true;
            sServerCode = string.Empty;
            bComplete = false;
            sUsername = a_sUsername;
            sRunname = string.Empty;
            sScreenshot = string.Empty;
        }

        /// <summary>
        /// A save may carry a server code appended after the marker "Svr#:"; the constructor splits
        /// it off, and 5 is the marker's length. Example: "ABCSvr#:42" gives sSave "ABC" and
        /// sServerCode "42". Without the marker the server code stays empty.
        /// </summary>
        public SavedRun(string a_sSave, double a_dTime, DateTime a_dtDate, bool a_bMine, string a_sUsername, string a_sRunname, bool a_bComplete, string a_sScreenshot = "none")
        {
            sSave = a_sSave;
            dTime = a_dTime;
            dtDate = a_dtDate;
            bMine = a_bMine;
            sServerCode = string.Empty;
            bComplete = a_bComplete;

            if (sSave.Contains("Svr#:"))
            {
                sServerCode = sSave.Substring(sSave.IndexOf("Svr#:") + 5, sSave.Length - (sSave.IndexOf("Svr#:") + 5));
                sSave = sSave.Substring(0, sSave.IndexOf("Svr#:"));
            }
            sUsername = a_sUsername;
            sRunname = a_sRunname;
            sScreenshot = a_sScreenshot;
        }
    }

    /// <summary>
    /// Loaded in Awake; its sSave is rewritten on every SaveStep, undo and reset.
    /// </summary>
    SavedRun oCurrentSavedRun;

    /// <summary>
    /// The save as it stood right after Awake's first SaveStep; ResetRun returns to it.
    /// </summary>
    string sInitalSave = string.Empty;

    public EndRunPanel oEndRunPanel;
    public Notify oNotificationObject;

    //If the level is solved
    public bool bRunComplete;

    [Header("Reference Variables")]
    public Transform tGrid;
    public PopInOut oStorePopInOut;
    public PieceControl oPieceControl;
    public List<GameObject> oPiecesPrefabs = new List<GameObject>();
    public ExternalFiles oExternalFiles;

    public ParticleSystem pFireworks1;
    public ParticleSystem pFireworks2;
    public ParticleSystem pFireworks3;
    public ParticleSystem pFireworks4;

    public ParticleSystem pFireworks5;
    public ParticleSystem pFireworks6;
    public ParticleSystem pFireworks7;
    public ParticleSystem pFireworks8;

    public GameObject oTinGoalObject;
    public GameObject oBallDropper;

    public GameObject ScorePanel;

    public SwapControlMethods Swapcontrolmethods;

    public UI_PauseMenu oPauseMenuScript;

    public GlobalPhysics oGlobalPhysics;

    /// <summary>
    /// Undo history, oldest first. The last entry is always the state most recently saved or
    /// reloaded, and the list holds at most 50 entries.
    /// </summary>
    List<string> sCurrentRunSaves = new List<string>();

    public Screenshot oScreenshot;

    public void PlayParticleSystems(bool RunComplete, bool Achievement)
    {
        // The two sets are independent: Achievement plays fireworks 5–8 and RunComplete plays 1–4,
        // so both can fire at once.
        if (Achievement)
        {
            pFireworks5.Play();
            pFireworks6.Play();
            pFireworks7.Play();
            pFireworks8.Play();
        }
        if (RunComplete)
        {
            pFireworks1.Play();
            pFireworks2.Play();
            pFireworks3.Play();
            pFireworks4.Play();
        }
    }

    void Awake()
    {
        oCurrentSavedRun = oExternalFiles.LoadCurrentRun();

        // A run without a save gets random positions. Random.Range with ints excludes the maximum,
        // so goal X is one of -4 to 3.5 and goal Z one of -4.5 to 3.5, in steps of 0.5.
        if (oCurrentSavedRun.sSave == string.Empty)
        {
            //---------------Tin Goal Spawner Offset------------
            float fGoalX = UnityEngine.Random.Range(-8, 8) * 0.5f;
            float fGoalZ = UnityEngine.Random.Range(-9, 8) * 0.5f;

            oTinGoalObject.transform.position = new Vector3(fGoalX, -5.5f, fGoalZ);

            int safety = 20;

            float fDropperX = 0;
            float fDropperZ = 0;

            do
            {
                // Redraws dropper X until it is a whole number exactly when goal X is whole, so
                // both sit on the same half-unit grid. Goal X 1.5 accepts -2.5 but rejects 2.
                // After 20 draws the last value is kept.
                safety--;
                fDropperX = UnityEngine.Random.Range(-8, 8) * 0.5f;
                if (((Mathf.Floor(fGoalX) == fGoalX || Mathf.Floor(fDropperX) != fDropperX) &&
                    (Mathf.Floor(fGoalX) != fGoalX || Mathf.Floor(fDropperX) == fDropperX)))
                    break;
            } while (safety > 0);
            safety = 20;
            do
            {
                // Same rule for Z: dropper Z must be whole exactly when goal Z is whole.
                fDropperZ = UnityEngine.Random.Range(-8, 8) * 0.5f;
                if (((Mathf.Floor(fGoalZ) == fGoalZ || Mathf.Floor(fDropperZ) != fDropperZ) &&
                    (Mathf.Floor(fGoalZ) != fGoalZ || Mathf.Floor(fDropperZ) == fDropperZ)))
                    break;
            } while (safety > 0);

            oBallDropper.transform.position = new Vector3(fDropperX, 5.5f, fDropperZ);

        }

        // With an empty save, Load resets the global physics instead of reading them. SaveStep
        // then records that state as the first undo entry and as the current run.
        Load(oCurrentSavedRun.sSave);

        SaveStep();

        // Taken after SaveStep, so for a new run it is the freshly generated save with the random
        // positions, not the empty string.
        sInitalSave = oCurrentSavedRun.sSave;

        // The guide line is reset after the dropper may have moved.
        oBallDropper.GetComponentInChildren<BallDropGuide>().ResetLine();
    }

    void Start()
    {
        if (VBRGlobal.oPlatform == VBRGlobal.Platform.MOBILE)
        {
            // On mobile, control set 0 is selected when the scene starts.
            Swapcontrolmethods.SwapControlsButtons(0);
        }
    }

    void Update()
    {
        //On escape key
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The notice goes up before saving and the scene change, so it stays visible during
            // the load.
            oNotificationObject.Loading("Loading");

            //Save the run without reseting the server code so when we load it we can return to where we came from
            SaveStep();

            //Load the start scene
            Application.LoadLevelAsync(0);
        }
    }

    public void ResetRun()
    {
        // Restores and persists the save taken after Awake. The undo list is not changed by a
        // reset.
        oCurrentSavedRun.sSave = sInitalSave;
        oExternalFiles.SaveCurrentRun(oCurrentSavedRun);
        Load(oCurrentSavedRun.sSave);
    }

    public void BuyPiece(string a_sName)
    {
        // Toggles the store panel, then spawns the bought piece.
        oStorePopInOut.Switch();
        SpawnPiece(a_sName);
    }

    public void SpawnPiece(string a_sName)
    {
        // Placement order: first the selected piece's Out point, copying its rotation unless it
        // has a WaterWheelBehaviour. Next, the Out point and rotation of the grid's last child,
        // when the grid holds more than its two fixed children. Otherwise, one unit below the ball
        // dropper.
        Vector3 vSpawnPos = oBallDropper.transform.position;
        Quaternion qRot = new Quaternion();
        vSpawnPos.y -= 1f;

        if (oPieceControl.GetCurrentSelection())
        {
            vSpawnPos = oPieceControl.GetCurrentSelection().FindChild("Out").position;
            if (!oPieceControl.GetCurrentSelection().GetComponent<WaterWheelBehaviour>())
                qRot = oPieceControl.GetCurrentSelection().rotation;
        }
        else if (tGrid.childCount > 2)
        {
            // Get the last added piece.
            Transform tLastPiece = tGrid.GetChild(tGrid.childCount - 1);

            vSpawnPos = tLastPiece.FindChild("Out").position;
            qRot = tLastPiece.rotation;
        }

        GameObject oNewPiece = Instantiate(FindPiece(a_sName), vSpawnPos, qRot);

        oNewPiece.name = a_sName;
        oNewPiece.transform.parent = tGrid;

        // Selecting the new piece before snapping makes the snap act on it.
        oPieceControl.SetSelected(oNewPiece.transform);
        oPieceControl.SnapSelectedToGrid();
    }

    /// <summary>
    /// Linear search by exact prefab name; returns null when no prefab matches.
    /// </summary>
    GameObject FindPiece(string a_sName)
    {
        for (int i = 0; i < oPiecesPrefabs.Count; i++)
        {
            if (oPiecesPrefabs[i].name == a_sName)
            {
                return oPiecesPrefabs[i];
            }
        }

        return null;
    }

    public void SaveStep(bool bResetServerCode = true)
    {
        //Save the total course of the run to the save as it currently is so it can be undone back to
        sCurrentRunSaves.Add(Save());
        // The new save also becomes the current run's save, so a crash or scene change keeps the
        // latest edit.
        oCurrentSavedRun.sSave = sCurrentRunSaves[sCurrentRunSaves.Count - 1];
        oExternalFiles.SaveCurrentRun(oCurrentSavedRun);

        // Checked after adding, so the list tops out at 50: a 51st entry drops the oldest.
        if (sCurrentRunSaves.Count > 50)
            sCurrentRunSaves.RemoveAt(0);
    }

    public void UILoad()
    {
        // Only closes the pause menu.
        oPauseMenuScript.CloseMenu();
    }

    public void UISave(string a_sRunName)
    {
        // On web builds, saving is refused once ExternalFiles.SavesSize reports 800000 or more.
        if (oExternalFiles.SavesSize() >= 800000 && VBRGlobal.bWebBuild)
        {
            oNotificationObject.TurnOn("Your run list is full. Please delete one before saving more.");
            return;
        }

        // The screenshot is stored as Base64 text next to a fresh Save string. That save is not
        // added to the undo list.
        string sScreenshot = Convert.ToBase64String(oScreenshot.TakeScreenshot());
        oExternalFiles.Save(Save(), true, a_sRunName, oExternalFiles.sUserName, bRunComplete, sScreenshot);
    }

    void DestroyAllPieces()
    {
        // Unparented as in DestroySelected: Destroy takes effect at the end of the frame, and Load
        // must not select a piece that is going.
        for (int i = tGrid.childCount - 1; i >= 0; i--)
        {
            // Walks backwards so unparenting a child never shifts the index of a child still to be
            // visited. HorizontalPlane and Ball Spawner are kept, which is why other code counts
            // pieces as childCount above 2.
            if (tGrid.GetChild(i).name != "HorizontalPlane" && tGrid.GetChild(i).name != "Ball Spawner")
            {
                Destroy(tGrid.GetChild(i).gameObject);
                tGrid.GetChild(i).parent = null;
            }
        }
    }

    public void UndoButton()
    {
        // If there is a Save Step to undo back to.
        if (sCurrentRunSaves.Count > 1)
        {
            //Remove and load pervious save
            sCurrentRunSaves.RemoveAt(sCurrentRunSaves.Count - 1);
            // Needs two entries because the last one is the current state. With [A, B, C] it drops
            // C and loads B; with one entry nothing happens.
            oCurrentSavedRun.sSave = sCurrentRunSaves[sCurrentRunSaves.Count - 1];

            oExternalFiles.SaveCurrentRun(oCurrentSavedRun);

            Load(oCurrentSavedRun.sSave);
        }
    }

    public string Save()
    {
        // Global fields, split by sGlobalDiv: spawner x, y, z, goal x, y, z, gravity y, ball
        // bounciness, ball static friction, server code, then the piece list as field 10. These
        // match the indices Load reads. Floats use the invariant culture, so the decimal separator
        // does not depend on the player's locale.
        Vector3 vFlagPos = oTinGoalObject.transform.position;
        Vector3 vBallSpawner = oBallDropper.transform.position;


        string SaveContents =
            vBallSpawner.x.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sGlobalDiv + vBallSpawner.y.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sGlobalDiv + vBallSpawner.z.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sGlobalDiv +
            vFlagPos.x.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sGlobalDiv + vFlagPos.y.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sGlobalDiv + vFlagPos.z.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sGlobalDiv +

            Physics.gravity.y.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sGlobalDiv + oGlobalPhysics.BallMaterial.bounciness.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sGlobalDiv +
            oGlobalPhysics.BallMaterial.staticFriction.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sGlobalDiv;

        // Writing the server code back keeps it through every save and load of this run.
        SaveContents += oCurrentSavedRun.sServerCode + VBRGlobal.sGlobalDiv;

        for (int i = 0; i < tGrid.childCount; i++)
        {
            // Every other grid child becomes one entry of sPropDiv-separated fields: name,
            // position, rotation x, y, z, w, variation, bounciness or speed, friction, and a
            // selection flag. Each entry is closed by sPieceDiv, and that trailing divider is why
            // Load skips the last split element.
            if (tGrid.GetChild(i).name != "HorizontalPlane" && tGrid.GetChild(i).name != "Ball Spawner")
            {
                Transform oCurrentPiece = tGrid.GetChild(i);

                // Field 9 holds a speed for the spinning pieces. A SpinningSpool stores
                // eulerAngleVelocity.y / -200 and a WaterWheel stores eulerAngleVelocity.z / -40,
                // and Load multiplies back. So y = -100 saves as 0.5 and loads as -100.
                SaveContents +=
                (
                    //Name
                    oCurrentPiece.name + VBRGlobal.sPropDiv +


                    //Position
                    oCurrentPiece.position.x.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv +
                    oCurrentPiece.position.y.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv +
                    oCurrentPiece.position.z.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv +

                    //Rotation
                    oCurrentPiece.rotation.x.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv +
                    oCurrentPiece.rotation.y.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv +
                    oCurrentPiece.rotation.z.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv +
                    oCurrentPiece.rotation.w.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv +

                    //Variation
                    oCurrentPiece.GetComponent<VariationSwitcher>().iCurrent + VBRGlobal.sPropDiv
                );

                //Bounciness/Movement Speed
                if (oCurrentPiece.name == "SpinningSpool")
                    SaveContents += (oCurrentPiece.GetComponent<WaterWheelBehaviour>().eulerAngleVelocity.y / (-200.0f)).ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv;
                else if (oCurrentPiece.name == "WaterWheel")
                    SaveContents += (oCurrentPiece.GetComponent<WaterWheelBehaviour>().eulerAngleVelocity.z / (-40.0f)).ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv;
                else
                    SaveContents += oCurrentPiece.GetComponent<MeshCollider>().material.bounciness.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv;

                // Only static friction is written; Load sets both static and dynamic friction from
                // it.
                SaveContents +=
                (
                    //Friction
                    oCurrentPiece.GetComponent<MeshCollider>().material.staticFriction.ToString(CultureInfo.InvariantCulture) + VBRGlobal.sPropDiv
                );

                //Selected or not
                if (oPieceControl.GetCurrentSelection() == oCurrentPiece)
                    SaveContents += "s";
                else
                    SaveContents += "n";

                //Seperation between pieces
                SaveContents += VBRGlobal.sPieceDiv;
            }
        }
        // The result is always encrypted, so the undo list and ExternalFiles only ever hold the
        // form that Load decrypts.
        return DESEncryption.Encrypt(SaveContents, "YOUR_SAVE_PASSWORD");
    }

    /// <summary>
    /// Always clears the pieces first, even when the save then fails to decrypt. An empty or
    /// unreadable save falls back to oGlobalPhysics.Initialise and leaves the dropper and goal
    /// where they are.
    /// </summary>
    public void Load(string a_sSave)
    {
        DestroyAllPieces();

        if (a_sSave != string.Empty)
        {
            //Try decript save
            if (DESEncryption.TryDecrypt(a_sSave, "YOUR_SAVE_PASSWORD", out a_sSave))
            {
                //Split global properties
                string[] sGlobalSettings = Regex.Split(a_sSave, VBRGlobal.sGlobalDiv);

                //Create the tin goal at the end of the run
                oTinGoalObject.transform.position = new Vector3(VBRGlobal.ParseFloat(sGlobalSettings[3]), VBRGlobal.ParseFloat(sGlobalSettings[4]), VBRGlobal.ParseFloat(sGlobalSettings[5]));

                //Create the ball dropper at the start of the run
                oBallDropper.transform.position = new Vector3(VBRGlobal.ParseFloat(sGlobalSettings[0]), VBRGlobal.ParseFloat(sGlobalSettings[1]), VBRGlobal.ParseFloat(sGlobalSettings[2]));


                //Set Gravity, Ball Bounciness and Ball Friction
                Physics.gravity = new Vector3(0.0f, VBRGlobal.ParseFloat(sGlobalSettings[6]), 0.0f);
                // Only gravity y is stored, so x and z are zeroed. The single friction value sets
                // both static and dynamic friction.
                oGlobalPhysics.BallMaterial.bounciness = VBRGlobal.ParseFloat(sGlobalSettings[7]);
                oGlobalPhysics.BallMaterial.staticFriction = VBRGlobal.ParseFloat(sGlobalSettings[8]);
                oGlobalPhysics.BallMaterial.dynamicFriction = VBRGlobal.ParseFloat(sGlobalSettings[8]);

                //Refresh values on scrollbars
                oGlobalPhysics.RefreshScrollBars();

                //Split per piece
                string[] sPiecesByObject = Regex.Split(sGlobalSettings[10], VBRGlobal.sPieceDiv);

                //For each piece object loop
                for (int i = 0; i < sPiecesByObject.Length - 1; i++)
                {
                    //Split each individual piece by its property
                    string[] sProperties = Regex.Split(sPiecesByObject[i], VBRGlobal.sPropDiv);

                    // Fields follow Save's layout. The selection flag in field 11 is not read;
                    // selection is set after the loop instead.
                    string sName = sProperties[0];

                    GameObject oPiece = Instantiate(FindPiece(sName));
                    oPiece.name = sName;
                    oPiece.transform.parent = tGrid;

                    oPiece.transform.position = new Vector3(
                        VBRGlobal.ParseFloat(sProperties[1]),
                        VBRGlobal.ParseFloat(sProperties[2]),
                        VBRGlobal.ParseFloat(sProperties[3]));
                    oPiece.transform.rotation = new Quaternion(
                        VBRGlobal.ParseFloat(sProperties[4]),
                        VBRGlobal.ParseFloat(sProperties[5]),
                        VBRGlobal.ParseFloat(sProperties[6]),
                        VBRGlobal.ParseFloat(sProperties[7]));

                    // The saved variation index is applied only when the prefab has more than one
                    // variation.
                    if (oPiece.GetComponent<VariationSwitcher>().Variations.Count > 1)
                        oPiece.GetComponent<VariationSwitcher>().SetVariation(int.Parse(sProperties[8]));

                    //Set Bounciness
                    if (oPiece.name == "SpinningSpool")
                        oPiece.GetComponent<WaterWheelBehaviour>().eulerAngleVelocity.y = VBRGlobal.ParseFloat(sProperties[9]) * (-200.0f);
                    else if (oPiece.name == "WaterWheel")
                        oPiece.GetComponent<WaterWheelBehaviour>().eulerAngleVelocity.z = VBRGlobal.ParseFloat(sProperties[9]) * (-40.0f);
                    else
                        oPiece.GetComponent<MeshCollider>().material.bounciness = VBRGlobal.ParseFloat(sProperties[9]);

                    //Set Static and Dynamic Friction
                    oPiece.GetComponent<MeshCollider>().material.staticFriction = VBRGlobal.ParseFloat(sProperties[10]);
                    // Both friction values come from the single stored static friction.
                    oPiece.GetComponent<MeshCollider>().material.dynamicFriction = VBRGlobal.ParseFloat(sProperties[10]);
                }
            }
            else
            {
                //A save that cannot be read starts a new run, and the player is told
                oNotificationObject.TurnOn("This run could not be loaded. A new run has been started.");
                oGlobalPhysics.Initialise();
            }
        }
        else
            //if string is empty make new run
            oGlobalPhysics.Initialise();

        oPieceControl.ClearSelected();

        // Keeping a piece selected on Load.
        if (tGrid.childCount > 2)
        {
            // Selects the last grid child, the most recently added piece. This matches the
            // fallback SpawnPiece uses.
            oPieceControl.SetSelected(tGrid.GetChild(tGrid.childCount - 1));
        }
    }
}
