using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the scrollbar at the top for its first two frames, after layout may have moved it.
/// </summary>
public class SliderMoveToTop : MonoBehaviour 
{
	Scrollbar Scroll;
	int timer;

	bool UseOnce = true;
	// Use this for initialization
	void Start () 
	{
		Scroll = gameObject.GetComponent<Scrollbar>();		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (UseOnce)
		{
			Scroll.value = 1;
			timer += 1;
			if (timer >= 2)
			{
				UseOnce = false;
			}
		}
	}
}
