/*
 * Tries children in order until one succeeds. A success ends this node with success, a failure
 * moves on to the next child, and running out of children ends it with failure. Only one child is
 * in the controller at a time: each is subscribed before insertion and unsubscribed when it
 * reports. A forced termination of the child is passed up unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talvavan.BehaviorTree
{
    //-----------------------------------------------------------------
    public class Selector : Composite
    {
        public  Selector(string name, BehaviorTreeController controller, params Behavior[] behaviors) : base(name, controller, behaviors)
        {                
        }
        //-----------------------------------------------------------------
        // This is called when behavior tree is inserted with this as the node.
        public override void Enter()
        {
            base.Enter();               
            // The first child tried is the one at mCurrentIndex. With no children or no controller
            // nothing is inserted, and this node keeps whatever state the base Enter gave it.
            if (mController != null && mChildren.Count > 0)
            {                  
                mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                mController.Insert(mChildren[mCurrentIndex]);                              
            }
        }
        // This function is called when the child behavior finishes (success or failure).
        protected override void OnChildComplete(Behavior child, eStatus status)
        {
            child.OnCompleteEvent.Remove(mCachedHandler);
            // A report that arrives while this node isn't suspended on its child only drops the
            // handler.
            if (Status != eStatus.kSuspended)
            {
                return;
            }
            if (status == eStatus.kSuccess)
            {
                mController.Terminate(this, eStatus.kSuccess);
            }
            else if (status == eStatus.kFailure)
            {
                // Example with three children: child 0 fails, so child 1 is inserted. When child 2
                // fails, the index becomes 3, equal to the count, so the selector fails.
                if (++mCurrentIndex < mChildren.Count)
                {
                    mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                    mController.Insert(mChildren[mCurrentIndex]);
                }
                else
                {
                    mController.Terminate(this, eStatus.kFailure);
                }
            }
            else if (status == eStatus.kForceTerminated)
            {
                mController.Terminate(this, eStatus.kForceTerminated);
            }
            else
            {
                // Any other status is only logged, and this node isn't terminated.
                Debug.LogError("Behavior: " + child.Name + " finished with status " + status);                      
            }
        }
    }
}
