using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A circular button-mashing prompt: each fresh press fills one progress slice, slices drain on a
/// curve-driven timer, and a ring of time slices counts down over mRunDurationInSec.
/// </summary>
public class QuickTimeEventButtonGamepad : MonoBehaviour
{
 public delegate void CallbackFn() ;

 public static class AnimationIds
 {
  public const string kAppear = "APPEAR" ;
  public const string kRunning = "RUNNING" ;
  public const string kSuccess = "SUCCESS" ;
  public const string kFailure = "FAILURE" ;
 }
 
 public static class SoundIds
 {
  public const string Button = "sfx_QTE_button" ;
 }
 
 public static class StateIds
 {
  public const int kAppear = 0 ;
  public const int kRunning  = 1  ;
  public const int kSuccess  = 2  ;
  public const int kFailure  = 3  ;
  public const int kEnd      = 4 ;
  public const int kNumStates = 5 ;  
 } ;
 
 private int mProgressSliceCount = 1 ;
 private int mTimeSliceCount = 1 ;
 private int mCurrentStateId ;
 private float mButtonFlashRateInSec = 0.2f ;
 
 private Rect mRect ;
 private float mStateTimeLapsed ;
 
 public float mRunDurationInSec = 2.0f ;
 public int mProgressSliceTotal = 16 ;
 public int mTimeSliceTotal = 16 ;
 public Vector2 mScreenPosition = Vector2.zero;
 
 public CallbackFn mSuccessCallback = null ;
 public CallbackFn mFailureCallback = null ;
 
 public AnimationCurve mProgressDepletionForce ;
 
 private float mProgressDepletionForceRate = 99999.0f ;
 
 //The time of the last progress depletion
 private float mProgressDepletionStartTime ;
 
//The looking slice sprites
 public GuiTexture mProgressSlice;
 public GuiTexture mTimeSlice;
 
 public GuiTexture mButtonUp;
 public GuiTexture mButtonDown;
 public GuiTexture mBackground;
 
 
 //Some debug data and switches;
 public bool mDebug = false;
 public bool mDisableEasyOnFail = false;
 
 //Some animation data
 private int mPlayingAnimationCount = 0;
 
 //Some variables for on button pressed visual hints
 private bool mButtonPressed;
 private float mButtonPressedTimeLapsed;
 private float mButtonFlashStartTime;
 
 //The total number the player attempted the QTE , used to enhance the depletion rate if previous experiments failed
 private int mPlayerAttemptsCount ;
 
 //We are gonna use a list for storing the slice sprites , so we can control how many slices are gonna be used.
 private List<GuiTexture> mProgressSliceTextures = new List<GuiTexture>() ;
 private List<GuiTexture> mTimeSliceTextures = new List<GuiTexture>() ;
 
 private AudioManager mAudioManager;
 
 /// <summary>
 /// The component is disabled right after setup so that only an explicit enable starts a run; each
 /// enable goes through OnEnable to kAppear.
 /// </summary>
 private void Awake()
 {
   Initialize();
   this.enabled = false;
 }
 
 private void OnEnable()
 {
  // Attempts are counted per enable and later clamped to 1..3 as a multiplier on the drain delay,
  // so repeated tries drain more slowly.
  mPlayerAttemptsCount++;
  mPlayerAttemptsCount = mDisableEasyOnFail ? 1 : mPlayerAttemptsCount ; // So the QTE will never be very easy after the first attempt.

  SetState(StateIds.kAppear);
 }
 
 private void OnDisable()
 {
  SetState(StateIds.kEnd);
 }
 
