/*
 * Builds a stone soldier's behavior tree and installs it on BehaviorTreeController. The root
 * selector has two children. One is an interactive parallel that runs five listener conditions
 * beside a selector of idle, spawn entrance, pursue, attack and retreat branches. The other is a
 * hit sequence. Conditions wrap either a listener built on this controller or a Perception check,
 * and the eStatus passed last sets the result they stand for. Actions are StoneSoldierController
 * types bound to Controller.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

/// <summary>
/// Supplies only InitBehaviorTree; Perception, Controller and BehaviorTreeController are members
/// this class uses without declaring them.
/// </summary>
public class StoneSoldierAIController : AIController
{
    /// <summary>
    /// The labels read as checks that hold when kSuccess is passed and as negations when kFailure
    /// is passed; for example, "Is Not Waiting" wraps IsWaiting with kFailure. The idle branch runs
    /// a TargetVisibleListener beside a sequence. That sequence needs the spawn entrance to be
    /// done, the soldier not waiting and the target not visible, then tries searching before plain
    /// idling. A second idle path, "AI Pausing", idles when the soldier is waiting or the target is
    /// dead. Spawn entrance follows, running the entrance action while the transition has not yet
    /// happened.
    /// </summary>
    protected override void InitBehaviorTree()
    {
        // Pursue runs a within-attack-distance listener beside an approach that needs the target
        // outside attack distance. Attack runs a pursue-distance listener beside a sequence:
        // within range, turn toward the target, then attack only for the same species or with
        // squad permission. It picks A, B or C with weights 0.4, 0.3 and 0.3, summing to 1.0, and
        // taunts if the target is knocked down. The fallback weights taunt, idle and retreat at
        // 0.3, 0.1 and 0.3, summing to 0.7. Retreat runs when the target attacks or permission is
        // denied: turn, move away, then idle for at most 1.0 second.
        Selector selBT = new Selector("Root", BehaviorTreeController,
            new Behavior[]
            {
                #region Interactive behaviors
                new Parallel("Interactive behaviors with conditions", BehaviorTreeController,
                    Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                    new Behavior[]
                    {
                        #region Listeners

                        new Condition("DamageListener", new DamageListener(this), BehaviorTreeController, eStatus.kFailure),
                        new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), BehaviorTreeController, eStatus.kFailure),
                        new Condition("PauseListener", new PauseListener(this), BehaviorTreeController, eStatus.kFailure),
                        new Condition("ResumeListener", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
                        new Condition("TargetDeadListener", new TargetDeadListener(this), BehaviorTreeController, eStatus.kFailure),
                        #endregion
                        #region Behaviors
                        new Selector("Behaviors", BehaviorTreeController,
                            new Behavior[]
                            {
                                #region Idle Behaviors
                                new Selector("Idle selector", BehaviorTreeController, 
                                    new Behavior[] 
                                    {
                                        new Parallel("Idle With Conditions", BehaviorTreeController,
                                        Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                        new Behavior[]
                                        {
                                            new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController, eStatus.kSuccess),
                                            new Sequence("Idle Sequence", BehaviorTreeController, true, 
                                                new Behavior[] 
                                                {
                                                    new Condition("Has already transitioned", Perception.IsSpawnEntranceTransitioned, eStatus.kSuccess), 
                                                    new Condition("Is Not Waiting", Perception.IsWaiting, eStatus.kFailure), 
                                                    new Condition("Is Target Not Visible", Perception.IsTargetVisible, eStatus.kFailure), 
                                                    new Selector("Idle or search Selector", BehaviorTreeController,
                                                        new Behavior[]
                                                        {
                                                            new StoneSoldierController.StoneSoldierSearchForTargetAction(Controller), 
                                                            new StoneSoldierController.StoneSoldierIdleAction(Controller)
                                                        })
                                                })}),
                                        #region AI Pausing
                                        new Sequence("AI Pausing", BehaviorTreeController, true,
                                            new Behavior[]
                                            {
                                                new Selector("Idle selector", BehaviorTreeController,
                                                new Behavior[]
                                                {
                                                    new Condition("Is Waiting", Perception.IsWaiting, eStatus.kSuccess),
                                                    new Condition("Is Target Dead", Perception.IsTargetDead, eStatus.kSuccess),
                                                }),
                                                new StoneSoldierController.StoneSoldierIdleAction(Controller)
                                            }),
                                        #endregion
                                    }),
                                #endregion
                                #region Spawn behaviors
                                new Sequence("SpawnEntranceTransition", BehaviorTreeController, false,
                                    new Behavior[]
                                    {
                                        new Condition("Has already transitioned", Perception.IsSpawnEntranceTransitioned, eStatus.kFailure),
                                        new StoneSoldierController.StoneSoldierEntranceAction(Controller)
                                    }),
                                #endregion
                                #region Pursue Behaviors
                                new Parallel("Pursue Parallel", BehaviorTreeController,
                                    Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                    new Behavior[]
                                    {
                                        #region Listeners
                                        new Condition("WithinAttackDistanceListener", new TargetWithinAttackDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
                                        #endregion
                                        #region Pursue behavior
                                        new Sequence("Approach target", BehaviorTreeController, false,
                                            new Behavior[]
                                            {
                                                new Condition("Not Within attack distance", Perception.IsTargetWithinAttackDistance, eStatus.kFailure),
                                                new StoneSoldierController.StoneSoldierApproachTargetAction(Controller)
                                            })
                                        #endregion
                                    }),
                                #endregion
                                #region Attack Behaviors
                                new Parallel("Attack Parallel", BehaviorTreeController,
                                    Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                    new Behavior[]
                                    {
                                        #region Listeners
                                        new Condition("WithinPursueDistanceListener", new TargetWithinPursueDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
                                        #endregion
                                        #region Attack Behavior
                                        new Sequence("Attack Sequence", BehaviorTreeController, true, 
                                            new Behavior[]
                                            {
                                                new Condition("Within attack distance", Perception.IsTargetWithinAttackDistance, eStatus.kSuccess), 
                                                new StoneSoldierController.StoneSoldierTurnTowardsTargetAction(Controller),
                                                new Selector("Attack or taunt", BehaviorTreeController,
                                                    new Behavior[] 
                                                    {
                                                        new Sequence("Attack", BehaviorTreeController, false, 
                                                            new Behavior[]
                                                            {
                                                                new Selector("Have permision to attack or same species", BehaviorTreeController,
                                                                    new Behavior[]
                                                                    {
                                                                        new Condition("Same species?", Perception.IsTargetSameSpicies, eStatus.kSuccess),
                                                                        new Condition("Can we attack?", Perception.HavePermissionFromSquadToAttack, eStatus.kSuccess)
                                                                    }),
                                                                new ProbabilitySelector("Select short distance attack using probability", BehaviorTreeController,
                                                                    new ProbabilityBehavior[]
                                                                    {
                                                                        new ProbabilityBehavior("Attack A", 0.4f, BehaviorTreeController, new StoneSoldierController.AttackAAction(Controller)),
                                                                        new ProbabilityBehavior("Attack B", 0.3f, BehaviorTreeController, new StoneSoldierController.AttackBAction(Controller)),
                                                                        new ProbabilityBehavior("Attack C", 0.3f, BehaviorTreeController, new StoneSoldierController.AttackCAction(Controller))
                                                                    }),
                                                                new Sequence("Taunt on successful hit", BehaviorTreeController, false,
                                                                   new Behavior[]
                                                                   {
                                                                       new Condition("Is Target Knockdowned", Perception.IsTargetKnockdowned, eStatus.kSuccess),
                                                                       new StoneSoldierController.StoneSoldierTauntAction(Controller)
                                                                   })
                                                            }),
                                                        new ProbabilitySelector(string.Empty, BehaviorTreeController, 
                                                            new ProbabilityBehavior[]
                                                            {
                                                                new ProbabilityBehavior(string.Empty, 0.3f, BehaviorTreeController, new StoneSoldierController.StoneSoldierTauntAction(Controller)),
                                                                new ProbabilityBehavior(string.Empty, 0.1f, BehaviorTreeController, new StoneSoldierController.StoneSoldierIdleAction(Controller)),
                                                                new ProbabilityBehavior(string.Empty, 0.3f, BehaviorTreeController, new StoneSoldierController.StoneSoldierRetreatAwayFromTargetAction(Controller))
                                                            })
                                                    })
                                            }),
                                            #endregion
                                    }),
                                #endregion
                                #region Retreat Behaviors
                                new Parallel("Retreat Parallel", BehaviorTreeController,
                                    Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                    new Behavior[]
                                    {
                                        #region Listeners
                                        new Condition("TargetAttackingListener", new SafeFromTargetListener(this), BehaviorTreeController, eStatus.kSuccess),
                                        #endregion
                                        #region Retreat Behavior
                                        new Sequence("Retreat Sequence", BehaviorTreeController, false,
                                            new Behavior[]
                                            {
                                                new Selector(string.Empty, BehaviorTreeController, 
                                                    new Behavior[]
                                                    {
                                                        new Condition("IsEnemyAttackingMe", Perception.IsTargetAttackingMe, eStatus.kSuccess),
                                                        new Condition("Retreat if cannot attack", Perception.HavePermissionFromSquadToAttack, eStatus.kFailure)
                                                    }),
                                                new StoneSoldierController.StoneSoldierTurnTowardsTargetAction(Controller),
                                                new StoneSoldierController.StoneSoldierRetreatAwayFromTargetAction(Controller),
                                                new LimitExecution("Idle for 1 second", 1.0f, BehaviorTreeController, new StoneSoldierController.StoneSoldierIdleAction(Controller))
                                            })
                                        #endregion
                                    })
                                #endregion
                            })
                        #endregion
                    }),
                #endregion
                #region Hit behavior
                new Sequence("Hit Sequence", BehaviorTreeController, false, 
                    new Behavior[]
                    {
                        new Condition("IsHit", Perception.IsHit, eStatus.kSuccess), 
                        new StoneSoldierController.StoneSoldierHitAction(Controller), 
                        new Condition("IsDead", Perception.IsDead, eStatus.kSuccess), 
                        new StoneSoldierController.StoneSoldierDeathAction(Controller)
                    }),
                #endregion
            });

        // The hit sequence, the root's second child, runs the hit action when IsHit holds and
        // follows it with the death action only if IsDead also holds. Assigning Tree replaces any
        // root set before.
        BehaviorTreeController.Tree = selBT;
    }
}
