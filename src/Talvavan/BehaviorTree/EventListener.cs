namespace Talvavan.BehaviorTree
{
    /**
     * Behavior base class for event listeners.
     */
    public abstract class EventListener
        : Behavior
    {
        /// <summary>
        /// Base for event-driven behaviours; it adds nothing over Behavior.
        /// </summary>
        protected EventListener()
            : base() { }
    }

}
