using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows one of a piece's variations and keeps its guide cube in step.
/// </summary>
public class VariationSwitcher : MonoBehaviour
{
	public List<GameObject> Variations = new List<GameObject>();
	public int iCurrent;

	public void SetVariation(int a_iVariation)
	{
		for (int i = 0; i < Variations.Count; i++)
		{
			Variations[i].SetActive(i == a_iVariation);
		}
		iCurrent = a_iVariation;
		GetComponent<GuideCubeHandler>().ChangeVariation(a_iVariation);
	}

	public void ScrollUp()
	{
		SetVariation((iCurrent + 1) % Variations.Count);
	}
}
