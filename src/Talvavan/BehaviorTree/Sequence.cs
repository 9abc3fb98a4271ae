/*
 * Runs children one after another through the controller. It moves on after each success and ends
 * with failure as soon as one child fails. When loopable, finishing the last child wraps back to
 * the first, so the sequence never ends with success and keeps running until a child fails or it
 * is force-terminated. Each child is subscribed before insertion and unsubscribed when it reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Talvavan.BehaviorTree
{
    //-----------------------------------------------------------------
    // Sequence is composite node which tries to execute all children until one
    // Child behavior fails or all of the children execute successfully.
    public class Sequence : Composite
    {
        /// <summary>
        /// When true, the index wraps to 0 after the last child instead of ending the sequence.
        /// </summary>
        private bool mLoopable = false; 
        //-----------------------------------------------------------------
        // Constructor
        public Sequence(string name, BehaviorTreeController controller, bool loopable, params Behavior[] behaviors) : base(name, controller, behaviors)
        {                
            mLoopable = loopable;
        }
        //-----------------------------------------------------------------      
        // Called only once at the beginning.
        public override void Enter()
        {
            base.Enter();             
            // At least one child is required, since the log doesn't stop the indexing that follows
            // it.
            if (mChildren.Count <= 0)
            {
                Debug.LogError("Sequence behavior has no children!");   
            }
            mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
            mController.Insert(mChildren[mCurrentIndex]);          
        }
        //-----------------------------------------------------------------                                   
        // This function is called when the child behavior finishes (success or failure).
        protected override void OnChildComplete(Behavior child, eStatus status)
        {
            // The handler is removed before the status check, so it is also dropped when the
            // report is ignored.
            child.OnCompleteEvent.Remove(mCachedHandler);
            // We are no longer suspended on child.
            if (Status != eStatus.kSuspended)
            {
                return;
            }
            if (status == eStatus.kFailure)
            {
                mController.Terminate(this, eStatus.kFailure);
            }
            else if (status == eStatus.kSuccess)
            {
                mCurrentIndex++;
                // Example with three children: after child 2 succeeds the index is 3. If loopable,
                // it is set to 0 and child 0 runs again. Otherwise it stays 3, and the next check
                // ends the sequence with success.
                mCurrentIndex = mCurrentIndex < mChildren.Count ? mCurrentIndex : mLoopable ? 0 : mCurrentIndex;
                if (mCurrentIndex < mChildren.Count)
                {
                    mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                    mController.Insert(mChildren[mCurrentIndex]);
                }
                else
                {
                    mController.Terminate(this, eStatus.kSuccess);
                }
            }
            else if (status == eStatus.kForceTerminated)
            {
                // A forced termination of the child ends this sequence the same way.
                mController.Terminate(this, eStatus.kForceTerminated);
            }
            else
            {
                // Any other status is only logged, and the sequence stays as it is.
                Debug.LogError("Behavior: " + child.Name + " finished with status " + status);                      
            }
        }
        //-----------------------------------------------------------------
    }
}
