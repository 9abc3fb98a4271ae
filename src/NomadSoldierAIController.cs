/*
 * Builds the behaviour tree for a soldier enemy from Talvavan.BehaviorTree nodes and
 * NomadSoldierController actions, and installs it on the tree controller. The root selector first
 * tries a parallel that runs listener conditions beside a priority selector of behaviours. If that
 * parallel fails, the root falls back to a sequence that plays the hit reaction and then, when the
 * enemy is dead, the death action. The behaviour selector tries spawn entrance, idling, defending,
 * pursuing and engaging in that order, so earlier branches win whenever they can run. Conditions
 * read Perception predicates or listener objects built with this controller.
 */
using Talvavan.BehaviorTree;
using UnityEngine;

/// <summary>
/// The top parallel wraps DamageListener, TargetNotVisibleListener, PauseListener, ResumeListener
/// and TargetDeadListener in Conditions passed kFailure, beside the Behaviors selector, under the
/// kOneFail and kOneComplete policies. When that parallel fails, for instance through one of these
/// conditions, the root selector moves on to the Hit Sequence. That sequence needs IsHit, runs the
/// hit action, and reaches the death action only if IsDead then holds.
/// </summary>
public class NomadSoldierAIController : AIController
{
    /// <summary>
    /// Each action appearing in the tree is its own new instance, even where the same action type
    /// is used in several branches. Inside Behaviors, the non-reactive spawn sequence runs the
    /// entrance action only past the "Has already transitioned" condition. The idle selector first
    /// tries a parallel that pairs TargetVisibleListener with a reactive sequence checking
    /// IsWaiting and IsTargetVisible before trying a search and falling back to plain idle. Its
    /// second child idles whenever IsWaiting or IsTargetDead holds.
    /// </summary>
    protected override void InitBehaviorTree()
    {
        // Defend, pursue and engage each pair a listener condition with their work, under the same
        // kOneFail and kOneComplete policies. Defend runs a reactive sequence checking attack
        // distance, IsTargetAttackingMe and IsSafeFromTarget before retreating. Pursue is
        // non-reactive and approaches while the target is within pursue distance. Engage lets a
        // same-species target be approached and attacked directly. Otherwise it turns toward the
        // target and tries four branches in order: attack with squad permission, attack after the
        // IsTargetRunning and IsTargetFacingMe checks, taunt when safe, and a fallback that
        // repositions, approaches or retreats.
        Selector tree = new Selector("Root", this.BehaviorTreeController,
                                            new Parallel("Interactive behaviors with conditions", this.BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                                new Condition("DamageListener", new DamageListener(this), this.BehaviorTreeController, eStatus.kFailure),
                                                new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), this.BehaviorTreeController, eStatus.kFailure),
                                                new Condition("PauseListener", new PauseListener(this), this.BehaviorTreeController, eStatus.kFailure),
                                                new Condition("ResumeListener", new ResumeListener(this), this.BehaviorTreeController, eStatus.kFailure),
                                                new Condition("TargetDeadListener", new TargetDeadListener(this), this.BehaviorTreeController, eStatus.kFailure),
                                                
                                                new Selector("Behaviors", this.BehaviorTreeController,
                                                    new Sequence("SpawnEntranceTransition", this.BehaviorTreeController, false, // non-reactive
                                                        new Condition("Has already transitioned", Perception.IsSpawnEntranceTransitioned, eStatus.kFailure),
                                                        new NomadSoldierController.NomadSoldierEntranceAction(this.Controller)),
                                                    
                                                    new Selector("Idle selector", this.BehaviorTreeController,
                                                        new Parallel("Idle With Conditions", this.BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                                            new Condition("TargetVisibleListener", new TargetVisibleListener(this), this.BehaviorTreeController, eStatus.kSuccess),
                                                            new Sequence("Idle Sequence", this.BehaviorTreeController, true,        // reactive
                                                                new Condition("Is Waiting", Perception.IsWaiting, eStatus.kFailure),
                                                                new Condition("Is Target Not Visible", Perception.IsTargetVisible, eStatus.kFailure),
                                                                new Selector("Idle or search Selector", this.BehaviorTreeController,
                                                                    new NomadSoldierController.NomadSoldierSearchForTargetAction(this.Controller),
                                                                    new NomadSoldierController.NomadSoldierIdleAction(this.Controller)))),
                                                        
                                                        new Sequence("AI Pausing", this.BehaviorTreeController, true,   // reactive
                                                            new Selector("Idle selector", this.BehaviorTreeController,
                                                                new Condition("Is Waiting", Perception.IsWaiting, eStatus.kSuccess),
                                                                new Condition("Is Target Dead", Perception.IsTargetDead, eStatus.kSuccess)),
                                                            new NomadSoldierController.NomadSoldierIdleAction(this.Controller))// reactive
                                                        ),
                                                    
                                                    // defend parallel
                                                    new Parallel("Defend Parallel", this.BehaviorTreeController,
                                                        Parallel.eFailurePolicy.kOneFail,
                                                        Parallel.eCompletionPolicy.kOneComplete,
                                                        new Condition("Safe from target Event", new SafeFromTargetListener(this), this.BehaviorTreeController, eStatus.kSuccess),
                                                        new Sequence("Defend Sequence", this.BehaviorTreeController, true,  // reactive
                                                            new Condition("IsEnemyAttackingMe", Perception.IsTargetWithinAttackDistance, eStatus.kSuccess),
                                                            new Condition("IsEnemyAttackingMe", Perception.IsTargetAttackingMe, eStatus.kSuccess),
                                                            new Condition("IsSafeFromEnemy", Perception.IsSafeFromTarget, eStatus.kFailure),
                                                            new NomadSoldierController.NomadSoldierRetreatAwayFromTargetAction(this.Controller))
                                                        ),
                                                    
                                                    // pursue parallel
                                                    new Parallel("Pursue Parallel", this.BehaviorTreeController,
                                                        Parallel.eFailurePolicy.kOneFail,
                                                        Parallel.eCompletionPolicy.kOneComplete,
                                                        new Condition("Within Engage Distance Event", new TargetWithinEngageDistanceListener(this), this.BehaviorTreeController, eStatus.kSuccess),
                                                        new Sequence("Pursue", this.BehaviorTreeController, false,
                                                            new Condition("Is Within Pursue Distance", Perception.IsTargetWithinPursueDistance, eStatus.kSuccess),
                                                            new NomadSoldierController.NomadSoldierApproachTargetAction(this.Controller))
                                                        ),

                                                    // engage parallel
                                                    new Parallel("Engage Parallel", this.BehaviorTreeController,
                                                        Parallel.eFailurePolicy.kOneFail, 
                                                        Parallel.eCompletionPolicy.kOneComplete,
                                                        new Condition("Within Pursue Distance Event", new TargetWithinPursueDistanceListener(this), this.BehaviorTreeController, eStatus.kFailure),
                                                        new Selector("Select attack branch", this.BehaviorTreeController,
                                                            // same species attack sequence
                                                            new Sequence("Same species attack sequence", this.BehaviorTreeController, false,
                                                                new Condition("Same species?", Perception.IsTargetSameSpicies, eStatus.kSuccess),
                                                                new NomadSoldierController.ApproachAndAttackAction(this.Controller)),
                                                            
                                                            // normal engage sequence
                                                            new Sequence("Normal Engage sequence", this.BehaviorTreeController, true, // reactive
                                                                new NomadSoldierController.NomadSoldierTurnTowardsTargetAction(this.Controller),// reactive
                                                                new Selector(" Attack if permision else taunt", this.BehaviorTreeController,

                                                                    //permission to attack
                                                                    new Sequence("Attack if permitted", this.BehaviorTreeController, false,
                                                                        new Condition("Can we attack?", Perception.HavePermissionFromSquadToAttack, eStatus.kSuccess),
                                                                        new ProbabilitySelector("Select wether to attack or retreat", this.BehaviorTreeController,
                                                                            new ProbabilityBehavior("Attack", 0.80f, this.BehaviorTreeController,
                                                                                new Selector("Attack or if not possible approach target", this.BehaviorTreeController,
                                                                                     new NomadSoldierController.ApproachAndAttackAction(this.Controller),
                                                                                     new NomadSoldierController.NomadSoldierGetIntoEngageFormationAction(this.Controller),
                                                                                     new NomadSoldierController.NomadSoldierApproachTargetAction(this.Controller))),
                                                                            new ProbabilityBehavior("Retreat", 0.10f, this.BehaviorTreeController,
                                                                                new NomadSoldierController.NomadSoldierIdleAction(this.Controller)),// non-reactive
                                                                            new ProbabilityBehavior("Retreat", 0.10f, this.BehaviorTreeController,
                                                                                new NomadSoldierController.NomadSoldierGetIntoEngageFormationAction(this.Controller)))),
                                                                    
                                                                    //permission to attack else
                                                                    new Sequence("Attack if permitted", this.BehaviorTreeController, false,
                                                                        new Condition("Target running", Perception.IsTargetRunning, eStatus.kSuccess),
                                                                        new Condition("Target running away", Perception.IsTargetFacingMe, eStatus.kFailure),
                                                                        new Selector("Attack or if not possible approach target", this.BehaviorTreeController,
                                                                                    new NomadSoldierController.ApproachAndAttackAction(this.Controller),
                                                                                    new NomadSoldierController.NomadSoldierGetIntoEngageFormationAction(this.Controller),
                                                                                    new NomadSoldierController.NomadSoldierApproachTargetAction(this.Controller))),
                                                                    
                                                                    //taunt branch
                                                                    new Sequence("Taunt if we are in at a safe distance", this.BehaviorTreeController, false,
                                                                        new Condition("Safe from target? ", Perception.IsSafeFromTarget, eStatus.kSuccess),
                                                                        new ProbabilitySelector("Select wether to taunt or idle or reposition", this.BehaviorTreeController,
                                                                            new ProbabilityBehavior("Taunt", 0.50f, this.BehaviorTreeController, new NomadSoldierController.NomadSoldierTauntAction(this.Controller)),
                                                                            new ProbabilityBehavior("Idle", 0.25f, this.BehaviorTreeController, new NomadSoldierController.NomadSoldierIdleAction(this.Controller)),
                                                                            new ProbabilityBehavior("Reposition", 0.25f, this.BehaviorTreeController, new NomadSoldierController.NomadSoldierGetIntoEngageFormationAction(this.Controller)))),
                                                                    
                                                                    //fallback
                                                                    new Selector("Get into position or approach", this.BehaviorTreeController, 
                                                                        new NomadSoldierController.NomadSoldierGetIntoEngageFormationAction(this.Controller), // if permission to attack but kinda away
                                                                        new NomadSoldierController.NomadSoldierApproachTargetAction(this.Controller),       // if permission to attack but kinda away
                                                                        new NomadSoldierController.NomadSoldierRetreatAwayFromTargetAction(this.Controller)))))))),

                                        new Sequence ("Hit Sequence", this.BehaviorTreeController, false,
                                            new Condition("IsHit", Perception.IsHit, eStatus.kSuccess),
                                            new NomadSoldierController.NomadSoldierHitAction(this.Controller),
                                            new Condition("IsDead", Perception.IsDead, eStatus.kSuccess),
                                            new NomadSoldierController.NomadSoldierDeathAction(this.Controller)
                                        )
                                );
        
        // With squad permission, the ProbabilitySelector weights 0.80, 0.10 and 0.10 add up to
        // 1.0. Read as chances, about eight picks in ten try to attack, falling through to
        // formation or approach if the attack action fails, one in ten idles and one in ten
        // repositions. The taunt branch splits 0.50, 0.25 and 0.25, so half the picks taunt and a
        // quarter each idle or reposition. The whole tree is built in one expression before this
        // assignment, so Tree never holds a partly built tree.
        this.BehaviorTreeController.Tree = tree;
    }
    
}
