/*
 * Plays an AudioClip once at clip start through an AudioManager, or failing that an AudioSource,
 * found in the Actor's hierarchy; nothing plays in Skip mode. SyncSoundClip refreshes those
 * components and keeps SoundClip and SoundClipName matched, and both CalculateAutoDuration and
 * OnStartClip call it first. Every update reports the clip finished, and the clip never stops the
 * sound.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CinemaPlaySoundClip : CinemaClipBase
{
    public CinemaObject Actor = new CinemaObject();
    public AudioClip SoundClip = null;
    public string SoundClipName;
    public bool AutoDuration = true;

    // Shared components
    private AudioManager mAudioManager = null;
    private AudioSource mAudioSource = null;

    static CinemaPlaySoundClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaPlaySoundClip>();
        descriptor.UiName = "Play Sound";
        descriptor.Tooltip = "Plays an audio clip";
        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    public override int CalculateAutoDuration()
    {
        SyncSoundClip();
		
        // Keeps the current Duration when no clip resolves; otherwise converts the clip length
        // with Cinema.SecondsToFrames.
        int calculated = Duration;

        if (SoundClip != null)
        {
			float clipLength = SoundClip.length;
			calculated = Cinema.SecondsToFrames(clipLength);
        }

        return calculated;
    }

    public override int NumAssetProperties()
    {
        return 1;
    }

    public override string GetAssetProperty(int index)
    {
        return "SoundClip";
    }

    public override string GetAssetNameProperty(int index)
    {
        return "SoundClipName";
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        SyncSoundClip();
		
        if (Actor != null && SoundClip != null && mode != CinemaMode.Skip)
        {
            // The AudioManager wins when both components exist. Unity's object truth test treats
            // destroyed components as absent.
            if (mAudioManager)
            {
                mAudioManager.PlayOneShot(SoundClip);
            }
            else if (mAudioSource)
            {
                // Assigning replaces any clip the source already held before Play starts it.
                mAudioSource.clip = SoundClip;
                mAudioSource.Play();
            }
            else
			{
				string goName = null;
				
				if (Actor.GameObject == null)
				{
					goName = "null";
				}
				else
				{
					goName = Actor.GameObject.name;
				}
				
				Debug.Log("Cinema - PlaySound - Supported audio component not found on " + goName);
			}
        }
    }

    protected override bool OnUpdateClip(CinemaMode mode)
    {
        bool ret = true;

        return ret;
    }

	void InitAudioComponents()
	{
		// Cleared first so a missing actor leaves both components null, and OnStartClip falls
		// through to the log message.
		mAudioManager = null;
		mAudioSource = null;

		if (Actor != null)
		{
			GameObject actorObject = Actor.GameObject;
			if (actorObject != null)
			{
				mAudioManager = actorObject.GetComponentInChildren<AudioManager>();
				mAudioSource = actorObject.GetComponentInChildren<AudioSource>();
			}
		}
	}

    void SyncSoundClip()
    {
		InitAudioComponents();

        if (SoundClip != null)
        {
            //Sync the name
            SoundClipName = SoundClip.name;
        }
        else if (mAudioManager != null)
        {
            // With no clip assigned, the stored name is resolved through the AudioManager indexer;
            // an AudioSource alone cannot resolve a name.
            SoundClip = mAudioManager[SoundClipName];
        }
    }
}
