/*
 * Holds per-run statistics and the list of Moment snapshots recorded during a run. Distance,
 * highest speed, and each Moment's velocity and distance are multiplied by
 * VBRGlobal.iOneUnitEqualsXCMs when stored. Readers therefore get values in the units named by the
 * unit strings, while positions stay in world units.
 */
using UnityEngine;
using System.Collections.Generic;

public class Metrics : MonoBehaviour {

	public float fDistanceTravelled
	{
		get
		{
			return _fDistanceTravelled;
		}
		set
		{
			// The setter scales and the getter returns the scaled value. Reading a value and
			// assigning it back scales it twice, so assign only raw world-unit values.
			_fDistanceTravelled = value * VBRGlobal.iOneUnitEqualsXCMs;

		}
	}

	public float fHighestSpeed
	{
		get
		{
			return _fHighestSpeed;
		}
		set
		{
			_fHighestSpeed = value * VBRGlobal.iOneUnitEqualsXCMs;
		}
	}


	private List<Moment> oMomentsThisRun = new List<Moment>();
	public float fAirTime = 0.0f;
	public float fRunTime = 0.0f;

	[SerializeField]
	private float _fDistanceTravelled = 0.0f;
	[SerializeField]
	private float _fHighestSpeed = 0.0f;

	public string sDistanceUnitsShort = "cm";
	public string sDistanceUnitsLong = "centremeters";
	public string sTimeUnitsShort = "s";
	public string sTimeUnitsLong = "seconds";

	public void AddMoment(Moment a_oMoment)
	{
		oMomentsThisRun.Add (a_oMoment);
	}

	public Moment GetMoment(int a_iIndex)
	{
		// Throws ArgumentOutOfRangeException for any index outside 0 to MomentsCount() - 1.
		return oMomentsThisRun [a_iIndex];
	}

	public int MomentsCount()
	{
		return oMomentsThisRun.Count;
	}

	public void ResetMoments()
	{
		oMomentsThisRun.Clear ();
	}

}

public class Moment
{
	public Vector3 vPosition;
	public Vector3 vVelocity;
	public double dTimePassed;
	public double dDistance;
	public int iPieces;
	public double dAirTime;

	public Moment(Vector3 a_vPosition, Vector3 a_vVelocity, double a_dTimePassed, int a_iPieces, double a_dAirTime, double a_dDistance)
	{
		vPosition = a_vPosition;
		// Position is stored unscaled, while velocity and distance are scaled. Time, piece count
		// and air time are kept exactly as given.
		vVelocity = a_vVelocity * VBRGlobal.iOneUnitEqualsXCMs;
		dTimePassed = a_dTimePassed;
		iPieces = a_iPieces;
		dAirTime = a_dAirTime;
		dDistance = a_dDistance * VBRGlobal.iOneUnitEqualsXCMs;
	}
}
