/*
 * Builds the Harpy's whole decision tree in one call and hands it to the behavior tree controller
 * inherited from AIController. The root has two children: a branch that runs listener conditions
 * alongside a list of behaviors (entrance, idle or search, pause, defend, pursue, engage), and a
 * sequence that plays hit and then death reactions. Listener conditions are built over this
 * controller itself, while the other conditions bind methods of the inherited Perception object
 * and each action is built over the inherited Controller. Perception must already be assigned when
 * InitBehaviorTree runs, because binding its methods into delegates on a null reference throws
 * during construction.
 */
using Talvavan.BehaviorTree;

/// <summary>
/// AI Controller class that takes care of Behavior Tree initialization for Harpies
/// </summary>

using UnityEngine;

/// <summary>
/// Unity's RequireComponent keeps a PerceptionController on the same GameObject: adding this
/// component in the editor adds one if it is missing, and the editor will not remove it while this
/// controller requires it. The class declares no fields of its own. It only overrides
/// InitBehaviorTree to supply the Harpy-specific node layout, using Perception, Controller and
/// BehaviorTreeController as they come from AIController.
/// </summary>
[RequireComponent(typeof(PerceptionController))]
public class HarpyAIController : AIController
{
    #region Initialization

    /// <summary>
    /// Creates the behavior tree
    /// </summary>
    protected override void InitBehaviorTree()
    {
        // Within "Behaviors" the children are listed as entrance transition, idle or pause,
        // defend, pursue, then engage, and the hit-and-death sequence sits after that whole branch
        // as the root's second child. Perception checks are passed as ConditionFn delegates, so
        // each method runs whenever its node is evaluated rather than once here. Every new action
        // is a separate node instance, even when the same action type, such as HarpyIdleAction,
        // appears in several branches. The weights in each ProbabilitySelector add to 1.0: 0.4 +
        // 0.2 + 0.4 within engage distance, 0.7 + 0.3 within attack distance, 0.2 + 0.8 while
        // waiting in formation, and 0.5 + 0.5 in the last branch.
        Selector rootSelector = new Selector("Root", BehaviorTreeController, //Root is a selector
            new Parallel("Interactive behaviors with conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                new Condition("DamageListener", new DamageListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("PauseListener", new PauseListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("ResumeListener", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("TargetDeadListener", new TargetDeadListener(this), BehaviorTreeController, eStatus.kFailure),
                 new Selector("Behaviors", BehaviorTreeController,
                    new Sequence("SpawnEntranceTransition", BehaviorTreeController, false,
                        new Condition("Has already transitioned", new ConditionFn(Perception.IsSpawnEntranceTransitioned), eStatus.kFailure),
                        new HarpyController.HarpyEntranceAction(Controller)
                        ),
                    new Selector("Idle selector", BehaviorTreeController,
                        new Parallel("Idle With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                            new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController, eStatus.kSuccess), //Interrupts Idle and Search for when target becomes visible
                            new Sequence("Idle Sequence", BehaviorTreeController, true,
                                new Condition("Is Not Waiting", new ConditionFn(Perception.IsWaiting), eStatus.kFailure),
                                new Condition("Is Target Not Visible", new ConditionFn(Perception.IsTargetVisible), eStatus.kFailure),
                                new Selector("Idle or search Selector", BehaviorTreeController,
                                    new HarpyController.HarpySearchForTargetAction(Controller),
                                    new HarpyController.HarpyIdleAction(Controller))
                                )
                            ),
                        new Sequence("AI Pausing", BehaviorTreeController, true,
                            new Selector("Idle selector", BehaviorTreeController, 
                                new Condition("Is Waiting", new ConditionFn(Perception.IsWaiting), eStatus.kSuccess),
                                new Condition("Is Target Dead", new ConditionFn(Perception.IsTargetDead), eStatus.kSuccess)),
                            new HarpyController.HarpyIdleAction(Controller)
                        )
                    ),

                    new Parallel("Defend Parallel", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                        new Condition("Safe from target Event", new SafeFromTargetListener(this), BehaviorTreeController, eStatus.kSuccess), //Interrupts Retreat if target is safe from this object
                        new Sequence("Defend Sequence", BehaviorTreeController, true,
                            //Condition check nodes
                            new Condition("IsEnemyAttackingMe", new ConditionFn(Perception.IsTargetWithinAttackDistance), eStatus.kSuccess),
                            new Condition("IsEnemyAttackingMe", new ConditionFn(Perception.IsTargetAttackingMe), eStatus.kSuccess),
                            new Condition("IsSafeFromEnemy", new ConditionFn(Perception.IsSafeFromTarget), eStatus.kFailure),
                            new HarpyController.HarpyRetreatAwayFromTargetAction(Controller)
                        )
                    ),
                    new Sequence("Pursue Sequence", BehaviorTreeController, false,   //Pursue sequence nodes
                        new Condition("Is Within Pursue Distance", new ConditionFn(Perception.IsTargetWithinPursueDistance), eStatus.kSuccess),
                        new Selector("Swoop In Attack if amira is moving", BehaviorTreeController, 
                            new Sequence("Can we swoop attack?", BehaviorTreeController, false,
                                new Condition("Target is moving?", new ConditionFn(Perception.IsTargetMoving), eStatus.kSuccess),
                                new HarpyController.AttackSwoopInAction(Controller)),
                            new HarpyController.HarpyApproachTargetAction(Controller)
                        )
                    ),
                    new Parallel("Engage Parallel", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                        new Condition("Within Pursue Distance Event", new TargetWithinPursueDistanceListener(this), BehaviorTreeController, eStatus.kFailure), //Interrupts Engage sequence once player moves callback distance away
                        new Sequence("Engage sequence", BehaviorTreeController, true,
                            new Selector("Should we approach or wait it out?", BehaviorTreeController,
                                new Sequence("Approach if allowed", BehaviorTreeController, false,
                                    new Selector("Have permision to attack or same species", BehaviorTreeController, 
                                        new Condition("Same species?", new ConditionFn(Perception.IsTargetSameSpicies), eStatus.kSuccess),
                                        new Condition("Can we attack?", new ConditionFn(Perception.HavePermissionFromSquadToAttack), eStatus.kSuccess)),
                                    new Selector("Long attack or short", BehaviorTreeController,
                                        new Sequence("Long attack", BehaviorTreeController, false,
                                            new Condition("Withing engage distance", new ConditionFn(Perception.IsTargetWithinEngageDistance), eStatus.kSuccess),
                                            new ProbabilitySelector("Select wether to attack or retreat", BehaviorTreeController,
                                                new ProbabilityBehavior("Attack", 0.4f, BehaviorTreeController, new HarpyController.AttackShortAction(Controller)),
                                                new ProbabilityBehavior("Attack", 0.2f, BehaviorTreeController, new HarpyController.AttackProjectileAction(Controller)),
                                                new ProbabilityBehavior("Retreat", 0.4f, BehaviorTreeController, new HarpyController.HarpyRetreatAwayFromTargetAction(Controller))
                                            )
                                        ),
                                        new Sequence("Short attack", BehaviorTreeController, false,
                                            new Condition("Withing attack distance", new ConditionFn(Perception.IsTargetWithinAttackDistance), eStatus.kSuccess),
                                            new ProbabilitySelector("Select wether to attack or retreat", BehaviorTreeController,
                                                new ProbabilityBehavior("Attack", 0.7f, BehaviorTreeController, new HarpyController.AttackShortAction(Controller)),
                                                new ProbabilityBehavior("Retreat", 0.3f, BehaviorTreeController, new HarpyController.HarpyRetreatAwayFromTargetAction(Controller))
                                            )
                                        ),
                                        new HarpyController.HarpyGetIntoEngageFormationAction(Controller)
                                    )
                                ),
                                //We get here if we don't have permission to attack. We get into formation and idle
                                new Sequence("Get Into formation and wait", BehaviorTreeController, false,
                                  new HarpyController.HarpyGetIntoEngageFormationAction(Controller),
                                  new ProbabilitySelector("Select wether to idle or go back to the loop", BehaviorTreeController,
                                        new ProbabilityBehavior("Idle", 0.2f, BehaviorTreeController, new HarpyController.HarpyIdleAction(Controller)),
                                        new ProbabilityBehavior("Get into formation", 0.8f, BehaviorTreeController, new HarpyController.HarpyGetIntoEngageFormationAction(Controller))
                                      )
                                ),
                                new Sequence("attack if we are at attack distance", BehaviorTreeController, false,
                                  new Condition("Is Within Attack Distance", new ConditionFn(Perception.IsTargetWithinAttackDistance), eStatus.kSuccess),
                                  new ProbabilitySelector("Should we approach or wait it out?", BehaviorTreeController, 
                                    new ProbabilityBehavior(string.Empty, 0.5f, BehaviorTreeController, new HarpyController.AttackShortAction(Controller)),
                                    new ProbabilityBehavior(string.Empty, 0.5f, BehaviorTreeController, new HarpyController.HarpyGetIntoEngageFormationAction(Controller))
                                  )
                                )
                            )
                        )
                    )
                 )
            ),
            new Sequence("Hit Sequence", BehaviorTreeController, false, //Hit sequence
                new Condition("IsHit", new ConditionFn(Perception.IsHit), eStatus.kSuccess),
                new HarpyController.HarpyHitAction(Controller),
                new Condition("IsDead", new ConditionFn(Perception.IsDead), eStatus.kSuccess),
                new HarpyController.HarpyDeathAction(Controller)
            )
        );

        // Up to this point the nodes are only held through the local rootSelector. This assignment
        // is what gives the finished tree to BehaviorTreeController, so it must stay after every
        // node has been built. Calling InitBehaviorTree again builds an entirely new set of nodes
        // and assigns that new root to Tree instead of reusing the earlier nodes.
        BehaviorTreeController.Tree = rootSelector;
    }

    #endregion
}
