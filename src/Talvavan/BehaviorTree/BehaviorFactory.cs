/*
 * Defines the parameterless boolean condition callback for behavior trees.
 */
namespace Talvavan.BehaviorTree
{
    public delegate bool ConditionFn();
}
