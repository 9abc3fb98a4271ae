/*
 * Builds the decision tree that drives a weak enemy: a single override assembles a fixed tree of
 * Talvavan.BehaviorTree nodes and assigns it to the inherited BehaviorTreeController. Event
 * listeners receive this AI controller, conditions wrap methods of the inherited Perception, and
 * leaf actions from enemyWeakAController receive the inherited Controller, so the tree is what
 * joins those three pieces. Engage choices are weighted draws whose weights add to 1.0 in every
 * ProbabilitySelector, for example 0.7 attack against 0.3 formation once the squad grants
 * permission. Each action is created with its own new instance, so no action object is shared
 * between branches, even where the same action type appears several times.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

/// <summary>
/// Keeps everything except the tree layout in AIController. InitBehaviorTree reads members of both
/// Perception and BehaviorTreeController, taking method groups from the first and setting Tree on
/// the second, so both have to be non-null when it runs or the method throws. Controller is only
/// passed along to the action constructors, and the listeners are handed this controller itself.
/// </summary>
public class enemyWeakAAIController : AIController {

    /************************************************************************************/
    protected override void InitBehaviorTree() 
	{
		// The root Selector has two children in this order: a Parallel that pairs five listener
		// conditions with the Behaviors selector, and the Hit Sequence. Behaviors lists idle or
		// pause first, then defend, pursue and engage, each wrapped in a Parallel with an event
		// listener condition under the kOneFail and kOneComplete policies. In the normal engage
		// path, after attacking or forming up, a second draw picks idle at 0.3, taunt at 0.3 or
		// formation at 0.4, which sum to 1.0, and the idle choice is wrapped in LimitExecution
		// with 2.0f. The Hit Sequence orders the hit action before the IsDead check and the death
		// action.
		BehaviorTreeController.Tree = new Selector("Root", BehaviorTreeController,
    		new Parallel("Interactive behaviors with conditions", BehaviorTreeController,
	    		Parallel.eFailurePolicy.kOneFail, 
	    		Parallel.eCompletionPolicy.kOneComplete,
	    		new Condition("DamageListener", new DamageListener(this), BehaviorTreeController, eStatus.kFailure),
	    		new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), BehaviorTreeController, eStatus.kFailure),
	    		new Condition("PauseListener", new PauseListener(this), BehaviorTreeController, eStatus.kFailure),
	    		new Condition("ResumeListener", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
	    		new Condition("TargetDeadListener", new TargetDeadListener(this), BehaviorTreeController, eStatus.kFailure),
    		
	    		new Selector("Behaviors", BehaviorTreeController,
		    		new Selector("Idle selector", BehaviorTreeController,
						new Parallel("Idle With Conditions", BehaviorTreeController,
							Parallel.eFailurePolicy.kOneFail, 
							Parallel.eCompletionPolicy.kOneComplete,
							new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController, eStatus.kSuccess),
							new Sequence("Idle Sequence", BehaviorTreeController, true,
								new Condition("Is Waiting", Perception.IsWaiting, eStatus.kFailure),
								new Condition("Is Target Not Visible", Perception.IsTargetVisible, eStatus.kFailure),
								new Selector("Idle or search Selector", BehaviorTreeController,
									new enemyWeakAController.WeakASearchForTargetAction(Controller),
									new enemyWeakAController.WeakAIdleAction(Controller)
								)
							)
						),
						new Sequence("AI Pausing", BehaviorTreeController, true,
							new Selector("Idle selector", BehaviorTreeController,
								new Condition("Is Waiting", Perception.IsWaiting, eStatus.kSuccess),
								new Condition("Is Target Dead", Perception.IsTargetDead, eStatus.kSuccess)
							),
							new enemyWeakAController.WeakAIdleAction(Controller)
						)
					),
	    		
					new Parallel("Defend Parallel", BehaviorTreeController,
			    		Parallel.eFailurePolicy.kOneFail, 
			    		Parallel.eCompletionPolicy.kOneComplete,
			    		new Condition("Safe from target Event", new SafeFromTargetListener(this), BehaviorTreeController, eStatus.kSuccess),
		    			new Sequence("Defend Sequence", BehaviorTreeController, true,
			    			new Condition("IsEnemyAttackingMe", Perception.IsTargetWithinAttackDistance),
		    			 new Condition("IsEnemyAttackingMe", Perception.IsTargetAttackingMe),
						new Condition("IsSafeFromEnemy", Perception.IsSafeFromTarget, eStatus.kFailure),
						new enemyWeakAController.WeakARetreatAwayFromTargetAction(Controller)
					)),

		      		new Parallel("Pursue Parallel", BehaviorTreeController,
			    		Parallel.eFailurePolicy.kOneFail, 
			    		Parallel.eCompletionPolicy.kOneComplete,
			    		new Condition("Within Engage Distance Event", new TargetWithinEngageDistanceListener(this), BehaviorTreeController, eStatus.kSuccess),
		    			new Sequence("Pursue", BehaviorTreeController, false,
							new Condition("Is Within Pursue Distance", Perception.IsTargetWithinPursueDistance),
							new enemyWeakAController.WeakAApproachTargetAction(Controller)
						)
		      		),
		      		new Parallel("Engage Parallel", BehaviorTreeController,
			    		Parallel.eFailurePolicy.kOneFail, 
			    		Parallel.eCompletionPolicy.kOneComplete,
			    		new Condition("Within Pursue Distance Event", new TargetWithinPursueDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
			    		new Selector("Select attack branch", BehaviorTreeController,

							//	attacking a target of the same species
							new Sequence("Same species attack sequence", BehaviorTreeController, false,
								new Condition("Same species?", Perception.IsTargetSameSpicies),
								new enemyWeakAController.ApproachAndAttackAction(Controller)
							),

							//	normal attack
							new Sequence("Normal Engage sequence", BehaviorTreeController, false,
								new Selector("Select if we are attacking or engaging", BehaviorTreeController,
									new Sequence("Get into formation or attack if we are at engage distance", BehaviorTreeController, false,
										new Condition("Can we attack?", Perception.HavePermissionFromSquadToAttack),
										new ProbabilitySelector("Select wether to attack or retreat", BehaviorTreeController, 
											new ProbabilityBehavior("Attack", 0.7f, BehaviorTreeController, new enemyWeakAController.ApproachAndAttackAction(Controller)),
							      		new ProbabilityBehavior("Retreat", 0.3f, BehaviorTreeController, new enemyWeakAController.WeakAGetIntoEngageFormationAction(Controller))
										)
									),
									new enemyWeakAController.WeakAGetIntoEngageFormationAction(Controller)
								),
								new ProbabilitySelector("Select wether to idle or go back to the loop", BehaviorTreeController, 
									new ProbabilityBehavior("Idle", 0.3f, BehaviorTreeController,  new LimitExecution("Wait before trying to attack again", 2.0f, BehaviorTreeController, new enemyWeakAController.WeakAIdleAction(Controller))) ,
						      		new ProbabilityBehavior("Taunt", 0.3f, BehaviorTreeController,  new enemyWeakAController.WeakATauntAction(Controller)),
						      		new ProbabilityBehavior("Get into formation", 0.4f, BehaviorTreeController, new enemyWeakAController.WeakAGetIntoEngageFormationAction(Controller))
								),
								new Sequence("attack if we are at attack distance", BehaviorTreeController, false,
									new Condition("Is Within Attack Distance", Perception.IsTargetWithinAttackDistance),
									new ProbabilitySelector("Select wether to attack or retreat", BehaviorTreeController, 
										new ProbabilityBehavior("Attack", 0.6f, BehaviorTreeController, new enemyWeakAController.ApproachAndAttackAction(Controller)),
						      		new ProbabilityBehavior("Retreat", 0.4f, BehaviorTreeController, new enemyWeakAController.WeakAGetIntoEngageFormationAction(Controller))
									)
								)
							)
		      			)
		      		)
				)
    		),
		      	new Sequence("Hit Sequence", BehaviorTreeController, false,
	      			new Condition("IsHit", Perception.IsHit),
			      		new enemyWeakAController.WeakAHitAction(Controller),
			      		new Condition("IsDead", Perception.IsDead),
						new enemyWeakAController.WeakADeathAction(Controller)
		      	)
		);
    }
    /************************************************************************************/
}
