/*
 * Plays sound effects through a fixed pool of AudioSource components found on the same GameObject,
 * with clips looked up by name from the Clips list. Each string overload resolves the name through
 * the indexer and forwards to the matching AudioClip overload. That overload scans the pool for
 * the first idle source, sets its pitch and volume, and starts the clip, or logs a warning when no
 * source is idle. Random pitch, volume and bag choices all draw from one shared RandomGenerator.
 * The play and stop methods rely on Awake having run, since Awake fills both the source array and
 * the name table.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour 
{
	/// <summary>
	/// Assigned in the Inspector; Awake copies these into mClipLookup keyed by each clip's asset
	/// name, so names passed to the play methods must match those names exactly.
	/// </summary>
	public List<AudioClip> Clips = null;
	/// <summary>
	/// When false, missing-clip and bad-input warnings are suppressed; the no-free-source warnings
	/// in the AudioClip overloads are logged regardless.
	/// </summary>
	public bool mDebug;
	
	/// <summary>
	/// Filled once in Awake; when two clips share a name, the later one in Clips wins.
	/// </summary>
	private Dictionary<string,AudioClip> mClipLookup = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Every AudioSource on this GameObject, in the order GetComponents returns them; the scans
	/// below take the earliest idle entry, so lower entries are reused first.
	/// </summary>
	AudioSource[] mAudioSources;

	/// <summary>
	/// Shared by pitch, volume and bag picks; it is built with mRandomSeed, a const, which may be
	/// referenced here even though it is declared below.
	/// </summary>
	private RandomGenerator mRandom = new RandomGenerator(mRandomSeed);

    /// <summary>
    /// SEED used for random generator.
    /// </summary>
    private const int mRandomSeed = 12345;

	/// <summary>
	/// Bounds for the random pitch used by Play and PlayOneShotRandPitchVol; the defaults give a
	/// range of 0.8 to 1.2.
	/// </summary>
	public float MinPitch = 0.8F;
	public float MaxPitch = 1.2F;
	/// <summary>
	/// Fraction of MaxVolume that PlayOneShotRandPitchVol may take off at random.
	/// </summary>
	public float VolumeRange = 0.1F;
    public float MaxVolume = 1.0F; 

	//An operator so you can access the AudioClip like:
	// AudioClip myclip = ((AudioManager)audioObject["ClipName"]);
	public AudioClip this[string name]
	{
		// Returns null rather than throwing for an unknown name; the string overloads test that
		// null to decide whether to forward the call.
		get 
		{
			AudioClip clip;
    		if(mClipLookup.TryGetValue(name, out clip))
			{
				return clip;
			}	
			else if (mDebug) 
			{
				Debug.LogWarning("@@ AudioManager @@: Error in AudioClip Constructor. Clip Name " + name + " not found!");
			}
			
			return null;
		}
	}
	

	/// <summary>
	/// The string overloads that follow share this shape: resolve the name, forward to the
	/// AudioClip overload, and otherwise warn only when mDebug is set.
	/// </summary>
	public void Play(string name, bool loop)
	{
		AudioClip clip = this[name];
		if (clip != null)
		{
			Play(clip, loop);
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Couldn't Play: " + name + ". AudioClip was null!");
		}
	}
	
	public void Stop(string name)
	{
		AudioClip clip = this[name];
		if (clip != null)
		{
			Stop(clip);
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Couldn't Stop: " + name + ". AudioClip was null!");
		}
	}

	public void PlayOneShot(string name)
	{
		AudioClip clip = this[name];
		if (clip != null)
		{
			PlayOneShot(clip);
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Couldn't PlayOneShot: " + name + ". AudioClup was null!");
		}
	}
    public void PlayOneShotIgnoreSourceEffects(string name)
    {
        AudioClip clip = this[name];
        if (clip != null)
        {
            PlayOneShotIgnoreSourceEffects(clip);
        }
        else if (mDebug)
        {
            Debug.LogWarning("@@ AudioManager @@: Couldn't PlayOneShotIgnoreSourceEffects: " + name + ". AudioClip was null!");
        }
    }


    /// <summary>
    /// percentage is a 0 to 1 fraction of the clip's length, not a value out of 100.
    /// </summary>
    public void PlayFrom(string name, float percentage = 0)
	{
		AudioClip clip = this[name];
		if (clip != null)
		{
			PlayFrom(clip, percentage);
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Couldn't PlayFrom: " + name + ". AudioClip was null!");
		}
	}

	public void PlayOneShotRandPitchVol(string name)
	{
		AudioClip clip = this[name];
		if (clip != null)
		{
			PlayOneShotRandPitchVol(clip);
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Couldn't PlayOneShotRandPitchVol: " + name + ". AudioClip was null!");
		}
	}

    public void PlayOneShotWithReducedVolme(string name, float pctVolume)
    {
        AudioClip clip = this[name];
        if (clip != null)
        {
            PlayOneShotWithReducedVolme(clip, pctVolume);
        }
        else if (mDebug)
        {
            Debug.LogWarning("@@ AudioManager @@: Couldn't PlayOneShotWithReducedVolme: " + name + ". AudioClip was null!");
        }
    }

	/// <summary>
	/// Plays from a percentage. Intended for use with an already playing sound. Use PlayOneShot or Play for starting new sounds
	/// </summary>
	/// <param name="clip"></param>
	/// <param name="percentage"></param>
	public void PlayFrom(AudioClip clip, float percentage = 0)
	{
        // Takes the first idle source; pitch and volume are reset to 1, ignoring MaxVolume, and
        // the source's loop flag is left as it was.
        for (int i = 0; i < mAudioSources.Length; i++)
        {
            AudioSource source = mAudioSources[i];
            if (source.isPlaying == false)
            {
				source.pitch = 1.0f;
                source.volume = 1.0f;
                source.clip = clip;
                source.Play();
				// The seek is applied right after Play starts: a fraction of 0.5 on a 10-second
				// clip gives time 5.
				source.time = percentage * clip.length;
                return;
            }
        }

        Debug.LogWarning("@@ AudioManager @@: Couldn't PlayFrom: " + clip.name + ". AudioManager found no free sound sources!");
	}

    public void Play(AudioClip clip, bool loop)
	{
        // Like PlayFrom, this assigns source.clip, which is what Stop(clip) compares against; the
        // one-shot paths do not set it.
        for (int i = 0; i < mAudioSources.Length; i++)
		{
            AudioSource source = mAudioSources[i];
			if (source.isPlaying == false)
			{
                // Pitch is drawn between MinPitch and MaxPitch on every call, looping or not,
                // while the volume is fixed at MaxVolume.
                source.pitch = mRandom.Range(MinPitch, MaxPitch);
                float vol = MaxVolume;
                source.volume = vol;
				source.loop = loop;
				source.clip = clip;
				source.Play();
				return;
			}
		}
		
		Debug.LogWarning("@@ AudioManager @@: Couldn't Play: " + clip.name + ". AudioManager found no free sound sources!");
	}
	
	public void Stop(AudioClip clip)
	{
        // Stops only the first playing source whose clip matches, so a clip started on two sources
        // needs a second call to stop the other.
        for (int i = 0; i < mAudioSources.Length; i++)
		{
            AudioSource source = mAudioSources[i];
			if ((source.isPlaying == true) && (source.clip == clip))
			{
				// Clearing loop lets PlayOneShot's first pass, which skips sources with loop set,
				// pick this source again.
				source.loop = false;
				source.Stop();
				return;
			}
        }

		if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Couldn't Stop: " + clip.name + ". AudioClip was not found or source was already stopped!");
		}
	}
	
	//Loop through all the AudioSources and play it when the AudioSource is done
	public void PlayOneShot(AudioClip clip)
	{
        // The first pass wants a source that is idle and not set to loop; an idle source whose
        // loop flag is still set is only taken by the second pass.
        for (int i = 0; i < mAudioSources.Length; i++)
		{
            AudioSource source = mAudioSources[i];
			if (source.isPlaying == false && source.loop == false)
			{
				source.pitch = 1.0f;
				source.volume = MaxVolume;
				source.PlayOneShot(clip);
				return;
			}
        }

        for (int i = 0; i < mAudioSources.Length; i++)
        {
            AudioSource source = mAudioSources[i];
            if (source.isPlaying == false)
            {
                source.pitch = 1.0f;
                // This fallback plays at volume 1 rather than MaxVolume.
                source.volume = 1.0f;
                source.PlayOneShot(clip);
                return;
            }
        }

		Debug.LogWarning("@@ AudioManager @@: Couldn't PlayOneShot: " + clip.name + ". AudioManager found no available audio source!");
	}
	
	
	//Adds a slight pitch and volume adjustment. Useful for Repetitive sounds like footsteps or weapon fire.
	public void PlayOneShotRandPitchVol(AudioClip clip)
	{
        for (int i = 0; i < mAudioSources.Length; i++)
        {
            AudioSource source = mAudioSources[i];
			if (source.isPlaying == false)
			{
                source.pitch = mRandom.Range(MinPitch, MaxPitch);
                
                float audioVol = MaxVolume;
				// Volume is drawn between MaxVolume minus VolumeRange times MaxVolume and
				// MaxVolume: with 1.0 and 0.1 it lands between 0.9 and 1.0.
				source.volume = mRandom.Range(audioVol - VolumeRange * audioVol, audioVol);
				source.PlayOneShot(clip);
				return;
			}
		}
		
		Debug.LogWarning("@@ AudioManager @@: Couldn't PlayOneShotRandPitchVol: " + clip.name + ". AudioManager found no available audio source!");
	}
	
    public void PlayOneShotWithReducedVolme(AudioClip clip, float pctVolume)
    {
        for (int i = 0; i < mAudioSources.Length; i++)
        {
            AudioSource source = mAudioSources[i];
            if (source.isPlaying == false)
            {
                source.pitch = 1f;

                float audioVol = MaxVolume;
                // Volume is MaxVolume scaled by one minus pctVolume: with MaxVolume 1.0 and
                // pctVolume 0.25 it plays at 0.75, so pctVolume is the share removed, not kept.
                source.volume = audioVol - pctVolume * audioVol;
                source.PlayOneShot(clip);
                return;
            }
        }

        Debug.LogWarning("@@ AudioManager @@: Couldn't PlayOneShotWithReducedVolme: " + clip.name + ". AudioManager found no available audio source!");
    }
    public void PlayOneShotIgnoreSourceEffects(AudioClip clip)
    {
        for (int i = 0; i < mAudioSources.Length; i++)
        {
            AudioSource source = mAudioSources[i];
            if (source.isPlaying == false)
            {
                source.pitch = 1.0f;

                // Plays at pitch 1 and volume 1, ignoring MaxVolume and both random ranges.
                float audioVol = 1f;
                source.volume = audioVol;
                source.PlayOneShot(clip);
                return;
            }
        }

        Debug.LogWarning("@@ AudioManager @@: Couldn't PlayOneShotIgnoreSourceEffects: " + clip.name + ". AudioManager found no available audio source!");
    }


	/// <summary>
	/// Has no guard of its own; the three PlayRandomSoundEffect methods check for a null or empty
	/// bag before calling it.
	/// </summary>
	string ChooseRandomItem(string[] media_bag)
	{	
	    int limit = media_bag.Length;
    	int randomNumber = 0;

	    randomNumber = mRandom.Range(0, limit);
		string choice = media_bag[randomNumber];

		return choice;
	}


	/// <summary>
	/// The chosen name still goes through the clip lookup in PlayOneShot(string), so an unknown
	/// name plays nothing and is reported only when mDebug is set.
	/// </summary>
	public void PlayRandomSoundEffect (string[] sound_effect_bag)
	{
		if ((sound_effect_bag != null) && (sound_effect_bag.Length > 0))
		{
		    string name = ChooseRandomItem(sound_effect_bag);

		    // A bag entry can itself be null; that case is caught here instead of reaching the
		    // indexer.
		    if (name != null)
		    {
			    PlayOneShot(name);
		    }
		    else if (mDebug)
		    {
			    Debug.LogWarning("@@ AudioManager @@: Couldn't PlayRandomSoundEffect:  Name was null!");
		    }
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Couldn't PlayRandomSoundEffect:  Effect Bag Name was null or list was empty!");
		}
	}

	/// <summary>
	/// Same flow as PlayRandomSoundEffect, but plays through the random pitch and volume path.
	/// </summary>
	public void PlayRandomSoundEffectWithRandomPitchAndVol (string[] sound_effect_bag)
	{
		if ((sound_effect_bag != null) && (sound_effect_bag.Length > 0))
		{
		    string name = ChooseRandomItem(sound_effect_bag);

		    if (name != null)
		    {
			    PlayOneShotRandPitchVol(name);
		    }
		    else if (mDebug)
		    {
			    Debug.LogWarning("@@ AudioManager @@: Couldn't PlayRandomSoundEffectWithRandomPitchAndVol:  Name was null!");
		    }
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Couldn't PlayRandomSoundEffectWithRandomPitchAndVol:  Effect Bag Name was null or list was empty!");
		}
	}

    /// <summary>
    /// Same flow again, passing pctVolume on to the reduced-volume path.
    /// </summary>
    public void PlayRandomSoundEffectWithReducedVolume(string[] sound_effect_bag, float pctVolume)
    {
        if ((sound_effect_bag != null) && (sound_effect_bag.Length > 0))
        {
            string name = ChooseRandomItem(sound_effect_bag);

            if (name != null)
            {
                PlayOneShotWithReducedVolme(name, pctVolume);
            }
            else if (mDebug)
            {
                Debug.LogWarning("@@ AudioManager @@: Couldn't PlayRandomSoundEffectWithReducedVolume:  Name was null!");
            }
        }
        else if (mDebug)
        {
            Debug.LogWarning("@@ AudioManager @@: Couldn't PlayRandomSoundEffectWithReducedVolume:  Effect Bag Name was null or list was empty!");
        }
    }
	

	/// <summary>
	/// Divides the options' SoundFxVolume by 100, so 75 becomes 0.75; it falls back to 1 when
	/// either Onslaught.Instance or its Options is missing.
	/// </summary>
	float GetSoundFXVolume()
	{
		float fx_vol = 1.0f;

		if (Onslaught.Instance != null)
		{
			if (Onslaught.Instance.Options != null)
			{
				fx_vol = Onslaught.Instance.Options.SoundFxVolume / 100.0f;
			}
			else if (mDebug)
			{
				Debug.LogWarning("@@ AudioManager @@: Couldn't GetSoundFXVolume! Onslaught.Instance.Options was null!");
			}
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Couldn't GetSoundFXVolume! Onslaught.Instance.Options was null!");			
		}

		return fx_vol;
	}

    void Awake()
    {
        // RequireComponent on the class makes Unity add an AudioSource, so this array normally
        // holds at least one entry.
        mAudioSources = this.gameObject.GetComponents<AudioSource>();
		
		if (Clips != null)
		{
			//build clip lookup table
			foreach (AudioClip clip in Clips)
			{
				// Indexer assignment rather than Add, so a repeated name replaces the earlier clip
				// instead of throwing.
				mClipLookup[clip.name] = clip;
			}
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: Awake - Clips was null!");
		}
    }

	/// <summary>
	/// Stops every source that is currently playing, whether it loops or not, and leaves each
	/// source's loop flag unchanged.
	/// </summary>
	public void StopLoopingSounds()
	{
		if (mAudioSources != null)
		{
			for (int i = 0; i < mAudioSources.Length; i++)
			{
				AudioSource source = mAudioSources[i];
				if (source.isPlaying)
				{
					source.Stop();
				}
			}
		}
		else if (mDebug)
		{
			Debug.LogWarning("@@ AudioManager @@: StopLoopingSounds - AudioSources was null!");
		}		
	}
}
