/*
 * Plays an AnimationClip, forward or reversed, on the Animation component found in the Actor's
 * hierarchy. OnStartClip finds that component and an optional AnimationController, matches
 * AnimClip with AnimClipName (adding the clip to the component if needed), and starts playback at
 * the current ClipTime. The finishing update ends playback according to AnimEndAction, while
 * Skip-mode updates set the animation time by hand. Reset and abort stop the animation and sample
 * its first frame for the chosen direction. When an AnimationController is found, play and stop
 * calls go through it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CinemaPlayAnimationClip : CinemaClipBase
{
    public enum AnimationMode
    {
        Forward,
        Reverse
    }

    public enum StartAction
    {
		CrossFade,
        Play
    }

    public enum EndAction
    {
        Stop,
        HoldLastFrame,
        Loop
    }

	public bool AutoDuration = false;
    public CinemaObject Actor = new CinemaObject();
    public AnimationClip AnimClip = null;
    public string AnimClipName;
    public AnimationMode AnimPlayMode = AnimationMode.Forward;
    public StartAction AnimStartAction = StartAction.CrossFade;
    public EndAction AnimEndAction = EndAction.Stop;

    // Shared objects
    private Animation mAnimation = null;
	private AnimationController mAnimationController = null;
    /// <summary>
    /// True only when SyncAnimClip added AnimClip to the component, so EndAnimation removes only a
    /// clip this object added.
    /// </summary>
    private bool mAnimationClipAddedOnSync = false;
	
	//Serialization only
	private string AnimClipPath = null;

    static CinemaPlayAnimationClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaPlayAnimationClip>();
        descriptor.UiName = "Play Animation";
        descriptor.Tooltip = "Plays an animation on an object";
        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    [SerializeField]
    public override int CalculateAutoDuration()
    {
        // Keeps the current Duration when no clip is assigned; otherwise converts the clip length
        // with Cinema.SecondsToFrames.
        int calculated = Duration;
		
        if (AnimClip != null)
        {
			float currentAnimLengthInSeconds = AnimClip.length;
			calculated = Cinema.SecondsToFrames(currentAnimLengthInSeconds);
        }

        return calculated;
    }

    public override int NumAssetProperties()
    {
        return 1;
    }

    public override string GetAssetProperty(int index)
    {
        // There is one asset property, so index is ignored; the asset lives in AnimClip and its
        // name in AnimClipName.
        return "AnimClip";
    }

    public override string GetAssetNameProperty(int index)
    {
        return "AnimClipName";
    }

	protected override void OnStartClip(CinemaMode mode)
	{
		SyncAnimClip();
		
		// If the actor has no Animation component or no clip could be matched, the clip runs its
		// time without animating anything.
		if (mAnimation != null && AnimClip != null)
        {
			StartAnimation();
		}
	}
	
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		bool finished = base.OnUpdateClip(mode);
		
        if (mAnimation != null && AnimClip != null)
        {
			if (finished)
			{
				EndAnimation(mode);
			}
			else
			{
				if (mode == CinemaMode.Skip)
				{
					UpdateAnimTimeManually();
				}
			}
			
        }
		
		return finished;
	}
	
	protected override void OnResetClip()
	{
		base.OnResetClip();
		
        if (mAnimation != null && AnimClip != null)
        {
			ResetAnimation();
		}
	}
	
	protected override void OnAbortClip()
	{
		base.OnAbortClip();
		
        if (mAnimation != null && AnimClip != null)
        {
			ResetAnimation();
		}		
	}
	
	void InitAnimation()
	{
		// Cleared first so a missing actor leaves mAnimation null, which makes every caller's null
		// check skip animation work.
		mAnimation = null;
		
		if (Actor != null)
		{
			GameObject actorObject = Actor.GameObject;
			if (actorObject != null)
			{
				mAnimation = actorObject.GetComponentInChildren<Animation>();
				mAnimationController = actorObject.GetComponentInChildren<AnimationController>();
			}
			else
			{
				Debug.LogError("Actor gameobject does not exist in clip: " + Name);
			}
		}
	}

	void SyncAnimClip()
	{
		InitAnimation();
		
		// Works in either direction: an assigned clip sets the name, and with no clip the stored
		// name is looked up on the component. That lookup can leave AnimClip null.
		if (AnimClip != null)
		{
			//The animation component may not actually have this clip in it's list, so we need to explicitly add it on
			//synchronization and remove after use.
			if (mAnimation != null && mAnimation.GetClip(AnimClip.name) == null)
			{
				mAnimation.AddClip(AnimClip, AnimClip.name);
				mAnimationClipAddedOnSync = true;
			}

			//Sync the name
			AnimClipName = AnimClip.name;
		}
		else if (mAnimation != null)
		{
			AnimClip = mAnimation.GetClip(AnimClipName);
		}
	}

	void StartAnimation()
	{
		// Looked up by name; SyncAnimClip kept the name equal to AnimClip.name when a clip was
		// assigned.
		AnimationState anim = mAnimation[AnimClipName];

		if (anim == null)
		{
			Debug.LogError("Animation clip with name " + AnimClipName + " does not exist!");
			return;
		}
		
		// A running instance is stopped before its speed and time are set below.
		if (mAnimation.IsPlaying(AnimClipName))
			mAnimation.Stop(AnimClipName);
		
		switch (AnimPlayMode)
		{
			case AnimationMode.Forward:
				anim.speed = 1.0f;
				anim.time = ClipTime;
				break;
			case AnimationMode.Reverse:
				anim.speed = -1.0f;
				// Example: a 2 s clip with ClipTime 0.5 starts at 1.5 with speed -1 and plays back
				// toward 0. Using ClipTime lets a clip that starts late join partway through.
				anim.time = AnimClip.length - ClipTime;
				break;
		}
		
		if (AnimEndAction == EndAction.HoldLastFrame)
		{
			// Only Once is changed to ClampForever, so the last frame stays after the end; other
			// wrap modes are left as they are.
			if (anim.wrapMode == WrapMode.Once)
			{
				anim.wrapMode = WrapMode.ClampForever;
			}
		}
			
		
		switch (AnimStartAction)
		{
			case StartAction.CrossFade:
				// The controller receives the wrap mode, speed and time explicitly. The plain
				// Animation calls pass only the name and rely on the state fields set above.
				if (mAnimationController != null)
					mAnimationController.CrossFade(anim.name, anim.wrapMode, anim.speed, anim.time);
				else
					mAnimation.CrossFade(AnimClipName);
				break;
			case StartAction.Play:
				if (mAnimationController != null)
					mAnimationController.Play(anim.name, anim.wrapMode, anim.speed, anim.time);
				else
					mAnimation.Play(AnimClipName);
				break;
		}
		
	}
	
	void EndAnimation(CinemaMode mode)
	{
		// Only an animation that is still playing is stopped or frozen.
		if (mAnimation.IsPlaying(AnimClipName))
		{
			if (mode != CinemaMode.Skip)
			{
				switch (AnimEndAction)
				{
					case EndAction.Stop:
						if (mAnimationController != null)
							mAnimationController.Stop(AnimClipName);
						else
							mAnimation.Stop(AnimClipName);
						break;
					case EndAction.HoldLastFrame:
						if (mAnimationController != null)
						{
							mAnimationController.Stop(AnimClipName);
						}
						else
						{
							AnimationState anim = mAnimation[AnimClipName];
							// Speed 0 freezes the current frame without stopping the state.
							anim.speed = 0.0f;
						}
						break;
					case EndAction.Loop:
						// Loop leaves the animation running after the clip ends.
						break;
				}
			}
			else
			{
				// In Skip mode, AnimEndAction is ignored and playback is always stopped or frozen.
				if (mAnimationController != null)
				{
					mAnimationController.Stop(AnimClipName);
				}
				else
				{
					AnimationState anim = mAnimation[AnimClipName];
					anim.speed = 0.0f;
				}
			}
		}
		
		//remove
		if (mAnimationClipAddedOnSync)
		{
			// Runs whether or not the animation was still playing, returning the component's clip
			// list to what it was before syncing.
			mAnimation.RemoveClip(AnimClip.name);
			mAnimationClipAddedOnSync = false;
		}
	}
	
	void ResetAnimation()
	{
		AnimationState anim = mAnimation[AnimClipName];

		if (anim != null)
		{
			mAnimation.Stop(AnimClipName);
			
			if (AnimPlayMode == AnimationMode.Reverse)
			{
				// Reverse rests on the last frame with speed -1, ready to play backwards; forward
				// rests on frame 0 with speed 1.
				anim.time = anim.length;
				anim.speed = -1.0f;
			}
			else
			{
				anim.time = 0.0f;
				anim.speed = 1.0f;
			}

			//Evaluate the animation at the current time again since the above change doesn't do it when not playing
			anim.weight = 1.0f;
            anim.enabled = true;
            mAnimation.Sample();
            // Disabling after Sample leaves the sampled pose applied without the state continuing
            // to play.
            anim.enabled = false;
		}
	}
	
	float FloatModulus(float a, float b)
	{
		// Floored modulus stays within [0, b), including for negative a. Examples: a = 5.5, b = 2
		// gives 1.5; a = -0.5, b = 2 also gives 1.5.
		float ret = a - (Mathf.Floor(a / b) * b);
		return ret;
	}
	
	void UpdateAnimTimeManually()
	{
		AnimationState anim = mAnimation[AnimClipName];

		if (anim != null)
		{
			// Wraps like a loop. Example: a 2 s clip at ClipTime 5.5 gives 1.5 going forward, or
			// 0.5 in reverse.
			float newTime = FloatModulus(ClipTime, AnimClip.length);
			
			if (AnimPlayMode == AnimationMode.Reverse)
			{
				newTime = AnimClip.length - newTime;
			}

			anim.time = newTime;
		}
	}
}
