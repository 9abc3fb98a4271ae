/*
 * Decorator that caps its child's run time: once more than the given seconds have passed since
 * Enter, it terminates itself with Success, whatever state the child is in.
 */
namespace Talvavan.BehaviorTree
{
    using UnityEngine;

    /**
     * Behavior decorator to limit the lifetime of a behavior.
     */
    public class LimitExecution
        : Decorator
    {
        public LimitExecution(string name, float seconds,
            BehaviorTreeController controller, Behavior behavior)
            : base(controller, behavior)
        {
            Name = name;
            mSeconds = seconds;
        }

        public override void Enter()
        {
            base.Enter();
            mStartTime = Time.time;
        }

        public override void Update()
        {
            // For example, with 3 seconds entered at t=10, the first Update after t=13 terminates
            // it.
            if ((Time.time - mStartTime) > mSeconds)
            {
                mController.Terminate(this, eStatus.kSuccess);
            }
        }

        private float mStartTime;
        private float mSeconds;
    }
}
