using UnityEngine;
using System.Collections.Generic;

public static class AudioManager 
{
	#region List Collections

	/// <summary>
	/// A dictionary of all the audio clips in the scene.
	/// </summary>
	public static Dictionary< string, AudioSource > oSFX = new Dictionary< string, AudioSource >();
	public static List< SpawnedAudio > oSpawnedAudios = new List< SpawnedAudio >();

	#endregion

	#region Member Values

	/// <summary>
	/// True if the dictionary has already been initialised.
	/// </summary>
	private static bool bAudioClipsFound = false;

	#endregion

	/// <summary>
	/// Populates the dictionary with all the audio clips in the scene. This eliminates
	/// the need to call GameObject.Find() every time an audio clip needs to be played.
	/// </summary>
	public static void FindAudioClips()
	{
		// Every name must exist in the scene with an AudioSource. A missing one throws before the
		// flag is set, so the next call repeats the Adds and throws on the duplicate key.
		if( !bAudioClipsFound )
		{
			oSFX.Add( "MarbleDrop", GameObject.Find( "MarbleDrop" ).GetComponent< AudioSource >() );
			oSFX.Add( "BallRoll", GameObject.Find( "BallRoll" ).GetComponent< AudioSource >() );
			oSFX.Add( "WoodImpact06", GameObject.Find( "WoodImpact06" ).GetComponent< AudioSource >() );
			oSFX.Add( "WoodRoll04", GameObject.Find( "WoodRoll04" ).GetComponent< AudioSource >() );
			oSFX.Add( "CardboardImpact01", GameObject.Find( "CardboardImpact01" ).GetComponent< AudioSource >() );
			oSFX.Add( "CardboardRoll01", GameObject.Find( "CardboardRoll01" ).GetComponent< AudioSource >() );
			oSFX.Add( "RubberImpact01", GameObject.Find( "RubberImpact01" ).GetComponent< AudioSource >() );
			oSFX.Add( "PlasticImpact01", GameObject.Find( "PlasticImpact01" ).GetComponent< AudioSource >() );
			oSFX.Add( "PlasticRoll06", GameObject.Find( "PlasticRoll06" ).GetComponent< AudioSource >() );
            oSFX.Add("MetalImpact14", GameObject.Find("MetalImpact14").GetComponent<AudioSource>());
            oSFX.Add("Success", GameObject.Find("Success").GetComponent<AudioSource>());

			bAudioClipsFound = true;
		}
	}

	/// <summary>
	/// Clears the dictionary so it is re-populated by the new level.
	/// </summary>
	public static void ResetAudio()
	{
		// Spawned clones in oSpawnedAudios are left in place here.
		oSFX.Clear();
		bAudioClipsFound = false;
	}

	/// <summary>
	/// Attempt to play the audio clip with the given name. If the clip is already playing
    /// and bOverride is false, the function fails.
	/// </summary>
	/// <param name="a_sName"> The name of the audio clip.</param>
    /// <param name="bOverride"> True to play the clip even if it is already playing.</param>
	/// <returns> The audio source in charge of playing the given audio clip.</returns>
    public static AudioSource PlayAudioClip(string a_sName, bool bOverride = false)
	{
		// AudioClipIsPlaying fills the dictionary first; an unknown name throws
		// KeyNotFoundException.
		if( !AudioClipIsPlaying( a_sName ) || bOverride )
		{
			FindAudioClips();
			oSFX[ a_sName ].Play();

			return oSFX[ a_sName ];
		}

		return null;
	}

	/// <summary>
	/// Spawns an new audio clip at the given position. When the clip finishes
	/// playing it is removed.
	/// </summary>
	/// <param name="a_sName"> The audio clip that is being played.</param>
	/// <param name="a_vPosition"> Where the audio is being spawned.</param>
	/// <param name="a_fVolume"> The volume of the new audio clip.</param>
	/// <param name="a_fPitch"> The pitch of the new audio source.</param>
	/// <returns> The audio source in charge of playing this audio clip.</returns>
	public static SpawnedAudio PlayAudioClip( string a_sName, Vector3 a_vPosition, float a_fVolume, float a_fPitch = 1 )
	{
		FindAudioClips();

		// Cloning lets overlapping impacts play at once. Unity names the clone after the original
		// plus a suffix, which is what the Contains matching below relies on.
		GameObject oSpawnedClip = GameObject.Instantiate( oSFX[ a_sName ].gameObject );
		oSpawnedClip.transform.position = a_vPosition;
		oSpawnedAudios.Add( oSpawnedClip.AddComponent< SpawnedAudio >() );
		oSpawnedClip.GetComponent< AudioSource >().volume = a_fVolume;
		oSpawnedClip.GetComponent< AudioSource >().pitch = a_fPitch;

		return oSpawnedClip.GetComponent< SpawnedAudio >();
	}

	public static void StopAudioClip( string a_sName )
	{
		if( AudioClipIsPlaying( a_sName ) )
		{
			// The scene source takes priority. Clones are stopped only when it isn't playing, and
			// then every matching clone is stopped.
			if( oSFX[ a_sName ].isPlaying )
			{
				oSFX[ a_sName ].Stop();
			}
			else
			{
				for( int i = 0; i < oSpawnedAudios.Count; i++ )
				{
					if( oSpawnedAudios[ i ].name.Contains( a_sName ) )
					{
						oSpawnedAudios[ i ].StopAudio();
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the applied volume, or -1 when no source matches.
	/// </summary>
	public static float AudioClipSetVolume( string a_sName, float a_fVolume )
	{
		AudioSource oAudioClip = AudioClipIsPlaying( a_sName );

		if( oAudioClip )
		{
			oAudioClip.volume = a_fVolume;

			return oAudioClip.volume;
		}

		return -1;
	}

	/// <summary>
	/// Returns the scene source if it is playing. Otherwise it returns the first clone whose name
	/// contains a_sName, whether or not that clone is playing, or null if none matches.
	/// </summary>
	public static AudioSource AudioClipIsPlaying( string a_sName )
	{
		FindAudioClips();

		if( oSFX[ a_sName ].isPlaying )
		{
			return oSFX[ a_sName ];
		}
		else
		{
			for( int i = 0; i < oSpawnedAudios.Count; i++ )
			{
				if( oSpawnedAudios[ i ].name.Contains( a_sName ) )
				{
					return oSpawnedAudios[ i ].oAudio;
				}
			}
		}

		return null;
	}
}
