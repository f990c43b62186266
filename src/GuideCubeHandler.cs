/*
 * Manages one visible guide cube chosen from a list of variants, kept unparented so it can be
 * placed freely in world space and snapped to the rectangular grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuideCubeHandler : MonoBehaviour {
	public GameObject Guidecube;
	public List<GameObject> oGuideCubeVariants = new List<GameObject>();
	int iCurrentVariantion;
	GFRectGrid oGrid;

	void Awake()
	{
		if (!VBRGlobal.bRunLinker) {
			Guidecube.transform.parent = null;
			oGrid = GameObject.Find ("Rectangular Grid").GetComponent<GFRectGrid>();
		}
	}

	public void ChangeVariation(int a_iVariation)
	{
		// The outgoing cube is reparented under this object and hidden before the variant at the
		// given index replaces it.
		Guidecube.transform.parent = transform;
		Guidecube.SetActive (false);
		iCurrentVariantion = a_iVariation;
		Guidecube = oGuideCubeVariants [iCurrentVariantion];
		Guidecube.transform.parent = null;
	}

	public void TurnOnCubes()
	{
		Guidecube.transform.localEulerAngles = new Vector3(Guidecube.transform.localEulerAngles.x, transform.localEulerAngles.y, Guidecube.transform.localEulerAngles.z);
		Guidecube.SetActive (true);
	}

	public void TurnOffCubes()
	{
		Guidecube.SetActive (false);
	}

	public void SetPosition(Vector3 a_vPosition)
	{
		Guidecube.transform.position = a_vPosition;
		SnapToGrid ();
	}

	public void SnapToGrid()
	{
		oGrid.AlignPos (Guidecube.transform);
		Vector3 vPos = Guidecube.transform.position;
		// Lifts the snapped cube half a unit, e.g. a grid-aligned y of 2 becomes 2.5.
		vPos.y += 0.5f;
		Guidecube.transform.position = vPos;
	}

	public void DestroyGuideCubes()
	{
		Destroy (Guidecube);
	}
}
