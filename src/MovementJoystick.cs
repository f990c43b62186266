/*
 * An on-screen joystick that moves the selected piece through PieceControl. OnDrag moves this
 * handle within MovementRange pixels of its rest position. Every frame, Update turns the handle's
 * offset into a movement on the plane GridCameraAxis reported at pointer down, and speeds up while
 * the handle sits at the rim. On release, it hides the collider plane, snaps the piece to the grid
 * and returns the handle to rest.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MovementJoystick : MonoBehaviour ,IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	
	
	public int MovementRange = 100;
	private Vector3 m_StartPos;
	
	

	private PieceControl oPieceControl;
	private VBRGlobal.PlaneAxis oCurrentPlaneAxis = VBRGlobal.PlaneAxis.ZXf;
	public GridCameraAxis oGridCameraAxis;
	

	private float fJoystickDeadZone; //controller float from -1 to 1 so anything less than this removes movement
	
	public int iTouchDownIndex = -1; //-1 is an invalid number

	public bool bMoving = false;

	private float fMovementSpeedMax = 4.0f;
	private float fMovementSpeedOriginal = 2.0f;
	private float fMovementSpeedIncreaseRate = 0.5f;
	private float fMovementSpeed;


	void Start()
	{
		m_StartPos = transform.position;

		oPieceControl = GameObject.Find ("ControlObject").GetComponent<PieceControl> ();

	}


	void UpdatePiecePosition(Vector3 value)
	{
		// Gives roughly -1 to 1 per axis, with the sign flipped. For example, a handle 100 px
		// right of start with MovementRange 100 gives x = -1, and GetJoystickMovement negates it
		// back to +1.
		Vector3 vOffset = (m_StartPos-value)/MovementRange;


		// At the rim (magnitude above 0.99), speed grows by 0.5 per second until it reaches at
		// least 4; the check comes before the add, so it can end slightly above 4. Anywhere inside
		// the rim resets it to 2.
		if ( vOffset.magnitude > 0.99f ) 
		{
			if(fMovementSpeed < fMovementSpeedMax) 
			{
				fMovementSpeed += (fMovementSpeedIncreaseRate * Time.deltaTime);
			}
		} 
		else 
		{
			fMovementSpeed = fMovementSpeedOriginal;
		}

		float fTimeMultiplier = fMovementSpeed * Time.deltaTime;

		Vector3 vNewMovement = new Vector3();
		// Each plane maps the two screen axes onto two world axes. Every b case inverts exactly
		// one axis compared with its f case.
		switch(oCurrentPlaneAxis)
		{
		case VBRGlobal.PlaneAxis.XYf:
			vNewMovement.x = GetJoystickMovement(vOffset.x) * fTimeMultiplier;
			vNewMovement.y = GetJoystickMovement(vOffset.y) * fTimeMultiplier;
			break;
		case VBRGlobal.PlaneAxis.XYb:
			vNewMovement.x = -1.0f * GetJoystickMovement(vOffset.x) * fTimeMultiplier;
			vNewMovement.y = GetJoystickMovement(vOffset.y) * fTimeMultiplier;
			break;
		case VBRGlobal.PlaneAxis.ZXf:
			vNewMovement.x = -1.0f * GetJoystickMovement(vOffset.y) * fTimeMultiplier;
			vNewMovement.z = GetJoystickMovement(vOffset.x) * fTimeMultiplier;
			break;
		case VBRGlobal.PlaneAxis.ZXb:
			vNewMovement.x = GetJoystickMovement(vOffset.y) * fTimeMultiplier;
			vNewMovement.z = GetJoystickMovement(vOffset.x) * fTimeMultiplier;
			break;
		case VBRGlobal.PlaneAxis.YZf:
			vNewMovement.y = GetJoystickMovement(vOffset.y) * fTimeMultiplier;
			vNewMovement.z = GetJoystickMovement(vOffset.x) * fTimeMultiplier;
			break;
		case VBRGlobal.PlaneAxis.YZb:
			vNewMovement.y = GetJoystickMovement(vOffset.y) * fTimeMultiplier;
			vNewMovement.z = -1.0f *  GetJoystickMovement(vOffset.x) * fTimeMultiplier;
			break;
		}

		// The flag is true only for the ZX planes. It makes MoveSelected treat the vector as
		// camera-aligned local directions rather than a localPosition offset.
		oPieceControl.MoveSelected( vNewMovement, (oCurrentPlaneAxis == VBRGlobal.PlaneAxis.ZXf || oCurrentPlaneAxis == VBRGlobal.PlaneAxis.ZXb) );

	}

	private float GetJoystickMovement(float fAxisValue)
	{
		// fJoystickDeadZone is not assigned in this class, so it stays 0. Both branches negate, so
		// any nonzero input returns -fAxisValue.
		if (fAxisValue > fJoystickDeadZone) 
		{
			return -1.0f * fAxisValue;
		}
		else if (fAxisValue < -fJoystickDeadZone) 
		{
			return -1.0f * fAxisValue;
		} 
		else 
		{
			return 0.0f;
		}
	}

	void Update()
	{
		// Runs every frame even when untouched. At rest the offset is zero, so MoveSelected
		// receives a zero vector and speed stays at its original value.
		UpdatePiecePosition(transform.position);
	}

	public void OnDrag(PointerEventData data)
	{
		Vector3 vTempDirection = Vector3.zero;
		// The delta is truncated to whole pixels, and z stays at m_StartPos.z.
		vTempDirection.x = (int)(data.position.x - m_StartPos.x);
		vTempDirection.y = (int)(data.position.y - m_StartPos.y);

		
		// Keeps the handle on a disc of radius MovementRange. For example, a drag of (300, 400)
		// with range 100 is clamped to (60, 80).
		transform.position = (Vector3.ClampMagnitude(vTempDirection, MovementRange) + m_StartPos);

	}
	
	public void OnPointerUp(PointerEventData data)
	{
		oPieceControl.HideSelectedColliderPlane ();
		oPieceControl.SnapSelectedToGrid ();
		transform.position = m_StartPos;
		// Feeding the rest position resets speed to the original value and sends a zero move after
		// the snap.
		UpdatePiecePosition (m_StartPos);
		bMoving = false;
	}

	public void ResetJoystickPosition(Vector3 pos)
	{
		m_StartPos = pos;
		transform.position = pos;
	}
	
	
	public void OnPointerDown(PointerEventData data)
	{

		if (VBRGlobal.oPlatform == VBRGlobal.Platform.MOBILE && Input.touches.Length > 0) 
		{
			// Records the index of the newest touch.
			iTouchDownIndex = Input.touches.Length - 1;
		}

		// The plane is read once per press, so turning the camera mid-drag does not remap the axes
		// until the next press.
		oCurrentPlaneAxis = oGridCameraAxis.GetAxes ();
		oPieceControl.ShowSelectedColliderPlane ();
		fMovementSpeed = fMovementSpeedOriginal;
		bMoving = true;
	}



}
