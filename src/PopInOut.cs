/*
 * Slides one or two panels between their scene position, used when bOut is true, and a computed
 * second position. Start records the scene position, derives the other position and snaps the
 * panels there. Update then eases the panels toward whichever target bOut selects, and PopOut,
 * PopIn and Switch only change bOut.
 */
using UnityEngine;

public class PopInOut : MonoBehaviour 
{
	public GameObject oPanel1;
	Vector3 Panel1Pos1;
	public Vector3 Panel1Pos2;
	public bool bUsePanelTwo = false;
	public GameObject oPanel2;
	Vector3 Panel2pos1;
	public Vector3 Panel2pos2;
	public float percentage;
	public bool bOut = false;

	public GameObject oIconToRotate;
	public float DegreesToRotate;
	public bool UseHardValues = false;
	public float HardMoveAmmount; 
	public float fLerpSpeed = 1.0f;

	// Use this for initialization
	void Start () 
	{
		Panel1Pos1 = oPanel1.transform.localPosition;
		if (UseHardValues == false)
		{
			// The offset is a percentage of the panel's own x. For example, x 200 with percentage
			// -50 gives 200 + 2 * -50 = 100, and a panel at x 0 does not move at all.
			Panel1Pos2.x = Panel1Pos1.x + (Panel1Pos1.x/100) * percentage;
		}
		else
		{
			Panel1Pos2.x = Panel1Pos1.x - HardMoveAmmount; 
		}
		Panel1Pos2.y = Panel1Pos1.y;
		// Any value set for Panel1Pos2 in the inspector is overwritten here, and z is forced to 0.
		Panel1Pos2.z = 0;
		oPanel1.transform.localPosition = Panel1Pos2;

		if (bUsePanelTwo)
		{
			Panel2pos1 = oPanel2.transform.localPosition;
			// The second panel always uses the percentage rule, even when UseHardValues is set.
			Panel2pos2.x = Panel2pos1.x + (Panel2pos1.x/100) * percentage;
			Panel2pos2.y = Panel2pos1.y;
			Panel2pos2.z = 0;
			oPanel2.transform.localPosition = Panel2pos2;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (bOut == true)
		{
			// Each frame, Lerp moves a fraction deltaTime * fLerpSpeed of the remaining distance.
			// The panel therefore slows as it nears the target and only approaches it.
			oPanel1.transform.localPosition = Vector3.Lerp(oPanel1.transform.localPosition,Panel1Pos1,Time.deltaTime * fLerpSpeed);
			if (bUsePanelTwo)
			{
				oPanel2.transform.localPosition = Vector3.Lerp(oPanel2.transform.localPosition,Panel2pos1,Time.deltaTime * fLerpSpeed);
			}
		}
		else
		{
			oPanel1.transform.localPosition = Vector3.Lerp(oPanel1.transform.localPosition,Panel1Pos2,Time.deltaTime * fLerpSpeed);
			if (bUsePanelTwo)
			{
				oPanel2.transform.localPosition = Vector3.Lerp(oPanel2.transform.localPosition,Panel2pos2,Time.deltaTime * fLerpSpeed);
			}
		}
	}

	public void PopOut()
	{
		bOut = true;
	}

	public void PopIn()
	{
		bOut = false;
	}

	public void Switch()
	{
		bOut = !bOut;
		// The icon turns DegreesToRotate every call, whichever direction the panels go.
		oIconToRotate.transform.Rotate(new Vector3(0,0,DegreesToRotate));
	}
}
