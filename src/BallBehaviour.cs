/*
 * Tracks the ball each frame while bActive: it adds up distance, top speed and air time into the
 * Metrics found on "ControlObject", scales the roll sound by speed, and, for non-regular camera
 * types, steers the camera from an average of recent velocity directions. Each contact with a
 * "Piece" spawns an effect, plays impact and roll clips chosen by the piece's collider material,
 * and clears achievement flags on a piece's first touch. iCollisions counts current piece
 * contacts: zero means airborne and stops the roll sound. Contact with a "Goal" sets bInGoal until
 * the ball leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallBehaviour : MonoBehaviour 
{
	#region Reference Variables

	[Header( "Reference Variables" )]
	public Transform tTransform;
    public Transform tThisCamera;
	public GameObject oCollisionPrefab;
	private Metrics oMetrics;
	public Rigidbody oThisRigidbody;

	#endregion Reference Variables

	#region Checks

	/// <summary>
	/// Gains one unit direction each active frame; only the newest iAverageVelocitySampleSize
	/// entries are read.
	/// </summary>
	private List< Vector3 > vBallVelocities = new List< Vector3 >();
	private int iAverageVelocitySampleSize = 20;
    public VBRGlobal.CameraType oCameraType = VBRGlobal.CameraType.Regular;
	/// <summary>
	/// Rises in OnCollisionEnter and falls in OnCollisionExit for pieces; zero counts as airborne.
	/// </summary>
	private int iCollisions = 0;

	#endregion

	#region Sound

	private SpawnedAudio oCurrentRoll;

	#endregion

	public List< GameObject > sPiecesTouched = new List< GameObject >();

	#region Experiment Metrics

	/// <summary>
	/// How far the ball has travelled.
	/// </summary>
	public double dDistanceTravelled = 0;
	/// <summary>
	/// How long the ball spent traveling from one peice to another, eg, how long it jumped for.
	/// </summary>
	public double dAirTime = 0;
	/// <summary>
	/// True when the ball is in the goal.
	/// </summary>
	public bool bInGoal = false;
	private Vector3 vCameraTarget;

    public bool bActive = true;
	#endregion

    /// <summary>
    /// Each flag starts true and is cleared when a touched piece doesn't qualify; nothing here sets
    /// it back to true.
    /// </summary>
    public bool bSprungAchv = true;
    public bool bWheelAchv = true;
    public bool bBureauAchv = true;
    public bool bCarpenterAchv = true;

    private void Awake()
	{
		oMetrics = GameObject.Find( "ControlObject" ).GetComponent< Metrics >();

		// Empties the clip dictionary so the next lookup finds this scene's audio objects.
		AudioManager.ResetAudio();
	}

	void Update() 
	{
        if (bActive) {
            #region Metrics
            vBallVelocities.Add(oThisRigidbody.velocity.normalized);

			// Speed times frame time, e.g. 3 units/s over 0.02 s adds 0.06.
			dDistanceTravelled += 
				oThisRigidbody.velocity.magnitude * Time.deltaTime;
			oMetrics.fDistanceTravelled = ( float )dDistanceTravelled;

			// Unity's null check skips a destroyed roll clone.
			if( oCurrentRoll )
			{
				oCurrentRoll.oAudio.volume = GetSoundVolume();
				oCurrentRoll.oAudio.pitch = GetSoundPitch();
			}

			// The stored top speed is in centimetres, as its setter scales it.
			if( oThisRigidbody.velocity.magnitude * VBRGlobal.iOneUnitEqualsXCMs > 
				oMetrics.fHighestSpeed )
			{
				oMetrics.fHighestSpeed = oThisRigidbody.velocity.magnitude;
			}
			#endregion

			if( iCollisions == 0 )
			{
				// Unscaled time, so air time still counts when Time.timeScale changes.
				oMetrics.fAirTime += Time.unscaledDeltaTime;
			}

			#region Camera Stuff
            if (oCameraType != VBRGlobal.CameraType.Regular ) {
				Vector3 vAverageBallVelocity = Vector3.zero;
				int iSize = 0;
            
                // Walks back from the newest sample, e.g. with 5 samples stored, iSize ends at 5;
                // with 50 it stops at 20.
                for (int i = vBallVelocities.Count - 1; i >= 0; i--) {
                    if (iSize < iAverageVelocitySampleSize) {
                        iSize++;
                        vAverageBallVelocity += vBallVelocities[i];
                    } else {
                        break;
                    }
                }

                // iSize is at least 1 because a sample was added earlier this frame.
                vAverageBallVelocity /= iSize;

				//Regular camera with a changing forward
                if (oCameraType == VBRGlobal.CameraType.FixedWithForwardCamera) {
                    tThisCamera.forward = Vector3.MoveTowards(tThisCamera.forward, vAverageBallVelocity, 1);
                    tThisCamera.position = tTransform.position;
                }

				if( oCameraType == VBRGlobal.CameraType.ThirdPerson )
				{
					// The samples are unit vectors, so their average is at most 1 long and the
					// camera sits at most 2 units behind the ball.
					tThisCamera.position = tTransform.position - vAverageBallVelocity * 2;
					tThisCamera.LookAt( tTransform );
				}
            }
			#endregion
        }
	}

	public void Destroy()
	{
		StopAudio();

		// Destroy only takes effect after the current frame, so the ball is moved far away first.
		tTransform.position = new Vector3( -100, -100, -100 );

		// Calls Object.Destroy, not this parameterless method.
		Destroy( gameObject );
	}

	public void StopAudio()
	{
		if( oCurrentRoll )
		{
			oCurrentRoll.StopAudio();
		}
	}

	private void OnCollisionEnter( Collision a_c )
	{
        if (bActive && a_c.gameObject.tag == "Piece") {
            // This material name chooses the sound and decides the wood and cardboard
            // achievements.
            string sMaterialType = a_c.gameObject.GetComponent<MeshCollider>().material.name;

		    // Achievement checks run only on the first touch of each piece; the effect and sounds
		    // play on every contact.
		    if( !sPiecesTouched.Contains( a_c.gameObject ) )
		    {
			    sPiecesTouched.Add( a_c.gameObject );

			    #region Achievements
			    //If there are any other pieces that aren't recongnised for achievements then return false.
                if (bWheelAchv && a_c.gameObject.name != "WaterWheel") {
                    bWheelAchv = false;
                }

                // Either trampoline name keeps the flag.
                if (bSprungAchv && a_c.gameObject.name != "Trampoline_1X1" && a_c.gameObject.name != "Trampoline_Diag_1X1") {
                    bSprungAchv = false;
                }

				if( bCarpenterAchv && !sMaterialType.Contains( "Wood" ) )
				{
					bCarpenterAchv = false;
				}

				if( bBureauAchv && !sMaterialType.Contains( "Cardboard" ) )
				{
					bBureauAchv = false;
				}
				#endregion
			}

            // Placed at the first contact point, turned to face the ball, then tipped 90° on x; x
            // and z scale grow with speed, e.g. doubled at speed 2.
            Transform tCollisionEffect =
                GameObject.Instantiate(oCollisionPrefab, a_c.contacts[0].point, new Quaternion() ).transform;
            tCollisionEffect.LookAt(transform);
            tCollisionEffect.Rotate(new Vector3( 90, 0, 0 ) );
            tCollisionEffect.localScale = new Vector3(tCollisionEffect.localScale.x * oThisRigidbody.velocity.magnitude,
                tCollisionEffect.localScale.y, tCollisionEffect.localScale.z * oThisRigidbody.velocity.magnitude);

		    PlaySound( sMaterialType, a_c.gameObject.name, a_c.contacts[ 0 ].point );
		    iCollisions++;
        }

        // Goal contact is not gated by bActive; only its sound is.
        if( a_c.gameObject.tag == "Goal" )
        {
            bInGoal = true;
            if( bActive ) { 
                AudioManager.PlayAudioClip( "MetalImpact14", a_c.contacts[ 0 ].point, GetSoundVolume() );
            }
        }
	}

	#region Sound Effects

	private float GetSoundPitch()
	{
		// Zero at rest, 1 at half of fMaxVelocity, 2 at fMaxVelocity.
		return oThisRigidbody.velocity.magnitude / VBRGlobal.fMaxVelocity * 2;
	}

	private float GetSoundVolume()
	{
		// 0.5 at rest, 1 at half of fMaxVelocity, 1.5 at fMaxVelocity.
		return 0.5f + oThisRigidbody.velocity.magnitude / (VBRGlobal.fMaxVelocity / 2) * 0.5f;
	}

	private void PlaySound( string a_sMaterialName, string a_sObjectName, Vector3 a_vContactPoint )
	{
		float fVol = GetSoundVolume();
		float fPitch = GetSoundPitch();

		// Checked in order, so the first matching material substring wins; rubber has no roll
		// clip.
		if( a_sMaterialName.Contains( "Wood" ) )
		{
			AudioManager.PlayAudioClip( "WoodImpact06", 
				a_vContactPoint, fVol, fPitch );

			// Only one roll clip at a time; a later contact on another material keeps the existing
			// roll.
			if( !oCurrentRoll )
			{
				oCurrentRoll = AudioManager.PlayAudioClip( "WoodRoll04",
                    tTransform.position, fVol, fPitch );
			}
		}
		else if( a_sMaterialName.Contains( "Cardboard" ) )
		{
			AudioManager.PlayAudioClip( "CardboardImpact01",
				a_vContactPoint, fVol, fPitch );
			
			if( !oCurrentRoll )
			{
                oCurrentRoll = AudioManager.PlayAudioClip( "CardboardRoll01",
					tTransform.position, fVol, fPitch );
			}
		}
		else if( a_sMaterialName.Contains( "Rubber" ) )
		{
			AudioManager.PlayAudioClip( "RubberImpact01", 
				a_vContactPoint, fVol, fPitch );
		}
		else if( a_sMaterialName.Contains( "PVC" ) )
		{
			AudioManager.PlayAudioClip( "PlasticImpact01", 
				a_vContactPoint, fVol, fPitch );

			if( !oCurrentRoll )
			{
				oCurrentRoll = 
					AudioManager.PlayAudioClip( "PlasticRoll06", tTransform.position, fVol, fPitch );
			}
		}
	}

	private void OnCollisionExit( Collision a_c )
	{
		if( bActive && a_c.gameObject.tag == "Piece" )
		{
			iCollisions--;

			// The roll sound stops only when the last piece contact ends.
			if( iCollisions == 0 )
			{
				if( oCurrentRoll )
				{
					oCurrentRoll.StopAudio();
				}
			}
		}

        if( a_c.gameObject.tag == "Goal" )
        {
            bInGoal = false;
        }
	}

	#endregion
}
