using UnityEngine;

/// <summary>
/// Grid snapping, building-volume bounds and intersection state of a piece (or the Ball Spawner).
/// </summary>
public class SnappingUnits : MonoBehaviour
{
	public int _intersecting;
	public IntersectionTrigger oIntersectionTriggerScript;
	/// <summary>
	/// The movement plane shown while the joystick moves the piece; may be unset.
	/// </summary>
	public GameObject oColliderPlane;

	GFRectGrid oGrid;
	PlayerControl oPlayerControl;

	/// <summary>
	/// Half the size of the 10 x 10 x 10 building volume centred on the origin.
	/// </summary>
	const float fHalfBounds = 5.0f;

	void Awake()
	{
		if (!VBRGlobal.bRunLinker)
		{
			oGrid = GameObject.Find("Rectangular Grid").GetComponent<GFRectGrid>();
			oPlayerControl = GameObject.Find("ControlObject").GetComponent<PlayerControl>();
		}
	}

	public bool IsIntersecting()
	{
		return _intersecting > 0;
	}

	public void CheckIntersections()
	{
		// Destroyed pieces compare equal to null, so they drop out here.
		oIntersectionTriggerScript.oCollidingObjects.RemoveAll(t => !t);
		_intersecting = oIntersectionTriggerScript.oCollidingObjects.Count;

		// The selected piece is coloured by PieceControl.
		PieceMaterialStorage oMaterials = GetComponent<PieceMaterialStorage>();
		if (oMaterials && oPlayerControl.oPieceControl.GetCurrentSelection() != transform)
		{
			GetComponent<Renderer>().material = IsIntersecting() ? oMaterials.Intersecting : oMaterials.Default;
		}
	}

	public void CheckIntersectionsExtend()
	{
		CheckIntersections();
		for (int i = 0; i < oIntersectionTriggerScript.oCollidingObjects.Count; i++)
		{
			oIntersectionTriggerScript.oCollidingObjects[i].GetComponent<SnappingUnits>().CheckIntersections();
		}
	}

	public void CheckIntersectionDelete()
	{
		for (int i = 0; i < oIntersectionTriggerScript.oCollidingObjects.Count; i++)
		{
			Transform tOther = oIntersectionTriggerScript.oCollidingObjects[i];
			if (tOther)
			{
				SnappingUnits oOther = tOther.GetComponent<SnappingUnits>();
				oOther.oIntersectionTriggerScript.oCollidingObjects.Remove(transform);
				oOther.CheckIntersections();
			}
		}
		oIntersectionTriggerScript.oCollidingObjects.Clear();
	}

	public void KeepInGridBounds()
	{
		Vector3 vPos = transform.position;
		vPos.x = Mathf.Clamp(vPos.x, -fHalfBounds, fHalfBounds);
		vPos.y = Mathf.Clamp(vPos.y, -fHalfBounds, fHalfBounds);
		vPos.z = Mathf.Clamp(vPos.z, -fHalfBounds, fHalfBounds);
		transform.position = vPos;
	}

	public void SnapToGrid()
	{
		// While the joystick moves the piece its plane is shown, and the piece snaps on release.
		if (oColliderPlane && oColliderPlane.activeSelf)
		{
			return;
		}
		oGrid.AlignPos(transform);
		KeepInGridBounds();
	}

	public void FinalisePosition(bool a_bSave)
	{
		SnapToGrid();
		CheckIntersections();
		if (a_bSave)
		{
			oPlayerControl.SaveStep(true);
		}
	}

	public void ShowColliderPlane()
	{
		if (oColliderPlane)
		{
			oColliderPlane.SetActive(true);
		}
	}

	public void HideColliderPlane()
	{
		if (oColliderPlane)
		{
			oColliderPlane.SetActive(false);
		}
	}
}
