// Stand-ins for the store assets the scripts call: the grid framework's rectangular grid and the
// graph maker's axis graph and series. They keep the values the scripts set.
using System.Collections.Generic;
using UnityEngine;

public class GFRectGrid : MonoBehaviour
{
	public Vector3 spacing = Vector3.one;

	/// <summary>Moves the transform to the nearest point of the grid's spacing.</summary>
	public void AlignPos(Transform a_tTransform)
	{
		Vector3 vOrigin = transform.position;
		Vector3 v = a_tTransform.position - vOrigin;
		for (int i = 0; i < 3; i++) v[i] = Mathf.Round(v[i] / spacing[i]) * spacing[i];
		a_tTransform.position = vOrigin + v;
	}
}

public class WMG_Series : MonoBehaviour
{
	public List<Vector2> pointValues = new List<Vector2>();
}

public class WMG_Axis_Graph : MonoBehaviour
{
	public float yAxisMaxValue;
	public string yAxisTitleString;
	public int xAxisNumTicks;
	public List<string> xAxisLabels = new List<string>();
}
