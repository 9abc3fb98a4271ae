using System.Collections.Generic;
using UnityEngine;

using float2 = UnityEngine.Vector2;

/// <summary>
/// Animation component that makes it possible to animate GuiTextures.
/// </summary>
public class GuiAnimation : MonoBehaviour 
{
	public delegate void OnEndCallback(string animationId);
	private OnEndCallback mOnEndCallback;

	public string mAnimationToPlayAutomatically;				// Which animation should the gui texture playing this component automatically play on Enable.
	public List<GuiAnimationClip> mAnimations;					// List of all animation clips used by this GuiAnimation component.

	private GuiTexture mTexture;								// The texture to animate.

	/// <summary>
	/// Keyed by the hash of Name, so two clips whose names hash alike make Add throw in Awake.
	/// </summary>
	private Dictionary<int, GuiAnimationClip> mAnimationsDictionary = new Dictionary<int, GuiAnimationClip>();	// quick lookup for animations using its id
	private List<GuiAnimationClip> mPlayingAnimations = new List<GuiAnimationClip>();							// list of animation clips currently playing
	private	bool	mInitialized = false;

	/// <summary>
	/// Set this callback in order to be notified when this clip has ended.
	/// </summary>
	public OnEndCallback OnEndListener
	{	
		set { mOnEndCallback = value; }
	}

	// Caches the reference to the texture.
	private void Awake()
	{
		mTexture = GetComponent<GuiTexture>();

		if(mTexture == null)
		{
			Debug.LogError("GuiAnimation failed to find GuiTexture to operate on!");
		}

		// insert all the animation clips in a dictionary so we can quickly find and execute them
		for(int i = 0; i < mAnimations.Count; i++)
		{
			GuiAnimationClip clip = mAnimations[i];
			// Init must run before any Play, since Length and the end test depend on it.
			clip.Init();
			mAnimationsDictionary.Add(clip.Name.GetHashCode(), clip);
		}

		mInitialized = true;
	}

	// Play the default animation.
	private void OnEnable()
	{
		// Guards against playing before Awake has filled the lookup.
		if(mInitialized)
		{
			PlayDefaultAnimation();
		}
	}

	// Stop all currently playing animations.
	private void OnDisable()
	{
		StopAll();
	}

	/// <summary>
	/// Ticks all playing animation clips.
	/// Since OnGUI is called too many times (multiple times per frame) we tick from the
	/// normal update.
	/// </summary>
	private void Update()
	{
		// A Tick can end a clip, and OnAnimationEnd then removes it from this list during the
		// loop.
		for(int i = 0; i < mPlayingAnimations.Count; i++)
		{
			mPlayingAnimations[i].Tick();
		}
	}

	/// <summary>
	/// Play an animation clip.
	/// </summary>
	/// <param name="animationId">The id of the clip to play.</param>
	/// <returns>Whether or not the clip play has been successful.</returns>
	public bool Play(string animationId)
	{
		GuiAnimationClip clip;

		if(mAnimationsDictionary.TryGetValue(animationId.GetHashCode(), out clip))
		{
			// Stop the animation before beginning play
			Stop(animationId);

			clip.Play(mTexture);
			// The listener is set after Play's first Tick and re-set on every Play, because the
			// clip clears it after firing.
			clip.OnEndListener = OnAnimationEnd;
			mPlayingAnimations.Add(clip);
			return true;
		}
		Debug.LogError("Gui Animation clip with ID " + animationId + " not found!");
		return false;
	}

	/// <summary>
	/// Stop clip with a specific id from playing, if found.
	/// </summary>
	/// <param name="animationId">The id of the clip.</param>
	/// <returns>Whether or not the clip has been found and stopped.</returns>
	public bool Stop(string animationId)
	{
		for(int i = 0; i < mPlayingAnimations.Count; i++)
		{
			GuiAnimationClip clip = mPlayingAnimations[i];
			// Matches on the name itself, while the lookups match on its hash.
			if(clip.Name == animationId)
			{
				clip.Stop();
				mPlayingAnimations.Remove(clip);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stop all playing animations.
	/// </summary>
	public void StopAll()
	{
		// Walks backwards because entries are removed inside the loop.
		for(int i = mPlayingAnimations.Count - 1; i >= 0; i--)
		{
			GuiAnimationClip clip = mPlayingAnimations[i];
			clip.Stop();
			mPlayingAnimations.Remove(clip);
		}
	}

	// Play the default animation automatically, if any.
	private void PlayDefaultAnimation()
	{
		// Only a non-empty name is played. An unknown name is logged by Play.
		if(mAnimationToPlayAutomatically != null && mAnimationToPlayAutomatically != string.Empty)
		{
			Play(mAnimationToPlayAutomatically);
		}
	}

	/// <summary>
	/// Return whether or not a specific animation clip is playing.
	/// </summary>
	/// <param name="animationId">The id of the clip.</param>
	/// <returns>If the clip could be found, whether it is playing. Otherwise false.</returns>
	public bool IsPlaying(string animationId)
	{
		GuiAnimationClip clip;
		
		if(mAnimationsDictionary.TryGetValue(animationId.GetHashCode(), out clip))
		{
			return clip.IsPlaying;
		}
		Debug.LogError("Gui Animation clip with name " + animationId + " not found!");
		return false;
	}

	/// <summary>
	/// Return whether or not an animation clip with a specific id exists.
	/// </summary>
	/// <param name="animationId">The id of the clip.</param>
	/// <returns>If the clip could be found, whether it exists. Otherwise false.</returns>
	public bool Exists(string animationId)
	{
		if(mAnimationsDictionary.ContainsKey(animationId.GetHashCode()))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Return the length of an animation clip.
	/// </summary>
	/// <param name="animationId">The id of the clip.</param>
	/// <returns>If the clip could be found, the length. Otherwise 0f.</returns>
	public float Length(string animationId)
	{
		GuiAnimationClip clip;

		if(mAnimationsDictionary.TryGetValue(animationId.GetHashCode(), out clip))
		{
			return clip.Length;
		}
		Debug.LogError("Gui Animation clip with name " + animationId + " not found!");
		return 0f;
	}

	// This function is called by an animation clip when it has a callback and ended.
	public void OnAnimationEnd(string animationId)
	{
		// Removes the ended clip from the playing list. The outer listener below is also one-shot.
		Stop(animationId);

		if(mOnEndCallback != null)
		{
			OnEndCallback callback = mOnEndCallback;
			mOnEndCallback = null;
			callback(animationId);
		}
	}
}
