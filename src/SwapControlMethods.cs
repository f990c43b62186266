/*
 * Applies and saves the player's control scheme and handedness. Start reapplies the saved scheme
 * from ExternalFiles without saving it again and sets the left-hand toggle from the saved value.
 * For each of the three named schemes, exactly one of the two camera components on SwipeCamera is
 * enabled and the two joystick groups are shown or hidden. The chosen scheme is also written to
 * VBRGlobal.oControls.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwapControlMethods : MonoBehaviour 
{
	[Header("Stored objects to turn on/off")]
	public GameObject SwipeCamera;
	public GameObject JoystickCameraStick;
	public GameObject JoystickPiecemovement;
	public GameObject JoystickCameraParent;
	public GameObject JoystickPiecemovParent;

	[Header("Left Hand options")]
	public ExternalFiles oExternalfiles;
	public GameObject RightPosition;
	public GameObject LeftPosition;
	PlayerControl playerControl;
	public Toggle oLeftHand;

	// Use this for initialization
	void Start () 
	{
		playerControl = gameObject.GetComponent<PlayerControl>();

		SwapControls(oExternalfiles.GetControls(), false);

		oLeftHand.isOn = oExternalfiles.LeftHanded();
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public void SwapLeftHandMode()
	{
		// The toggle state is saved first and then read back through LeftHanded, so the joystick
		// placement follows the stored value.
		oExternalfiles.SaveHandedness(oLeftHand.isOn);
		if (oExternalfiles.LeftHanded())
		{
			// Left-handed mode puts the camera stick at RightPosition and the movement stick at
			// LeftPosition. The movement joystick is reset to its new spot before its transform is
			// moved there.
			JoystickCameraStick.transform.position = RightPosition.transform.position;
			JoystickPiecemovement.GetComponent<MovementJoystick>().ResetJoystickPosition(LeftPosition.transform.position);
			JoystickPiecemovement.transform.position = LeftPosition.transform.position;
		}
		else
		{
			JoystickCameraStick.transform.position = LeftPosition.transform.position;
			JoystickPiecemovement.GetComponent<MovementJoystick>().ResetJoystickPosition(RightPosition.transform.position);
			JoystickPiecemovement.transform.position = RightPosition.transform.position;
		}
	}

	public void SwapControlsButtons(int a_iNumber)
	{
		// The button number is cast straight to the enum, so buttons must pass the enum's numeric
		// values. A number that matches no scheme only sets the global value and saves it.
		SwapControls((VBRGlobal.Controls)(a_iNumber));
	}

	void SwapControls(VBRGlobal.Controls a_oControls, bool bSave = true)
	{
		if (playerControl == null)
		{
			playerControl = gameObject.GetComponent<PlayerControl>();
		}

		// Joystick placement is reapplied from the saved handedness on every scheme change, in the
		// same way as in SwapLeftHandMode.
		if (oExternalfiles.LeftHanded())
		{
			JoystickCameraStick.transform.position = RightPosition.transform.position;
			JoystickPiecemovement.GetComponent<MovementJoystick>().ResetJoystickPosition(LeftPosition.transform.position);
			JoystickPiecemovement.transform.position = LeftPosition.transform.position;
		}
		else
		{
			JoystickCameraStick.transform.position = LeftPosition.transform.position;
			JoystickPiecemovement.GetComponent<MovementJoystick>().ResetJoystickPosition(RightPosition.transform.position);
			JoystickPiecemovement.transform.position = RightPosition.transform.position;
		}

		VBRGlobal.oControls = a_oControls;
		
		// NORMAL depends on the platform. On PC it uses the swipe camera with no joysticks;
		// elsewhere it uses the camera joystick with no movement joystick.
		if (VBRGlobal.oControls == VBRGlobal.Controls.NORMAL)
		{
			if (VBRGlobal.oPlatform == VBRGlobal.Platform.PC)
			{
				SwipeCamera.GetComponent<UnityStandardAssets.CrossPlatformInput.CameraJoystick>().enabled = false;
				SwipeCamera.GetComponent<SwipeCamera>().enabled = true;
				JoystickCameraParent.SetActive(false);
				JoystickPiecemovParent.SetActive(false);
			}
			else
			{
				SwipeCamera.GetComponent<UnityStandardAssets.CrossPlatformInput.CameraJoystick>().enabled = true;
				SwipeCamera.GetComponent<SwipeCamera>().enabled = false;
				JoystickCameraParent.SetActive(true);
				JoystickPiecemovParent.SetActive(false);
			}
		}
		else if (VBRGlobal.oControls == VBRGlobal.Controls.JOYSTICKANDSWIPE)
		{
			SwipeCamera.GetComponent<UnityStandardAssets.CrossPlatformInput.CameraJoystick>().enabled = false;
			SwipeCamera.GetComponent<SwipeCamera>().enabled = true;
			JoystickCameraParent.SetActive(false);
			JoystickPiecemovParent.SetActive(true);
		}
		else if (VBRGlobal.oControls == VBRGlobal.Controls.TWINSTICKS)
		{
			SwipeCamera.GetComponent<UnityStandardAssets.CrossPlatformInput.CameraJoystick>().enabled = true;
			SwipeCamera.GetComponent<SwipeCamera>().enabled = false;
			JoystickCameraParent.SetActive(true);
			JoystickPiecemovParent.SetActive(true);
		}

		// Start passes false, so loading the saved settings does not write them back.
		if (bSave)
		{
			oExternalfiles.SavePreferredControls(VBRGlobal.oControls);
		}
	}

}
