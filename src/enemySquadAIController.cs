using UnityEngine;

/// <summary>
/// Enemy squad AI controller.
/// Replacing FSM based AI with more advanced Behavior Tree approach.
/// (Implementation described in: 'Game AI Pro, chapter 6')
/// </summary>
public class enemySquadAIController : AIController
{
    /// <summary>
    /// Left empty, so this controller builds no behavior tree.
    /// </summary>
    protected override void InitBehaviorTree()
    {

    }
}
