/*
 * Drives one animation clip on a scene object together with matching audio, either forward or in
 * reverse relative to a configured default direction. Play advances the animation first, which
 * records how far through the clip it is. It then restarts the audio from that same fraction, so
 * clip and sound stay aligned when playback is reversed midway. All work goes through the first
 * Animation, AudioManager or AudioSource found under the object.
 */
using UnityEngine;

[System.Serializable]
public class AnimatableObject
{
	public GameObject gameObj;
	public AnimationClip animationClip;
	public AudioClip audioClip;
	public AudioClip reverseAudioClip;

	private float percentage;

	public enum Mode {Forward, Reverse};
	public Mode defaultPlayMode;

	public float Play(Mode mode)
	{
		bool reverse = false;
		// Reverse means opposite to defaultPlayMode, not backwards in the clip. With
		// defaultPlayMode set to Reverse, Play(Forward) runs the clip backwards.
		if(mode == defaultPlayMode)
			reverse = false;
		else
			reverse = true;
		
		float timeRemaining = PlayAnimation(reverse);
		StopAudio();
		PlayAudio(reverse);
		
		return timeRemaining;
	}

	public void Reset()
	{
		if(animationClip != null)
		{
			Animation animation = gameObj.GetComponentInChildren<Animation>();
			if(animation != null)
			{
				AnimationState state = animation[animationClip.name];
				if(state != null)
				{
					if(defaultPlayMode == Mode.Reverse)
						state.time = state.length;
					else
						state.time = 0.0f;
			
					state.speed = 1.0f;
					state.weight = 1.0f;
					state.enabled = true;
					// Enabling the state only for Sample poses the object at the start or end
					// frame. Disabling it afterwards leaves that pose in place without the clip
					// continuing to play.
					animation.Sample();
					state.enabled = false;
				}
			}
		}
	}
	
	private float PlayAnimation(bool bReverse)
	{
		float remainingAnimationTime = 0.0f;
		
		if(animationClip != null)
		{
			Animation animation = gameObj.GetComponentInChildren<Animation>();
			if(animation != null)
			{
				AnimationState state = animation[animationClip.name];
				if(state != null)
				{
					if(bReverse)
						state.speed = -1.0f;
					else
						state.speed = 1.0f;
					
					// If any clip is already running, only the speed is flipped and the current
					// time is kept, so a reversal mid-play continues from the present frame.
					if(!animation.isPlaying)
					{
						if(bReverse)
							state.time = animationClip.length;
						else
							state.time = 0.0f;
						
						animation.Play(animationClip.name);
					}
						
					// For a 2 s clip at time 0.5, percentage becomes 0.25 and 1.5 s is returned.
					percentage = state.time / animationClip.length;
					remainingAnimationTime = animationClip.length - state.time;
				}
			}
		}
		
		return remainingAnimationTime;
	}
	
	private void PlayAudio(bool bReverse)
	{
		if(!bReverse)
		{
			if(audioClip != null)
			{
				AudioManager audio = gameObj.GetComponentInChildren<AudioManager>();
				if(audio != null)
				{
					audio.PlayFrom(audioClip, percentage);
				}
			}
		}
		else
		{
			if(reverseAudioClip != null)
			{
				AudioManager audio = gameObj.GetComponentInChildren<AudioManager>();
				if(audio != null)
				{
					// the reverseAudioClip should have the same length as the audioClip - we need to tweak its startpoint based on the percentage
					audio.PlayFrom(reverseAudioClip, (1.0f - percentage));
				}
			}
		}
	}
	
	public void Stop()
	{
        StopAnimation();
        StopAudio();
	}

    public void Pause()
    {
        PauseAnimation();
        StopAudio();
    }

    private void PauseAnimation()
    {
        if (animationClip != null)
        {
            Animation animation = gameObj.GetComponentInChildren<Animation>();
            if (animation != null)
            {
                AnimationState state = animation[animationClip.name];
                if (state != null)
                {
                    // Speed zero freezes the state at its current time without disabling it.
                    state.speed = 0.0f;
                }
            }
        }
    }

	private void StopAnimation()
	{
		if(animationClip != null)
		{
			Animation animation = gameObj.GetComponentInChildren<Animation>();
			if(animation != null)
			{
				animation.Stop();
				AnimationState state = animation[animationClip.name];
				if(state != null)
				{
					state.speed = 1.0f;
					state.time = 0.0f;
				}
			}
		}
	}
	
	private void StopAudio()
	{
		if(audioClip != null)
		{
			AudioSource audio = gameObj.GetComponentInChildren<AudioSource>();
			if(audio != null)
			{
				audio.Stop();
			}
		}
	}
}
