using UnityEngine;

// BaseAction class
public abstract class BaseAction
{	
	public enum eInterruptType
	{
		kNone=0,
		kLess=1,
		kLessEqual=2,
		kEqual=3,
		kNumTypes=4,
	}	

	protected amiraController mController;
	protected ActionManager mManager;
	protected CameraFollow mCameraScript;
	
	protected bool mPreemptable = true; // Determines if an action is preemptable by an action of the same type.
	
	protected int mPriority = -1; // Priority determines whether an action can be interrupted by another
	protected bool mFinished = true; // Determines if the action has finish executing
	
	/// <summary>
	/// Overwritten with kNone by the Reset call in the constructor.
	/// </summary>
	protected eInterruptType mInterruptType = eInterruptType.kEqual; // Determines the type of interrupt allowed
	protected float mStartTime;
	protected int mId = -1;
	protected bool mInterruptable = false;

	// Converts the interrupt type received from string to its respective enum value.
	public static eInterruptType InterruptTypeStringToEnum(string interruptType)
	{
		switch ( interruptType )
		{
		case "NONE":
			return eInterruptType.kNone;
				
		case "LESS":
			return eInterruptType.kLess;
					
		case "LEQUAL":
			return eInterruptType.kLessEqual;

		case "EQUAL":
			return eInterruptType.kEqual;

		default:
				// Any unknown string, including a lower-case one, logs an error and falls back to
				// kEqual.
				Debug.LogError("Interrupt type " + interruptType + " not valid! Returning EQUAL as the default");
				return eInterruptType.kEqual;
		}
	}
	
	// Constructor
	public BaseAction(amiraController controller, ActionManager manager)
	{
		mController = controller;
		mManager = manager;
        // Camera.main must exist and carry a CameraFollow when an action is constructed.
        mCameraScript = Camera.main.GetComponent<CameraFollow>();
		// Calls the virtual Reset, so a subclass override runs before that subclass's own
		// constructor body.
		Reset();
	}
	
	// Action properties
	public int Id { get { return mId; } }
	public int Priority { get { return mPriority; } }

	// Determines if an action can be interrupted
	public bool Interruptable 
	{ 
		get { return mInterruptable; } 
		set { mInterruptable = value; } 
	}
	
	public eInterruptType InterruptType 
	{
		get { return mInterruptType; }
		set { mInterruptType = value; }
	}
	
    public bool Preemptable
    {
        get { return mPreemptable; }
		protected set { mPreemptable = value; }
    }
	
    public float TimeLapsed
    {
		get { return Time.time - mStartTime; }
    }

	// To be overrided
	protected virtual void Reset()
	{
		mInterruptable = false;
		mInterruptType = eInterruptType.kNone;
	}

	public bool CanInterrupt(BaseAction nextAction)
	{
		// Interrupt rules apply only while mInterruptable is set; the interrupt type alone is not
		// enough.
		if (!mInterruptable)
		{
			return false;
		}

		switch (mInterruptType)
		{
		case eInterruptType.kNone:
			return false;

		case eInterruptType.kLess:
			// E.g. a priority 2 action with kLess admits priorities 0 and 1 but not 2.
			return (nextAction.Priority < mPriority) ? true : false;

		case eInterruptType.kLessEqual:
			return (nextAction.Priority <= mPriority) ? true : false;

		case eInterruptType.kEqual:
			return (nextAction.Priority == mPriority) ? true : false;

		default:
			Debug.LogError("Interrupt type not supported!");
			break;
		};

		return false;
	}

	// Callback when animation ends
    protected virtual void OnAnimationEnd(string animationId)
    {
        mFinished = true;
    }
	
	// Executes an action animation
	protected void CrossFadeAnimation(string animationId, WrapMode mode = WrapMode.ClampForever, float speed = 1f, float time = 0f)
	{
		mController.AnimationController.CrossFade(animationId, mode, speed, time);
		
        // The callback is replaced on each crossfade, so only the most recent action to play an
        // animation is told when it ends.
        mController.AnimationController.mOnAnimationEndCallback = OnAnimationEnd;
	}
	
	// Gets the current animation
	protected string CurrentAnimationId()
	{
		return mController.AnimationController.PlayingAnimationId;
	}
	
	public void PlaySpecialAnimation(string animationId)
	{
		CrossFadeAnimation ( animationId, WrapMode.Loop );
	}
	
	public void StopCurrentAnimation()
	{
		mController.AnimationController.Stop();
	}

	// Executes when action executes
	public void Enter()
	{		
		mStartTime = Time.time;
		// Stays false until OnAnimationEnd, or a subclass, marks the action finished.
		mFinished = false;
		
		OnEnter();
		
		if(mController.DebugAction)
		{
			Debug.Log(GetType().ToString() + " entered");
		}
	}
	
	// Executes when action is about to exit
	public void Exit()
	{
		if(mController.DebugAction)
		{
			Debug.Log(GetType().ToString() + " exited");
		}
		
		OnExit();
	}
	
	// Executes while it is the current action
	public bool Update()
	{		
		OnUpdate();
		
		// Returning false tells ActionManager to fall back to Idle.
		if (mFinished)
		{
			return false;
		}
		
		return true;
	}
	
	// To be overrided
    protected virtual void OnEnter()
    {
    }
	
	// To be overrided
    protected virtual void OnUpdate()
    {		
    }
	
	protected virtual void OnExit()
    {
        // Resets the interrupt settings on exit, so any set during the action do not carry over.
        Reset();
    }
}
