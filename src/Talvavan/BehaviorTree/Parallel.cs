namespace Talvavan.BehaviorTree
{
    using UnityEngine;

    /// <summary>
    /// Parallel composite behavior.
    /// All child behaviors are run "concurrently" every tick until the configured 
    /// failure and completion policies are met. Note that this is concurrent logic,
    /// these are non-blocking as TaskGraph allows tasks to return a running status when ticked.
    /// Available failure policies:
    /// kOneFail : Mark this behavior as failed if any child behavior fails.
    /// kAllFail : Mark this behavior as failed if all child behaviors fail.
    /// Available completion policies:
    /// kOneComplete : Mark this behavior as finished if any child behavior finishes.
    /// kAllComplete : Mark this behavior as finsihed if all child behaviors finish.
    /// </summary>
    public class Parallel : Composite
    {
        /// <summary>
        /// Parellel behavior failure policies [Fail on one, fail on all].
        /// </summary>
        public enum eFailurePolicy
        {
            kOneFail,
            kAllFail
        }
        /// <summary>
        /// Parellel behavior completion policies [Complete on one, completion on all].
        /// </summary>
        public enum eCompletionPolicy
        {
            kOneComplete,
            kAllComplete
        }

        #region Members
        eFailurePolicy mFailurePolicy;
        eCompletionPolicy mCompletionPolicy;
        /// <summary>
        /// These counts grow only under kAllFail and kAllComplete, because the "one" policies
        /// terminate on the first matching result. Both are reset in Exit.
        /// </summary>
        int mFailedCount;
        int mSucceededCount;
        int mRunningCount;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of this parallel behavior.</param>
        /// <param name="controller">BehaviorTreeController managing this behavior.</param>
        /// <param name="failPolicy">Parallel behavior failure policy.</param>
        /// <param name="completionPolicy">Parallel behavior completion policy.</param>
        /// <param name="behaviors">Params list of child behaviors.</param>
        public Parallel(string name, BehaviorTreeController controller, eFailurePolicy failPolicy, eCompletionPolicy completionPolicy, params Behavior[] behaviors)
            : base(name, controller, behaviors)
        {
            mFailurePolicy = failPolicy;
            mCompletionPolicy = completionPolicy;
        }
        #endregion
        #region Behavior methods
        /// <inheritdoc/>
        public override void Enter()
        {
            base.Enter();

            // Every child is scheduled at once, and each carries the shared handler. With no
            // children nothing is scheduled, so no result ever reaches OnChildComplete.
            for (int i = 0; i < mChildren.Count; ++i)
            {
                mChildren[i].OnCompleteEvent.Add(mCachedHandler);
                mController.Insert(mChildren[i]);
            }
        }
        /// <inheritdoc/>
        public override void Exit()
        {
            // Reset so that a re-entered parallel counts from zero.
            mFailedCount = 0;
            mSucceededCount = 0;

            base.Exit();
        }
        #endregion
        #region Composite methods
        /// <inheritdoc/>
        protected override void OnChildComplete(Behavior child, eStatus status)
        {
            child.OnCompleteEvent.Remove(mCachedHandler);

            if (Status != eStatus.kSuspended)
                return;

            if (status == eStatus.kFailure)
            {
                // kOneFail ends this behavior on the first failure, before that failure is
                // counted.
                if (mFailurePolicy == eFailurePolicy.kOneFail)
                {
                    mController.Terminate(this, eStatus.kFailure);
                    return;
                }
                mFailedCount++;
            }
            else if (status == eStatus.kSuccess)
            {
                if (mCompletionPolicy == eCompletionPolicy.kOneComplete)
                {
                    mController.Terminate(this, eStatus.kSuccess);
                    return;
                }
                mSucceededCount++;
            }
            else if (status == eStatus.kForceTerminated)
            {
                mController.Terminate(this, eStatus.kForceTerminated);
                return;
            }
            else
            {
                Debug.LogError("Behavior: " + child.Name + " finished with status " + status.ToString());
            }

            // Decide only after every child has reported. A result with an unexpected status is
            // logged but not counted, so it never advances this total.
            if ((mSucceededCount + mFailedCount) == mChildren.Count)
            {
                // kAllComplete takes precedence, and any counted failure yields failure. For
                // example, three children with two successes and one failure give 2 + 1 == 3 and
                // terminate with failure.
                if (mCompletionPolicy == eCompletionPolicy.kAllComplete)
                {
                    if (mSucceededCount == mChildren.Count)
                        mController.Terminate(this, eStatus.kSuccess);
                    else
                        mController.Terminate(this, eStatus.kFailure);
                }
                else if (mFailurePolicy == eFailurePolicy.kAllFail)
                {
                    // Under kOneComplete any success has already terminated this behavior, so
                    // every counted child here failed.
                    if (mFailedCount == mChildren.Count)
                        mController.Terminate(this, eStatus.kFailure);
                    else
                        mController.Terminate(this, eStatus.kSuccess);
                }
            }
        }
        #endregion
    }
}
