/*
 * Drives an on-screen quick-time prompt drawn as five stacked textures, moving through appear,
 * wait, success or failure and end states on real elapsed time and player input. Awake builds the
 * textures and their per-state keyframe animations, then Start and OnEnable put the prompt back
 * into the appear state. Each Update advances the state timer, switches state once the current
 * duration runs out, and ticks every texture's animation. OnGUI places the textures at the
 * object's screen position and draws them; the button texture reports presses back to
 * ButtonPressed, which can jump to success or failure. Entering the end state runs the success or
 * failure callback and disables the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuickTimeEventButton : MonoBehaviour
{
	/// <summary>
	/// State flow: Appear goes to Wait on timeout, Wait goes to Failure on timeout, and Success and
	/// Failure both go to End. A press during Wait gives Success, and a press during Appear gives
	/// Failure. End has no animations and only triggers a callback.
	/// </summary>
	public static class StateIds
	{
		public const int kAppear  = 0;
		public const int kWait    = 1;
		public const int kSuccess = 2;
		public const int kFailure = 3;
		public const int kEnd     = 4;
		public const int kNumStates = 5;
	}
	
	/// <summary>
	/// These values are both slots in mAnimatedTextures and the draw order in OnGUI. The timer is
	/// drawn first and the glow last, so the glow sits on top.
	/// </summary>
	public static class AnimatedTextureIds
	{
		public const int kTimer   = 0;
		public const int kRing2   = 1;
		public const int kButton  = 2;
		public const int kRing    = 3;
		public const int kGlow    = 4;
		public const int kNumTextures = 5;
	}

	public static class SoundIds
	{
	    /// <summary>
	    /// SetState passes these same strings to PlayOneShot as literals.
	    /// </summary>
	    public const string TargetAppear    = "sfx_targetappear";
	    public const string TargetClick     = "sfx_targetclick";
	    public const string TargetDisappear = "sfx_targetdisappear";
	}
	
	/// <summary>
	/// At most one of these runs per pass through the states, when End is entered. The state just
	/// left decides which one, and it runs before the component disables itself.
	/// </summary>
	public delegate void CallbackFn();
	public CallbackFn mSuccessCallback;
	public CallbackFn mFailureCallback;

    private int        mCurrentStateId;
    private Vector2    mPosition      = Vector2.zero;
    
    private Rect       mRect;

    /// <summary>
    /// Unscaled seconds since the last SetState. It stops while the game is paused or
    /// Time.timeScale is about zero.
    /// </summary>
    private float      mStateTimeLapsed;

    public float       mAppearDuration        = 0.5f;
    public float       mWaitDuration          = 2.0f;
    public float       mSuccessDuration       = 0.3f;
    public float       mFailureDuration       = 0.3f;
	public float       mFramesPerSecond        = 30.0f;
	
	/// <summary>
	/// Copied from the matching m*Duration field on each state change. Update compares
	/// mStateTimeLapsed against it.
	/// </summary>
	private float      mCurrentDuration;
	
	public Texture2D mGlow;
	public Texture2D mRing;
	public Texture2D mButton;
	public Texture2D mRing2;
	public Texture2D mTimer;
	    
    /// <summary>
    /// Indexed by AnimatedTextureIds. Initialize fills it and must run before any SetState call.
    /// </summary>
    private AnimatedTexture[] mAnimatedTextures = new AnimatedTexture[5];
    
    public bool        mDebug;
	
	AudioManager	mAudioManager;

	void Awake()
	{
		// Initialize has to come before Reset, because SetState plays sounds through mAudioManager
		// and starts animations on the textures.
		Initialize();
	}
	
	void Start()
	{
		// OnEnable also resets, and it runs after Awake and again each time the component is
		// re-enabled after End has disabled it.
		Reset();
	}
	
    private void InitAppearStateData()
    {
        Color orange      = new Color(0.72f, 0.48f, 0.31f);
        Color darkerRed   = new Color(0.64f, 0.26f, 0.24f);

        // Keys are frame numbers authored at 30 fps and stretched to mAppearDuration. For frames 0
        // to 25 over 0.5 s, playback runs at 50 frames/s. The glow stays hidden until frame 20,
        // then fades up to 0.45, which is the opacity the wait glow starts from.
        Animation an  = new Animation(mAppearDuration);
        an.SetKey(0,   0f,     0,     1f, Color.white);
        an.SetKey(5,   0,      0,     1, Color.white);
        an.SetKey(20,  0f,     0,     1f, Color.white);
        an.SetKey(22,  0.18f,  0,     1f, Color.white);
        an.SetKey(25,  0.45f,  0,     1f, Color.white);

        mAnimatedTextures[AnimatedTextureIds.kGlow].AddAnimation(StateIds.kAppear, an);


        // The ring shrinks from scale 2.5 to 1 while fading in and turning 28.8 degrees, then
        // fades out by frame 22.
        an  = new Animation(mAppearDuration);
        an.SetKey(0,   0f,    0,    2.5f, orange);
        an.SetKey(5,   0.125f,7.2f, 2.12f, orange);
        an.SetKey(20,  0.5f,  28.8f,   1f, orange);
        an.SetKey(22,  0f,    28.8f,   1f, orange);
        an.SetKey(25,  0f,    28.8f,   1f, orange);

        mAnimatedTextures[AnimatedTextureIds.kRing].AddAnimation(StateIds.kAppear, an);

        an  = new Animation(mAppearDuration);
        an.SetKey(0,  0f,   0,   0.75f, orange);
        an.SetKey(5,  0f,   0,   0.75f, orange);
        an.SetKey(20, 0.5f, 0,      1f, orange);
        an.SetKey(22, 1f,   0,      1f, orange);
        an.SetKey(25, 1f,   0,      1f, orange);

        mAnimatedTextures[AnimatedTextureIds.kButton].AddAnimation(StateIds.kAppear, an);

        an  = new Animation(mAppearDuration);
        an.SetKey(0,  0f,   0,     0.75f, orange);
        an.SetKey(5,  0f,   7.2f,   0.5f, orange);
        an.SetKey(20, 1f,   28.8f,     1, orange);
        an.SetKey(22, 1f,   31.68f,    1, orange);
        an.SetKey(25, 1f,   56.8f,     1, orange);

        mAnimatedTextures[AnimatedTextureIds.kRing2].AddAnimation(StateIds.kAppear, an);
        
        // The timer grows from 0.35 to 0.545 here. The wait animation picks up from 0.545.
        an = new Animation(mAppearDuration);
        an.SetKey(0,  0f,  0,     0.35f, orange);
        an.SetKey(5,  0f,  0,     0.35f, orange);
        an.SetKey(20, 1f,  0,    0.52f,  orange);
        an.SetKey(22, 1f,  0,    0.53f,  orange);
        an.SetKey(25, 1f,  0,  0.545f,  orange);

        mAnimatedTextures[AnimatedTextureIds.kTimer].AddAnimation(StateIds.kAppear, an);
    }

    private void InitWaitStateData()
    {
        // This state spans frames 0 to 89 over 2 s, so playback runs at 44.5 frames/s. The glow
        // pulses between 0 and 1 roughly every 11 to 14 authored frames.
        Animation an  = new Animation(mWaitDuration);
        an.SetKey(0,  0.45f,  0,    1f, Color.white);
        an.SetKey(6,  1f,  0,       1f, Color.white);
        an.SetKey(17,  0f,  0,       1f, Color.white);
        an.SetKey(31,  0f,  0,       1f, Color.white);
        an.SetKey(42,  1f,  0,       1f, Color.white);
        an.SetKey(53,  0f,  0,       1f, Color.white);
        an.SetKey(67,  0f,  0,       1f, Color.white);
        an.SetKey(78,  1f,  0,       1f, Color.white);
        an.SetKey(89,  0f,  0,       1f, Color.white);

        mAnimatedTextures[AnimatedTextureIds.kGlow].AddAnimation(StateIds.kWait, an);


        // A single key has a span of zero, so Tick ends it on its first call. It holds opacity 0,
        // which hides the ring for the whole state.
        an  = new Animation(mWaitDuration);
        an.SetKey(0,  0f,   0,     1f, Color.white);
        mAnimatedTextures[AnimatedTextureIds.kRing].AddAnimation(StateIds.kWait, an);
                
        an  = new Animation(mWaitDuration);
        an.SetKey(0,  1f,  0,     1, Color.white);
        an.SetKey(6,  1f,  0,     1, Color.white);
        an.SetKey(17,  1f,  0,     1, Color.white);
        an.SetKey(31,  1f,  0,     1, Color.white);
        an.SetKey(42,  1f,  0,     1, Color.white);
        an.SetKey(53,  1f,  0,     1, Color.white);
        an.SetKey(67,  1f,  0,     1, Color.white);
        an.SetKey(78,  1f,  0,     1, Color.white);
        an.SetKey(89,  1f,  0,     1, Color.white);

        mAnimatedTextures[AnimatedTextureIds.kButton].AddAnimation(StateIds.kWait, an);

        // Ring2 turns steadily from 36 to 164.16 degrees. The success and failure animations start
        // from 164.16.
        an  = new Animation(mWaitDuration);
        an.SetKey(0,  1f,  36f,        1, Color.white);
        an.SetKey(6,  1f,  44.64f,     1, Color.white);
        an.SetKey(17,  1f,  60.48f,    1, Color.white);
        an.SetKey(31,  1f,  80.64f,    1, Color.white);
        an.SetKey(42,  1f,  96.48f,    1, Color.white);
        an.SetKey(53,  1f,  112.32f,    1, Color.white);
        an.SetKey(67,  1f,  132.48f,    1, Color.white);
        an.SetKey(78,  1f,  148.32f,    1, Color.white);
        an.SetKey(89,  1f,  164.16f,    1, Color.white);

        mAnimatedTextures[AnimatedTextureIds.kRing2].AddAnimation(StateIds.kWait, an);

        
        // The timer reaches scale 1 at the last key, just as the wait duration runs out and Update
        // switches to Failure.
        an = new Animation(mWaitDuration);
        an.SetKey(0,  1,        0,     0.545f, Color.white);
        an.SetKey(6,  1,        0,     0.576f, Color.white);
        an.SetKey(17,  1,        0,    0.632f, Color.white);
        an.SetKey(31,  1,        0,    0.703f, Color.white);
        an.SetKey(42,  1,        0,     0.76f, Color.white);
        an.SetKey(53,  1,        0,    0.816f,  Color.white);
        an.SetKey(67,  1,        0,    0.887f,  Color.white);
        an.SetKey(78,  1,        0,  0.943f,  Color.white);
        an.SetKey(89,  1,        0,  1f,  Color.white);

        mAnimatedTextures[AnimatedTextureIds.kTimer].AddAnimation(StateIds.kWait, an);
    }

    private void InitFailureStateData()
    {
        Color orange = new Color(0.72f, 0.48f, 0.31f);

        // Frames 0 to 22 over 0.3 s give about 73.3 frames/s. The glow stays invisible on failure.
        Animation an = new Animation(mFailureDuration);
        an.SetKey(0,   0f,      0,     1f,  Color.white);
        an.SetKey(4,   0f,      0,     1f,  Color.white);
        an.SetKey(11,  0f,      0,     1f,  Color.white);
        an.SetKey(22,  0f,      0,     1f,  Color.white);

        mAnimatedTextures[AnimatedTextureIds.kGlow].AddAnimation(StateIds.kFailure, an);


        an = new Animation(mFailureDuration);
        an.SetKey(0,   0f,      0,     1,     Color.white);
        mAnimatedTextures[AnimatedTextureIds.kRing].AddAnimation(StateIds.kFailure, an);

        // The button tints from white to orange by frame 4, then fades out while growing to 1.5.
        an = new Animation(mFailureDuration);
        an.SetKey(0,   1f,      0,     1,     Color.white);
        an.SetKey(4,   1f,      0,     1,     orange);
        an.SetKey(11,  1f,      0,     1,     orange);
        an.SetKey(22,  0f,      0,     1.5f,  orange);

        mAnimatedTextures[AnimatedTextureIds.kButton].AddAnimation(StateIds.kFailure, an);


        an = new Animation(mFailureDuration);
        an.SetKey(0,   1f,      164.16f,     1,   Color.white);
        an.SetKey(4,   1f,      169.92f,     1,   orange);
        an.SetKey(11,  1f,      180f,     1,   orange);
        an.SetKey(22,  0f,      300f,    2.50f,  orange);

        mAnimatedTextures[AnimatedTextureIds.kRing2].AddAnimation(StateIds.kFailure, an);

        an = new Animation(mFailureDuration);
        an.SetKey(0,   1f,      0,     1,   Color.white);
        an.SetKey(4,   1f,      0,     1,   orange);
        an.SetKey(11,  1f,      0,     1,   orange);
        an.SetKey(22,  0f,      0,     2.5f,   orange);

        mAnimatedTextures[AnimatedTextureIds.kTimer].AddAnimation(StateIds.kFailure, an);
    }    

    private void InitSuccessStateData()
    {
        // This has the same timing as failure but stays white. The glow flashes and grows to 2.5
        // while it fades, where on failure it stays hidden.
        Animation an = new Animation(mSuccessDuration);
        an.SetKey(0,   1f,      0,     1,     Color.white);
        an.SetKey(4,   1f,      0,     1,     Color.white);
        an.SetKey(11,  1f,      0,     1,     Color.white);
        an.SetKey(22,  0f,      0,     2.5f,  Color.white);

        mAnimatedTextures[AnimatedTextureIds.kGlow].AddAnimation(StateIds.kSuccess, an);


        an = new Animation(mSuccessDuration);
        an.SetKey(0,   0f,      0,     1,     Color.white);
        mAnimatedTextures[AnimatedTextureIds.kRing].AddAnimation(StateIds.kSuccess, an);

        an = new Animation(mSuccessDuration);
        an.SetKey(0,   1f,      0,     1,     Color.white);
        an.SetKey(4,   1f,      0,     1,     Color.white);
        an.SetKey(11,  1f,      0,     1,     Color.white);
        an.SetKey(22,  0f,      0,     1.5f,  Color.white);

        mAnimatedTextures[AnimatedTextureIds.kButton].AddAnimation(StateIds.kSuccess, an);


        an = new Animation(mSuccessDuration);
        an.SetKey(0,   1f,      164.16f,  1,  Color.white);
        an.SetKey(4,   1f,      169.92f,  1,  Color.white);
        an.SetKey(11,  1f,      180f,     1,  Color.white);
        an.SetKey(22,  0f,      300f,    2.50f,  Color.white);

        mAnimatedTextures[AnimatedTextureIds.kRing2].AddAnimation(StateIds.kSuccess, an);

        an = new Animation(mSuccessDuration);
        an.SetKey(0,   1f,      0,     1,   Color.white);
        an.SetKey(4,   1f,      0,     1,   Color.white);
        an.SetKey(11,  1f,      0,     1,   Color.white);
        an.SetKey(22,  0f,      0,     2.5f,   Color.white);

        mAnimatedTextures[AnimatedTextureIds.kTimer].AddAnimation(StateIds.kSuccess, an);
    }

    private void Initialize()
    {
		// A scene object tagged "QTE Manager" with an AudioManager must exist when Awake runs.
		mAudioManager = GameObject.FindGameObjectWithTag("QTE Manager").GetComponent<AudioManager>();

        mAnimatedTextures[AnimatedTextureIds.kGlow]   = new AnimatedTexture(mGlow, false);
        mAnimatedTextures[AnimatedTextureIds.kRing]   = new AnimatedTexture(mRing, false);
        // Only the button texture is created as a GUI button, so only its press reaches
        // ButtonPressed.
        mAnimatedTextures[AnimatedTextureIds.kButton] = new AnimatedTexture(mButton, true);
        mAnimatedTextures[AnimatedTextureIds.kRing2]  = new AnimatedTexture(mRing2, false);
        mAnimatedTextures[AnimatedTextureIds.kTimer]  = new AnimatedTexture(mTimer, false);

        mAnimatedTextures[AnimatedTextureIds.kButton].OnButtonPressed = ButtonPressed;

        InitAppearStateData();
        InitWaitStateData();
        InitFailureStateData();
        InitSuccessStateData();
    }

    void Reset()
    {
        SetState(StateIds.kAppear);      
    }
	
	void OnEnable()
	{
		Reset();
	}
	
    void Update()
    {
        // Returning early freezes both the state timer and every animation while paused.
        // AnimatedTexture.OnGUI also skips drawing.
        if( Onslaught.Instance.IsGamePaused() )
        {
            return;
        }
        
        // The check is strict, so a state lasts its duration plus up to one frame.
        if (mStateTimeLapsed > mCurrentDuration)
        {
            switch (mCurrentStateId)
            {
                case StateIds.kAppear:
                    SetState(StateIds.kWait);
                    break;

                case StateIds.kWait:
                    SetState(StateIds.kFailure);
                    break;

                case StateIds.kSuccess:
                    SetState(StateIds.kEnd);
                    break;

                case StateIds.kFailure:
                    SetState(StateIds.kEnd);
                    break;
            }
        }

        // The loop bound is StateIds.kNumStates, whose value of five equals the texture count.
        // When SetState ran just above, Play has already ticked once, so the new animations
        // advance twice in that frame.
        for (int i = 0; i < StateIds.kNumStates; ++i)
        {
            mAnimatedTextures[i].OnUpdate();
        }

		// Dividing deltaTime by timeScale recovers real time, so slow motion does not stretch the
		// prompt. For example, timeScale 0.5 with deltaTime 0.008 adds 0.016. A timeScale at or
		// below float.Epsilon adds nothing, which avoids a division by zero.
		mStateTimeLapsed += Time.timeScale > (float.Epsilon) ? Time.deltaTime * (1f / Time.timeScale) : 0;
    }

    private void SetState(int stateId)
    {
        // The timer is cleared first so the next timeout check counts from entry into the new
        // state.
        mStateTimeLapsed = 0;

        int oldStateId   = mCurrentStateId;
        mCurrentStateId  = stateId;
        
        switch (stateId)
        {
            case StateIds.kAppear:
                mCurrentDuration = mAppearDuration;
            	mAudioManager.PlayOneShot( "sfx_targetappear" );
                if (mDebug) Debug.Log("Entered Appear state");
                break;
            
            case StateIds.kWait:
                mCurrentDuration = mWaitDuration;
            	mAudioManager.PlayOneShot( "sfx_targetclick" );
                if (mDebug) Debug.Log("Entered Wait state");
                break;
        
            case StateIds.kSuccess:
                mCurrentDuration = mSuccessDuration;
            	mAudioManager.PlayOneShot( "sfx_targetdisappear" );
                if (mDebug) Debug.Log("Entered Success state");
                break;
        
            case StateIds.kFailure:
                mCurrentDuration = mFailureDuration;
            	mAudioManager.PlayOneShot( "sfx_targetdisappear" );
                if (mDebug) Debug.Log("Entered Failure state");
                break;
        
            case StateIds.kEnd:
                // oldStateId picks the callback, so entering End from anywhere other than Success
                // or Failure fires neither.
                if (oldStateId == StateIds.kSuccess && mSuccessCallback != null)
                {
                    mSuccessCallback();
                }
                
                if (oldStateId == StateIds.kFailure && mFailureCallback != null)
                {
                    mFailureCallback();
                }
                
                // Disabling stops Unity from calling Update and OnGUI. The early return skips
                // PlayAnimation, which would log "Animation not found!" because End has no
                // animations.
                enabled = false;
                return;
        }

        // Every texture switches to the animation whose id matches the state, and each restarts
        // from its first key.
        for (int i = 0; i < StateIds.kNumStates; ++i)
        {
            mAnimatedTextures[i].PlayAnimation(stateId);
        }
    }

    void OnGUI()
    {
        // WorldToScreenPoint returns a Vector3, and assigning it to a Vector2 drops the depth.
        Vector2 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        mPosition   = GUIUtility.ScreenToGUIPoint(screenPos);
        // Screen coordinates start at the bottom of the screen and GUI coordinates start at the
        // top, so y is flipped.
        mPosition.y = Screen.height - mPosition.y;

        for (int i = 0; i < AnimatedTextureIds.kNumTextures; ++i)
        {
            mAnimatedTextures[i].Position = mPosition;
            mAnimatedTextures[i].OnGUI();
        }
    }

    /// <summary>
    /// Presses during Success, Failure or End are ignored. A held key that reports a press on every
    /// OnGUI call therefore changes state only once.
    /// </summary>
    private void ButtonPressed()
    {
        if (mCurrentStateId == StateIds.kWait)
        {
            SetState(StateIds.kSuccess);
        }
        else if (mCurrentStateId == StateIds.kAppear)
        {
            SetState(StateIds.kFailure);
        }
    }

    /// <summary>
    /// Keys are written as frame numbers at 30 fps. SetKey fits the span from the first key to the
    /// last into the duration given to the constructor, and Tick interpolates opacity, rotation,
    /// scale and colour between neighbouring keys.
    /// </summary>
    public class Animation
    {
        public struct Data
        {
            public float   mOpacity;
            public float   mRotation;
            public float   mScale;
            public Color   mColor;
        };


        private struct Key
        {
            public int     mFrame;
            public Data    mData;
        };		
		

        private List<Key> mKeys = new List<Key>();
        private bool      mIsPlaying;
        private float     mTimeLapsed;
        private int       mPlayingFrame;
        private int       mPlayingIndex;
        private float     mNumFrames;
        private float     mPlaybackRate       = 30.0f;
        private float     mDurationInSecs     = 1.0f;
        private Data      mAnimatedData       = new Data();

        public Animation(float durationInSecs)
        {
            mDurationInSecs = durationInSecs;
        }

        public Data AnimationData
        {
            get { return mAnimatedData; }
        }
        
        public bool IsPlaying
        {
            get { return mIsPlaying;  }
        }
        
        /// <summary>
        /// Keys must arrive in frame order. A key with a lower frame than the last one is logged
        /// and dropped, while an equal frame is accepted. Each call recomputes the playback rate
        /// from the first and last keys.
        /// </summary>
        public void SetKey(int frame, float opacity, float rotInDegrees, float scale, Color color)
        {
            if (mKeys.Count > 0)
            {
                if (frame < mKeys[mKeys.Count - 1].mFrame)
                {
                    Debug.LogError("Frame of previous key higher than currently added key in this index!");
                    return;
                }
            }

            Key key         = new Key();
            key.mFrame      = frame;
            key.mFrame      = frame;
            key.mData.mOpacity  = opacity;
            key.mData.mRotation = rotInDegrees;
            key.mData.mScale    = scale;
            key.mData.mColor    = color;

            if (key.mFrame > mNumFrames)
            {
                mNumFrames = key.mFrame;
            }

            mKeys.Add(key);

            float animDurationInSecs    = ((mKeys[mKeys.Count - 1].mFrame - mKeys[0].mFrame) / 30.0f) ;
            // This simplifies to (lastFrame − firstFrame) / duration. For keys 0 to 89 over 2 s,
            // the span is 89/30 ≈ 2.967 s and the rate is 30 × 2.967 / 2 = 44.5 frames/s. One key,
            // or keys on the same frame, give a rate of 0.
            mPlaybackRate               = 30.0f * ((animDurationInSecs) / mDurationInSecs);   
            
        }

        /// <summary>
        /// Ticking at once fills AnimationData with the first key's values before the next draw.
        /// That tick also adds one frame of time.
        /// </summary>
        public void Play()
        {
            mTimeLapsed     = 0;
            mPlayingIndex   = 0;
            mIsPlaying      = true;

            Tick();
        }
        
        public void Stop()
        {
            mTimeLapsed = 0;
            mPlayingIndex = 0;
            mIsPlaying = false;
        }

        /// <summary>
        /// The current frame comes from unscaled elapsed time times the rate. The key index moves
        /// forward by at most one per call, which matters when a large time step skips several
        /// keys.
        /// </summary>
        public void Tick()
        {
            mPlayingFrame = (int)(mTimeLapsed * mPlaybackRate);

            if (mPlayingIndex + 1 < mKeys.Count)
            {
                if (mPlayingFrame >= mKeys[mPlayingIndex + 1].mFrame)
                {
                    ++mPlayingIndex;			
                }
            }

            // Once the index reaches the last key, its values are held in AnimationData and
            // playback stops. The texture stays in that final pose until the next Play.
            bool animFinished = (mPlayingIndex + 1 >= mKeys.Count ? true : false);

            if (animFinished)
            {
                mAnimatedData = mKeys[mPlayingIndex].mData;
                Stop();
            }
            else
            {
                Data from   = mKeys[mPlayingIndex].mData;
                Data to     = mKeys[mPlayingIndex + 1].mData;

                // For example, the wait glow between key 0 (opacity 0.45) and key 6 (opacity 1) at
                // frame 3 gives a factor of 3/6 = 0.5 and an opacity of 0.725. Mathf.Lerp clamps
                // the factor, so a frame past the next key holds that key's value until the index
                // catches up.
                float factor = (float)(mPlayingFrame - mKeys[mPlayingIndex].mFrame) / (float)(mKeys[mPlayingIndex + 1].mFrame - mKeys[mPlayingIndex].mFrame);

                mAnimatedData.mOpacity  = Mathf.Lerp(from.mOpacity, to.mOpacity, factor);
                mAnimatedData.mRotation = Mathf.Lerp(from.mRotation, to.mRotation, factor);
                mAnimatedData.mScale    = Mathf.Lerp(from.mScale, to.mScale, factor);
                // Colour alpha is not interpolated because drawing takes alpha from mOpacity.
                mAnimatedData.mColor.r  = Mathf.Lerp(from.mColor.r, to.mColor.r, factor);
                mAnimatedData.mColor.g  = Mathf.Lerp(from.mColor.g, to.mColor.g, factor);
                mAnimatedData.mColor.b  = Mathf.Lerp(from.mColor.b, to.mColor.b, factor);
            }

			// This uses the same unscaled accumulation as QuickTimeEventButton.Update, so elapsed
			// time advances after the frame has been sampled.
			mTimeLapsed += Time.timeScale > (float.Epsilon) ? Time.deltaTime * (1f / Time.timeScale) : 0;
        }
    };		

    /// <summary>
    /// A texture holds one Animation per state id. Only the current one is ticked and used for
    /// drawing.
    /// </summary>
    public class AnimatedTexture 
    {
        public delegate void onButtonPressedCallbackFn();
        public onButtonPressedCallbackFn OnButtonPressed;

        private bool                                      mIsButton;
        private Vector3                                   mPosition;
        private Texture2D                                 mTexture;       
        private Rect                                      mRect;
        private Animation                                 mCurrentAnimation;
        private Dictionary<int, Animation >               mAnimations = new Dictionary<int, Animation>();

        /// <summary>
        /// The texture must be non-null, because its size is read here and again on every draw.
        /// </summary>
        public AnimatedTexture(Texture2D texture, bool isButton)
        {
            mTexture = texture;
            mRect.x  = mTexture.width * 0.5f;
            mRect.y  = mTexture.height * 0.5f;
            mRect.width = mTexture.width;
            mRect.height = mTexture.height;
            mIsButton = isButton;

        }

        public Vector3 Position { set { mPosition = value; } }

        /// <summary>
        /// An id can be registered once. A second add logs an error and keeps the first animation.
        /// </summary>
        public void AddAnimation(int id, Animation animation)
        {
            if (!mAnimations.ContainsKey(id))
            {
                mAnimations.Add(id, animation);
            }
            else
            {
                Debug.LogError("Animation already exists");
            }
        }
        
        public void PlayAnimation(int animId)
        {
            // On a miss, TryGetValue leaves mCurrentAnimation null, so OnUpdate skips it.
            if (!mAnimations.TryGetValue(animId, out mCurrentAnimation))
            {
                Debug.LogError("Animation not found!");
            }
            else
            {
                mCurrentAnimation.Play();
            }
        }

        public void OnUpdate()
        {
            if (mCurrentAnimation != null && mCurrentAnimation.IsPlaying)
            {
                mCurrentAnimation.Tick();
            }
        }

        public void OnGUI()
        {
            if( Onslaught.Instance.IsGamePaused() )
            {
                return;
            }
            
            Vector2 ScaleFactor = LayoutManager.ScaleFactor;
            // The rect is centred on the position. For example, a 128-wide texture at x 400 starts
            // at x 336, and rotation and scaling pivot on that centre.
            mRect      = new Rect(mPosition.x - (mTexture.width * 0.5f), mPosition.y - (mTexture.height * 0.5f), mTexture.width, mTexture.height);

            Animation.Data currentData = mCurrentAnimation.AnimationData;
            // GUI.matrix is saved here and restored at the end, so one texture's rotation and
            // scale do not carry over to the next texture drawn.
            Matrix4x4 savedMatrix = GUI.matrix;

            GUIUtility.RotateAroundPivot(currentData.mRotation, mRect.center);
            
            if (currentData.mScale < float.Epsilon) return;

            // Scales each texture about its centre by the animated scale and the layout scale factor.
            GUIUtility.ScaleAroundPivot(new Vector2(currentData.mScale * ScaleFactor.x, currentData.mScale * ScaleFactor.y), mRect.center);
           
            Color tempColor = GUI.color;

            // RGB comes from the animated colour and alpha from the animated opacity.
            tempColor   = currentData.mColor;
            tempColor.a = currentData.mOpacity;
            GUI.color   = tempColor;

            if (!mIsButton)
            {
                GUI.DrawTexture(mRect, mTexture, ScaleMode.ScaleToFit, true);
            }
            else
            {
				// A press counts on a click of the unstyled button, or while A, X, "NrmAttack" or
				// "StrAttack" is held. GetKey and GetButton report held input, so the callback can
				// repeat across calls.
				if( GUI.Button( mRect, mTexture, GUIStyle.none ) ||
                    Input.GetKey( KeyCode.A )  || Input.GetButton( "NrmAttack" ) ||
                    Input.GetKey( KeyCode.X )  || Input.GetButton( "StrAttack" ) )
                {
                    if (OnButtonPressed != null)
                    {
                        OnButtonPressed();
                    }
                }
            }
            
            // GUI.color is set back to white so later GUI drawing is not tinted.
            tempColor = Color.white;
            GUI.color = tempColor;

            GUI.matrix = savedMatrix;
        }
    }
}
