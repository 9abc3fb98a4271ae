/*
 * Decorator that runs its child like any Decorator and adds a fixed, read-only weight set at
 * construction.
 */
namespace Talvavan.BehaviorTree
{
    public class ProbabilityBehavior
        : Decorator
    {
        public ProbabilityBehavior(string name, float weight,
            BehaviorTreeController controller, Behavior behavior)
            : base(controller, behavior)
        {
            Name = name;
            mWeight = weight;
        }

        public float Weight
        {
            get { return mWeight; }
        }

        private float mWeight;
    }
}