 private void Initialize()
 {
  mAudioManager = GameObject.FindGameObjectWithTag("QTE Manager").GetComponent<AudioManager>();

  mBackground.Position = mScreenPosition;
  mBackground.enabled = false;
  
  mButtonUp.Position = mScreenPosition;
  mButtonUp.enabled = false;
  
  mButtonDown.Position = mScreenPosition;
  mButtonDown.enabled = false;

  //We first instantiate all the slice objects and move them to their correct locations.
  //Also set their rotation value. So we don't have to change their transform during the QTE.
  for(int i = 0 ; i < mProgressSliceTotal ; i++)
  {
   GameObject _progressSlice =  Instantiate(mProgressSlice.gameObject) as GameObject;
   _progressSlice.SetActive(true);
   _progressSlice.name = mProgressSlice.name + i.ToString();
   _progressSlice.transform.parent = transform;
   GuiTexture _progressSliceTexture = _progressSlice.GetComponent<GuiTexture>();
   _progressSliceTexture.Position = mScreenPosition;
   // Integer division: with 16 slices, 365 / 16 is 22, so slices sit 22 degrees apart.
   _progressSliceTexture.Rotation = 365 / mProgressSliceTotal * i;
   _progressSliceTexture.enabled = false;
   mProgressSliceTextures.Add(_progressSliceTexture);
  }
  
  //After we cloned multiple objects, we can now set the original container to false
  mProgressSlice.gameObject.SetActive(false);
  
  for(int j = 0 ; j < mTimeSliceTotal ; j++)
  {
   GameObject _timeSlice = Instantiate(mTimeSlice.gameObject) as GameObject ;
   _timeSlice.SetActive(true);
   _timeSlice.name = mTimeSlice.name + j.ToString();
   _timeSlice.transform.parent = transform;
   GuiTexture _timeSliceTexture = _timeSlice.GetComponent<GuiTexture>();
   _timeSliceTexture.Position = mScreenPosition;
   _timeSliceTexture.Rotation = 365 / mTimeSliceTotal * j;
   _timeSliceTexture.enabled = false;
   mTimeSliceTextures.Add(_timeSliceTexture);
  }
  
  mTimeSlice.gameObject.SetActive(false);
 }
 
 /// <summary>
 /// Every appear animation that was started calls back here; the prompt moves to kRunning only once
 /// the counter falls back to zero.
 /// </summary>
 private void OnAnimationEnd(string animationId)
 {
  //Only used in appear state for now.
  if(mCurrentStateId == StateIds.kAppear)
  {
   //Currently let's check if it's appear animation
   if(animationId != AnimationIds.kAppear)
   {
    Debug.LogError("Animation played not correct for state kAppear");
   }
   else
   {
    //Every time an animation ends, we decrease the counter
    mPlayingAnimationCount--;
    if(mPlayingAnimationCount == 0)
    {
     //When all the animation complete, we set the QTE state to kRunning.
     SetState(StateIds.kRunning);
    }
   }
  }
 }
 
 /// <summary>
 /// kSuccess and kFailure switch straight on to kEnd, which sees the outcome through oldStateId;
 /// the callbacks only fire from that nested call.
 /// </summary>
 private void SetState(int stateId)
 {
  // Save off the old state.
  int oldStateId = mCurrentStateId;
  mCurrentStateId = stateId;
  
  // Reset the state timer for the new state.
  mStateTimeLapsed = 0.0f;
  
  // Perform any new state setup.  
  switch (stateId)
  {
   case StateIds.kAppear:
   {
    //Show the button, the background and the time slices

    mButtonUp.enabled = true;
    mButtonUp.GuiAnimation.Play(AnimationIds.kAppear);
    mButtonUp.GuiAnimation.OnEndListener = OnAnimationEnd;
    // One count per started animation; OnAnimationEnd must see the same number of kAppear ends
    // before running begins.
    mPlayingAnimationCount++;
    
    mBackground.enabled = true;
    mBackground.GuiAnimation.Play(AnimationIds.kAppear);
    mBackground.GuiAnimation.OnEndListener = OnAnimationEnd;
    mPlayingAnimationCount++;
    
    for(int i = 0 ; i < mTimeSliceTotal ; i ++)
    {
     mTimeSliceTextures[i].enabled = true;
     mTimeSliceTextures[i].GuiAnimation.Play(AnimationIds.kAppear);
     mTimeSliceTextures[i].GuiAnimation.OnEndListener = OnAnimationEnd;
     mPlayingAnimationCount++;
    }
    
    if(mDebug)
    {
     Debug.Log("Entered Appear state");
    }
   }
   break;
   
   case StateIds.kSuccess:
   {
    //We move directly to kEnd when the player succeeded.
    SetState(StateIds.kEnd);
    if(mDebug)
    {
     Debug.Log("Entered Success state");
    }
   }
   break;
   
   case StateIds.kFailure:
   {
    //We move directly to kEnd when the player fail.
    SetState(StateIds.kEnd);
    if(mDebug)
    {
     Debug.Log("Entered Failure state");
    }
   }
   break;
   
   case StateIds.kEnd:
   {
    // Disabling here re-enters through OnDisable into this same case with kEnd as the old state,
    // so the callbacks fire only on the outer call.
    this.enabled = false;
    
    mButtonUp.enabled = false;
    mButtonDown.enabled = false;
    mBackground.enabled = false;
    
    for(int i = 0 ; i < mProgressSliceTotal ; i ++)
    {
     mProgressSliceTextures[i].enabled = false;
    }
    
    for(int j = 0 ; j < mTimeSliceTotal ; j ++)
    {
     mTimeSliceTextures[j].enabled = false;
    }
    
    // Resets counters for the next run: empty progress and a full time ring.
    mProgressSliceCount = 0;
    mTimeSliceCount = mTimeSliceTotal;
    mProgressDepletionForceRate = 9999.9f;
    mPlayingAnimationCount = 0;
    
    
    if(oldStateId == StateIds.kSuccess && mSuccessCallback != null)
    {
     mSuccessCallback();
    }
    
    if(oldStateId == StateIds.kFailure && mFailureCallback != null)
    {
     mFailureCallback();
    }
   }
   
   break;
  }
 }
 
