/*
 * Hides the renderer of each Scaffold-tagged object while it overlaps this trigger and shows it
 * again on exit, keeping the overlapping objects in a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class HideCollidingObjects : MonoBehaviour {
	List<GameObject> oTouching = new List<GameObject>();
	void OnTriggerEnter(Collider a_c)
	{
		if(a_c.gameObject.tag == "Scaffold")
		{
			a_c.gameObject.GetComponent<Renderer>().enabled = false;
			oTouching.Add(a_c.gameObject);
		}
	}

	void OnTriggerExit(Collider a_c)
	{
		if(a_c.gameObject.tag == "Scaffold")
		{
			a_c.gameObject.GetComponent<Renderer>().enabled = true;
			oTouching.Remove(a_c.gameObject);
		}
	}
}
