/*
 * Moves Camera1 every frame toward whichever of two positions RotateCamera last chose, lerping
 * both position and rotation.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public GameObject Camera1;
    public GameObject CameraTarget;
    public GameObject Position1;
    public GameObject Position2;
    private float fLerpTime;
    private int CameraPosition = 1;
    private float fCameraRotateSpeed = 1;

    void Update()
    {
        // fLerpTime is never reset, so after about one second at speed 1 the clamped t reaches 1
        // and the camera sits exactly on its target.
        fLerpTime += Time.deltaTime * fCameraRotateSpeed;
        Camera1.transform.position = Vector3.Lerp(Camera1.transform.position, CameraTarget.transform.position, fLerpTime);
        Camera1.transform.rotation = Quaternion.Lerp(Camera1.transform.rotation, CameraTarget.transform.rotation, fLerpTime);
    }

    public void RotateCamera()
    {
        // Alternates targets: the first call picks Position1, the next Position2.
        if (CameraPosition == 1)
        {
            CameraTarget = Position1;
            CameraPosition++;
        }
        else if (CameraPosition == 2)
        {
            CameraTarget = Position2;
            CameraPosition = 1;
        }
    }
}
