/*
 * Runs one quick-time event as a state machine driven from LateUpdate. It plays the "QTE" cinema
 * and waits for it to finish with a result reported by the touch or gamepad button. It then plays
 * the "Success" or "Failure" cinema, calls the matching callback and disables itself. The three
 * cinemas are CinemaController components on the same object, told apart by CinemaName. Bullet
 * time slows time, adds a vignette and heartbeat, and mutes music; any input result switches it
 * off, and re-enabling the component restarts it from kEnter.
 */
using System;
using UnityEngine;

// Makes sure that necessary cinemas are attached several to the the same object
[RequireComponent (typeof(CinemaController))]
public class QuickTimeEvent : MonoBehaviour 
{
  public delegate void CallbackFn();
  /// <summary>
  /// Called from LateUpdate when the success cinema finishes, with no null check, so it must be
  /// assigned by then; mFailureCallback works the same way for the failure cinema.
  /// </summary>
  public CallbackFn mSuccessCallback;
  public CallbackFn mFailureCallback;  

  public static class SoundIds
  {
    public const string HeartBeat = "sfx_heartbeat";
    public const string HeartBeatReverb = "sfx_heartbeat_reverb";
  }

  public enum eState
  {
    kEnter,
    kActive,
    kSuccess,
    kFailure,
    kEnd
  }

  private enum eInputResult
  {
    eNone,
    eSuccess,
    eFailure
  }

  eInputResult     mInputResult;
  eState           mState;
  public int       mPlayOrder;
  public string    mAttachToBonePath;
  public string    mBoneOwnerName;

  Transform        mBoneTransform;
  CinemaController mQteCinema;
  CinemaController mSuccessCinema;
  CinemaController mFailureCinema;
  QuickTimeEventButton mButton;
	public QuickTimeEventButtonGamepad mButtonGamepad;
  PostEffectsManager mPostEffectsManager;
  AudioManager mAudioManager;
  bool mBulletTimeOn;

  public int PlayOrder { get { return mPlayOrder; } }

  void Awake()
  {
    // Needs an object tagged "QTE Manager" that carries an AudioManager to exist when this
    // component wakes.
    mAudioManager = GameObject.FindGameObjectWithTag("QTE Manager").GetComponent<AudioManager>();
  }

  // Use this for initialization
  void Start () 
  {
    // Find cinemas attached in component
    CinemaController[] cinemas = GetComponents<CinemaController>();
    foreach (CinemaController cinema in cinemas)
    {
      if (cinema.CinemaName == "QTE")
      {
        mQteCinema = cinema;
      }
      else if (cinema.CinemaName == "Success")
      {
        mSuccessCinema = cinema;
      }
      else if (cinema.CinemaName == "Failure")
      {
        mFailureCinema = cinema;
      }
    }

    if (mQteCinema == null || mSuccessCinema == null || mFailureCinema == null)
    {
      Debug.LogError("The QuickTimeEvent component expects three cinematics with names QTE, Success, Failure");
    }

    // When a bone owner is set, the button follows the child transform found at mAttachToBonePath
    // under it every frame.
    if (mBoneOwnerName != null)
    {
      GameObject go = GameObject.Find(mBoneOwnerName);
      if(go == null)
      {
        Debug.LogError("Game Object: " + mBoneOwnerName + "not found!");
      }
      else
      {
        mBoneTransform = go.transform.FindChild(mAttachToBonePath);
        if(mBoneTransform == null)
        {
          Debug.LogError("Game Object transform: " + mAttachToBonePath + "not found!");
        }
      }
    }

    mButton = GetComponentInChildren<QuickTimeEventButton>();
    if(mButton != null)
    {
      // Both input components report back through InputSuccess and InputFailure and stay disabled
      // until InputOn.
      mButton.mSuccessCallback = InputSuccess;
      mButton.mFailureCallback = InputFailure;
      mButton.enabled = false;
    }
    else
    {
      Debug.LogError("QuickTimeEventButton component not found for " + name);
    }

		mButtonGamepad = GetComponentInChildren<QuickTimeEventButtonGamepad>();
		if(mButtonGamepad != null)
		{
			mButtonGamepad.mSuccessCallback = InputSuccess;
			mButtonGamepad.mFailureCallback = InputFailure;
			mButtonGamepad.enabled = false;
		}
		else
		{
			Debug.LogError("QuickTimeEventButtonGamepad component not found for " + name);
		}

    // sendupwards to the parents
    SendMessageUpwards("RegisterQuickTimeEventMassage", this);

    mPostEffectsManager = Camera.main.GetComponent<PostEffectsManager>();

    Reset();
  }

