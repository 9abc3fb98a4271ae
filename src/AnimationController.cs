using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Wraps a legacy Animation component: tracks one current clip, reports its end through
/// mOnAnimationEndCallback and disables itself while idle.
/// </summary>
public class AnimationController : MonoBehaviour
{
    public delegate void OnAnimationEndCallback(string animationId);
    public OnAnimationEndCallback mOnAnimationEndCallback;

    public string mDebugAnimationId = "";
    public bool mDebug = false;

    protected string mAnimationName = "";
    protected float mCrossFadeLength = 0.3f;

    private Animation mAnimation;
    private MoverController mMover;
    private IAnimationTransformable mTransformable;
    private bool mPlaying;
    private bool mPaused;
    private float mSpeed;

    #region PublicMethods

    public string PlayingAnimationId
    {
        get { return mAnimationName; }
    }

    /// <summary>
    /// Called by the Unity engine when initialising the object
    /// </summary>
    private void Awake()
    {
        // Look for an animation component
        mAnimation = GetComponent<Animation>();
        if (mAnimation == null)
        {
            Debug.LogError("Animation component not found!");
        }

        // Check if the parent component is translatable
        Component[] components = transform.parent.GetComponents(typeof(Component));

        foreach (Component component in components)
        {
            if (component is IAnimationTransformable)
            {
                mTransformable = component as IAnimationTransformable;
                break;
            }
        }

        // Check if the mover component is attached
        mMover = GetComponent<MoverController>();
        if (mMover == null)
        {
            if (mDebug)
            {
                Debug.Log("MoverController not found. Mover functionality disabled.");
            }
        }
        else if (mTransformable == null && mDebug)
        {
            Debug.Log("IAnimationTransformable component not found. Mover functionality disabled.");
        }

        // Do debug animation if required
        if (mDebugAnimationId != System.String.Empty)
        {
            Play(mDebugAnimationId, WrapMode.Loop);
        }
    }

    /// <summary>
    /// Called by the Unity engine when updating the object
    /// </summary>
    private void Update()
    {
        // Looking up an empty name yields no state, so nothing runs until a clip has been played.
        if (mAnimation[mAnimationName] != null)
        {
            ApplyAnimationTransform();

            float time = mAnimation[mAnimationName].time;
            float length = mAnimation[mAnimationName].length;
            WrapMode wrapMode = mAnimation[mAnimationName].wrapMode;
            float speed = mAnimation[mAnimationName].speed;

            // Check to see if the animation has finished
            if ((time > length &&
                wrapMode != WrapMode.Loop && wrapMode != WrapMode.PingPong) ||
                ((wrapMode == WrapMode.Once || wrapMode == WrapMode.Clamp) &&
                !mAnimation.IsPlaying(mAnimationName)))
            {
                mPlaying = false;
                enabled = false;

                // Send OnAnimationEnd event
                string x = mAnimationName;
                // Cleared before the callback so the callback can start a new clip without that
                // clip being wiped.
                mAnimationName = string.Empty;
                if (mOnAnimationEndCallback != null)
                {
                    mOnAnimationEndCallback(x);
                }
            }
        }
    }

    /// <summary>
    /// Called by the Unity engine when the script is enabled
    /// </summary>
    public void OnEnable()
    {
        // Restore playback speed from last pause
        if (mAnimation != null && mAnimation.IsPlaying(mAnimationName) &&
            mPaused)
        {
            mAnimation[mAnimationName].speed = mSpeed;
        }

    }

    /// <summary>
    /// Called by the Unity engine when the script is disabled/destroyed
    /// </summary>
    public void OnDisable()
    {
        // Store and save playback speed
        if (mAnimation != null && mAnimation.isPlaying &&
            mAnimation[mAnimationName] != null)
        {
            mSpeed = mAnimation[mAnimationName].speed;
            mAnimation[mAnimationName].speed = 0f;
            mPaused = true;
        }

    }

    /// <summary>
    /// Plays the specified animation
    /// </summary>
    /// <param name="animationId">Animation name (ID)</param>
    /// <param name="mode">Wrap mode (Default, Once, Loop, PingPong, ClampForever,
    /// or Alpha)</param>
    public void Play(string animationId, WrapMode mode = WrapMode.ClampForever, float speed = 1.0f, float time = 0.0f)
    {
        PlayAnimation(animationId, mode, speed, time);
    }

    /// <summary>
    /// Cross fade the specified animation
    /// </summary>
    /// <param name="animationId">Animation name (ID)</param>
    /// <param name="mode">Wrap mode (Default, Once, Loop, PingPong, ClampForever,
    /// or Alpha)</param>
    public void CrossFade(string animationId, WrapMode mode = WrapMode.ClampForever, float speed = 1.0f, float time = 0.0f)
    {
        PlayAnimation(animationId, mode, speed, time, true);
    }

