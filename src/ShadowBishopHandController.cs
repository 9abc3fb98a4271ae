/*
 * Animates the boss's hand and mirrors its clips on the player through
 * amiraController.PlaySpecialAnimation. A damage message plays the hit reaction, and when that
 * clip ends the hand returns to its idle loop. StopAllAnimation sets Disabled, which blocks later
 * hit reactions, resets and idle returns.
 */
using UnityEngine;

public class ShadowBishopHandController : MonoBehaviour, IMustReset
{
	#region Animation Ids

	private static class AnimationIds
	{
		public const string Idle		= "SHADOW_BISHOP_HAND_IDLE";
		public const string HitReaction = "SHADOW_BISHOP_HAND_HIT_REACTION"; 
	}
	#endregion

	/// <summary>
	/// The states available to animate the shadow bishop hand
	/// </summary>
	public enum eState
	{
		kIdle,
		kHitReaction,
		kDie,
	}

	/// <summary>
	/// Starts in kHitReaction, so an animation end before any idle has played also switches to
	/// idle.
	/// </summary>
	private eState mState = eState.kHitReaction;	
	private AnimationController mAnimation;
	private amiraController mPlayerController;
	private bool mDisabled; 
	
	public bool Disabled
	{
		set { mDisabled = value; }
		get { return mDisabled; }
	}
	
	public amiraController Player
	{
		get { return mPlayerController; }
	}

	public void OnAnimationEnd( string animationId )
	{
		if (mState == eState.kHitReaction)
		{
			if (!Disabled) PlayIdle();
		}
	}
	
	// start Game Object life cycle callbacks and methods //
	private void Start()
	{
		mAnimation = gameObject.GetComponentInChildren<AnimationController>();
		mAnimation.mOnAnimationEndCallback = OnAnimationEnd;
		
		// The player is looked up through the active chapter at Start, so PlayIdle and
		// PlayHitReaction need Start to have run.
		mPlayerController = Onslaught.Instance.ActiveChapter.Player.GetComponent<amiraController>();
		if(mPlayerController == null)
		{
			Debug.LogError("Failed to get Player Controller");
		}
		// Start clears Disabled, overriding any value set before it ran.
		mDisabled = false;
	}
	
	// used internally or by external script to reset the hand
	public void Reset()
	{
		if (!Disabled) PlayIdle ();
	}

	public void PlayIdle()
	{
		mState = eState.kIdle;
		mAnimation.Play(AnimationIds.Idle, WrapMode.Loop, 1.0f, 0.0f);
		// Checks after Play whether anything is playing and logs an error if not.
		if (!mAnimation.IsPlaying())
		{
			Debug.LogError("Animation Play on Shadow Bishop Hand returned false!");
		}
		
		mPlayerController.PlaySpecialAnimation(ShadowBishopHandController.AnimationIds.Idle);
	}
	
	/// <summary>
	/// Passing false animates only the hand, without mirroring the clip on the player.
	/// </summary>
	public void PlayHitReaction ( bool playOnPlayer =true)
	{			
		mAnimation.Play(AnimationIds.HitReaction, WrapMode.ClampForever, 1.0f, 0.0f);
		mState = eState.kHitReaction;
		if(!mAnimation.IsPlaying())
		{
			Debug.LogError("Animation Play on Shadow Bishop Hand returned false!");	
		}
		 
        if (playOnPlayer) mPlayerController.PlaySpecialAnimation( AnimationIds.HitReaction );
	}
	
	
	public void StopAllAnimation()
	{
		// Stops both clips only when something is playing, but sets Disabled in either case.
		if(mAnimation.IsPlaying())
		{
			mAnimation.Stop(AnimationIds.Idle);
			mAnimation.Stop(AnimationIds.HitReaction);
		}
		
		mDisabled=true;
	}
 
	private void DamageMessage(damageParams damageDesc)
	{
	    if (!Disabled)
		{
			PlayHitReaction(true);
		}
	}
}
