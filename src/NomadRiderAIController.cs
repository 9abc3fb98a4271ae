/*
 * Builds the nomad rider's AI as one Talvavan.BehaviorTree tree and hands its root to
 * BehaviorTreeController. The leaves come in three kinds: listener conditions constructed with
 * this controller, conditions that read delegates on Perception, and NomadRiderController action
 * objects constructed with Controller. Most branches are Parallel nodes with kOneFail and
 * kOneComplete policies, each pairing one listener condition with the branch's work. The idle
 * branch is gated on waiting, target visibility and target death. The defend branch retreats, then
 * turns and head-butts. The pursue branch turns towards and approaches the target when it is
 * within pursue distance. The engage branch chooses among attacks, taunts, idling and
 * repositioning.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

/// <summary>
/// Adds no fields. Controller, Perception and BehaviorTreeController are not declared here, so they
/// come from AIController.
/// </summary>
public class NomadRiderAIController : AIController
{
    /// <summary>
    /// Every composite and listener node receives BehaviorTreeController. Perception conditions
    /// take only a name, a delegate and a status, and action nodes take only Controller. The root
    /// selector has two children. The first is a Parallel pairing five listener conditions (target
    /// not visible, pause, resume, dead, damage), all given kFailure, with the Behaviors selector.
    /// The second is the Hit Sequence: IsHit, the hit action, IsDead, then the death action.
    /// Behaviors lists its branches as idle, defend, pursue and engage, in that order.
    /// </summary>
    protected override void InitBehaviorTree()
    {
        // The Engage branch is paired with a pursue-distance listener given kFailure. It first
        // tries a same-species check leading to the spear attack. Otherwise its selector holds
        // four options. First, a permission-gated probability choice: Attack .8 (spear or head
        // butt, then engage formation), Idle .1 and Retreat .1 (the engage-formation action),
        // weights summing to 1.0. Second, a sequence also named "Attack if permitted" that tests
        // IsSafeFromTarget with kFailure instead of permission. Third, a taunt sequence gated on
        // IsSafeFromTarget with kSuccess, weighted Taunt .5, Idle .25 and Reposition .25. Fourth,
        // the retreat action.
        Selector root =
            new Selector("Root", BehaviorTreeController, 
                new Parallel("Interactive behaviors with conditions",BehaviorTreeController,Parallel.eFailurePolicy.kOneFail,Parallel.eCompletionPolicy.kOneComplete,
                    new Condition("TargetNotVisibleListener",new TargetNotVisibleListener(this),BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kFailure), 
                    new Condition("PauseListener", new PauseListener(this), BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kFailure), 
                    new Condition("ResumeListener",new ResumeListener(this),BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kFailure),
                    new Condition("DeadListener",new DeadListener(this),BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kFailure),
                    new Condition("DamageListener",new DamageListener(this), BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kFailure),
                    new Selector("Behaviors", BehaviorTreeController,
                        new Selector("Idle selector",BehaviorTreeController,
                            new Parallel("Idle With Conditions",BehaviorTreeController,Parallel.eFailurePolicy.kOneFail,Parallel.eCompletionPolicy.kOneComplete,
                                new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kSuccess),
                                new Sequence("Idle Sequence",BehaviorTreeController,true,
                                    new Condition("Is Not Waiting",Perception.IsWaiting,Talvavan.BehaviorTree.eStatus.kFailure),
                                    new Condition("Is Target Not Visible",Perception.IsTargetVisible,Talvavan.BehaviorTree.eStatus.kFailure), 
                                    new Selector("Idle or search Selector",BehaviorTreeController, 
                                        new NomadRiderController.NomadRiderSearchForTargetAction( Controller ),
                                        new NomadRiderController.NomadRiderIdleAction( Controller )))),
                            new Sequence("AI Pausing",BehaviorTreeController, true,
                                new Selector("Idle selector",BehaviorTreeController,
                                    new Condition("Is Waiting",Perception.IsWaiting,Talvavan.BehaviorTree.eStatus.kSuccess), 
                                    new Condition("Is Target Dead",Perception.IsTargetDead,Talvavan.BehaviorTree.eStatus.kSuccess)),
                                new NomadRiderController.NomadRiderIdleAction(Controller))),
                        new Parallel("Defend Parallel",BehaviorTreeController,Parallel.eFailurePolicy.kOneFail,Parallel.eCompletionPolicy.kOneComplete,
                            new Condition("Safe from target Event",new SafeFromTargetListener(this),BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kSuccess),
                            new Sequence("Defend Sequence",BehaviorTreeController,true,
                                new Condition("IsSafeFromEnemy",Perception.IsSafeFromTarget,Talvavan.BehaviorTree.eStatus.kFailure),
                                new Selector("Retreat or attack if got hit",BehaviorTreeController,
                                    new NomadRiderController.NomadRiderRetreatAwayFromTargetAction( Controller )), 
                                new Sequence( "Attack head butt",BehaviorTreeController,false,
                                    new NomadRiderController.NomadRiderTurnTowardsTargetAction (Controller),
                                    new NomadRiderController.AttackHeadButtAction( Controller ))
                            )),
                        new Parallel("Pursue Parallel",BehaviorTreeController,Parallel.eFailurePolicy.kOneFail,Parallel.eCompletionPolicy.kOneComplete,
                            new Condition("Within Engage Distance Event",new TargetWithinEngageDistanceListener( this ),BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kSuccess),
                            new Sequence("Pursue",BehaviorTreeController,false,
                                new Condition("Is Within Pursue Distance", Perception.IsTargetWithinPursueDistance, Talvavan.BehaviorTree.eStatus.kSuccess),
                                new NomadRiderController.NomadRiderTurnTowardsTargetAction (Controller),
                                 new NomadRiderController.NomadRiderApproachTargetAction (Controller)
                            )),
                        new Parallel("Engage Parallel",BehaviorTreeController,Parallel.eFailurePolicy.kOneFail,Parallel.eCompletionPolicy.kOneComplete,
                            new Condition("Within Pursue Distance Event",new TargetWithinPursueDistanceListener( this ),BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kFailure),
                                new Selector("Select attack branch",BehaviorTreeController,
                                    new Sequence("Same species attack sequence",BehaviorTreeController,false,
                                        new Condition("Same species?",Perception.IsTargetSameSpicies,Talvavan.BehaviorTree.eStatus.kSuccess),
                                        new NomadRiderController.AttackSpearAction(Controller)),
                                    new Sequence("Normal Engage sequence",BehaviorTreeController,true,
                                         new Selector(" Attack if permision else taunt",BehaviorTreeController,
                                        new Sequence("Attack if permitted",BehaviorTreeController,false,
                                                     new Condition("Can we attack?",Perception.HavePermissionFromSquadToAttack,Talvavan.BehaviorTree.eStatus.kSuccess),
                                                     new ProbabilitySelector("Select wether to attack or retreat",BehaviorTreeController,
                                                                  new ProbabilityBehavior("Attack",.8f,BehaviorTreeController,
                                                                                         new Sequence("Attack sequence",BehaviorTreeController,false,
                                                                                                     new Selector("Short or long attack",BehaviorTreeController,
                                                                                                                 new NomadRiderController.AttackSpearAction(Controller),
                                                                                                                 new NomadRiderController.AttackHeadButtAction(Controller)
                                                                                                                 ),
                                                                                                     new NomadRiderController.NomadRiderGetIntoEngageFormationAction(Controller)
                                                                                                     )
                                                                                         ),
                                                                  new ProbabilityBehavior("Idle",.1f,BehaviorTreeController,
                                                                                          new Parallel("Idle while too far from target",BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                                                                          new Condition("Not safe from target Event", new NotSafeFromTargetListener(this), BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kFailure),
                                                                                          new NomadRiderController.NomadRiderIdleAction(Controller))
                                                                                          ),
                                                                  new ProbabilityBehavior("Retreat",.1f,BehaviorTreeController,
                                                                                          new NomadRiderController.NomadRiderGetIntoEngageFormationAction(Controller)
                                                                                          ))
                                                     ),
                                        new Sequence("Attack if permitted",BehaviorTreeController,false,
                                                     new Condition("Target running",Perception.IsSafeFromTarget,Talvavan.BehaviorTree.eStatus.kFailure),
                                                     new Selector("Short or long attack",BehaviorTreeController,
                                                                          new NomadRiderController.AttackSpearAction(Controller),
                                                                          new NomadRiderController.AttackHeadButtAction(Controller)
                                                                          )
                                                    ),
                                    
                                        new Sequence("Taunt if we are in at a safe distance",BehaviorTreeController,false,
                                                     new Condition("Safe from target? ",Perception.IsSafeFromTarget,Talvavan.BehaviorTree.eStatus.kSuccess),
                                                     new ProbabilitySelector("Select wether to taunt or idle or reposition",BehaviorTreeController,
                                                                  new ProbabilityBehavior("Taunt",.5f,BehaviorTreeController,
                                                                          new NomadRiderController.NomadRiderTauntAction(Controller)),
                                                                  new ProbabilityBehavior("Idle",.25f,BehaviorTreeController,
                                                                                          new Parallel("Idle while too far from target",BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                                                                                          new Condition("Not safe from target Event", new NotSafeFromTargetListener(this), BehaviorTreeController,Talvavan.BehaviorTree.eStatus.kFailure),
                                                                                          new NomadRiderController.NomadRiderIdleAction(Controller))
                                                                                          ),
                                                                  new ProbabilityBehavior("Reposition",.25f,BehaviorTreeController,
                                                                                          new NomadRiderController.NomadRiderGetIntoEngageFormationAction(Controller)
                                                                                          ))
                                                     ),
                                            new NomadRiderController.NomadRiderRetreatAwayFromTargetAction( Controller )
)))))),
                        new Sequence("Hit Sequence",BehaviorTreeController,false, 
                                     new Condition("IsHit",Perception.IsHit,Talvavan.BehaviorTree.eStatus.kSuccess),
                                     new NomadRiderController.NomadRiderHitAction(Controller),
                                     new Condition("IsDead",Perception.IsDead,Talvavan.BehaviorTree.eStatus.kSuccess),
                                     new NomadRiderController.NomadRiderDeathAction(Controller)));

        // The root is assigned only after the whole nested expression has been constructed, so
        // Tree receives the complete tree in one step.
        BehaviorTreeController.Tree = root;
    }
}
