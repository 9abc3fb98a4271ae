/*
 * Builds the decision tree for an enemy commander and installs it on the inherited behavior-tree
 * controller. InitBehaviorTree nests Selector, Sequence, Parallel, Condition and probability nodes
 * into a single root. Conditions read state either through Perception functions wrapped in
 * ConditionFn or through listener objects built with this controller. The leaf actions are nested
 * types of enemyCommanderController, each built from Controller. The tree only takes effect at the
 * final assignment to BehaviorTreeController.Tree, and the class keeps no state of its own beyond
 * the inherited members.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

/// <summary>
/// Declares no fields, and its parameterless constructor does nothing beyond the implicit base
/// constructor call. Its only effective member is the InitBehaviorTree override, so all of the
/// commander's behavior comes from the node structure built there.
/// </summary>
public class enemyCommanderAIController : AIController
{

    //---------- CONSTRUCTOR ------------------    
    public enemyCommanderAIController ()  //default constructor, base construction called automatically, need to pass in args if otherwise
    {
    
    }

    /// <summary>
    /// Sibling order sets priority. The root Selector tries the death Sequence first, then the
    /// large Parallel, then the hit Sequence. Under usual selector rules, the hit branch is reached
    /// only when neither earlier branch takes the tick. Inside the Parallel, four listener
    /// Conditions run beside the Behaviors selector, whose children are ranked idle or pause, then
    /// retreat, then approach, then support. Each ProbabilitySelector pairs two weights that sum to
    /// 1. For example, 0.1 and 0.9 make searching nine times as likely as idling, and 0.7 and 0.3
    /// favour attacking over retreating. Reordering siblings therefore changes which behavior wins.
    /// </summary>
    protected override void InitBehaviorTree()
    {    
        // ROOT
        //-------------------------------------
        Selector root = new Selector("Root", this.BehaviorTreeController, 
            new Sequence ("Death Sequence", this.BehaviorTreeController, false,
                new Condition ("IsDead", new ConditionFn (Perception.IsDead)),
                new enemyCommanderController.CommanderDeathAction (Controller)
            ),
            new Parallel ("Interactive behaviors with conditions", this.BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                new Condition("DamageListener", new DamageListener (this), BehaviorTreeController, eStatus.kFailure),
                new Condition("PauseListener", new PauseListener (this), BehaviorTreeController, eStatus.kFailure),
                new Condition("ResumeListener", new ResumeListener (this), BehaviorTreeController, eStatus.kFailure),
                new Condition("TargetDeadListener", new TargetDeadListener (this), BehaviorTreeController, eStatus.kFailure),

                new Selector("Behaviors", this.BehaviorTreeController, 

                    new Selector("Idle selector", this.BehaviorTreeController,
                        new Parallel ("Idle With Conditions", this.BehaviorTreeController, 
                                      Parallel.eFailurePolicy.kOneFail, 
                                      Parallel.eCompletionPolicy.kOneComplete,
                            new Condition("TargetVisibleListener", new TargetVisibleListener (this), BehaviorTreeController, eStatus.kSuccess),
                            new Sequence ("Idle Sequence", this.BehaviorTreeController, true,
                                new Condition ("Is Waiting", new ConditionFn (Perception.IsWaiting), eStatus.kFailure),
                                new Condition ("Is Target Not Visible", new ConditionFn (Perception.IsTargetVisible), eStatus.kFailure),

                                new ProbabilitySelector ("Idle or search Selector", this.BehaviorTreeController,
                                    new ProbabilityBehavior ("Idle", 0.1f, this.BehaviorTreeController, 
                                        new LimitExecution ("Idle for seconds", 3.0f, this.BehaviorTreeController, 
                                            new enemyCommanderController.CommanderIdleAction(Controller)
                                        )
                                    ),
                                    new ProbabilityBehavior ("Search", 0.9f, this.BehaviorTreeController, 
                                        new LimitExecution ("Search for seconds", 10.0f, this.BehaviorTreeController, 
                                            new enemyCommanderController.CommanderSearchForTargetAction(Controller)
                                        )
                                    )                                   
                                )
                            )
                        ),
                        
                        new Sequence("AI Pausing", this.BehaviorTreeController, true,
                            new Selector("Idle selector", this.BehaviorTreeController,
                                new Condition ("Is Waiting", new ConditionFn (Perception.IsWaiting)),
                                new Condition ("Is Target Dead", new ConditionFn (Perception.IsTargetDead))
                            ),
                            new enemyCommanderController.CommanderIdleAction(Controller)
                        )
                    ),
                    
                    
                    new Parallel ("Retreat until we are in a safe distance from target", this.BehaviorTreeController, 
                                  Parallel.eFailurePolicy.kOneFail, 
                                  Parallel.eCompletionPolicy.kOneComplete,
                        new Condition("Safe From Target Listener", new SafeFromTargetListener (this), BehaviorTreeController, eStatus.kSuccess),
                        new Sequence("Retreat Sequence", this.BehaviorTreeController, false,
                            new Condition("Is Enemy Attacking Me", new ConditionFn(Perception.IsTargetAttackingMe)),
                            new Condition("Is Safe From Enemy", new ConditionFn(Perception.IsSafeFromTarget), eStatus.kFailure),
                            new enemyCommanderController.CommanderRetreatAwayFromTargetAction(Controller)
                        )
                    ),
                    new Parallel ("Approach target to a comfortable distance", this.BehaviorTreeController, 
                                  Parallel.eFailurePolicy.kOneFail, 
                                  Parallel.eCompletionPolicy.kOneComplete,
                        new Condition("Within Engage Distance Listener", new TargetWithinEngageDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
                        new Sequence("Approach Sequence", this.BehaviorTreeController, false,
                            new Condition("Are we  in a position to approach?", new ConditionFn (Perception.IsTargetWithinPursueDistance)),
                            new enemyCommanderController.CommanderApproachTargetAction(Controller)
                        )
                    ),
                    new Parallel ("Support Allies with conditions", this.BehaviorTreeController, 
                                  Parallel.eFailurePolicy.kOneFail, 
                                  Parallel.eCompletionPolicy.kOneComplete,
                        new Condition("Within Pursue Distance Listener", new TargetWithinPursueDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
                        new Selector ("Select Normal or target same species mode", this.BehaviorTreeController,
                            
                            new Sequence("We cannot buff if target is same species", this.BehaviorTreeController, false,
                                new Condition("Not target same species",new ConditionFn(Perception.IsTargetSameSpicies)),
                                new enemyCommanderController.ApproachAndAttackAction(Controller)

                            ),
                            new Sequence ("Buff allies sequence", this.BehaviorTreeController, false,
                                new enemyCommanderController.GetIntoSupportPosition(Controller),


                                new Condition ("Within attack distance", new ConditionFn (Perception.IsTargetWithinAttackDistance), eStatus.kFailure),
                                new enemyCommanderController.CommanderBuffAllyAction(Controller),
                                new ProbabilitySelector ("Attack or idle", this.BehaviorTreeController, 
                                    new ProbabilityBehavior (string.Empty, 0.6f, this.BehaviorTreeController, 
                                        new enemyCommanderController.ApproachAndAttackAction(Controller)),
                                    new ProbabilityBehavior (string.Empty, 0.4f, this.BehaviorTreeController, 
                                        new LimitExecution ("Idle for seconds", 3.0f, this.BehaviorTreeController, 
                                            new enemyCommanderController.CommanderIdleAction(Controller))
                                    )
                                )
                            )
                        ),
                        new Selector("Idle or attack if player is near by", this.BehaviorTreeController,
                            new Parallel ("Idle unless player is too close", this.BehaviorTreeController, 
                                          Parallel.eFailurePolicy.kOneFail, 
                                          Parallel.eCompletionPolicy.kOneComplete,
                                new Condition("Within Attack Distance Listener", new TargetWithinAttackDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
                                new Sequence("Idle or to if in attack distance", this.BehaviorTreeController, false,
                                    new Condition ("Within attack distance", new ConditionFn (Perception.IsTargetWithinAttackDistance), eStatus.kFailure),
                                    new ProbabilitySelector("Idle or Taunt", this.BehaviorTreeController,
                                        new ProbabilityBehavior (string.Empty, 0.5f, this.BehaviorTreeController, 
                                            new LimitExecution ("Idle for seconds", 3.0f, this.BehaviorTreeController, 
                                                new enemyCommanderController.CommanderIdleAction(Controller))
                                        ),
                                        new ProbabilityBehavior (string.Empty, 0.5f, this.BehaviorTreeController,
                                            new enemyCommanderController.CommanderTauntAction(Controller)
                                        )
                                    )
                                )
                            ),
                            new Sequence ("Buff allies sequence", this.BehaviorTreeController, false,
                                new Condition ("Within attack distance", new ConditionFn (Perception.IsTargetWithinAttackDistance)),
                                new ProbabilitySelector("Attack or retreat away", this.BehaviorTreeController,
                                    new ProbabilityBehavior (string.Empty, 0.7f, this.BehaviorTreeController, 
                                        new enemyCommanderController.ApproachAndAttackAction(Controller)
                                    ),
                                    new ProbabilityBehavior (string.Empty, 0.3f, this.BehaviorTreeController, 
                                        new enemyCommanderController.CommanderRetreatAwayFromTargetAction(Controller)
                                    )
                                )
                            )
                        )
                    )
                )
            ),
            new Sequence("Hit Sequence", this.BehaviorTreeController, false,
                 new Condition("IsHit", new ConditionFn(Perception.IsHit), eStatus.kSuccess),
                 new enemyCommanderController.CommanderHitAction(Controller),
                 new Condition("IsDead", new ConditionFn (Perception.IsDead)),
                 new enemyCommanderController.CommanderDeathAction (Controller)
            )
        );
        
        // Without this assignment, the nodes built above are never reached by the controller.
        // Action types such as CommanderIdleAction are created as a separate instance at each
        // place they appear, so no node object is shared between branches. The LimitExecution
        // wrappers cap idling at 3.0 and searching at 10.0, in whatever units LimitExecution uses.
        // The hit branch runs CommanderHitAction and then checks IsDead again, so a fatal hit
        // still ends in CommanderDeathAction, even though the death Sequence sits earlier in the
        // root.
        this.BehaviorTreeController.Tree = root;

    }
}
