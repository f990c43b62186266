using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marks which of the graphs is showing.
/// </summary>
public class UI_GraphMarker : MonoBehaviour
{
	/// <summary>
	/// One marker per graph type, in the order of VBRGlobal.GraphTypes.
	/// </summary>
	public List<GameObject> oMarkers = new List<GameObject>();

	public void ChangeGraphs(VBRGlobal.GraphTypes a_oType)
	{
		for (int i = 0; i < oMarkers.Count; i++)
		{
			oMarkers[i].SetActive(i == (int)a_oType);
		}
	}
}
