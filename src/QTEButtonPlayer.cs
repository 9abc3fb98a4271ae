/*
 * Arms the touch and gamepad quick-time buttons on start and re-arms both whenever either callback
 * fires.
 */
using UnityEngine;

public class QTEButtonPlayer : MonoBehaviour {
 	
	public bool mLoop=false;
	public QuickTimeEventButton mTouchButton;
	public QuickTimeEventButtonGamepad mButton;
	
	// Use this for initialization
	void Start () 
	{
		Play();
	}
	
	void Play()
	{
		// Either button may be unassigned; each is set up only if present.
		if(mTouchButton)
		{
			mTouchButton.mFailureCallback = InputSuccess;
			mTouchButton.mSuccessCallback = InputFailure;
			mTouchButton.enabled = true;
		}
		if(mButton)
		{
			mButton.mFailureCallback = InputSuccess;
			mButton.mSuccessCallback = InputFailure;
			mButton.enabled = true;		
		}
	}
	
	void InputSuccess()
	{
		Play();
	}

	void InputFailure()
	{
		Play();
	}
}
