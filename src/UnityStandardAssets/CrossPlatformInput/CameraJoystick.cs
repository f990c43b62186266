/*
 * Turns CameraPivot each frame from the cross-platform joystick, scaled by fSpeed. The vertical
 * axis changes pitch and the horizontal axis yaws in the opposite direction.
 */
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class CameraJoystick : MonoBehaviour
    {
        //USING MOBILE INPUT

        public GameObject CameraPivot;

        public float fSpeed = 1;

        void Update()
        {
            float fJHorizontal = CrossPlatformInputManager.GetAxis("Horizontal");
            float fJVertical = CrossPlatformInputManager.GetAxis("Vertical");

            float fClampedFloat = CameraPivot.transform.eulerAngles.x + (fJVertical * fSpeed);

            // eulerAngles.x reads 0–360, so pitch is kept outside the 85–275 band. For example, 84
            // + 3 = 87 becomes 85, and 276 − 3 = 273 becomes 275.
            if (fClampedFloat > 85)
            {
                if (fClampedFloat < 180)
                {
                    fClampedFloat = 85;
                }
                else if (fClampedFloat < 275)
                {
                    fClampedFloat = 275;
                }
            }

            CameraPivot.transform.eulerAngles =
               new Vector3(fClampedFloat,
                    CameraPivot.transform.eulerAngles.y + (fJHorizontal * -1 * fSpeed),
                    CameraPivot.transform.eulerAngles.z);
        }
    }
}
