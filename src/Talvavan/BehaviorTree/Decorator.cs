/*
 * Single-child wrappers for behavior tree nodes. On Enter a Decorator subscribes its handler to
 * the child's completion event and inserts the child into the controller. When the child
 * completes, the decorator terminates itself with the same status (Success, Failure or
 * ForceTerminated); any other status is logged. Exit force-terminates the child if it is still
 * active. Wait delays all of this until a time has passed.
 */
namespace Talvavan.BehaviorTree
{
    using UnityEngine;

    /**
     * Base class for all behavior tree decorators
     */
    public abstract class Decorator
        : Behavior
    {
        public Decorator(BehaviorTreeController controller, Behavior behavior)
        {
            mController = controller;
            mBehavior = behavior;

            // Null arguments are only logged; construction continues.
            if (mController == null)
            {
                Debug.LogError("BehaviorTreeController cannot be null!");
            }

            if (mBehavior == null)
            {
                Debug.LogError("Behavior cannot be null!");
            }

            if (mCachedHandler == null)
            {
                mCachedHandler = OnChildComplete;
            }
        }

        public override void Enter()
        {
            base.Enter();
            mBehavior.OnCompleteEvent.Add(mCachedHandler);
            mController.Insert(mBehavior);
        }

        public override void Exit()
        {
            if (mBehavior != null &&
               (mBehavior.Status == eStatus.kRunning ||
               mBehavior.Status == eStatus.kSuspended))
            {
                // The handler is detached first, so the forced termination is not routed back
                // through OnChildComplete into a second Terminate of this decorator.
                mBehavior.OnCompleteEvent.Remove(mCachedHandler);
                mController.Terminate(mBehavior, eStatus.kForceTerminated);
            }

            base.Exit();
        }

        private void OnChildComplete(Behavior child, eStatus status)
        {
            // Each completion unsubscribes the handler, and the next Enter adds it again, which
            // keeps the handler stack balanced.
            child.OnCompleteEvent.Remove(mCachedHandler);

            if (status == eStatus.kFailure)
            {
                mController.Terminate(this, eStatus.kFailure);
            }
            else if (status == eStatus.kSuccess)
            {
                mController.Terminate(this, eStatus.kSuccess);
            }
            else if (status == eStatus.kForceTerminated)
            {
                mController.Terminate(this, eStatus.kForceTerminated);
            }
            else
            {
                Debug.LogError(
                    "Behavior with name " +
                    child.Name + " finished with status " +
                    status.ToString());
            }
        }

        protected Behavior mBehavior;
        protected BehaviorTreeController mController;
        protected OnBehaviorCompleteHandler mCachedHandler;
    }

    public class Wait : Decorator
    {
        public Wait(string name, float seconds,
            BehaviorTreeController controller, Behavior behavior)
            : base(controller, behavior)
        {
            Name = name;
            mSeconds = seconds;
        }

        /// <summary>
        /// Does not call base.Enter, so the child is neither subscribed nor inserted yet; only the
        /// start time is recorded.
        /// </summary>
        public override void Enter()
        {
            mTriggered = false;
            mStartTime = Time.time;
        }

        public override void Update()
        {
            // The comparison is strict: with 2 seconds entered at t=5, the child starts on the
            // first Update after t=7. mTriggered keeps the child from being inserted twice.
            if (mTriggered == false &&
                Time.time - mStartTime > mSeconds)
            {
                base.Enter();
                mTriggered = true;
            }

            if (mTriggered == true)
            {
                Status = Status;
            }
        }
        
        private float mStartTime;
        private float mSeconds;
        private bool  mTriggered;
    }
}
