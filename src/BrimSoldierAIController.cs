/*
 * Builds the behavior tree that drives a Brim soldier. The root holds two branches: a parallel
 * that runs five event listeners beside the ordinary behaviors, and a hit sequence. The ordinary
 * behaviors are listed as idle or pausing, defending, pursuing and engaging, each gated by
 * Perception queries and ending in BrimSoldierController actions that act through the inherited
 * Controller. The idle branch pairs Perception.IsTargetVisible with kFailure and lists searching
 * before plain idling. Pausing idles while the soldier is waiting or once the target is dead.
 */
using System.Linq;
using Talvavan.BehaviorTree;
using UnityEngine;

/// <summary>
/// Supplies only the tree. Perception, Controller and BehaviorTreeController come from
/// AIController. Condition nodes take Perception queries, action nodes take Controller, and
/// listener objects are given this controller.
/// </summary>
public class BrimSoldierAIController : AIController
{
    /// <summary>
    /// attackSelector is built once, and the same instance sits in two engage branches. The first
    /// follows squad permission, with engage formation as its fallback; the second runs when the
    /// target is running and Perception.IsTargetFacingMe is paired with kFailure. attackSelector
    /// lists the long-range attack before approach-and-attack. Defending checks attack distance,
    /// then whether the target is attacking, then that the soldier is not safe, and only then
    /// retreats. Pursuing checks pursue distance, then turns before approaching.
    /// </summary>
    protected override void InitBehaviorTree()
    {
        // Behavior tree for AI
        Selector attackSelector = new Selector("Long or close up attack", BehaviorTreeController,
            new BrimSoldierController.AttackLongAction(Controller),
            new BrimSoldierController.ApproachAndAttackAction(Controller)
        );

        // Every Parallel here uses kOneFail and kOneComplete. Listener conditions pass kFailure at
        // the top level but kSuccess inside the idle, defend and pursue parallels, where a visible
        // target, safety or engage distance is paired with the running sequence. In engage, a
        // same-species target goes straight to approach and attack. Otherwise permission, a
        // running target, a safe distance or being within attack distance picks the branch. At a
        // safe distance the weights 0.2 taunt, 0.1 idle and 0.7 reposition add up to 1.0. The hit
        // sequence reaches the death action only after the hit action and an IsDead check.
        Selector treeRootSelector = new Selector("Root", BehaviorTreeController,
            new Parallel("Interactive behaviors with conditions", BehaviorTreeController,
               Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                new Condition("DamageListener", new DamageListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("PauseListener", new PauseListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("ResumeListener", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("TargetDeadListener", new TargetDeadListener(this), BehaviorTreeController, eStatus.kFailure),
                new Selector("Behaviors", BehaviorTreeController,
                    new Selector("Idle selector", BehaviorTreeController,
                        new Parallel("Idle With Conditions", BehaviorTreeController,
                            Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                            new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController, eStatus.kSuccess),
                            new Sequence("Idle Sequence", BehaviorTreeController, true,
                                 new Condition("Is Target Not Visible", Perception.IsTargetVisible, eStatus.kFailure),
                                 new Selector("Idle or search Selector", BehaviorTreeController,
                                     new BrimSoldierController.BrimSoldierSearchForTargetAction(Controller),
                                     new BrimSoldierController.BrimSoldierIdleAction(Controller)
                                 )
                            )
                        ),
                        new Sequence("AI Pausing", BehaviorTreeController, true,
                             new Selector("Idle selector", BehaviorTreeController,
                                 new Condition("Is Waiting", Perception.IsWaiting, eStatus.kSuccess),
                                 new Condition("Is Target Dead", Perception.IsTargetDead, eStatus.kSuccess)
                                ),
                             new BrimSoldierController.BrimSoldierIdleAction(Controller)
                        )
                    ),
                    new Parallel("Defend Parallel", BehaviorTreeController,
                         Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                        new Condition("Safe from target Event", new SafeFromTargetListener(this), BehaviorTreeController, eStatus.kSuccess),
                        new Sequence("Defend Sequence", BehaviorTreeController, true,
                             new Condition("IsEnemyAttackingMe", Perception.IsTargetWithinAttackDistance, eStatus.kSuccess),
                             new Condition("IsEnemyAttackingMe", Perception.IsTargetAttackingMe, eStatus.kSuccess),
                             new Condition("IsSafeFromEnemy", Perception.IsSafeFromTarget, eStatus.kFailure),
                             new BrimSoldierController.BrimSoldierRetreatAwayFromTargetAction(Controller)
                        )
                    ),
                    new Parallel("Pursue Parallel", BehaviorTreeController,
                       Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                        new Condition("Within Engage Distance Event", new TargetWithinEngageDistanceListener(this), BehaviorTreeController, eStatus.kSuccess),
                        new Sequence("Pursue", BehaviorTreeController, false,
                            new Condition("Is Within Pursue Distance", Perception.IsTargetWithinPursueDistance, eStatus.kSuccess),
                            new BrimSoldierController.BrimSoldierTurnTowardsTargetAction(Controller),
                            new BrimSoldierController.BrimSoldierApproachTargetAction(Controller)
                        )
                    ),
                    new Parallel("Engage Parallel", BehaviorTreeController,
                       Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                        new Selector("Select attack branch", BehaviorTreeController,
                            new Sequence("Same species attack sequence", BehaviorTreeController, false,
                                new Condition("Same species?", Perception.IsTargetSameSpicies),
                                new BrimSoldierController.ApproachAndAttackAction(Controller)
                            ),
                            new Sequence("Normal Engage sequence", BehaviorTreeController, true,
                                new Selector(" Attack if permision else taunt", BehaviorTreeController,
                                    new Sequence("Attack if permitted", BehaviorTreeController, false,
                                            new Condition("Can we attack?", Perception.HavePermissionFromSquadToAttack),
                                            new Selector("Attack if possible", BehaviorTreeController,
                                                attackSelector,
                                                new BrimSoldierController.BrimSoldierGetIntoEngageFormationAction(Controller)
                                            )
                                    ),
                                    new Sequence("Attack if permitted", BehaviorTreeController, false,
                                            new Condition("Target running", Perception.IsTargetRunning),
                                            new Condition("Target running away", Perception.IsTargetFacingMe, eStatus.kFailure),
                                            attackSelector
                                    ),
                                    new Sequence("Taunt if we are in at a safe distance", BehaviorTreeController, false,
                                            new Condition("Safe from target? ", Perception.IsSafeFromTarget),
                                            new BrimSoldierController.BrimSoldierTurnTowardsTargetAction(Controller),
                                            new ProbabilitySelector("Select wether to taunt or idle or reposition", BehaviorTreeController,
                                                new ProbabilityBehavior("Taunt", 0.2f, BehaviorTreeController, new BrimSoldierController.BrimSoldierTauntAction(Controller)),
                                                new ProbabilityBehavior("Idle", 0.1f, BehaviorTreeController, new BrimSoldierController.BrimSoldierIdleAction(Controller)),
                                                new ProbabilityBehavior("Reposition", 0.7f, BehaviorTreeController, new BrimSoldierController.BrimSoldierGetIntoEngageFormationAction(Controller))
                                            )
                                    ),
                                     new Sequence("Get into position as last resort", BehaviorTreeController, false,
                                            new Condition("IsTargetWithinAttackDistance ", Perception.IsTargetWithinAttackDistance),
                                            new BrimSoldierController.BrimSoldierGetIntoEngageFormationAction(Controller)
                                     )
                                )
                            )
                        )
                    )
                ) // behaviors
            ),
            new Sequence("Hit Sequence", BehaviorTreeController, false,
                new Condition("IsHit", Perception.IsHit),
                new BrimSoldierController.BrimSoldierHitAction(Controller),
                new Condition("IsDead", Perception.IsDead),
                new BrimSoldierController.BrimSoldierDeathAction(Controller)
            )
        );

        // InitBehaviorTree creates new nodes on every call. Calling it again therefore replaces
        // the installed tree with a fresh one and does not change the old tree, whose node state
        // is not carried over.
        BehaviorTreeController.Tree = treeRootSelector;
    }
}
