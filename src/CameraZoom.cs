using UnityEngine;

public class CameraZoom : MonoBehaviour
{
    public MovementJoystick oMovementJoystickRight;

    // Zoom speed for touch devices
    public float TouchZoomSpeed = 0.5f;

    // Zoom speed for desktop
    public float MouseWheelZoomSpeed = 0.5f;

    public float fMaxZoom = -5f;
    public float fMinZoom = -15f;

    void Update()
    {
        // Pinch zoom is ignored while the right joystick is moving, so the two gestures do not
        // fight.
        if (Input.touchCount == 2 &&
            !oMovementJoystickRight.bMoving)
        {

            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float touchDeltaMagDiff = prevTouchDeltaMag - touchDeltaMag;

            // Z is clamped between -15 and -5, and x and y are always reset to zero.
            transform.localPosition = new Vector3(0f, 0f, Mathf.Clamp(transform.localPosition.z + touchDeltaMagDiff * -TouchZoomSpeed, fMinZoom, fMaxZoom));
        }
        // Zoom with the mouse wheel on the desktop.
        transform.localPosition = new Vector3(0f, 0f, Mathf.Clamp(transform.localPosition.z + Input.GetAxis("Mouse ScrollWheel") * MouseWheelZoomSpeed, fMinZoom, fMaxZoom));
    }

}
