/*
 * Builds the shadow monk's decision tree once during setup and hands it to the behavior-tree
 * controller that the AIController base class supplies. Every leaf question is asked through the
 * PerceptionController (spawned yet, waiting, target visible or dead, within attack or pursue
 * distance, hit, dead), and every leaf action is a ShadowMonkController action bound to the same
 * Controller. Listener conditions watch for events such as damage, pause, resume, or the target
 * dying or going out of sight. These listeners sit beside the main behaviors under one parallel
 * node, and a separate hit-and-death sequence is the root's fallback.
 */
using System.Linq;
using Talvavan.BehaviorTree;
using UnityEngine;

/// <summary>
/// Unity adds a PerceptionController when this component is added to an object and will not let it
/// be removed while this one is there, so the Perception checks passed to the tree have a component
/// behind them.
/// </summary>
[RequireComponent(typeof(PerceptionController))] // An AI controller (or any other) must have a perception controller
public class ShadowMonkAIController : AIController
{
    #region setup functions
    protected override void InitBehaviorTree()
        // this method will be called AFTER GetComponents() in the Awake() callback
    {
        // instantiate all behaviors in the sub-classes of ControllerBehavior class the main Selector is the root node of the tree
        Selector aTree = new Selector(
            "Root",
            this.BehaviorTreeController,
            new Parallel("Interactive behaviors with conditions",
                            this.BehaviorTreeController,
                            Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                            new Condition("DamageListener", new DamageListener(this), this.BehaviorTreeController, eStatus.kFailure),
                            new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), this.BehaviorTreeController, eStatus.kFailure),
                            new Condition("PauseListener", new PauseListener(this), this.BehaviorTreeController, eStatus.kFailure),
                            new Condition("ResumeListener", new ResumeListener(this), this.BehaviorTreeController, eStatus.kFailure),
                            new Condition("TargetDeadListener", new TargetDeadListener(this), this.BehaviorTreeController, eStatus.kFailure),
                            new Selector("Behaviors", this.BehaviorTreeController,

                                // Initial Spawn
                                new Sequence("SpawnEntranceTransition", this.BehaviorTreeController, false,
                                            new Condition("Has already transitioned", new ConditionFn(Perception.IsSpawnEntranceTransitioned), eStatus.kFailure),
                                            new ShadowMonkController.MonkEntranceAction(Controller)
                                        ),
                                
                                new Selector("Idle selector", this.BehaviorTreeController,
                                    new Parallel("Idle With Conditions", this.BehaviorTreeController,
                                                    Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                                    new Condition("TargetVisibleListener", new TargetVisibleListener(this), this.BehaviorTreeController, eStatus.kSuccess),
                                        new Sequence("Idle Sequence", this.BehaviorTreeController, true,
                                            new Condition("Is Waiting", new ConditionFn(Perception.IsWaiting), eStatus.kFailure),
                                            new Condition("Is Target Not Visible", new ConditionFn(Perception.IsTargetVisible), eStatus.kFailure),
                                            new Selector("Idle or search Selector", this.BehaviorTreeController ,
                                            new ShadowMonkController.MonkSearchForTargetAction(Controller),
                                            new ShadowMonkController.MonkIdleAction(Controller))
                                        )),
                                    new Sequence("AI Pausing", this.BehaviorTreeController, true,
                                            new Selector("Idle selector", this.BehaviorTreeController,
                                             new Condition("Is Waiting", new ConditionFn(Perception.IsWaiting), eStatus.kSuccess),
                                             new Condition("Is Target Dead", new ConditionFn(Perception.IsTargetDead), eStatus.kSuccess)),                                     
                                            new ShadowMonkController.MonkIdleAction(Controller)
                                    )
                                ),
                              new Parallel("Defend Parallel", this.BehaviorTreeController,
                                                Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                                new Condition("Safe from target Event", new SafeFromTargetListener(this), this.BehaviorTreeController, eStatus.kSuccess),
                                  new Sequence("Defend Sequence", this.BehaviorTreeController,true,
                                        new Condition("IsEnemyAttackingMe", new ConditionFn(Perception.IsTargetWithinAttackDistance), eStatus.kSuccess),
										new Condition("IsEnemyAttackingMe", new ConditionFn(Perception.IsTargetAttackingMe), eStatus.kSuccess),
                                        new Condition("IsSafeFromEnemy", new ConditionFn(Perception.IsSafeFromTarget), eStatus.kFailure),
                                            new ShadowMonkController.MonkRetreatAwayFromTargetAction(Controller))
                                        ),
                                    new Sequence("Pursue Sequence", this.BehaviorTreeController, true,
                                            new Condition("Is Within Pursue Distance", new ConditionFn(Perception.IsTargetWithinPursueDistance), eStatus.kSuccess),
                                            new Selector("Approach or get into formation", this.BehaviorTreeController,
                                                new ShadowMonkController.MonkApproachTargetAction(Controller))),
                                    new Parallel("Engage Parallel", this.BehaviorTreeController,
                                                    Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                                    new Condition("Within Pursue Distance Event", new TargetWithinPursueDistanceListener(this), this.BehaviorTreeController, eStatus.kFailure),
                                        new Sequence("Engage sequence", this.BehaviorTreeController, true,
                                            new Selector("Should we approach or wait it out?", this.BehaviorTreeController,
                                                new Sequence("Approach if allowed", this.BehaviorTreeController, false,
                                                    new Selector("Have permision to attack or same species", this.BehaviorTreeController, 
                                                      new Condition("Same species?", new ConditionFn(Perception.IsTargetSameSpicies), eStatus.kSuccess),                                          
                                                              new Condition("Can we attack?", new ConditionFn(Perception.HavePermissionFromSquadToAttack), eStatus.kSuccess)),
                                                    new ProbabilitySelector("Select wether to attack or retreat", this.BehaviorTreeController,
                                                             new ProbabilityBehavior("Attack", 0.8f, this.BehaviorTreeController,  new ShadowMonkController.ApproachAndAttackAction(Controller)),
                                                             new ProbabilityBehavior("Retreat", 0.2f, this.BehaviorTreeController, new ShadowMonkController.MonkGetIntoEngageFormationAction(Controller))),
                                                    new ShadowMonkController.MonkGetIntoEngageFormationAction(Controller)
                                                ),
                                                new Sequence("Get Into formation and wait", this.BehaviorTreeController, false,
                                                    new ShadowMonkController.MonkGetIntoEngageFormationAction(Controller),
                                                    new ProbabilitySelector("Select wether to idle or go back to the loop", this.BehaviorTreeController,
                                                             new ProbabilityBehavior("Idle", 0.2f, this.BehaviorTreeController, new LimitExecution("Wait before trying to attack again", 1f, this.BehaviorTreeController, new ShadowMonkController.MonkIdleAction(Controller))),
                                                             new ProbabilityBehavior("Get into formation", 0.8f, this.BehaviorTreeController,  new ShadowMonkController.MonkGetIntoEngageFormationAction(Controller)))
                                                 ),
                                                new Sequence("attack if we are at attack distance", this.BehaviorTreeController, false,
                                                      new Condition("Is Within Attack Distance", new ConditionFn(Perception.IsTargetWithinAttackDistance), eStatus.kSuccess),
                                                           new ProbabilitySelector("Should we approach or wait it out?", this.BehaviorTreeController, 
                                                             new ProbabilityBehavior(string.Empty, 0.5f, this.BehaviorTreeController,  new ShadowMonkController.ApproachAndAttackAction(Controller)),
                                                             new ProbabilityBehavior(string.Empty, 0.5f, this.BehaviorTreeController,  new ShadowMonkController.MonkGetIntoEngageFormationAction(Controller)))
                                                 )
                
                                            )
                                        )
                                    )
        )),                                     
                              // Hit
                              new Sequence("Hit Sequence", this.BehaviorTreeController, false,
                                            new Condition("IsHit", new ConditionFn(Perception.IsHit), eStatus.kSuccess),
                                            new ShadowMonkController.MonkHitAction(Controller),
                                            new Condition("IsDead", new ConditionFn(Perception.IsDead), eStatus.kSuccess),
                                            new ShadowMonkController.MonkDeathAction(Controller)
                                            )
            );
        // Until this assignment the controller has no tree to tick. Each call replaces the whole
        // tree with freshly built nodes, so no node state carries over from an earlier tree.
        this.BehaviorTreeController.Tree = aTree;
    }
    #endregion
}
