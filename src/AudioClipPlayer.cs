using UnityEngine;

/// <summary>
/// Plays through an AudioManager when present, otherwise a plain AudioSource, which ignores the
/// clip and loop arguments and uses its own settings.
/// </summary>
public class AudioClipPlayer
{
	private AudioManager audioManager;
	private AudioSource audioSource;
	
	public void Initialize (GameObject go)
	{
		if(go != null)
		{
			audioManager = go.GetComponent<AudioManager>();
			// audioSource is looked up only when no AudioManager exists, so at most one of them is
			// set.
			if(audioManager == null)
				audioSource = go.GetComponent<AudioSource>();
		}
	}
	
	public void Play (AudioClip audioClip = null, bool loop = false)
	{
		if(audioManager != null)
		{
			audioManager.Play(audioClip, loop);
		}
		else if(audioSource != null)
		{
			audioSource.Play();
		}
	}
	
	public void Stop (AudioClip audioClip = null)
	{
		if(audioManager != null)
		{
			audioManager.Stop(audioClip);
		}
		else if(audioSource != null)
		{
			audioSource.Stop();
		}
	}
}
