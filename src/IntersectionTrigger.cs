using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the list of other pieces inside this piece's trigger.
/// </summary>
public class IntersectionTrigger : MonoBehaviour
{
	public List<Transform> oCollidingObjects = new List<Transform>();
	SnappingUnits oSnappingUnits;

	void Awake()
	{
		oSnappingUnits = GetComponent<SnappingUnits>();
	}

	void OnTriggerEnter(Collider a_c)
	{
		if (a_c.gameObject.tag == "Piece" && !oCollidingObjects.Contains(a_c.transform))
		{
			oCollidingObjects.Add(a_c.transform);
			oSnappingUnits.CheckIntersections();
		}
	}

	void OnTriggerExit(Collider a_c)
	{
		oCollidingObjects.Remove(a_c.transform);
		oSnappingUnits.CheckIntersections();
	}
}
