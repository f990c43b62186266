/*
 * Shows an on-screen joystick wherever a press starts outside the GUI and turns the camera by the
 * drag: the base stays at the press point, the stick follows the pointer, and each frame the
 * offset rotates camera pitch and yaw.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandardAssets.CrossPlatformInput
{
    internal class HiddenJoystick : MonoBehaviour {
		public float speed = 1;

		float rot_speed;

		Vector3 m_StartPos;

		Vector3 JoystickBase;
		Vector3 JoystickStick;

		public bool Touched;

		public int MovementRange = 100;

		public GameObject Joystick_Base;
		public GameObject Joystick_Stick;

		public EventSystem ES;

		public bool BeingDragged;

		public GameObject oMainCamera;

	    // Use this for initialization
	    void Start () {
			m_StartPos = Joystick_Base.transform.position;
		}
	
		// Update is called once per frame
		void Update () {

			// Pointer id 0 covers the first touch and the no-argument call the mouse; once Touched
			// is set, a drag continues even over GUI.
			bool bIsTouchingGUI = (ES.IsPointerOverGameObject(0) || ES.IsPointerOverGameObject());

			if(Input.GetMouseButton(0) && (!bIsTouchingGUI || Touched))
			{ 
					Joystick_Base.SetActive(true);
					if(!Touched)
                    {
					    JoystickBase = Input.mousePosition;
					    Joystick_Base.transform.position = JoystickBase;
					    Touched = true;
					    Joystick_Stick.SetActive(true);
					}
					JoystickStick = Input.mousePosition;
					Joystick_Stick.transform.position = JoystickStick;
					BeingDragged = true;
			}
			else
			{
				Joystick_Base.SetActive(false);
				Joystick_Stick.SetActive(false);
				Touched = false;
				BeingDragged = false;
			}


			if(BeingDragged)
			{
				Joystick_Stick.transform.position = Input.mousePosition;
				Vector3 LocationInButtonJoy = Joystick_Stick.transform.position;

				UpdateVirtualAxes(LocationInButtonJoy);
			}
		}

	   void UpdateVirtualAxes(Vector3 value) {
		    // Offset is measured from where the press began.
		    var delta = JoystickBase - value;
			delta.y = -delta.y;
			// Scales the offset, e.g. base (100,100), pointer (150,80) and range 100 give x -0.5
			// and y -0.2, added to yaw and pitch times speed each frame.
			delta /= MovementRange;

			float fCurRotX = oMainCamera.transform.eulerAngles.x;
			fCurRotX += delta.y*speed;

			// Pitch is held at 85 downward and 275 upward, e.g. 90 becomes 85.
			if(fCurRotX > 85 && fCurRotX < 180)
			{
				fCurRotX = 85;
			}
			else if(fCurRotX < 275 && fCurRotX >= 180)
			{
				fCurRotX = 275;
			}


			oMainCamera.transform.eulerAngles = new Vector3(fCurRotX, oMainCamera.transform.eulerAngles.y + delta.x*speed, oMainCamera.transform.eulerAngles.z);
	   }
    }
}
