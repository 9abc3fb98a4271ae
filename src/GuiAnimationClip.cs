using System;
using UnityEngine;

using float2 = UnityEngine.Vector2;
using float4 = UnityEngine.Color;

/// <summary>
/// An animation clip defines basic movement/scaling/rotation/alpha animations used on a GuiTexture.
/// </summary>
[System.Serializable]
public class GuiAnimationClip
{
	public delegate void OnEndCallback(string animationId);
	private OnEndCallback	mOnEndCallback;					// Called when animation has ended.

	public string			Name;							// The (hash) identifier of this clip, can be used for playing and stopping this clip.

	public AnimationCurve	mPositionX;						// Curve defining the way this clip moves the GuiTexture left and right.
	public AnimationCurve	mPositionY;						// Curve defining the way this clip moves the GuiTexture up and down.
	public AnimationCurve	mRotation;						// Curve defining the way this clip rotates the GuiTexture.
	public AnimationCurve	mScaleX;						// Curve defining the way this clip scales the GuiTexture.
	public AnimationCurve	mScaleY;						// Curve defining the way this clip scales the GuiTexture.
	public AnimationCurve	mColorR;						// Curve defining how the red channel in the Color of the GuiTexture changes.
	public AnimationCurve	mColorG;						// Curve defining how the green channel in the Color of the GuiTexture changes.
	public AnimationCurve	mColorB;						// Curve defining how the blue channel in the Color of the GuiTexture changes.
	public AnimationCurve	mColorA;						// Curve defining how the alpha channel in the Color of the GuiTexture changes.

	private	bool			mIsPlaying;						// Whether or not this clip is playing.
	private float			mLength;						// (Last) length in seconds of this clip.
	private float			mTimeLapsed;					// The amount of time this clip has already been playing.
	
	private GuiTexture		mTexture;						// GuiTexture this clip animates.

	public bool				mDebug;							// debug value.

	/// <summary>
	/// Returns the length of this anim clip.
	/// </summary>
	public float Length
	{
		get { return mLength; }
	}

	/// <summary>
	/// Returns whether or not this clip is playing.
	/// </summary>
	public bool IsPlaying
	{
		get { return mIsPlaying; }
	}

	/// <summary>
	/// Set this callback in order to be notified when this clip has ended.
	/// </summary>
	public OnEndCallback OnEndListener
	{	
		set { mOnEndCallback = value; }
	}

	/// <summary>
	/// Called from the GuiAnimation up init this clip (clip must be initialized before playing)
	/// Calculates the length of this clip.
	/// </summary>
	public void Init()
	{
		mLength = 0f;
		// Length is the latest final-key time over all curves, and empty curves count as 0. For
		// example, PositionX ending at 0.5 and ColorA ending at 1.2 give 1.2. If every curve is
		// empty the length is 0.
		mLength = Mathf.Max(mLength, (mPositionX.length > 0) ? mPositionX[mPositionX.length - 1].time : 0f);
		mLength = Mathf.Max(mLength, (mPositionY.length > 0) ? mPositionY[mPositionY.length - 1].time : 0f);
		mLength = Mathf.Max(mLength, (mRotation.length > 0) ? mRotation[mRotation.length - 1].time : 0f);
		mLength = Mathf.Max(mLength, (mScaleX.length > 0) ? mScaleX[mScaleX.length - 1].time : 0f);
		mLength = Mathf.Max(mLength, (mScaleY.length > 0) ? mScaleY[mScaleY.length - 1].time : 0f);
		mLength = Mathf.Max(mLength, (mColorR.length > 0) ? mColorR[mColorR.length - 1].time : 0f);
		mLength = Mathf.Max(mLength, (mColorG.length > 0) ? mColorG[mColorG.length - 1].time : 0f);
		mLength = Mathf.Max(mLength, (mColorB.length > 0) ? mColorB[mColorB.length - 1].time : 0f);
		mLength = Mathf.Max(mLength, (mColorA.length > 0) ? mColorA[mColorA.length - 1].time : 0f);
	}

	/// <summary>
	/// Play this animation clip.
	/// </summary>
	/// <param name="textureToAnimate">The texture to animate.</param>
	public void Play(GuiTexture textureToAnimate)
	{
		mTexture = textureToAnimate;
		mIsPlaying = true;
		mTimeLapsed = 0;
		// Tick at once so the texture takes its time-0 values in this frame instead of waiting for
		// the next Update.
		Tick();
	}

	/// <summary>
	/// Stop playing this animation clip, jump to the end.
	/// </summary>
	public void Stop()
	{
		// Jump to the end while still marked playing so the Tick below writes the final curve
		// values. At mTimeLapsed == mLength the clip stays playing inside Tick, so the end
		// callback does not fire here.
		mTimeLapsed = mLength;
		Tick();
		mIsPlaying = false;
	}

	/// <summary>
	/// Calculates the new positions of the animated GuiTexture.
	/// </summary>
	public void Tick()
	{
		// A clip that is not playing never touches the texture, so Stop on an idle clip changes
		// nothing visible.
		if(mIsPlaying)
		{
			// A curve with no keys leaves its channel at the texture's current value, so clips can
			// animate only some channels.
			float2 pos = mTexture.LocalPosition;
			pos.x = mPositionX.length > 0 ? mPositionX.Evaluate(mTimeLapsed) : pos.x;
			pos.y = mPositionY.length > 0 ? mPositionY.Evaluate(mTimeLapsed) : pos.y;
			mTexture.LocalPosition = pos;

			float rot = mTexture.LocalRotation;
			rot = mRotation.length > 0 ? mRotation.Evaluate(mTimeLapsed) : rot;
			mTexture.LocalRotation = rot;

			float2 scale = mTexture.LocalScale;
			scale.x = mScaleX.length > 0 ? mScaleX.Evaluate(mTimeLapsed) : scale.x;
			scale.y = mScaleY.length > 0 ? mScaleY.Evaluate(mTimeLapsed) : scale.y;
			mTexture.LocalScale = scale;

			float4 clr = mTexture.Color;
			clr.r = mColorR.length > 0 ? mColorR.Evaluate(mTimeLapsed) : clr.r;
			clr.g = mColorG.length > 0 ? mColorG.Evaluate(mTimeLapsed) : clr.g;
			clr.b = mColorB.length > 0 ? mColorB.Evaluate(mTimeLapsed) : clr.b;
			clr.a = mColorA.length > 0 ? mColorA.Evaluate(mTimeLapsed) : clr.a;

			if(mDebug)
			{
				Debug.LogError("TimeLapsed: " + mTimeLapsed);
				Debug.LogError("Color A: " + clr.a);
			}

			mTexture.Color = clr;

			// The playing state is decided before time advances, so the tick at or past the length
			// is still drawn. For example, with length 1 and steps of 0.5, ticks at 0, 0.5 and 1.0
			// keep playing, and the tick at 1.5 draws and then ends.
			mIsPlaying = mTimeLapsed <= mLength;
			// Dividing by timeScale turns scaled delta back into real time. For example, timeScale
			// 0.5 and deltaTime 0.01 advance 0.02. At timeScale 0 time does not advance, so the
			// clip freezes.
			mTimeLapsed += (Time.timeScale > float.Epsilon) ? Time.deltaTime * (1.0f / Time.timeScale) : 0f;		// Take TimeScale into account, we want this to animate consistently

			if((mIsPlaying == false) && (mOnEndCallback != null))
			{
				OnEndCallback callback = mOnEndCallback;
				// The listener is one-shot, so each Play has to set it again.
				mOnEndCallback = null;
				callback(Name);
			}
		}
	}
}
