/*
 * Plays this object's audio clip on Activate and stops it on Deactivate. Initialize runs in Awake,
 * and Activate repeats it if called first, because Awake has not yet run on an object that was
 * never active.
 */
using UnityEngine;

public class AudioActivateable : MonoBehaviour, IActivateable
{
	private bool mInitialized = false;
	
	private AudioClipPlayer audioClipPlayer = new AudioClipPlayer();
	
	public void Awake()
	{
		Initialize();
	}

	public void Initialize()
	{
		audioClipPlayer.Initialize(gameObject);
		
		mInitialized = true;
	}
	
	public void Activate()
	{
		if(mInitialized == false)
		{
			Initialize();
		}

		audioClipPlayer.Play();	
	}
    
    public void Deactivate()
	{
		audioClipPlayer.Stop();
	}
}
