/*
 * Each frame once a platform is set, eases the camera object toward the selected piece, else the
 * running ball, else the world origin.
 */
using UnityEngine;

public class CameraMovePivot : MonoBehaviour {

    public PieceControl pieceControlScript;
	public GameObject CameraObject;
	public PlayerControl oPlayerControl;
	public BallControl oBallControl;
	public float speed = 1;

	// Update is called once per frame
	void Update () {
		if (VBRGlobal.oPlatform != default(VBRGlobal.Platform)) {
			Vector3 v3Position = Vector3.zero;
			if (pieceControlScript.tCurrentSelection)
				v3Position = pieceControlScript.tCurrentSelection.position;
			else if (oBallControl.bBallRunning)
				v3Position = oBallControl.oCurrentBallBehaviour.tTransform.position;

			// Moves deltaTime*speed of the remaining gap per frame, about 1/60 at speed 1 and 60
			// fps; Lerp caps this at 1.
			CameraObject.transform.position = Vector3.Lerp (CameraObject.transform.position,v3Position, Time.deltaTime *speed);
		}
	}

}
