namespace Talvavan.BehaviorTree
{
    using UnityEngine;

    /// <summary>
    /// Condition behavior container.
    /// Returns success or failure under configured conditions.
    /// </summary>
    public class Condition : Behavior
    {
        #region Members
        BoolVariable mConditionVariable;
        ConditionFn mConditionFn;
        EventListener mEventListener;
        BehaviorTreeController mController;
        /// <summary>
        /// Cached once so the same delegate instance is both added to and removed from the
        /// listener's completion event.
        /// </summary>
        OnBehaviorCompleteHandler mCachedHandler;

        //< Configured result status (either kSuccess or kFailure).
        eStatus mSuccessOnResult;
        #endregion
        #region Constructor
        /// <summary>
        /// This constructor takes in a boolean value reference. Whenever the containing behavior is 
        /// run, the boolean value is checked. Depending on the current boolean value, the behavior will
        /// either return success or failure.
        /// </summary>
        /// <param name="name">Name of this condition behavior.</param>
        /// <param name="conditionVariable">Boolean valeue used to check condition.</param>
        /// <param name="successOnResult">Configured result that will be returned if the condition deletage resolves to [true]
        /// (If false, this condition with return the opposite value).</param>
        public Condition(string name, BoolVariable conditionVariable, eStatus successOnResult = eStatus.kSuccess)
        {
            Name = name;
            mConditionVariable = conditionVariable;
            mSuccessOnResult = successOnResult;

            // A status other than kSuccess or kFailure is only logged; it is still stored and used
            // in Enter.
            if (mSuccessOnResult != eStatus.kFailure && mSuccessOnResult != eStatus.kSuccess)
                Debug.LogError("Result status " + mSuccessOnResult.ToString() + " not supported for conditions!");

            if (mConditionVariable == null)
                Debug.LogError("BoolVariable cannot be null!");
        }
        /// <summary>
        /// This constructor takes in a condition delegate. Whenever the containing behavior is 
        /// run, the condition delegate is invoked and checked for a return value. Depending on the return
        /// value of the contiion delegate, the behavior will either return success or failure.
        /// </summary>
        /// <param name="name">Name of this condition behavior.</param>
        /// <param name="condition">Delegate for looking up a condition.</param>
        /// <param name="successOnResult">Configured result that will be returned if the condition deletage resolves to [true]
        /// (If false, this condition with return the opposite value).</param>
        public Condition(string name, ConditionFn condition, eStatus successOnResult = eStatus.kSuccess)
        {
            Name = name;
            mConditionFn = condition;
            mSuccessOnResult = successOnResult;

            if (mSuccessOnResult != eStatus.kFailure && mSuccessOnResult != eStatus.kSuccess)
                Debug.LogError("Result status " + mSuccessOnResult.ToString() + " not supported for conditions!");

            if (mConditionFn == null)
                Debug.LogError("Condition delegate cannot be null!");
        }
        /// <summary>
        /// This constructor is useful for polling conditions based off events. In this case a behavior 
        /// that listens for an event is passed into this constructore. When this behavior is ticked, the event
        /// listener behavior will be polled until it times out or one the specified event types are observed.
        /// Note that this condition behavior will never return an outcome other than eStatus.kSuccess and eStatus.kFailure.
        /// </summary>
        /// <param name="name">Name of this condition behavior.</param>
        /// <param name="eventListener">Event listener behavior whose outcome decides this condition.</param>
        /// <param name="controller">BehaviorTreeController managing the event listener.</param>
        /// <param name="successOnResult">Configured result that will be returned if the event listener succeeds.</param>
        public Condition(string name, EventListener eventListener, BehaviorTreeController controller, eStatus successOnResult = eStatus.kSuccess)
        {
            Name = name;
            mEventListener = eventListener;
            mController = controller;
            mSuccessOnResult = successOnResult;

            if (mSuccessOnResult != eStatus.kFailure && mSuccessOnResult != eStatus.kSuccess)
                Debug.LogError("Result status " + mSuccessOnResult.ToString() + " not supported for conditions!");

            if (mEventListener == null)
                Debug.LogError("EventListener cannot be null!");

            if (mController == null)
                Debug.LogError("EventListener cannot be null!");

            // Ensure we cache an event handler
            if (mEventListener != null && mCachedHandler == null)
            {
                // The handler is needed only when an event listener supplies the outcome.
                mCachedHandler = OnChildComplete;
            }
        }
        #endregion
        #region Behavior methods
        /// <inheritdoc/>
        public override void Enter()
        {
            base.Enter();

            // Defaults to false, so a condition built with a null variable or delegate resolves
            // like a false condition.
            bool result = false;

            // An event listener takes priority over the variable and the delegate. Its outcome
            // arrives later through OnChildComplete.
            if (mEventListener != null)
            {
                mEventListener.OnCompleteEvent.Add(mCachedHandler);
                mController.Insert(mEventListener);
                // Stays suspended while the listener runs. This behavior is finished by the
                // controller's Terminate call in OnChildComplete.
                Status = eStatus.kSuspended;
            }
            else
            {
                if (mConditionVariable != null)
                    result = mConditionVariable.Value;
                else if (mConditionFn != null)
                    result = mConditionFn();

                // With kSuccess configured, true gives success and false gives failure; with
                // kFailure configured the two are swapped. Any other configured status yields
                // failure in both cases.
                if (result == true)
                    Status = mSuccessOnResult == eStatus.kSuccess ? eStatus.kSuccess : eStatus.kFailure;
                else
                    Status = mSuccessOnResult == eStatus.kFailure ? eStatus.kSuccess : eStatus.kFailure;
            }
        }
        /// <inheritdoc/>
        public override void Exit()
        {
            // An invalid status here means no outcome was recorded before exit.
            if (Status == eStatus.kInvalid)
                Debug.LogError("Condition exiting with Invalid status!");

            if (mEventListener != null)
            {
                // The listener is still pending because this condition exited first. The handler
                // is removed before the forced termination so that termination is not routed back
                // into OnChildComplete.
                if (mEventListener.Status == eStatus.kRunning || mEventListener.Status == eStatus.kSuspended)
                {
                    mEventListener.OnCompleteEvent.Remove(mCachedHandler);
                    mController.Terminate(mEventListener, eStatus.kForceTerminated);
                }
            }

            base.Exit();
        }
        #endregion
        #region Callback methods
        /// <summary>
        /// Universal callback for any behaviors that this behavior may oversee or be dependent on.
        /// </summary>
        /// <param name="child"></param>
        /// <param name="status"></param>
        protected void OnChildComplete(Behavior child, eStatus status)
        {
            // Detach so the listener holds the handler at most once across runs.
            child.OnCompleteEvent.Remove(mCachedHandler);

            if (status == eStatus.kFailure)
            {
                // A listener failure maps like a false condition, and a listener success like a
                // true one.
                mController.Terminate(this, mSuccessOnResult == eStatus.kFailure ? eStatus.kSuccess : eStatus.kFailure);
            }
            else if (status == eStatus.kSuccess)
            {
                mController.Terminate(this, mSuccessOnResult == eStatus.kSuccess ? eStatus.kSuccess : eStatus.kFailure);
            }
            else if (status == eStatus.kForceTerminated)
            {
                // A forced termination passes through unmapped.
                mController.Terminate(this, status);
            }
            else
            {
                Debug.LogError("Behavior: " + child.Name + " finished with status " + status.ToString());
            }
        }
        #endregion
    }
}
