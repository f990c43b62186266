/*
 * Highlights one face of a six-face cube to show the plane axis reported by the GridCameraAxis on
 * cameraPivot, and keeps the cube turned the same way as TransformTarget. Start caches each face's
 * Renderer and reads the axis once. Every frame, Update resets all faces to Default, paints the
 * face matching the current axis with Selected, then copies the target's rotation.
 */
using UnityEngine;



public class UI_AxisCube : MonoBehaviour {

	private GridCameraAxis oGridCameraAxis;
	public VBRGlobal.PlaneAxis oAxis;

	public GameObject XYbObject, YZbObject, ZXbObject, XYfObject, YZfObject, ZXfObject;
	/// <summary>
	/// Filled once in Start so per-frame updates skip GetComponent calls; ResetMaterials and
	/// UpdateAxis need Start to have run first.
	/// </summary>
	private Renderer XYbRenderer, YZbRenderer, ZXbRenderer, XYfRenderer, YZfRenderer, ZXfRenderer;
	public GameObject TransformTarget;

	public Material Default, Selected;
	public GameObject cameraPivot;

	// Use this for initialization
	void Start () {
		oGridCameraAxis = cameraPivot.GetComponent<GridCameraAxis>();
		oAxis = oGridCameraAxis.GetAxes();

		XYbRenderer = XYbObject.GetComponent<Renderer>();
		YZbRenderer = YZbObject.GetComponent<Renderer>();
		ZXbRenderer = ZXbObject.GetComponent<Renderer>();
		XYfRenderer = XYfObject.GetComponent<Renderer>();
		YZfRenderer = YZfObject.GetComponent<Renderer>();
		ZXfRenderer = ZXfObject.GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		UpdateAxis ();
		gameObject.transform.rotation = TransformTarget.transform.rotation;
	}

	public void ResetMaterials()
	{
		XYbRenderer.material = Default;
		YZbRenderer.material = Default;
		ZXbRenderer.material = Default;
		XYfRenderer.material = Default;
		YZfRenderer.material = Default;
		ZXfRenderer.material = Default;
	}

	public void UpdateAxis()
	{
		oAxis = oGridCameraAxis.GetAxes();
		// Clearing all six faces first means the previous frame's highlight never stays on once
		// the axis changes.
		ResetMaterials ();
		if (oAxis == VBRGlobal.PlaneAxis.XYf)
		{
			XYfRenderer.material = Selected;
		}
		if (oAxis == VBRGlobal.PlaneAxis.XYb)
		{
			XYbRenderer.material = Selected;
		}
		else if	(oAxis == VBRGlobal.PlaneAxis.YZf)
		{
			YZfRenderer.material = Selected;
		}
		else if	(oAxis == VBRGlobal.PlaneAxis.YZb)
		{
			YZbRenderer.material = Selected;
		}
		else if (oAxis == VBRGlobal.PlaneAxis.ZXf)
		{
			ZXfRenderer.material = Selected;
		}
		else if (oAxis == VBRGlobal.PlaneAxis.ZXb)
		{
			ZXbRenderer.material = Selected;
		}
	}
}
