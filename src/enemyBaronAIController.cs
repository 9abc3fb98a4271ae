/*
 * Builds the Baron boss's behaviour tree and assigns it to BehaviorTreeController. The root
 * chooses between three branches: one large branch where listener conditions run beside the normal
 * idle, pursue and attack choices, a stunned sequence, and a QTE sequence that can end in death.
 * Perception supplies the distance, visibility and state checks. Each leaf action is a nested type
 * of enemyBaronController built around the shared Controller. Weighted ProbabilitySelector nodes
 * pick between idle and search, choose the attack for each distance band, and choose the reaction
 * to a knocked-down target.
 */
using Talvavan.BehaviorTree;
using UnityEngine;

/// <summary>
/// Only InitBehaviorTree is overridden; BehaviorTreeController, Perception and Controller come from
/// BossAIController. Every listener condition is given this instance, while every action is given
/// Controller. The tree therefore reads state through this AI class and acts through Controller.
/// </summary>
public class enemyBaronAIController : BossAIController
{
	/// <summary>
	/// Assigns a newly built tree to BehaviorTreeController.Tree. Every node is a new instance,
	/// even repeated ones such as BaronIdleAction and BaronTurnTowardsTargetAction, so no node
	/// object is shared between branches. After the interactive branch, the root holds the stunned
	/// sequence, which checks IsStunned before BaronStunnedAction. It then holds the QTE sequence,
	/// which places the IsDead check between BaronQteAction and BaronDeathAction. In the mid band,
	/// Attack 180 carries 0.5 and Charge 0.3 of a 1.0 total, so those two attacks hold most of the
	/// weight there.
	/// </summary>
	protected override void InitBehaviorTree()
	{
        // Listeners for pause, resume, lost target, stun and target death run beside
        // BaronHitAction and the behaviour selector, under the kOneFail and kOneComplete policies.
        // The behaviour selector lists idle, then pursue, then attack. Idle runs a plain
        // BaronIdleAction when waiting or the target is dead; the idle sequence weighs idle at 0.1
        // against search at 0.9, with LimitExecution caps of 3 and 10. The attack sequence turns
        // to the target, then tries the short, mid and long bands in that order, with
        // BaronIdleAction last. In the long band, Power has 0.6 of a 1.0 total, six times each
        // other attack.
        BehaviorTreeController.Tree = new Selector("Root", BehaviorTreeController, new Behavior[]
        {
        new Parallel("Interactive behaviors with conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete, new Behavior[]
                {
                new Condition("PauseListener", new PauseListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("ResumeListener", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("StunnedListener", new StunnedListener(this), BehaviorTreeController, eStatus.kFailure),
                new Condition("IsTargetDead", new TargetDeadListener(this), BehaviorTreeController, eStatus.kFailure),
                new enemyBaronController.BaronHitAction(Controller),
                new Selector("Behaviors", BehaviorTreeController, new Behavior[]
                    {
                        new Selector("Idle selector", BehaviorTreeController, 
                            new Behavior[]
                            {
                             new Parallel("Idle With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete, new Behavior[]
                                {
                                    new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController, eStatus.kSuccess),
                                    new Sequence("Idle Sequence", BehaviorTreeController, true, new Behavior[]
                                        {

                                            //Evaluate Ideal Conditions
                                            new Condition("Is Waiting", Perception.IsWaiting, eStatus.kFailure),
                                            new Condition("Is Target Not Visible", Perception.IsTargetVisible, eStatus.kFailure),

                                            new ProbabilitySelector("Idle or search Selector", BehaviorTreeController, 
                                            new ProbabilityBehavior[]
                                            {
                                                    //Idle or search Option

                                                    //Idle
                                                    new ProbabilityBehavior("Idle", 0.1f, BehaviorTreeController, 
                                                        new LimitExecution("Idle for seconds", 3.0f, BehaviorTreeController,
                                                            new enemyBaronController.BaronIdleAction(Controller))),
                                                    
                                                    //Search
                                                    new ProbabilityBehavior("Search", 0.9f, BehaviorTreeController, 
                                                        new LimitExecution("Search for seconds", 10f, BehaviorTreeController,
                                                            new enemyBaronController.BaronSearchForTargetAction(Controller)))
                                                            
                                            })
                                        })
                                    }),
                                new Sequence("AI Pausing", BehaviorTreeController, true, new Behavior[]
                                    {
                                        new Selector("Idle selector", BehaviorTreeController,
                                            new Condition("Is Waiting", Perception.IsWaiting, eStatus.kSuccess),
                                            new Condition("Is Target Dead", Perception.IsTargetDead, eStatus.kSuccess)),
                                        new enemyBaronController.BaronIdleAction(Controller)
                                        })
                             }),

                               
                               //Pursue
                               new Parallel("Pursue With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete, new Behavior[]
                                   {
                                       new Condition("WithinAttackDistanceEvent", new TargetWithinAttackDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
                                       new Sequence("Pursue", BehaviorTreeController, false, new Behavior[]
                                       {
                                           new Condition("IsWithinPursueDistance", Perception.IsTargetWithinPursueDistance, eStatus.kSuccess),
                                           new enemyBaronController.BaronApproachTargetAction(Controller)
                                           })
                                   }),

                               //Attack
                                new Parallel("Pursue With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete, new Behavior[]
                                   {
                                       new Sequence("Attack sequence", BehaviorTreeController, false, new Behavior[]
                                       {
                                            new Condition("IsWithinAttackDistance", Perception.IsTargetWithinAttackDistance, eStatus.kSuccess),

                                            new enemyBaronController.BaronTurnTowardsTargetAction(Controller),

                                            //Select an attack based on the distance
                                            new Selector("Select attack based on distance", BehaviorTreeController, 
                                            new Behavior[]
                                            {
                                                //Attack SHORT
                                                new Sequence("Short attack distance", BehaviorTreeController, false, new Behavior[]
                                                {
                                                    new Condition("IsWithinShortAttackDistance", Perception.IsTargetWithinShortAttackDistance, eStatus.kSuccess),
                                                    new ProbabilitySelector("Select attack using probability", BehaviorTreeController, new ProbabilityBehavior[]
                                                    {
                                                        //Attack Ground Pound
                                                        new ProbabilityBehavior("Attack Ground", 0.6f, BehaviorTreeController, new enemyBaronController.AttackGroundPoundAction(Controller)),
                                                        //Attack Uppercut
                                                        new ProbabilityBehavior("Attack Uppercut", 0.1f, BehaviorTreeController, new enemyBaronController.AttackUppercutAction(Controller)),
                                                        //Attack Charge
                                                        new ProbabilityBehavior("Attack Charge", 0.05f, BehaviorTreeController, new enemyBaronController.AttackChargeAction(Controller)),
                                                        //Attack 180
                                                        new ProbabilityBehavior("Attack 180", 0.05f, BehaviorTreeController, new enemyBaronController.Attack180Action(Controller)),
                                                        //Attack Power
                                                        new ProbabilityBehavior("Power", 0.1f, BehaviorTreeController, new enemyBaronController.AttackPowerAction(Controller)),
                                                        })
                                                    }),

                                                 //Attack MID
                                                new Sequence("Long attack distance", BehaviorTreeController, false, new Behavior[]
                                                {
                                                    new Condition("IsWithinMidAttackDistance", Perception.IsTargetWithinMidAttackDistance, eStatus.kSuccess),
                                                    new ProbabilitySelector("Select attack using probability", BehaviorTreeController, new ProbabilityBehavior[]
                                                    {
                                                        //Attack Ground Pound
                                                        new ProbabilityBehavior("Attack Ground", 0.05f, BehaviorTreeController, new enemyBaronController.AttackGroundPoundAction(Controller)),
                                                        //Attack Uppercut
                                                        new ProbabilityBehavior("Attack Uppercut", 0.05f, BehaviorTreeController, new enemyBaronController.AttackUppercutAction(Controller)),
                                                        //Attack Charge
                                                        new ProbabilityBehavior("Attack Charge", 0.3f, BehaviorTreeController, new enemyBaronController.AttackChargeAction(Controller)),
                                                        //Attack 180
                                                        new ProbabilityBehavior("Attack 180", 0.5f, BehaviorTreeController, new enemyBaronController.Attack180Action(Controller)),
                                                        //Attack Power
                                                        new ProbabilityBehavior("Power", 0.1f, BehaviorTreeController, new enemyBaronController.AttackPowerAction(Controller)),
                                                        })
                                                    }),

                                                //Attack Long
                                                new Sequence("Long attack distance", BehaviorTreeController, false, new Behavior[]
                                                {
                                                    new Condition("IsWithinLongAttackDistance", Perception.IsTargetWithinLongAttackDistance, eStatus.kSuccess),
                                                    new ProbabilitySelector("Select attack using probability", BehaviorTreeController, new ProbabilityBehavior[]
                                                    {
                                                        //Attack Ground Pound
                                                        new ProbabilityBehavior("Attack Ground", 0.1f, BehaviorTreeController, new enemyBaronController.AttackGroundPoundAction(Controller)),
                                                        //Attack Uppercut
                                                        new ProbabilityBehavior("Attack Uppercut", 0.1f, BehaviorTreeController, new enemyBaronController.AttackUppercutAction(Controller)),
                                                        //Attack Charge
                                                        new ProbabilityBehavior("Attack Charge", 0.1f, BehaviorTreeController, new enemyBaronController.AttackChargeAction(Controller)),
                                                        //Attack 180
                                                        new ProbabilityBehavior("Attack 180", 0.1f, BehaviorTreeController, new enemyBaronController.Attack180Action(Controller)),
                                                        //Attack Power
                                                        new ProbabilityBehavior("Power", 0.6f, BehaviorTreeController, new enemyBaronController.AttackPowerAction(Controller)),
                                                        })
                                                    }),
                                                new enemyBaronController.BaronIdleAction(Controller)
                                            }),

                                            new Sequence("On Target Knockdowned", BehaviorTreeController, false, new Behavior[]
                                            {
                                                new Condition("Target Knockdowned", Perception.IsTargetKnockdowned, eStatus.kSuccess),
                                                new ProbabilitySelector("Taunt or retreat for three seconds", BehaviorTreeController,
                                                new ProbabilityBehavior[]
                                                {
                                                    new ProbabilityBehavior("Taunt", 0.7f, BehaviorTreeController, 
                                                        new enemyBaronController.BaronTauntAction(Controller)),
                                                    
                                                    new ProbabilityBehavior("Idle", 0.2f, BehaviorTreeController,
                                                        new Sequence("Taunt on successful hit", BehaviorTreeController, false, new Behavior[]
                                                            {
                                                                new enemyBaronController.BaronTurnTowardsTargetAction(Controller),
                                                                new enemyBaronController.BaronIdleAction(Controller)
                                                                }) ),

                                                    new ProbabilityBehavior("Retreat", 0.3f, BehaviorTreeController, 
                                                        new Sequence("Taunt on successful hit", BehaviorTreeController, false, new Behavior[]
                                                        {
                                                            new enemyBaronController.BaronTurnTowardsTargetAction(Controller),
                                                            new LimitExecution("Retreat for seconds", 3.0f, BehaviorTreeController, new enemyBaronController.BaronRetreatAwayFromTargetAction(Controller))
                                                            })),
                                                })
                                            })
                                        })
                               })
                       })
                }),

                       new Sequence("Stunned Sequence", BehaviorTreeController, false, new Behavior[]
                       {
                           new Condition("IsStunned", Perception.IsStunned, eStatus.kSuccess),
                           new enemyBaronController.BaronStunnedAction(Controller)
                           }),

                       new Sequence("QTE", BehaviorTreeController, false, new Behavior[]
                       {
                           new Condition("IsQte", Perception.IsQte, eStatus.kSuccess),
                           new enemyBaronController.BaronQteAction(Controller),
                           new Condition("IsDead", Perception.IsDead, eStatus.kSuccess),
                           new enemyBaronController.BaronDeathAction(Controller)
                           })
        });
    }
}
