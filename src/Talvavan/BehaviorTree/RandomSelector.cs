/*
 * Runs one randomly chosen child per entry and ends with that child's status. Enter draws an index
 * from the shared random source, subscribes to that child's completion and inserts it through the
 * controller. OnChildComplete removes the subscription and terminates this node with the same
 * status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talvavan.BehaviorTree
{
    //-----------------------------------------------------------------
    public class RandomSelector : Composite
    {
        public RandomSelector(string name, BehaviorTreeController controller, params Behavior[] behaviors) : base(name, controller, behaviors)
        {                
        }
        //-----------------------------------------------------------------
        //-----------------------------------------------------------------
        public override void Enter()
        {                
            base.Enter();             
            // A new index is drawn on every Enter, so repeated visits may pick different children.
            // At least one child is required, since the index reads mChildren directly.
            mCurrentIndex = mRandom.Range(0, mChildren.Count);
            // Without a controller no child is started, so nothing will report back to complete
            // this node.
            if (mController != null)
            {                   
                mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                mController.Insert(mChildren[mCurrentIndex]);                               
            }                
        }
        //-----------------------------------------------------------------                                                              
        //-----------------------------------------------------------------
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
                // Success, failure and forced termination are passed up unchanged.
                mController.Terminate(this, eStatus.kSuccess);
            }
            else if (status == eStatus.kFailure)
            {
                mController.Terminate(this, eStatus.kFailure);                               
            }
            else if (status == eStatus.kForceTerminated)
            {
                mController.Terminate(this, eStatus.kForceTerminated);
            }
            else
            {
                // Unexpected statuses are only logged, and this node isn't terminated in that
                // case.
                Debug.LogError("Behavior: " + child.Name + " finished with status " + status);                      
            }
            
        }
        //-----------------------------------------------------------------
    }
}
