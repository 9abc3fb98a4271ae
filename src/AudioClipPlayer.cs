using UnityEngine;

/// <summary>
/// Plays a given clip through an AudioManager when present; with no clip, or no AudioManager, the
/// object's AudioSource plays with its own clip and settings.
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
			audioSource = go.GetComponent<AudioSource>();
		}
	}
	
	public void Play (AudioClip audioClip = null, bool loop = false)
	{
		if(audioManager != null && audioClip != null)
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
		if(audioManager != null && audioClip != null)
		{
			audioManager.Stop(audioClip);
		}
		else if(audioSource != null)
		{
			audioSource.Stop();
		}
	}
}
