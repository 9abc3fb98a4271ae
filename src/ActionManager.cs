using UnityEngine;
using System.Collections.Generic;

// Manages actions
public class ActionManager 
{
	protected BaseAction mCurrentAction = null;
	protected List<BaseAction> mActionList = new List<BaseAction>();
	
	private amiraController mAmiraController = null;
	
	public ActionManager(amiraController controller)
	{
		mAmiraController = controller;
		
		Initialize();
	}
	
	public List<BaseAction> ActionList { get { return mActionList; } }

	// Sets up some for our action states
    public static class ActionPriority {
	    /// <summary>
	    /// Actions with equal values, such as Move, Turn and Recover at 1, never outrank each other
	    /// through the priority test.
	    /// </summary>
	    public static int Idle = 0;
		public static int Move = 1;
		public static int Turn = 1;
		public static int Recover = 1;
		public static int Attack = 2;
		public static int Evade = 3;
		public static int WalkInWind = 4;
		public static int Stun = 5;
		public static int SpecialAbility = 6;
	    public static int Death = 7;
	    public static int CliffDeath = 7;
	}
	
	public static class ActionIds
	{
		/// <summary>
		/// Ids are indexes into mActionList, so they must match the Add order in Initialize.
		/// </summary>
		public static int Idle = 0;
		public static int Move = 1;
		public static int Attack = 2;
		public static int SpecialAbility = 3;
		public static int Stun = 4;
		public static int Evade = 5;
		public static int Death = 6;
		public static int Turn = 7;
		public static int Recover = 8;
		public static int CliffDeath = 9;
		public static int WalkInWind = 10;
	}
	private void Initialize()
	{
		// All the actions are saved in the actionlist, and are tagged with a priority.
		mActionList.Add(new IdleAction(mAmiraController,this));
		mActionList.Add(new MoveAction(mAmiraController,this));
		mActionList.Add(new AttackAction(mAmiraController,this));
		mActionList.Add(new SpecialAbilityAction(mAmiraController,this));
		mActionList.Add(new StunAction(mAmiraController,this));
		mActionList.Add(new EvadeAction(mAmiraController,this));
		mActionList.Add(new DeathAction(mAmiraController,this));
		mActionList.Add(new TurnAction(mAmiraController,this));
		mActionList.Add(new RecoverAction(mAmiraController,this));
		mActionList.Add(new CliffDeathAction(mAmiraController,this));
		mActionList.Add(new WalkInWindAction(mAmiraController, this));
		
		Reset();
	}
	
	// Puts the player in an idle stance.
	public void Reset()
	{
		// Sample the idle animation, so that we are looking at a full frame of Amira's idle at the beginning.
		mAmiraController.AnimationController.Sample("IDLE",0f);
		
		// Enters Idle without exiting the current action.
		mCurrentAction = mActionList[ActionIds.Idle]; // Starts state machine
		mCurrentAction.Enter();
	}
	
	// Determines whether the current action is stoppable and stops it.
	public void Stop()
	{
		if (mCurrentAction != null)
		{
			mCurrentAction.Exit();
		}
	}
	
	// Gets the current action being executed.
	public BaseAction CurrentAction { get { return mCurrentAction; } }
	
	// Gets the ID of the current action being executed
	public int CurrentActionId 
	{ 
		get 
		{ 
			// Stays -1 when there is no current action.
			int id = -1;
			if(mCurrentAction != null)
			{
				id = mCurrentAction.Id;
			}
			return id;	
		} 
	}	
	
	// Checks to see if an action can be executed
	public bool IsExecutable(int actionId)
	{
		// With AI disabled no action is executable, whatever its priority.
		if (!mAmiraController.AIEnabled)
		{
			return false;
		}

		// Allowed when the same type is requested and the current action is preemptable, when the
		// current action allows the interrupt, or when the new priority is strictly higher.
		if ((mActionList[actionId].GetType() == mCurrentAction.GetType() && mCurrentAction.Preemptable)
		|| mCurrentAction.CanInterrupt(mActionList[actionId]) || mActionList[actionId].Priority > mCurrentAction.Priority)
		{
			return true;
		}

		return false;
	}
	
	// Executes an action determined by the supplied actionId
	public void Execute(int actionId)
	{
		BaseAction action = mActionList[actionId];
		Execute(action);
	}
	
	// Executes an action determined by the supplied instance
	public void Execute(BaseAction action)
	{
		// Execute action if we aren't executing the same action, or if the current action that is executing is not preemptable.
        if ( mCurrentAction != action || !mCurrentAction.Preemptable )
		{
			mCurrentAction.Exit();
			
			mCurrentAction = action;
			mCurrentAction.Enter();				
		}
	}
	
	public void Update()
	{
		// Do update event of current action.
		// Transition to idle state when the current action either expires or finishes its job.
		if(!mCurrentAction.Update() && !mAmiraController.IsDead)
		{
			mCurrentAction.Exit();
			mCurrentAction = mActionList[ActionIds.Idle];
			mCurrentAction.Enter();
		}
	}
}
