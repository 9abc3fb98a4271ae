/*
 * Base class for every behavior tree node: it holds a name and a status plus a completion event.
 * Enter marks the node Running, and Exit reports its final status to the handler on top of
 * OnCompleteEvent.
 */
namespace Talvavan.BehaviorTree
{
    using UnityEngine;

    /**
     * This is the base behavior type that describes the interface of a 
     * generic behavior.
     */
    public abstract class Behavior
    {
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        
        public eStatus Status
        {
            get { return mStatus; }
            set { mStatus = value; }
        }
			    
        public virtual void Enter()
        {
            Status = eStatus.kRunning;
        }

        public virtual void Update() { }
        public virtual void FixedUpdate() { }
        public virtual void LateUpdate() { }

        /// <summary>
        /// The status is saved before being reset to kInvalid, so the handler receives the final
        /// status while the node already reads as inactive. An Exit on a node that is already
        /// kInvalid is logged, and no handler is notified.
        /// </summary>
        public virtual void Exit()
        {
            if (Status != eStatus.kInvalid)
            {
                eStatus status = Status;
                Status = eStatus.kInvalid;
                OnCompleteEvent.Execute(this, status);
            }
            else
            {
                Debug.LogError("Behavior exited without entering first!");
            }
        }
        
        private string mName = string.Empty;

        private eStatus mStatus;

        public BehaviorCompleteEvent OnCompleteEvent = new BehaviorCompleteEvent();
    }
}
