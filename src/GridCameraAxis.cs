/*
 * Picks the grid plane the camera faces from its rotation: a steep pitch selects a ZX plane,
 * otherwise the yaw quarter selects an XY or YZ plane.
 */
using UnityEngine;

public class GridCameraAxis : MonoBehaviour {

	Transform tTransform;

	void Awake()
	{
		tTransform = transform;
	}
	public VBRGlobal.PlaneAxis GetAxes()
	{
		VBRGlobal.PlaneAxis oAxis = VBRGlobal.PlaneAxis.ZXf;
		bool bHasSnappedUp = false;

		// Pitch from 45 up to 86 gives ZXf and above 274 up to 315 gives ZXb; either overrides the
		// yaw choice below.
		if (tTransform.rotation.eulerAngles.x >= 45 && tTransform.rotation.eulerAngles.x < 86 ) {
			bHasSnappedUp = true;
			oAxis = VBRGlobal.PlaneAxis.ZXf;
		}
		if (tTransform.rotation.eulerAngles.x <= 315 && tTransform.rotation.eulerAngles.x > 274 ) {
			bHasSnappedUp = true;
			oAxis = VBRGlobal.PlaneAxis.ZXb;
		}
		
		// Yaw quarters centre on 0, 90, 180 and 270 degrees, e.g. pitch 20 and yaw 100 give YZb.
		if (tTransform.rotation.eulerAngles.y < 45 || tTransform.rotation.eulerAngles.y >= 315) {
			if(!bHasSnappedUp)
				oAxis = VBRGlobal.PlaneAxis.XYf;
		}
		else if (tTransform.rotation.eulerAngles.y >= 135 && tTransform.rotation.eulerAngles.y < 225) {
			if(!bHasSnappedUp)
				oAxis = VBRGlobal.PlaneAxis.XYb;
		}
		else if (tTransform.rotation.eulerAngles.y >= 225 && tTransform.rotation.eulerAngles.y < 315) {
			if(!bHasSnappedUp)
				oAxis = VBRGlobal.PlaneAxis.YZf;
		}
		else if (tTransform.rotation.eulerAngles.y >= 45 && tTransform.rotation.eulerAngles.y < 135) {
			if(!bHasSnappedUp)
				oAxis = VBRGlobal.PlaneAxis.YZb;
		}
		return oAxis;
	}
}