    /// <summary>
    /// Plays the specified animation
    /// </summary>
    /// <param name="animationId">Animation name (ID)</param>
    /// <param name="mode">Wrap mode (Default, Once, Loop, PingPong, ClampForever,
    /// or Alpha)</param>
    /// <param name="crossfade">Should be crossfaded to this animation</param>
    private bool PlayAnimation(string animationId, WrapMode mode = WrapMode.ClampForever, float speed = 1.0f, float time = 0.0f, bool crossfade = false)
    {
        if (animationId == null)
        {
            Debug.LogError("Animation ID is null!");
            return false;
        }

        // Stop previous animation and reset it (e.g. when playing this animation for the second time)
        if (mAnimation[mAnimationName] != null && mAnimationName != animationId &&
            mAnimation.IsPlaying(mAnimationName))
        {
            mAnimation[mAnimationName].speed = 0f;
        }
        if (mDebug)
        {
            Debug.Log("Previous animation: " + mAnimationName + 
                      " Current animation: " + animationId);
        }

        // Reset to start of animation if needed
        if (mAnimationName != animationId ||
            (mAnimationName == animationId &&
            mode != WrapMode.Loop && mode != WrapMode.PingPong))
        {
            // Runs before the existence check below, so an unknown animationId throws here instead
            // of logging.
            mAnimation[animationId].time = time;
        }

        // New animation
        mAnimationName = animationId;

        // Check if the animation exists
        if (mAnimation[mAnimationName] == null)
        {
            Debug.LogError("Animation " + mAnimationName + " not found!");
            return false;
        }

        // Set playback parameters
        mSpeed = speed;
        mAnimation[mAnimationName].speed = mSpeed;
        mAnimation[mAnimationName].wrapMode = mode;

        // Play this animation
        if (crossfade)
        {
            mAnimation.CrossFade(mAnimationName, mCrossFadeLength);
            if (mDebug)
            {
                Debug.Log("Cross fading animation: " + mAnimationName);
            }
        }
        else
        {
            mAnimation.Play(mAnimationName);
            if (mDebug)
            {
                Debug.Log("Playing animation: " + mAnimationName);
            }
        }

        // Send animation clip to mover controller for calculation override
        if (mMover != null)
        {
            // The mover reads the new state to compute root motion.
            mMover.SetAnimation(mAnimation[mAnimationName]);
        }

        // Enable animation controller update
        enabled = true;
        mPlaying = true;
        mPaused = false;

        return true;
    }

    /// <summary>
    /// Samples the specified animation at the given time
    /// </summary>
    /// <param name="animationId">Animation name (ID)</param>
    public void Sample(string animationId, float time = 0.0f)
    {
        if (animationId == null)
        {
            Debug.LogError("Animation ID is null!");
            return;
        }

        // Stop previous animation and reset it (e.g. when playing this animation for the second time)
        if (mAnimationName != null && mAnimation[mAnimationName] != null)
        {
            mAnimation.Stop(mAnimationName);
        }

        // New animation
        mAnimationName = animationId;
        // Sampling with the state enabled then disabling it sets the pose once without playback.
        mAnimation[mAnimationName].weight = 1f;
        mAnimation[mAnimationName].time = time;
        mAnimation[mAnimationName].enabled = true;
        mAnimation.Sample();
        mAnimation[mAnimationName].enabled = false;
    }

    /// <summary>
    /// Stops the specified animation
    /// </summary>
    /// <param name="animationId">Animation name (ID)</param>
    public void Stop(string animationId) 
    {
        if (animationId == null)
        {
            Debug.LogError("Animation ID is null!");
            return;
        }

        // Checks the current clip but zeroes animationId, which throws if animationId has no
        // state.
        if (mAnimation[mAnimationName] != null)
        {
            mAnimation[animationId].speed = 0f;
        }

        // Only stopping the current clip ends tracking; other clips are merely frozen.
        if (animationId == mAnimationName)
        {
            mPlaying = false;
            enabled = false;
        }
    }

    /// <summary>
    /// Stops the current animation
    /// </summary>
    public void Stop()
    {
        if (mAnimation[mAnimationName] != null)
        {
            mAnimation[mAnimationName].speed = 0f;
        }
        mPlaying = false;
        enabled = false;
    }
    
    /// <summary>
    /// Is the animation playing  
    /// </summary>
    /// <returns>Is the animation playing</returns>
    public bool IsPlaying()
    {
        return mPlaying;
    }

    /// <summary>
    /// Checks if an animation exists
    /// </summary>
    /// <param name="animationId">Animation name (ID)</param>
    /// <returns>Whether the 'animationId' exists</returns>
    public bool AnimationExists(string animationId)
    {
        bool exists = false;

        if (animationId == null)
        {
            Debug.LogError("Animation ID is null!");
            return exists;
        }

        if (mAnimation != null && mAnimation[animationId] != null)
        {
            exists = true;
        }

        return exists;
    }

    /// <summary>
    /// Returns the length of an animation
    /// </summary>
    /// <param name="animationId">Animation name (ID)</param>
    /// <returns>length</returns>
    public float GetAnimationLength(string animationId)
    {
        // Returns -1 for a null or unknown id.
        float length = -1f;

        if (animationId == null)
        {
            Debug.LogError("Animation ID is null!");
            return length;
        }

        if (mAnimation != null && mAnimation[animationId] != null)
        {
            length = mAnimation[animationId].length;
        }

        return length;
    }

    #endregion

    #region PrivateMethods
    private void ApplyAnimationTransform()
    {
        if (mAnimation != null && mAnimation[mAnimationName] != null &&
            mMover != null)
        {
            mMover.Apply(mTransformable);
        }
    }
    #endregion
}
