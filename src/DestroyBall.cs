/*
 * Ends the current run through the ControlObject's BallControl when a Ball-tagged collider enters
 * this trigger while a run is active.
 */
using UnityEngine;

public class DestroyBall : MonoBehaviour {

	BallControl oBallControl;

	// Use this for initialization
	void Start () {
		oBallControl = GameObject.Find("ControlObject").GetComponent<BallControl>();
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.CompareTag("Ball"))
		{
			if (oBallControl.bBallRunning)
			{
				oBallControl.EndRun(true, false);
			}
		}
	}
}
