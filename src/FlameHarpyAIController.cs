/*
 * Builds the flame harpy's behavior tree. Selector, Sequence and Parallel nodes are nested so that
 * Perception queries act as the conditions and FlameHarpyController actions bound to Controller
 * act as the leaves. Each node is given the same BehaviorTreeController, and the finished root is
 * stored as that controller's Tree. Listener objects built with this controller are wrapped in
 * Condition nodes and placed in a Parallel beside the normal behaviors, so they are checked
 * alongside whatever branch is running. The method only assembles the structure and never ticks
 * it.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

/// <summary>
/// Unity adds or requires a PerceptionController on the same GameObject whenever this component is
/// present, so the component the tree's checks depend on cannot be left off the object.
/// </summary>
[RequireComponent(typeof(PerceptionController))] 
public class FlameHarpyAIController : AIController 
{
    /// <summary>
    /// Each call creates a new set of nodes, actions and listener instances and replaces the
    /// controller's Tree. Nothing here reuses a previous tree or checks whether one already exists.
    /// </summary>
    protected override void InitBehaviorTree()
    {
        Selector root = new Selector
        (
            "Root",
            BehaviorTreeController,
            new Sequence
            (
                "Is Dead",
                BehaviorTreeController,
                false,
                new Condition("IsDead", new ConditionFn(Perception.IsDead), eStatus.kSuccess),
                new FlameHarpyController.FlameHarpyDeathAction(Controller)
            ),
            new Parallel("Interactive behaviors with conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                new Condition("DamageListener", new DamageListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("DeadListener", new DeadListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("PauseListener", new PauseListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("ResumeListener", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("TargetDeadListener", new TargetDeadListener(this), BehaviorTreeController, eStatus.kFailure),
                new Selector("Behaviors", BehaviorTreeController,
                             new Sequence
                             (
                                 "SpawnEntranceTransition",
                                 BehaviorTreeController,
                                 false,
                                 new Condition("Has already transitioned", new ConditionFn(Perception.IsSpawnEntranceTransitioned), eStatus.kFailure),
                                 new FlameHarpyController.FlameHarpyEntranceAction(Controller)
                             ),
                             new Selector("Idle selector", BehaviorTreeController,
                                 new Parallel("Idle With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                    new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController, eStatus.kSuccess),
                                    new Sequence("Idle Sequence", BehaviorTreeController, true,
                                                new Condition("Is Not Waiting", new ConditionFn(Perception.IsWaiting), eStatus.kFailure),
                                                new Condition("Is Target Not Visible", new ConditionFn(Perception.IsTargetVisible), eStatus.kFailure),
                                                new Selector("Idle or search Selector", BehaviorTreeController,
                                                    new FlameHarpyController.FlameHarpySearchForTargetAction(Controller),
                                                    new FlameHarpyController.FlameHarpyIdleAction(Controller)
                                                    )
                                                )
                                    ),
                                 new Sequence("AI Pausing", BehaviorTreeController, true,
                                   new Selector("Idle selector", BehaviorTreeController,
                                    new Condition("Is Waiting", new ConditionFn(Perception.IsWaiting), eStatus.kSuccess),
                                    new Condition("Is Target Dead", new ConditionFn(Perception.IsTargetDead), eStatus.kSuccess)
                                          ),
                                   new FlameHarpyController.FlameHarpyIdleAction(Controller)
                                )
                             ),
                    new Parallel("Defend Parallel", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                         new Condition("Safe from target Event", new SafeFromTargetListener(this), BehaviorTreeController, eStatus.kSuccess),
                         new Sequence("Defend Sequence", BehaviorTreeController, true,
                        new Condition("IsEnemyAttackingMe", new ConditionFn(Perception.IsTargetWithinAttackDistance), eStatus.kSuccess),
                        new Condition("IsEnemyAttackingMe", new ConditionFn(Perception.IsTargetAttackingMe), eStatus.kSuccess),
                        new Condition("IsSafeFromEnemy", new ConditionFn(Perception.IsSafeFromTarget), eStatus.kFailure),
                        new FlameHarpyController.FlameHarpyRetreatAwayFromTargetAction(Controller))
                    ),

                   new Parallel("Engage Parallel", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                        new Condition("Within Engage Distance Event", new TargetWithinEngageDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
                        new Sequence("Pursue Sequence", BehaviorTreeController, true,
                            new Condition("Is Within Pursue Distance", new ConditionFn(Perception.IsTargetWithinPursueDistance), eStatus.kSuccess),
                            new Selector("Approach or get into formation", BehaviorTreeController, 
                                          new FlameHarpyController.FlameHarpyApproachTargetAction(Controller)
                                        )
                            )
                    ),
                    new Parallel("Engage Parallel", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                        new Condition("Within Pursue Distance Event", new TargetWithinPursueDistanceListener(this), BehaviorTreeController, eStatus.kFailure),

                        new Sequence("Engage sequence", BehaviorTreeController, true, 
                            new Selector("Should we approach or wait it out?", BehaviorTreeController,
                                
                                    //approach / attack
                                    new Sequence("Approach if allowed", BehaviorTreeController, false,
                                        new Selector("Have permision to attack or same species", BehaviorTreeController,
                                              new Condition("Same species?", new ConditionFn(Perception.IsTargetSameSpicies), eStatus.kSuccess),
                                              new Condition("Can we attack?", new ConditionFn(Perception.HavePermissionFromSquadToAttack), eStatus.kSuccess)
                                    ),
                                    new Selector("Roll or crawl to attack", BehaviorTreeController,
                                         new Sequence("Roll to attack", BehaviorTreeController, false,
                                              new Condition("Within engage distance", new ConditionFn(Perception.IsTargetWithinEngageDistance), eStatus.kSuccess),
                                              new FlameHarpyController.RollAndAttackAction(Controller)
                                         ),
                                         new FlameHarpyController.CrawlAndAttackAction(Controller)
                                    ),
                                    new FlameHarpyController.FlameHarpyGetIntoEngageFormationAction(Controller)
                                    ),
                                    //wait
                                    new Sequence("Get Into formation and wait", BehaviorTreeController, false,
                                          new Condition("Is Within Attack Distance", new ConditionFn(Perception.IsTargetWithinAttackDistance), eStatus.kFailure),
                                          new ProbabilitySelector("Select wether to idle or go back to the loop", BehaviorTreeController,
                                              new ProbabilityBehavior("Idle", 0.3f, BehaviorTreeController, new FlameHarpyController.FlameHarpyIdleAction(Controller)),
                                              new ProbabilityBehavior("Get into formation", 0.7f, BehaviorTreeController, new FlameHarpyController.FlameHarpyGetIntoEngageFormationAction(Controller))
                                          )
                                    ),
                                    new Sequence("Attack if we are at attack distance", BehaviorTreeController, false,
                                          new Condition("Is Within Attack Distance", new ConditionFn(Perception.IsTargetWithinAttackDistance), eStatus.kSuccess),
                                          new ProbabilitySelector("Should we approach or wait it out?", BehaviorTreeController,
                                              new ProbabilityBehavior(string.Empty, 0.6f, BehaviorTreeController, new FlameHarpyController.CrawlAndAttackAction(Controller)),
                                              new ProbabilityBehavior(string.Empty, 0.4f, BehaviorTreeController, new FlameHarpyController.FlameHarpyGetIntoEngageFormationAction(Controller))
                                          )
                                    )
                                )
                           )
                   )
                )
            ),
            new Sequence("Hit Sequence", BehaviorTreeController, false,
                new Condition("IsHit", new ConditionFn(Perception.IsHit), eStatus.kSuccess),
                new FlameHarpyController.FlameHarpyHitAction(Controller)
            )
        );

		// The tree is assigned only after the whole nested constructor expression has finished.
		// The controller therefore never sees a partly built tree, and any earlier Tree is
		// replaced in one step.
		BehaviorTreeController.Tree = root;
    }
}
