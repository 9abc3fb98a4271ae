namespace Talvavan.BehaviorTree
{
    /**
     * Super class for all behavior tree actions.
     */
    public abstract class Action
        : Behavior
    {
        /// <summary>
        /// Base for action behaviours; it adds nothing over Behavior.
        /// </summary>
        protected Action()
            : base() { }
    }
}
