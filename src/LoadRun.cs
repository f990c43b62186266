/*
 * Builds a chain of saved runs in one scene and plays them in order. Start decrypts each save
 * listed in VBRGlobal.oRuns and instantiates its grid and pieces. Each new grid is shifted so its
 * ball spawner sits on the previous run's tin goal, and one NewRun entry is recorded per run.
 * StartNextRun then walks vNewRuns through iCurrentRun, respawning the ball and applying that
 * run's gravity, ball bounciness and friction. The save text is read with the same field layout
 * that PlayerControl.Save writes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class LoadRun : MonoBehaviour
{
    /// <summary>
    /// Per-run record built by LoadRunLinker. vInPosition and vOutPosition hold the world-space
    /// spawner and tin goal positions after linking. Its physics values reach the scene only when
    /// StartNextRun arrives at this run.
    /// </summary>
    [System.Serializable]
    public class NewRun
    {
        public Vector3 vInPosition;
        public Vector3 vOutPosition;

        public float fGravity;
        public float fBallBounciness;
        public float fBallFriction;

        /// <summary>
        /// The Tin child of the run's Tin_Goal. StartNextRun disables its MeshCollider when leaving
        /// the run, and PutBallAtEnd spawns the ball above it.
        /// </summary>
        public GameObject oTinGoal;

        public string sRunName;

        public NewRun(GameObject a_oGameObject, Vector3 a_vInPosition, Vector3 a_vOutPosition, float a_fGravity, float a_fBallBounciness, float a_fBallFriction, string a_sRunName)
        {
            vInPosition = a_vInPosition;
            vOutPosition = a_vOutPosition;
            fGravity = a_fGravity;
            fBallBounciness = a_fBallBounciness;
            fBallFriction = a_fBallFriction;

            oTinGoal = a_oGameObject;

            sRunName = a_sRunName;
        }
    }

    public GameObject oGridPrefab;

    public RLBallControl oRLBallControl;

    public GlobalPhysics oGlobalPhysics;

    public List<GameObject> oPiecesPrefabs = new List<GameObject>();

    /// <summary>
    /// Entries are in load order, so index n is the n-th save in VBRGlobal.oRuns that decrypted.
    /// </summary>
    public List<NewRun> vNewRuns = new List<NewRun>();
    /// <summary>
    /// -1 means no run has started; the first StartNextRun moves it to 0.
    /// </summary>
    public int iCurrentRun = -1;

    public Text oRunName;
    public Notify oNotify;

    private void Awake()
    {
        // Set in Awake, so the flag is already raised before any component's Start runs in this
        // scene.
        VBRGlobal.bRunLinker = true;
    }

    void Start()
    {
        // Runs are linked in list order. A save that is empty or fails to decrypt adds no entry,
        // so the next save links to the last one that did load.
        for (int i = 0; i < VBRGlobal.oRuns.Count; i++)
        {
            string sRunName = VBRGlobal.oRuns[i].sRunname + " by " + VBRGlobal.oRuns[i].sUsername;

            LoadRunLinker(VBRGlobal.oRuns[i].sSave, sRunName);
        }


        // Places the ball for run 0 and applies its physics before the ball control starts the
        // run.
        StartNextRun();
        oRLBallControl.StartRun();
    }

    public void PutBallAtEnd()
    {
        // The last run's tin is the end of the whole chain; the ball is dropped 0.4 units above
        // it.
        Vector3 vBallPosition = vNewRuns[vNewRuns.Count - 1].oTinGoal.transform.position;
        vBallPosition.y += 0.4f;
        oRLBallControl.SpawnBall(vBallPosition);
    }

    public void StartNextRun()
    {
        if (iCurrentRun >= 0)
        {
            // The ball is respawned at this tin's own position, and linking put the next run's
            // spawner there. The tin's collider is switched off so that ball does not collide with
            // it.
            vNewRuns[iCurrentRun].oTinGoal.GetComponent<MeshCollider>().enabled = false;
            iCurrentRun++;

            oRLBallControl.SpawnBall(vNewRuns[iCurrentRun - 1].oTinGoal.transform.position);

        }
        else
        {
            // First call: iCurrentRun goes from -1 to 0, and the ball starts at run 0's own
            // spawner position.
            iCurrentRun++;

            oRLBallControl.SpawnBall(vNewRuns[iCurrentRun].vInPosition);

        }
        oRunName.text = vNewRuns[iCurrentRun].sRunName;

        // Only the y component of gravity is stored per run, so x and z are set to zero. The
        // single friction value is used for both static and dynamic friction.
        Physics.gravity = new Vector3(0.0f, vNewRuns[iCurrentRun].fGravity, 0.0f);
        oGlobalPhysics.BallMaterial.bounciness = vNewRuns[iCurrentRun].fBallBounciness;
        oGlobalPhysics.BallMaterial.staticFriction = vNewRuns[iCurrentRun].fBallFriction;
        oGlobalPhysics.BallMaterial.dynamicFriction = vNewRuns[iCurrentRun].fBallFriction;

        // Refreshes the sliders so they show the values of the run just entered.
        oGlobalPhysics.RefreshScrollBars();
    }

    public void CloseRunButton()
    {
        // The loading notice is shown before the asynchronous load of build-index scene 0 begins.
        oNotify.Loading("Loading");
        SceneManager.LoadSceneAsync(0);
    }

    void Update()
    {
        //On escape key
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseRunButton();
        }
    }

    public void Restart()
    {
        oNotify.Loading("Loading");
        SceneManager.LoadSceneAsync(2);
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

    /// <summary>
    /// Does nothing for an empty save or one that fails to decrypt. The text is split on
    /// VBRGlobal.sGlobalDiv into: fields 0–2 spawner position, 3–5 tin goal, 6 gravity y, 7 ball
    /// bounciness, 8 ball friction, and 10 the piece list. Regex.Split treats the separators as
    /// regex patterns.
    /// </summary>
    private void LoadRunLinker(string a_sSave, string a_sRunName)
    {

        if (a_sSave != string.Empty)
        {
            //Try decript save
            if (DESEncryption.TryDecrypt(a_sSave, "YOUR_SAVE_PASSWORD", out a_sSave))
            {
                //Create temporary Position and Rotation vectors
                Vector3 vPosition = Vector3.zero;
                Quaternion qRotation;
                qRotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);

                //Create a holder for the grid using our two temporary vectors
                Transform tGridHolder = Instantiate(oGridPrefab, vPosition, qRotation).transform;

                //Split global properties
                string[] sGlobalSettings = Regex.Split(a_sSave, VBRGlobal.sGlobalDiv);

                //Create the tin goal at the end of the run
                Vector3 vTinGoalPos = new Vector3(VBRGlobal.ParseFloat(sGlobalSettings[3]), VBRGlobal.ParseFloat(sGlobalSettings[4]), VBRGlobal.ParseFloat(sGlobalSettings[5]));
                // The holder is still at the origin, so these positions are set with no offset.
                // The whole grid, spawner and goal included, is shifted later when linking.
                tGridHolder.FindChild("Tin_Goal").position = vTinGoalPos;

                //Create the ball dropper at the start of the run
                Vector3 vBallDropPos = new Vector3(VBRGlobal.ParseFloat(sGlobalSettings[0]), VBRGlobal.ParseFloat(sGlobalSettings[1]), VBRGlobal.ParseFloat(sGlobalSettings[2]));
                tGridHolder.FindChild("Ball Spawner").position = vBallDropPos;

                //Split per piece
                string[] sPiecesByObject = Regex.Split(sGlobalSettings[10], VBRGlobal.sPieceDiv);

                //For each piece object loop
                for (int i = 0; i < sPiecesByObject.Length - 1; i++)
                {
                    //Split each individual piece by its property
                    string[] sProperties = Regex.Split(sPiecesByObject[i], VBRGlobal.sPropDiv);

                    // Each piece entry ends with sPieceDiv, so the split leaves an empty last
                    // element, which the Length - 1 bound skips. Piece fields are: 0 name, 1–3
                    // position, 4–7 rotation x, y, z, w, 8 variation index, 9 bounciness, 10
                    // friction.
                    string sName = sProperties[0];

                    GameObject oPiece = Instantiate(FindPiece(sName));
                    // Instantiate gives the copy a "(Clone)" suffix, so the saved name is put
                    // back.
                    oPiece.name = sName;
                    oPiece.transform.parent = tGridHolder;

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
                    oPiece.GetComponent<MeshCollider>().material.bounciness = VBRGlobal.ParseFloat(sProperties[9]);
                    //Set Static and Dynamic Friction
                    oPiece.GetComponent<MeshCollider>().material.staticFriction = VBRGlobal.ParseFloat(sProperties[10]);
                    oPiece.GetComponent<MeshCollider>().material.dynamicFriction = VBRGlobal.ParseFloat(sProperties[10]);
                }

                // For every run after the first, the holder is moved by the previous tin position
                // minus this run's spawner position. That puts this spawner exactly on the
                // previous tin. Example: previous tin at (2, -5.5, 1) and spawner at (0, 5.5, 0)
                // move the holder to (2, -11, 1).
                if (vNewRuns.Count > 0)
                {
                    Vector3 vCurrentToLinkStart = tGridHolder.position - vBallDropPos;

                    tGridHolder.position = vNewRuns[vNewRuns.Count - 1].oTinGoal.transform.position + vCurrentToLinkStart;

                    // Adds the holder offset to turn the spawner and goal into world positions; in
                    // the example the spawner becomes (2, -5.5, 1). For the first run the holder
                    // stays at the origin, so the positions are already world positions.
                    vBallDropPos += tGridHolder.position;
                    vTinGoalPos += tGridHolder.position;
                }



                // The first argument is the Tin child, not Tin_Goal itself. The spawner position
                // becomes vInPosition and the goal position vOutPosition.
                vNewRuns.Add(new NewRun(
                              tGridHolder.FindChild("Tin_Goal").FindChild("Tin").gameObject,
                              vBallDropPos,
                              vTinGoalPos,

                              VBRGlobal.ParseFloat(sGlobalSettings[6]),
                              VBRGlobal.ParseFloat(sGlobalSettings[7]),
                              VBRGlobal.ParseFloat(sGlobalSettings[8]),
                              a_sRunName));

            }

        }
    }
}
