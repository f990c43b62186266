/*
 * Rotates a camera pivot from touch swipes, mouse drags or WASD keys. While the camera moves, it
 * shows a collider plane on one of six sides and hides that side's guide. Each physics tick,
 * FixedUpdate clamps and decays velocity, adds new input and passes it to UpdateAxis, where x is
 * pitch and y is yaw in degrees per tick. The plane section then shows, moves or hides the plane,
 * and bThisTUrnedOnPlane records that this object enabled the plane, so it moves or hides only a
 * plane it turned on.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeCamera : MonoBehaviour 
{
	public GameObject CameraPivot;

	bool bSwipeStarted = false;
	Vector2 vSwipeStartPos;
	Vector2 vLastMousePos;

	[Header("Object References")]
	public float speed = 0.1f;
	public PlayerControl oPlayerControl;

	public Vector3 velocity;
	public float drag = 0.0f;

	public Vector2 MousePos;
	public MeshRenderer oColliderPlane;
	public MeshCollider oColliderPlaneCollider;
	public BallControl oBallControl;
	public GridCameraAxis oGridCameraAxis;

	float fSwipeDrag = 40.0f;
	float fSwipeSpeed = 2.0f;

	public MeshRenderer oLeftGuide;
	public MeshRenderer oRightGuide;
	public MeshRenderer oTopGuide;
	public MeshRenderer oBottomGuide;
	public MeshRenderer oFrontGuide;
	public MeshRenderer oBackGuide;

	/// <summary>
	/// Objects registered with UILock. While any is listed, touch swipes and their decay are
	/// skipped. The list keeps duplicates and Remove drops only one, so each UILock needs its own
	/// UIUnlock.
	/// </summary>
	List<GameObject> oUILocks = new List<GameObject>();
	public float ClampCameraSpeed = 5.0f;
	public MovementJoystick oMovementJoystickRight;

	public bool bThisTUrnedOnPlane = false;

	public void UILock(GameObject a_oObject){oUILocks.Add(a_oObject);}
	public void UIUnlock(GameObject a_oObject){oUILocks.Remove(a_oObject);}

	bool bMovingCamera = false;

	// FixedUpdate is called once per physics tick
	void FixedUpdate()
	{
		bMovingCamera = false;

		// Both axes are capped at ±ClampCameraSpeed degrees per tick before decay, which limits
		// how far a fast swipe carries over.
		velocity.y = Mathf.Clamp(velocity.y, -ClampCameraSpeed, ClampCameraSpeed);
		velocity.x = Mathf.Clamp(velocity.x, -ClampCameraSpeed, ClampCameraSpeed);

		if (VBRGlobal.oPlatform == VBRGlobal.Platform.PC)
		{
			// On PC, any speed within ±1 is zeroed each tick and larger speeds shrink by drag.
			// With drag at its default of 0, a speed above 1 is kept.
			if (velocity.x > 1.0f)
			{
				velocity.x -= drag;
			}
			else if (velocity.x < -1.0f)
			{
				velocity.x += drag;
			}
			else
			{
				velocity.x = 0.0f;
			}
			
			if (velocity.y > 1.0f)
			{
				velocity.y -= drag;
			}
			else if (velocity.y < -1.0f)
			{
				velocity.y += drag;
			}
			else
			{
				velocity.y = 0.0f;
			}
		
			// With the default speed of 0.1, each key adds 2 * 0.1 / 5 = 0.04. Because values
			// under 1 were just zeroed, a held key turns the pivot at a steady 0.04 degrees per
			// tick.
			CheckKeyboardInputs();
		}
		else
		{
			if (oUILocks.Count == 0)
			{
				if (velocity.x > 0.0f)
				{
					// Decay is scaled by the physics step. With a 0.02 s step, 40 * 0.02 takes 0.8
					// off per tick, and the value stops at zero instead of crossing it.
					velocity.x -= fSwipeDrag * Time.deltaTime;
					if (velocity.x < 0.0f)
					{
						velocity.x = 0.0f;
					}
				}
				else if (velocity.x < 0.0f)
				{
					velocity.x += fSwipeDrag * Time.deltaTime;
					if (velocity.x > 0.0f)
					{
						velocity.x = 0.0f;
					}
				}
				
				if (velocity.y > 0.0f)
				{
					velocity.y -= fSwipeDrag * Time.deltaTime;
					if (velocity.y < 0.0f)
					{
						velocity.y = 0.0f;
					}
				}
				else if (velocity.y < 0.0f)
				{
					velocity.y += fSwipeDrag * Time.deltaTime;
					if (velocity.y > 0.0f)
					{
						velocity.y = 0.0f;
					}
				}
				
				// A swipe counts with at most one touch, or with two touches when the right
				// movement joystick is moving. This way, a finger on that joystick does not block
				// camera swipes.
				if (Input.GetMouseButton(0) && ((Input.touchCount <= 1) || (Input.touchCount == 2 && oMovementJoystickRight.bMoving)))
				{
					Vector2 vCurrentMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				
					if (!bSwipeStarted)
					{
						// The first sample zeroes velocity and sets the last position to the
						// current one, so the opening tick adds no movement.
						velocity = Vector3.zero;
						vSwipeStartPos = vCurrentMousePos;
						vLastMousePos = vSwipeStartPos;
						bSwipeStarted = true;
					}
					
					Vector2 vDiff = vCurrentMousePos - vLastMousePos;
					// Horizontal drag turns yaw and vertical drag turns pitch, inverted. For
					// example, 50 px to the right adds 2 to velocity.y.
					velocity.y += vDiff.x/25.0f;
					velocity.x += vDiff.y/20.0f * -1.0f;
					
					vLastMousePos = vCurrentMousePos;
					
					bMovingCamera = true;
				}
				else
				{
					if (bSwipeStarted)
					{
						bSwipeStarted = false;
					}

				}

				// Called on every unlocked tick, even when velocity is zero.
				UpdateAxis(velocity);
			}
		}
		

		// This whole section is skipped while VBRGlobal.bRunLinker is set.
		if (!VBRGlobal.bRunLinker)
		{
			if (bMovingCamera)
			{
				if (bThisTUrnedOnPlane)
				{
					UpdateColliderPlane();
				}
				else
				{
					TurnOnColliderPlane();
				}
			}
			else
			{
				HideColliderPlane();
			}
			
			// A running ball takes precedence: the plane is hidden even if it was just shown this
			// tick.
			if (oBallControl.bBallRunning && bThisTUrnedOnPlane)
			{
				HideColliderPlane();
			}
		}
	}

	void TurnOnColliderPlane()
	{
		// Turns on the plane only if it is off and no ball is running. A plane enabled elsewhere
		// is left alone, so bThisTUrnedOnPlane stays false.
		if (!oBallControl.bBallRunning && !oColliderPlane.enabled)
		{
			UpdateColliderPlane();
			oColliderPlane.enabled = true;
			oColliderPlaneCollider.enabled = true;

			bThisTUrnedOnPlane = true;
		}
	}

	public void UpdateColliderPlane()
	{
		if (bThisTUrnedOnPlane)
		{
			Vector3 vPos = Vector3.zero;
			Vector3 vAngle = Vector3.zero;

			TurnOnGuides();

			// The plane goes 5 units out on the side given by the axis, and that side's guide is
			// hidden. An axis that matches no case leaves the plane at the origin with zero
			// rotation.
			VBRGlobal.PlaneAxis oAxis = oGridCameraAxis.GetAxes();
			if (oAxis == VBRGlobal.PlaneAxis.XYf)
			{
				oBackGuide.enabled = false;

				vPos = new Vector3(0.0f, 0.5f,5.0f);
				vAngle = new Vector3(90.0f,180.0f,0.0f);
			}
			if (oAxis == VBRGlobal.PlaneAxis.XYb)
			{
				oFrontGuide.enabled = false;

				vPos = new Vector3(0.0f, 0.5f,-5.0f);
				vAngle = new Vector3(270.0f, 180.0f, 0.0f);
			}
			else if (oAxis == VBRGlobal.PlaneAxis.YZf)
			{
				oLeftGuide.enabled = false;

				vPos = new Vector3(-5.0f, 0.5f, 0.0f);
				vAngle = new Vector3(0.0f, 180.0f, 90.0f);
			}
			else if (oAxis == VBRGlobal.PlaneAxis.YZb)
			{
				oRightGuide.enabled = false;
				
				vPos = new Vector3(5.0f, 0.5f, 0.0f);
				vAngle = new Vector3(180.0f, 180.0f, 270.0f);
			}
			else if (oAxis == VBRGlobal.PlaneAxis.ZXf)
			{
				oBottomGuide.enabled = false;
				
				vPos = new Vector3(0.0f, -5.0f, 0.0f);
				vAngle = new Vector3(0.0f, 180.0f, 0.0f);
			}
			else if (oAxis == VBRGlobal.PlaneAxis.ZXb)
			{
				oTopGuide.enabled = false;
				
				vPos = new Vector3(0.0f, 5.0f, 0.0f);
				vAngle = new Vector3(180.0f, 0.0f, 0.0f);
			}
			
			oColliderPlane.transform.position = vPos;
			oColliderPlane.transform.eulerAngles = vAngle;
		}
	}

	void TurnOnGuides()
	{
		oLeftGuide.enabled = true;
		oRightGuide.enabled = true;
		oTopGuide.enabled = true;
		oBottomGuide.enabled = true;
		oFrontGuide.enabled = true;
		oBackGuide.enabled = true;
	}

	public void HideColliderPlane()
	{
		if (bThisTUrnedOnPlane && oColliderPlane.enabled)
		{
			// While the right movement joystick is moving, the plane stays visible, but ownership
			// is released either way, so this object will not hide it later. Only the renderer is
			// turned off here; the collider is left as it is.
			if (!oMovementJoystickRight.bMoving)
			{
				oColliderPlane.enabled = false;
				TurnOnGuides();
			}
			bThisTUrnedOnPlane = false;
		}
	}

	void CheckKeyboardInputs()
	{
		if (Input.GetKey("w"))
		{
			velocity.x += fSwipeSpeed * speed/5.0f;
			bMovingCamera = true;
		}
		if (Input.GetKey("a"))
		{
			velocity.y += fSwipeSpeed * speed/5.0f;
			bMovingCamera = true;
		}
		if (Input.GetKey("s"))
		{
			velocity.x -= fSwipeSpeed * speed/5.0f;
			bMovingCamera = true;
		}
		if (Input.GetKey("d"))
		{
			velocity.y -= fSwipeSpeed * speed/5.0f;
			bMovingCamera = true;
		}
		// Applied once a tick, whichever keys are held.
		if (bMovingCamera)
		{
			UpdateAxis(velocity);
		}
	}

	void UpdateAxis(Vector3 value)
	{
		float XAxis = CameraPivot.transform.eulerAngles.x + value.x;

		// eulerAngles.x reads in the range 0 to 360, so pitch is held outside the band between 85
		// and 275, which is ±85 degrees. For example, 84 + 3 becomes 85, and 276 - 3 becomes 275.
		if (XAxis > 85.0f)
		{
			if (XAxis < 180.0f)
			{	
				XAxis = 85;
			}
			else if (XAxis < 275.0f)
			{
				XAxis = 275;
			}
		}

		if (value.x > 0 || value.y > 0)
		{
			bMovingCamera = true;
		}

		// Yaw is unlimited, and roll is kept as it is.
		CameraPivot.transform.eulerAngles = new Vector3(XAxis, CameraPivot.transform.eulerAngles.y + value.y, CameraPivot.transform.eulerAngles.z);
	}
}
