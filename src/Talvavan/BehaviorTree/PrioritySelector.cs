/*
 * Runs child behaviors one at a time in list order and stops at the first success. Enter
 * subscribes to the current child's completion event and inserts that child into the controller.
 * OnChildComplete then either succeeds, moves on to the next child after a failure, fails once no
 * children are left, or passes a forced termination up.
 */
namespace Talvavan.BehaviorTree 
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Priority selector behavior. 
    /// Executes child behaviors in priority order until one has a non-fail result.
    /// </summary>
    public class PrioritySelector : Composite
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of this priority selector behavior.</param>
        /// <param name="controller">BehaviorTreeController managing this behavior.</param>
        /// <param name="behaviors">Params list of child behaviors.</param>
        public PrioritySelector(string name, BehaviorTreeController controller, params Behavior[] behaviors)
            : base(name, controller, behaviors)
        {
        }
        #region Behavior methods
        /// <inheritdoc/>
        public override void Enter()
        {
            base.Enter();

            // With no controller or no children, nothing is queued here.
            if (mController != null && mChildren.Count > 0)
            {
                // The handler is attached before the child is queued, so the child's completion is
                // routed back to OnChildComplete.
                mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                mController.Insert(mChildren[mCurrentIndex]);
            }
        }
        #endregion
        #region Composite overrides
        /// <inheritdoc/>
        protected override void OnChildComplete(Behavior child, eStatus status)
        {
            // The handler is removed first, so it fires once per child run; starting the next
            // child adds it again.
            child.OnCompleteEvent.Remove(mCachedHandler);

            // Completions that arrive after this behavior has left the suspended state are
            // ignored.
            if (Status != eStatus.kSuspended)
                return;

            if (status == eStatus.kSuccess)
            {
                mController.Terminate(this, eStatus.kSuccess);
                return;
            }
            else if (status == eStatus.kFailure)
            {
                // With three children, a failure at index 0 moves to index 1; a failure at index 2
                // makes the index 3, equal to Count, so the selector fails.
                ++mCurrentIndex;
                if (mCurrentIndex < mChildren.Count)
                {
                    mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                    mController.Insert(mChildren[mCurrentIndex]);
                    return;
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
                // Any other status is only logged, and the selector is not terminated here.
                Debug.LogError("Behavior: " + child.Name + " finished with status " + status.ToString());
            }
        }
        #endregion
    }
}
