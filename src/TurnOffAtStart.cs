using UnityEngine;

/// <summary>
/// Disables its GameObject once, 0.2 seconds after it first updates.
/// </summary>
public class TurnOffAtStart : MonoBehaviour 
{
	float timer = 0;
	bool runonce  = false;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!runonce)
		{
			timer += Time.deltaTime;
			if (timer >= 0.20f)
			{
				gameObject.SetActive(false);
				runonce = true;
			}
		}
	}
}