  void Reset()
  {
    mBulletTimeOn = false;
    mInputResult = eInputResult.eNone;
    SetState(eState.kEnter);
  }

  void SetState(eState state)
  {
    // Reaching kEnd disables the component instead of storing the state, which stops LateUpdate;
    // OnEnable then resets to kEnter. Unity's overloaded null check makes this false for a
    // destroyed component, so that component is left alone.
    if (state == eState.kEnd && this != null)
    {
      enabled = false;
    }
    else
    {
      mState = state;
    }
  }

  void OnEnable()
  {
    Reset();
  }

  void LateUpdate()
  {
    // keep updating the position of the button to attach to bones
    if (mBoneTransform != null)
    {
      mButton.transform.position = mBoneTransform.position;
    }

    if (mState == eState.kEnter)
    {
      SetState(eState.kActive);
      mQteCinema.PlayCinema();
    }
    else if (mState == eState.kActive )
    {
      // qte cinema has to be played to wait for qte
      if (mQteCinema.IsFinished)
      {
        // With no input result yet, the state stays kActive and is checked again next frame, even
        // after the QTE cinema finishes.
        if (mInputResult == eInputResult.eFailure)
      {
        SetState(eState.kFailure);
        mFailureCinema.PlayCinema();

        // stop the qte cinema is playing
        mQteCinema.StopCinema();
      }
      else if (mInputResult == eInputResult.eSuccess)
      {
        SetState(eState.kSuccess);
        mSuccessCinema.PlayCinema();

        // stop the qte cinema is playing
        mQteCinema.StopCinema();
      }
      }
    }
    else if (mState == eState.kSuccess)
    {
      if (mSuccessCinema.IsFinished)
      {
        mSuccessCinema.StopCinema();
        mSuccessCallback();

        SetState(eState.kEnd);
      }
    }
    else if (mState == eState.kFailure)
    {
      if (mFailureCinema.IsFinished)
      {
        mFailureCinema.StopCinema();
        mFailureCallback();

        SetState(eState.kEnd);
      }
    }
  }

  // bullet time on for qte
  void BulletTimeOn()
  {
    // already doing bullet time
    if (mBulletTimeOn)
      return;

    // The flag makes repeated calls harmless and lets BulletTimeOff undo only what was done.
    mBulletTimeOn = true;

    // Runs game time at a tenth of normal speed; BulletTimeOff sets it back to 1.
    Time.timeScale = 0.1f;

    // trigger vignette
    mPostEffectsManager.TriggerVignette(OnslaughtPostEffects.eFadeMode.kFadeIn, 0.5f);

    // Play heart beat sounds
    mAudioManager.Play(SoundIds.HeartBeat, true);

    // mute the music
    Onslaught.Instance.MusicController.Mute(true);
  }

  // bullet time off for qte
  void BulletTimeOff()
  {
    if (!mBulletTimeOn)
      return;

    mBulletTimeOn = false;

    Time.timeScale = 1.0f;

    // trigger vignette
    mPostEffectsManager.TriggerVignette(OnslaughtPostEffects.eFadeMode.kFadeOut, 0.25f);

    // Stop heart beat sounds
    mAudioManager.Stop(SoundIds.HeartBeat);
    
    // unmute the music
    Onslaught.Instance.MusicController.Mute(false);
  }

  void InputOn()
  {
		// Only the input matching the gamepad option is enabled, so only that one can report a
		// result.
		if( Onslaught.Instance.Options.UseGamepad )
			mButtonGamepad.enabled = true;
		else
    	mButton.enabled = true;
  }

  void InputSuccess()
  {
    mInputResult = eInputResult.eSuccess;
    // Ending bullet time right away restores normal speed and music while the QTE cinema may still
    // be running.
    BulletTimeOff();
  }

  void InputFailure()
  {
    mInputResult = eInputResult.eFailure;
    BulletTimeOff();
  }
}
