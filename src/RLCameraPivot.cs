/*
 * Each frame, moves the camera object part of the way toward the current ball, so it trails the
 * ball smoothly.
 */
using UnityEngine;

public class RLCameraPivot : MonoBehaviour
{
    public GameObject CameraObject;

    public RLBallControl oRLBallControl;

    public float speed = 1f;

    void Update()
    {
        Vector3 pos = oRLBallControl.oCurrentBallBehaviour.tTransform.position;
        // Each frame closes the fraction deltaTime*speed of the remaining gap, e.g. about 1/60 at
        // speed 1 and 60 fps; Lerp clamps values above 1, so the camera snaps onto the ball.
        CameraObject.transform.position = Vector3.Lerp(CameraObject.transform.position, pos, Time.deltaTime * speed);
    }
}
