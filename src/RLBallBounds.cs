/*
 * Trigger volume that calls NextRun on the RLBallControl found on "ControlObject" when a
 * "Ball"-tagged object enters while bBallRunning is true.
 */
using UnityEngine;

public class RLBallBounds : MonoBehaviour 
{
	#region Reference Variables

	private RLBallControl oBallControl;

	#endregion

	// Use this for initialization
	void Start () 
	{
		oBallControl = GameObject.Find( "ControlObject" ).GetComponent< RLBallControl >();
	}

	void OnTriggerEnter( Collider other )
	{
		if( other.gameObject.CompareTag( "Ball" ) && oBallControl.bBallRunning )
		{
			oBallControl.NextRun();
		}
	}
}
