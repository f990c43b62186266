/*
 * Shows a frame-rate label centred at the top of the screen, recomputed about four times a second
 * from frames counted in Update.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	private int iFrameCount;
	private double dDT;
	private double dFps;
	private double dUpdateRate = 4.0;  // 4 updates per sec.
	
	void Start()
	{
	}
	
	void OnGUI()
	{
		// Display the fps rounded to a whole number
		string sText = "FPS: " + Mathf.Round((float)dFps);
		
		float fWidth = 120.0f;
		float fHeight = 20.0f;
		
		GUI.Label(new Rect((Screen.width - fWidth)/2.0f, 0, fWidth, fHeight), sText);
	}
	
	void Update()
	{
		++iFrameCount; 
		dDT += Time.deltaTime; 
		if (dDT > 1.0/dUpdateRate)
		{ 
			dFps = iFrameCount/dDT; 
			iFrameCount = 0; 
			// The window length is subtracted instead of zeroing, so overshoot carries into the
			// next window. For example, 15 frames in 0.26 s gives about 57.7 and leaves 0.01 s.
			dDT -= 1.0/dUpdateRate; 
		} 
	}
}