 private void Update()
 {
  if(mCurrentStateId == StateIds.kRunning)
  {
   //First check if we ended in success
   if(mProgressSliceCount == mProgressSliceTotal)
   {
    SetState(StateIds.kSuccess);
    return ;
   }
   
   //Then check if we ended in failure
   if(mTimeSliceCount <= 0)
   {
    SetState(StateIds.kFailure);
    return ;
   }
   
   //Then calculate how long do we need to wait for the next depletion
    
   //wait delay is in proportion to the number of slices have been depleted
    mProgressDepletionForceRate = mProgressDepletionForce.Evaluate((float)mProgressSliceCount / (float)mProgressSliceTotal );
    //Depletion rate decrease when player keeps losing this QTE
    mProgressDepletionForceRate = mProgressDepletionForceRate * Mathf.Clamp(mPlayerAttemptsCount,1,3);
    //guarentee the bounduary
    mProgressDepletionForceRate = Mathf.Clamp(mProgressDepletionForceRate,0.0f,1.0f);
    
    //When time goes beyond the wait delay , we increase the progress depletion by one
    if ( Time.realtimeSinceStartup - mProgressDepletionStartTime > mProgressDepletionForceRate )
    {
     // The count can never go below zero.
     mProgressSliceCount = Mathf.Max(0 , mProgressSliceCount -= 1 );
     mProgressDepletionStartTime = Time.realtimeSinceStartup;
    }
    
    //Visual depletion for the time
    mTimeSliceCount = (int)( (mRunDurationInSec - mStateTimeLapsed) / mRunDurationInSec * mTimeSliceTotal );
    
    
    //Now check input from the player, if the player is mashing
    if ( Input.GetKey(KeyCode.A) || Input.GetButton("NrmAttack"))
    {
      // Only the first frame of a hold adds a slice, so the button has to be released and pressed
      // again to make progress.
      mProgressSliceCount += mButtonPressed == false ? 1 : 0 ;
      mButtonDown.enabled = true;
       mButtonUp.enabled = false;
      mButtonPressed = true;
      mButtonPressedTimeLapsed = 0.0f ;
    }
    else
    {
      // Dividing by timeScale turns scaled delta time back into real seconds; at a timeScale of
      // zero the timer stops instead of dividing by zero.
      mButtonPressedTimeLapsed += Time.timeScale > float.Epsilon ? Time.deltaTime * (1.0f / Time.timeScale ) : 0.0f ; 

      //If after some time the player is still not pressing the button, we gonna flicker the button as hint
      if(mButtonPressedTimeLapsed > 1.0f )
      {
       if(Time.realtimeSinceStartup - mButtonFlashStartTime > mButtonFlashRateInSec )
       {
        mButtonDown.enabled = mButtonDown.enabled ? false : true  ;
        mButtonUp.enabled = mButtonUp.enabled ? false : true;
        mButtonFlashStartTime = Time.realtimeSinceStartup;
       }
      }
      else
      {
        mButtonDown.enabled = false;
        mButtonUp.enabled = true;
        mButtonFlashStartTime = Time.realtimeSinceStartup;
      }
      
      mButtonPressed = false;
    }
    
    //THEN visualize the slices
    for(int i = 0 ; i < mProgressSliceTotal ; i ++)
    {
     if( i < mProgressSliceCount )
     {
      mProgressSliceTextures[i].enabled = true;
     }
     else
     {
      mProgressSliceTextures[i].enabled = false;
     }
    }
    
    for(int j = 0 ; j < mTimeSliceTotal ; j++)
    {
     if( j < mTimeSliceCount )
     {
      mTimeSliceTextures[j].enabled = true;
     }
     else
     {
      mTimeSliceTextures[j].enabled = false;
     }
    }
    
   }
   
   // This timer also advances outside kRunning, but SetState sets it back to zero on every state
   // change.
   mStateTimeLapsed += Time.timeScale > float.Epsilon ? Time.deltaTime * (1.0f / Time.timeScale ) : 0.0f ; 
  }
}
