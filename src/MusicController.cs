using UnityEngine;

/// <summary>
/// Plays the background music on the "Music" object's AudioSource, one looping clip at a time. The
/// volume is the options' music volume times a multiplier that pop-ups lower while they show.
/// Play's time, when above zero, stops the clip after that many seconds unless ResetTimer or another
/// Play comes first.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour
{
	private float mVolume = 1.0f;
	private float mVolumeMultiplier = 1.0f;
	private float mStopTimer = 0.0f;

	public AudioClip Clip
	{
		get { return audio.clip; }
	}

	public void Play(AudioClip clip, float time)
	{
		if (clip == null)
		{
			Stop();
			return;
		}
		mStopTimer = time;
		// The clip already playing goes on, so screens that ask for the same music don't restart it.
		if (audio.clip == clip && audio.isPlaying)
			return;
		audio.clip = clip;
		audio.loop = true;
		audio.Play();
	}

	public void Stop()
	{
		mStopTimer = 0.0f;
		audio.Stop();
	}

	public void ResetTimer()
	{
		mStopTimer = 0.0f;
	}

	public void SetVolume(float volume)
	{
		mVolume = Mathf.Clamp01(volume);
		ApplyVolume();
	}

	public void SetVolumeMultiplier(float multiplier)
	{
		mVolumeMultiplier = multiplier;
		ApplyVolume();
	}

	public void Mute(bool mute)
	{
		audio.mute = mute;
	}

	private void ApplyVolume()
	{
		audio.volume = mVolume * mVolumeMultiplier;
	}

	private void Update()
	{
		if (mStopTimer <= 0.0f)
			return;
		mStopTimer -= Time.deltaTime;
		if (mStopTimer <= 0.0f)
			Stop();
	}
}
