/*
 * Manages the single selected piece in the editor: selection, material highlighting, guide lines,
 * physics and speed sliders, movement, snapping, rotation and deletion. SetSelected and
 * ClearSelected switch tCurrentSelection together with its cached SnappingUnits. Update recolours
 * the selection each frame from the piece's PieceMaterialStorage, and restores the previous
 * piece's colour when the selection changes by another route. Moves from MovementJoystick briefly
 * turn the piece toward the camera, translate it, clamp it to the grid, then restore its rotation.
 * Most edits end with oPlayerControl.SaveStep(true).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PieceControl : MonoBehaviour 
{

	//variables
	public Transform tCurrentSelection;
	/// <summary>
	/// Set only by SetSelected and cleared by ClearSelected. The snapping and collider-plane
	/// methods use it as their selection test.
	/// </summary>
	private SnappingUnits oCurrentSelectionSnappingUnits;

	//references
	public GameObject colliderPlane;
	public GameObject prefab1;
	public BallControl oBallControl;
	public PlayerControl oPlayerControl;
	private LineRenderer oGuideLineX;
	private LineRenderer oGuideLineY;
	private LineRenderer oGuideLineZ;
	public GameObject oJoyStickMovement;
	public GameObject oHideWhenNoSelected;
	private Transform oCameraTransform;

	public Button oSwitchVariationButton;
	public Image iSwitchVariationImage;
	public Slider oBounciness;
	public Slider oFriction;
	public Slider oSpeed;
	public Material mDefault;
	public Material mSelected;
	public Material mRedMaterial;
	/// <summary>
	/// The piece whose materials are currently loaded into mDefault, mSelected and mRedMaterial.
	/// Update compares it with tCurrentSelection to detect a selection change.
	/// </summary>
	Transform tStoredSelection;
	private float timer;
	private PieceMaterialStorage MatStorage;

	/// <summary>
	/// Guards a one-time material load in Update, for a selection that is present before
	/// SetSelected has run.
	/// </summary>
	private bool RunOnce = false;


	public Transform GetCurrentSelection()
	{
		return tCurrentSelection;
	}



	// START FUNCTIONS
	// ***************************************************************************
	void Awake()
	{
		// These objects must exist under these exact names. Otherwise GameObject.Find returns null
		// and the chained call throws.
		oGuideLineX = GameObject.Find ("GuideLineX").GetComponent<LineRenderer> ();
		oGuideLineY = GameObject.Find ("GuideLineY").GetComponent<LineRenderer> ();
		oGuideLineZ = GameObject.Find ("GuideLineZ").GetComponent<LineRenderer> ();
		oCameraTransform = GameObject.Find ("cameraPivot").transform;
		//hide the object to be clear incase level begins with a piece selected
		oHideWhenNoSelected.SetActive (false);
	}

	void Update()
	{
		if (tCurrentSelection) 
		{
			
			//store the material and switch the color
			if(!RunOnce)
			{
				// The selected piece must carry PieceMaterialStorage, SnappingUnits and a
				// Renderer, because Update reads all three every frame.
				MatStorage = tCurrentSelection.gameObject.GetComponent<PieceMaterialStorage>();
				mDefault = MatStorage.Default;
				mSelected = MatStorage.Selected;
				mRedMaterial = MatStorage.Intersecting;
				tStoredSelection = tCurrentSelection;
				RunOnce = true;
			}
			
			if(tStoredSelection == null) //fix for hidden bugs
			{
				tStoredSelection = tCurrentSelection;
			}
			
			// A selection change that bypassed SetSelected lands here. The old piece gets its red
			// or default material back before the new piece's materials are loaded.
			if ( tStoredSelection.Equals ( tCurrentSelection) == false) 
			{
				
				
				if(tStoredSelection.gameObject.GetComponent<SnappingUnits>()._intersecting > 0)
				{
					tStoredSelection.gameObject.GetComponent<Renderer>().material = mRedMaterial; //put the current selection in its correct color state
				}
				else
				{
					tStoredSelection.gameObject.GetComponent<Renderer>().material = mDefault; //put the current selection in its correct color state
				}
				
				MatStorage = tCurrentSelection.gameObject.GetComponent<PieceMaterialStorage>();
				mDefault = MatStorage.Default; //update the values for the next piece
				mSelected = MatStorage.Selected;
				mRedMaterial = MatStorage.Intersecting;
				tStoredSelection = tCurrentSelection;
				
			}
			
			// Reapplied every frame so the colour follows intersection changes while the piece
			// moves. Any intersection count above zero shows red; otherwise the selected material
			// is shown.
			if(tCurrentSelection.gameObject.GetComponent<SnappingUnits>()._intersecting > 0)
			{
				tCurrentSelection.gameObject.GetComponent<Renderer>().material = mRedMaterial;
			}
			else
			{
				tCurrentSelection.gameObject.GetComponent<Renderer>().material = mSelected;
			}
			
			
			//update the guidelines when position changes
			if (tCurrentSelection.position != vSelectedLastPosition) 
			{
				UpdateGuidelinePositions ();
				vSelectedLastPosition = tCurrentSelection.position;
			}
		} 
		else 
		{
			// Only X is checked, because SetSelected and this branch always toggle all three lines
			// together.
			if (oGuideLineX.gameObject.activeSelf) 
			{
				oGuideLineX.gameObject.SetActive (false);
				oGuideLineY.gameObject.SetActive (false);
				oGuideLineZ.gameObject.SetActive (false);
			}
		}
	}



	private Vector3 vSelectedLastPosition = new Vector3();

	private void UpdateGuidelinePositions()
	{
		// Each line spans 10 units centred on zero along its own axis and passes through the
		// piece. For example, a piece at (1,2,3) gets an X line from (5,2,3) to (-5,2,3).
		float fGuideLineLengthX = 10.0f;
		float fGuideLineLengthY = 10.0f;
		float fGuideLineLengthZ = 10.0f;

		//x
		oGuideLineX.SetPosition(0, new Vector3(fGuideLineLengthX / 2.0f, tCurrentSelection.position.y, tCurrentSelection.position.z));
		oGuideLineX.SetPosition(1, new Vector3(-1.0f * fGuideLineLengthX / 2.0f, tCurrentSelection.position.y, tCurrentSelection.position.z));
		//y
		oGuideLineY.SetPosition(0, new Vector3(tCurrentSelection.position.x, fGuideLineLengthY / 2.0f, tCurrentSelection.position.z));
		oGuideLineY.SetPosition(1, new Vector3(tCurrentSelection.position.x, -1.0f *  fGuideLineLengthY / 2.0f, tCurrentSelection.position.z));
		//z
		oGuideLineZ.SetPosition(0, new Vector3(tCurrentSelection.position.x, tCurrentSelection.position.y, fGuideLineLengthZ / 2.0f));
		oGuideLineZ.SetPosition(1, new Vector3(tCurrentSelection.position.x, tCurrentSelection.position.y, -1.0f *  fGuideLineLengthZ / 2.0f));
	}



	


	// ***************************************************************************
	// START FUNCTIONS



	// UI INPUT FUNCTIONS
	// ***************************************************************************
	public void NextVariationButton()
	{
		if (tCurrentSelection) 
		{
			// The intersection check is rerun for the new variation before the step is saved.
			tCurrentSelection.GetComponent<VariationSwitcher> ().ScrollUp ();
			tCurrentSelection.GetComponent<SnappingUnits> ().CheckIntersectionsExtend ();
			oPlayerControl.SaveStep(true);
		}
	}
	// ***************************************************************************
	// UI INPUT FUNCTIONS


	// selection control
	// ***************************************************************************
	public void SwitchPieceMovement(VBRGlobal.Platform a_oMovementType)
	{
		// Only DESKTOP and MOBILE toggle the joystick; any other value leaves it as it is.
		if (a_oMovementType == VBRGlobal.Platform.DESKTOP) 
		{
			oJoyStickMovement.SetActive(false);
		} 
		else if (a_oMovementType == VBRGlobal.Platform.MOBILE) 
		{
				oJoyStickMovement.SetActive(true);

		}
	}
	


	

	

	
	public void ClearSelected()
	{
		if (tCurrentSelection) 
		{
			// Gizmos, collider plane and colour are reset while the old piece is still referenced,
			// then the references are dropped.
			oCurrentSelectionSnappingUnits.HideColliderPlane ();
			tCurrentSelection.GetComponent<TransformGizmos> ().TurnOffGizmos ();

		//put the current selection in its correct color state	
		if(tCurrentSelection.gameObject.GetComponent<SnappingUnits>()._intersecting > 0)
		{
			// A deselected piece shows red if it is still intersecting, otherwise its default
			// material.
			tCurrentSelection.gameObject.GetComponent<Renderer>().material = mRedMaterial;
		}
		else
		{
			tCurrentSelection.gameObject.GetComponent<Renderer>().material = mDefault;
		}
			
			tCurrentSelection = null;
			oCurrentSelectionSnappingUnits = null;
			oHideWhenNoSelected.SetActive (false);
		}


	}



	public void SetSelected(Transform a_tSelected)
	{
		// Clearing first restores the previous piece's material, gizmos and collider plane before
		// the new piece is taken.
		ClearSelected ();
		tCurrentSelection = a_tSelected;
		oCurrentSelectionSnappingUnits = tCurrentSelection.GetComponent<SnappingUnits> ();
		tCurrentSelection.GetComponent<TransformGizmos> ().TurnOnTransformationOptionGizmo ();


		oHideWhenNoSelected.SetActive (true);
		

		// The button is enabled and fully opaque only for more than one variation. Otherwise it is
		// disabled at alpha 0.5, and the image keeps its RGB either way.
		if (tCurrentSelection.GetComponent<VariationSwitcher> ().Variations.Count > 1) 
		{
			oSwitchVariationButton.interactable = true;
			iSwitchVariationImage.color = new Color (iSwitchVariationImage.color.r, iSwitchVariationImage.color.g, iSwitchVariationImage.color.b, 1.0f);
		} 
		else 
		{
			oSwitchVariationButton.interactable = false;
			iSwitchVariationImage.color = new Color (iSwitchVariationImage.color.r, iSwitchVariationImage.color.g, iSwitchVariationImage.color.b, 0.5f);
		}
		

		oGuideLineX.gameObject.SetActive (true);
		oGuideLineY.gameObject.SetActive (true);
		oGuideLineZ.gameObject.SetActive (true);

		//store the material and switch the color
		MatStorage = tCurrentSelection.gameObject.GetComponent<PieceMaterialStorage>();
		mDefault = MatStorage.Default;
		mSelected = MatStorage.Selected;
		mRedMaterial = MatStorage.Intersecting;
		tStoredSelection = tCurrentSelection;
		
		if(tCurrentSelection.gameObject.GetComponent<SnappingUnits>()._intersecting > 0)
		{
			tCurrentSelection.gameObject.GetComponent<Renderer>().material = mRedMaterial;
		}
		else
		{
			tCurrentSelection.gameObject.GetComponent<Renderer>().material = mSelected;
		}

		

		/////////////
		//selection settings
		//wheels, bouncers, speed
		if(tCurrentSelection.name == "SpinningSpool")
		{
			oBounciness.gameObject.SetActive(false);
			oFriction.gameObject.SetActive(false);
			oSpeed.gameObject.SetActive(true);
			// The slider holds a scaled angular velocity: y / -200 for the spool and z / -40 for
			// the wheel. SpeedChanged applies the inverse, so slider 0.5 gives spool y = -100 and
			// wheel z = -20.
			oSpeed.value = tCurrentSelection.GetComponent<WaterWheelBehaviour>().eulerAngleVelocity.y/-200.0f;
		}
		else if(tCurrentSelection.name == "WaterWheel")
		{
			oBounciness.gameObject.SetActive(false);
			oFriction.gameObject.SetActive(false);
			oSpeed.gameObject.SetActive(true);
			oSpeed.value = tCurrentSelection.GetComponent<WaterWheelBehaviour>().eulerAngleVelocity.z/-40.0f;
		}
		else if(tCurrentSelection.GetComponent<MeshCollider>().material.name.Contains("Rubber"))
		{
			oBounciness.gameObject.SetActive(true);
			oFriction.gameObject.SetActive(false);
			oSpeed.gameObject.SetActive(false);
			oBounciness.value = tCurrentSelection.GetComponent<MeshCollider>().material.bounciness;
		}
		else
		{
			oBounciness.gameObject.SetActive(false);
			oFriction.gameObject.SetActive(true);
			oSpeed.gameObject.SetActive(false);
			oFriction.value = tCurrentSelection.GetComponent<MeshCollider>().material.staticFriction;
		}



	}

	public void BounciessChanged()
	{
		if (tCurrentSelection) 
		{
			// Reading Collider.material gives this collider its own material instance, so the
			// change affects only this piece.
			tCurrentSelection.GetComponent<MeshCollider> ().material.bounciness = oBounciness.value ;
			oPlayerControl.SaveStep(true);
		}
	}
	
	public void FrictionChanged()
	{
		if (tCurrentSelection) 
		{
			tCurrentSelection.GetComponent<MeshCollider> ().material.staticFriction = oFriction.value;
			// Both static and dynamic friction take the slider value, while SetSelected reads back
			// only static friction.
			tCurrentSelection.GetComponent<MeshCollider> ().material.dynamicFriction = oFriction.value;
			oPlayerControl.SaveStep(true);
		}
	}

	public void SpeedChanged()
	{
		if (tCurrentSelection) 
		{
			if(tCurrentSelection.name == "SpinningSpool")
			{
				tCurrentSelection.GetComponent<WaterWheelBehaviour>().eulerAngleVelocity.y = oSpeed.value * -200.0f;
			}
			else if(tCurrentSelection.name == "WaterWheel")
			{
				tCurrentSelection.GetComponent<WaterWheelBehaviour>().eulerAngleVelocity.z = oSpeed.value * -40.0f;
			}

			// Saves a step even when the piece is neither a spool nor a wheel.
			oPlayerControl.SaveStep(true);
		}
	}



	public void MoveY(float height)
	{
		if (tCurrentSelection) 
		{
			// A world-space vertical move with no grid clamp, snap or step save.
			tCurrentSelection.position += new Vector3 (0, height, 0);
		}
	}


	public void MoveSelected( Vector3 a_vMovement, bool bTopOrBottom )
	{
		if (tCurrentSelection) 
		{
			// Turns the piece to the camera pivot's yaw + 90 with no pitch or roll, so its local
			// axes follow the view during the move.
			TempRotateToCamera();


			//if alignment is on the x axis or the z axis then we need to use local space

			if ( bTopOrBottom ) 
			{
				// For the ZX planes, the vector is converted from the camera-aligned local axes
				// into world space. For other planes, it is added to localPosition, which is
				// relative to any parent.
				tCurrentSelection.position += tCurrentSelection.TransformDirection(a_vMovement);
			} 
			else 
			{

				tCurrentSelection.localPosition += a_vMovement;
			}


			// The clamp runs in the camera orientation, and then the guide cube follows the
			// clamped position.
			oCurrentSelectionSnappingUnits.KeepInGridBounds();
			tCurrentSelection.gameObject.GetComponent<GuideCubeHandler>().SetPosition(tCurrentSelection.position);


			// Restores the rotation saved by TempRotateToCamera, so the net effect is a
			// translation only.
			RotatePieceBack();
		}
	}

	public void SnapSelectedToGrid()
	{
		if (oCurrentSelectionSnappingUnits) //if no selection exists in scene then dont run
		{
			// The first colliding object with an "Out" child wins: the piece jumps to that point
			// and the loop stops. SnapToGrid then runs whether or not a target was found.
			for(int i = 0; i < oCurrentSelectionSnappingUnits.oIntersectionTriggerScript.oCollidingObjects.Count; i++ )
			{
				Transform tTarget = oCurrentSelectionSnappingUnits.oIntersectionTriggerScript.oCollidingObjects[i].FindChild("Out");

				//If not null then it means that it is currently snapped to a point and swinging is possible to here
				if(tTarget != null)
				{
					tCurrentSelection.position = tTarget.position;

					//ignore for wheel and spool rotation for piston direction swing
					if(!tTarget.parent.GetComponent<WaterWheelBehaviour>())
					{
						tCurrentSelection.rotation = tTarget.rotation;
					}


					break;
				}
			}
	
			oCurrentSelectionSnappingUnits.SnapToGrid();
		}
	}

	#region movementColliderPlane
	public void ShowSelectedColliderPlane()
	{
		if (oCurrentSelectionSnappingUnits) 
		{
			tCurrentSelection.gameObject.GetComponent<GuideCubeHandler>().TurnOnCubes(); //show the guide cubes
			oCurrentSelectionSnappingUnits.ShowColliderPlane();
		}
	}
	
	public void HideSelectedColliderPlane()
	{
		if (oCurrentSelectionSnappingUnits) 
		{
			tCurrentSelection.gameObject.GetComponent<GuideCubeHandler>().TurnOffCubes(); //hide the guide cubes
			oCurrentSelectionSnappingUnits.HideColliderPlane();
		}
	}
	
	#endregion movementColliderPlane
	
	#region cameraRotationFix
	Vector3 vTempOldAngles;
	void TempRotateToCamera()
	{
		
		// Saves the full rotation for RotatePieceBack, so the two calls must stay paired inside
		// one MoveSelected. For example, a camera pivot yaw of 30 gives the piece a yaw of 120.
		vTempOldAngles = tCurrentSelection.rotation.eulerAngles;
		Vector3 vAngles = vTempOldAngles;
		
		vAngles.y = 90.0f + oCameraTransform.rotation.eulerAngles.y;
		vAngles.x = 0;
		vAngles.z = 0;
		tCurrentSelection.eulerAngles  = vAngles;
		
	}
	
	void RotatePieceBack()
	{
		if(tCurrentSelection)
		{
			tCurrentSelection.eulerAngles = vTempOldAngles;
		}
	}
	#endregion cameraRotationFix

	public void Rotate90()
	{
		if (tCurrentSelection) 
		{
			// Each call turns the piece 45 degrees about world up, and the guide cube turns 45
			// degrees about its own Y. Intersections are rechecked before saving.
			tCurrentSelection.Rotate (0, 45.0f, 0, Space.World);
			tCurrentSelection.GetComponent<SnappingUnits> ().CheckIntersections (); //check if intersecting or not based off what the new roation is
			tCurrentSelection.GetComponent<GuideCubeHandler>().Guidecube.transform.Rotate(0,45,0);

			oPlayerControl.SaveStep(true);
		}
	}
	// ***************************************************************************
	// selection control
	
	
	
	// piece control
	// ***************************************************************************
	public void DestroySelected ()
	{
		// A current selection is required. Intersection bookkeeping and guide cubes are cleaned up
		// first, and the piece is unparented at once because Destroy takes effect only at the end
		// of the frame. That delay also lets ClearSelected still reset the object's gizmos and
		// material.
		tCurrentSelection.GetComponent<SnappingUnits> ().CheckIntersectionDelete ();
		tCurrentSelection.GetComponent<GuideCubeHandler> ().DestroyGuideCubes ();

		tCurrentSelection.parent = null;

		Destroy (tCurrentSelection.gameObject);
		ClearSelected ();
		oPlayerControl.SaveStep(true);
	}
	// ***************************************************************************
	// piece control
	
	
}
