/*
 * A self-removing sound. It plays its AudioSource on Start. Once playback ends or StopAudio stops
 * it, the next Update removes it from AudioManager.oSpawnedAudios and destroys its GameObject.
 */
using UnityEngine;

public class SpawnedAudio : MonoBehaviour 
{
	[SerializeField]
	private AudioSource _oAudio;
	public AudioSource oAudio { get { return _oAudio; } private set { _oAudio = value; } }

	// Use this for initialization
	void Start () 
	{
		oAudio = GetComponent<AudioSource>();
		oAudio.Play();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!oAudio.isPlaying)
		{
			AudioManager.oSpawnedAudios.Remove(this);
			Destroy(gameObject);
		}
	}

	public void StopAudio()
	{
		if (oAudio)
		{
			oAudio.Stop();
		}
	}
	
	public bool IsPlaying(){return oAudio.isPlaying;}
}
